/*
 * Avatar image view with an optional overlay button. Touches on the button go to the
 * onAvatarButtonTouch delegate, and code can set the button's sprites and visibility.
 */
using UnityEngine;
using UnityEngine.UI;

public class LGVAvatar : LGVImage {

	[SerializeField]
	protected Button m_button;

	[SerializeField]
	protected Image m_buttonImage;

	public delegate void OnButtonTouchDelegate();

	public  OnButtonTouchDelegate	onAvatarButtonTouch;

	protected LGVAvatar() {
	}

	/// <summary>
	/// Hides the loader on wake, so no spinner shows until showIndicator runs. This assumes
	/// m_loader is assigned.
	/// </summary>
	protected override void onAwake() {
		base.onAwake ();
		m_loader.hide();
	}

	public void onButtonTouch() {

		if (onAvatarButtonTouch!=null)
			onAvatarButtonTouch();
	}

	/// <summary>
	/// The normal sprite goes on the button's own image. The other three form a SpriteState, which
	/// Unity applies when the button uses the sprite-swap transition.
	/// </summary>
	public void setButtonSprites(Sprite NormalSpriteName,Sprite hoverSpriteName,Sprite pressedSpriteName,Sprite disabledSpriteName) {

		if(m_button!=null && m_buttonImage!=null) {

			m_buttonImage.sprite=NormalSpriteName;

			SpriteState st=new SpriteState();
			st.highlightedSprite=hoverSpriteName;
			st.pressedSprite=pressedSpriteName;
			st.disabledSprite=disabledSpriteName;
			m_button.spriteState=st;
		}

	}

	public void showButton(bool buttonActive) {
		if(m_button) {
			m_button.gameObject.SetActive(buttonActive);
		}
	}
}
