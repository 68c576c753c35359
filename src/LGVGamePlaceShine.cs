/*
 * Sets the colour and visibility of a place's light indicator, which is built from five images.
 * The colour setters give every image a matching sprite without changing which images are shown.
 * The state setters toggle four overlay images without touching sprites, so the two kinds of call
 * can be made in any order. The lamp image is never shown or hidden here.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;

/*
 *  Place shine light display
 */
public class LGVGamePlaceShine : LGVObject
{
	[SerializeField] protected Image m_shine;
	[SerializeField] protected Image m_shineActive;
	[SerializeField] protected Image m_active;
	[SerializeField] protected Image m_activeActive;
	[SerializeField] protected Image m_lamp;

	[SerializeField] protected Sprite ShineGreen;
	[SerializeField] protected Sprite ShineRed;
	[SerializeField] protected Sprite ShineYellow;
	[SerializeField] protected Sprite ShineBlue;
	[SerializeField] protected Sprite ShineWhite;

	[SerializeField] protected Sprite LampGreen;
	[SerializeField] protected Sprite LampRed;
	[SerializeField] protected Sprite LampYellow;
	[SerializeField] protected Sprite LampBlue;
	[SerializeField] protected Sprite LampWhite;

	/// <summary>
	/// Each colour setter gives the two shine images the Shine sprite of that colour and the three
	/// remaining images its Lamp sprite; overrideSprite replaces the displayed sprite while the
	/// Image keeps its own sprite.
	/// </summary>
	public void setShineGreen()
	{
		m_shine.overrideSprite = ShineGreen;
		m_shineActive.overrideSprite = ShineGreen;
		m_active.overrideSprite = LampGreen;
		m_activeActive.overrideSprite = LampGreen;
		m_lamp.overrideSprite = LampGreen;
	}

	public void setShineRed()
	{
		m_shine.overrideSprite = ShineRed;
		m_shineActive.overrideSprite = ShineRed;
		m_active.overrideSprite = LampRed;
		m_activeActive.overrideSprite = LampRed;
		m_lamp.overrideSprite = LampRed;
	}

	public void setShineYellow()
	{
		m_shine.overrideSprite = ShineYellow;
		m_shineActive.overrideSprite = ShineYellow;
		m_active.overrideSprite = LampYellow;
		m_activeActive.overrideSprite = LampYellow;
		m_lamp.overrideSprite = LampYellow;
	}

	public void setShineBlue()
	{
		m_shine.overrideSprite = ShineBlue;
		m_shineActive.overrideSprite = ShineBlue;
		m_active.overrideSprite = LampBlue;
		m_activeActive.overrideSprite = LampBlue;
		m_lamp.overrideSprite = LampBlue;
	}

	public void setShineWhite()
	{
		m_shine.overrideSprite = ShineWhite;
		m_shineActive.overrideSprite = ShineWhite;
		m_active.overrideSprite = LampWhite;
		m_activeActive.overrideSprite = LampWhite;
		m_lamp.overrideSprite = LampWhite;
	}

	/// <summary>
	/// Hides all four overlays, so only the lamp stays, with whatever visibility it already had.
	/// </summary>
	public void setStateLight()
	{
		m_shine.gameObject.SetActive(false);
		m_active.gameObject.SetActive(false);
		m_shineActive.gameObject.SetActive(false);
		m_activeActive.gameObject.SetActive(false);
	}


	/// <summary>
	/// Shows only the pair of active-variant overlays; setStateShine shows the opposite pair.
	/// </summary>
	public void setStateActive()
	{
		m_shine.gameObject.SetActive(false);
		m_active.gameObject.SetActive(false);
		m_shineActive.gameObject.SetActive(true);
		m_activeActive.gameObject.SetActive(true);
	}

	public void setStateShine()
	{
		m_shine.gameObject.SetActive(true);
		m_active.gameObject.SetActive(true);
		m_shineActive.gameObject.SetActive(false);
		m_activeActive.gameObject.SetActive(false);
	}
}
