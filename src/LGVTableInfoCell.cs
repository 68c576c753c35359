/*
 * Row view with a caption text and a value text; the table info screens fill one for each
 * convention pair.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Models;


public class LGVTableInfoCell : LGVObject
{
	[SerializeField]
	protected Text Caption = null;
	[SerializeField]
	protected Text Value = null;

	public void setCaption(string cap)
	{
		Caption.text = cap;
	}

	public void setValue(string val)
	{
		Value.text = val;
	}
}
