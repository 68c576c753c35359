/*
 * Scroll cell whose caption shows the Value of a KeyValuePair<string, string> context.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LGVPickerItemString : LGVScrollCell
{
	[SerializeField]
	protected Text caption;

	public override void SetItem(object Context)
	{
		base.SetItem(Context);
		caption.text = ((KeyValuePair<string, string>)Context).Value;
	}
}
