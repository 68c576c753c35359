/*
 * Section header view that sets its caption and exposes CellPlace, the container its rows are
 * parented to.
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


public class LGVTableInfoSectionCell : LGVObject
{
	[SerializeField]
	protected Text Caption = null;
	public RectTransform CellPlace = null;

	public void setCaption(string cap)
	{
		Caption.text = cap;
	}
}
