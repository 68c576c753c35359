/*
 * Base image view with an optional loader. DownloadImageFromHttp shows the loader and starts a
 * download, and onAvatarDownload receives the result and passes a usable image to the virtual
 * onAvatarDownloaded. setImage then turns the texture into a centred sprite and hides the loader.
 */
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;


using UnityEngine;
using UnityEngine.UI;

public class LGVSimpleImage : LGVObject {

	[SerializeField]
	protected Image m_mainImage;

	[SerializeField]
	protected LGVLoader m_loader;

	protected LGVSimpleImage() {
	}

	public virtual void showIndicator() {
		if (m_loader) {
			m_loader.unHide();
		}
	}

	public void removeIndicator() {
		if (m_loader) {
			m_loader.hide();
		}
	}

	protected virtual void onAvatarDownloaded(LGImage ima) {
		setImage(ima.image());
	}

	protected void onAvatarDownload(LGEvent e) {

		// Unity's this != null is false once the object is destroyed, so a late callback
		// returns without touching the image.
		if (this == null) {
			return;
		}
		if (e.m_data != null) {
			LGImage ima = e.m_data as LGImage;

			if (ima != null && ima.image() != null) {


				onAvatarDownloaded(ima);
				return;
			}
		}

		// An event with no LGImage or no texture ends in setImage(null), which hides both the main
		// image and the loader.
		setImage(null);
	}

	public virtual void DownloadImageFromHttp(string url)
	{
		if (url == null || url.Length < 1) 
		{
			setImage(null);
			return;
		}
		
		showIndicator();
		LGImage ima=new LGImage();
		ima.fromHttp(url,onAvatarDownload,Vector2.zero);
	}

	public virtual void setImage(Texture a) {
		
		if (this.gameObject != null) {
			// Textures of 8 pixels or less in either dimension count as missing, e.g. an 8x100
			// texture is rejected.
			if (a != null && a.width > 8 && a.height > 8) {
				m_mainImage.gameObject.SetActive (true);

                Texture2D tex = a as Texture2D;

                m_mainImage.overrideSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

				removeIndicator ();

			} else {
				m_mainImage.gameObject.SetActive (false);
				removeIndicator ();


			}
		}
	}
}
