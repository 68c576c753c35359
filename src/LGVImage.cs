/*
 * Image view with optional background and frame images. It hides the main image while loading and
 * shows downloaded textures cropped to a square.
 */
using UnityEngine;
using UnityEngine.UI;

public class LGVImage : LGVSimpleImage {

	[SerializeField]
	protected Image m_BG;

	[SerializeField]
	protected Image m_Ramka;

	protected LGVImage() {
	}

	public override void showIndicator() {
		if (m_loader) {
			m_loader.unHide();
		}
		if (m_mainImage) {
			m_mainImage.gameObject.SetActive(false);
		}
	}

	public void setBGVisible(bool visible) {

		if(m_BG!=null)
			m_BG.gameObject.SetActive(visible);
			
	}

	public void setFrameAlpha(float a) {
		if(m_Ramka)
			m_Ramka.color = new Color(m_Ramka.color.r,m_Ramka.color.g,m_Ramka.color.b,a);
	}

	/// <summary>
	/// The square's side is the shorter edge rounded down to an even number, taken from the
	/// bottom-left corner: 300x200 gives 200, and 201x301 gives 200. A null or small texture keeps
	/// the main image active but clears its override sprite.
	/// </summary>
	public override void setImage(Texture a) {
		m_mainImage.gameObject.SetActive (true);
		if(a!=null && a.width>8 && a.height>8)
		{
			int minSize;

			if(a.width>a.height)
			{
				minSize=a.height;
				minSize-=minSize%2;
			}
			else
			{
				minSize=a.width;
				minSize-=minSize%2;
			}


            Texture2D tex = (a as Texture2D);

            m_mainImage.overrideSprite = Sprite.Create(tex, new Rect(0, 0, minSize, minSize), Vector2.zero);

		}

		else
		{
			m_mainImage.overrideSprite=null;
		}
		removeIndicator ();

	}




}
