/*
 * A captioned section whose subItemsPlace holds the cells placed into it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LGVListSection : LGVObject {

	[SerializeField] protected Text Caption;
	public RectTransform subItemsPlace;

	public void setCaption(string s) {
		Caption.text = s;
	}
}
