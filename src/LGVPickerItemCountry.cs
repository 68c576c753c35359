/*
 * Scroll cell that shows a country name and a flag. Its flag object is created under flagPlace on
 * awake. SetItem expects a string pair whose Key is a numeric id, converted to int for the flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LGVPickerItemCountry : LGVPickerItemString
{
	[SerializeField]
	protected RectTransform flagPlace;

	[SerializeField]
	protected LGVObject flagPrefab;

	protected LGVFlag m_flag;

	protected override void onAwake()
	{
		base.onAwake();
		GameObject gameObject = flagPrefab.instantiate();
		gameObject.transform.SetParent(flagPlace, false);
		m_flag = gameObject.GetComponent<LGVFlag>();
	}

	public override void SetItem(object Context)
	{
		base.SetItem(Context);
		caption.text = ((KeyValuePair<string, string>)Context).Value;
		m_flag.setFlag(SELSALIO.Common.LGCommon.stringToInt(((KeyValuePair<string, string>)Context).Key));
	}
}
