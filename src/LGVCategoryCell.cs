/*
 * Base cell for category lists. Its button reports the cell through OnButtonPress, and setters
 * fill the icon, caption and counter. Subclasses override type() and update() to bind a category
 * or a room model.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;
using SELSALIO.Common;

public class LGVCategoryCell : LGVObject {

	/// <summary>
	/// The values type() answers with, for comparing with it.
	/// </summary>
	public static class LGVCategoryCellType {
		/// <summary>
		/// Matches the 1 that category cells return from type(). Room cells return 2 and the base
		/// returns 0.
		/// </summary>
		public const int LGVCategoryCategoryCellType = 1;
	}

	public delegate void OnButtonPressDelegate(LGVCategoryCell cell);

	public OnButtonPressDelegate	OnButtonPress;

	[SerializeField]
	protected Button   button;

	[SerializeField]
	protected Image buttonIcon;

	[SerializeField]
	protected Text CaptionText;

	[SerializeField]
	protected Text count;

	[SerializeField]
	protected Image iconCount;	

	public void onButtonPress() {

		if (OnButtonPress != null) {
			OnButtonPress(this);
		}

	}

	/// <summary>
	/// None of the setters check their references, so each one needs its serialized field assigned.
	/// </summary>
	public void setImages (Sprite icon) {
		buttonIcon.overrideSprite= icon;
	}

	public void setCaption(string newCaption) {
		CaptionText.text=newCaption;
	}

    public void hideCounter () {
        iconCount.gameObject.SetActive(false);
    }

    public void showCounter () {
        iconCount.gameObject.SetActive(true);
    }


    public void setCounter(string num) {
        count.text=num;
    }

	public virtual int type() {
		return 0;
	}

	public virtual void update() {

	}
}
