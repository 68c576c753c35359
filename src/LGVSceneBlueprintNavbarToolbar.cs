/*
 * Adds a toolbar to the navbar blueprint. init first builds and wires the navigation bar through
 * base.init, then instantiates toolbarType under toolbarPlace and links it to the scene in both
 * directions the same way.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules;

public class LGVSceneBlueprintNavbarToolbar : LGVSceneBlueprintNavbar
{
	public RectTransform toolbarPlace;
	[HideInInspector]
	public LGVToolBarBase toolBar;
	public LGVObject toolbarType;
   
	public LGVSceneBlueprintNavbarToolbar()
		: base()
	{
	}

	public override void init()
	{
		base.init();
		
		GameObject toolbarOb = toolbarType.instantiate();
		toolbarOb.transform.SetParent(toolbarPlace, false);
		toolBar = toolbarOb.GetComponent<LGVToolBarBase>();
		
		toolBar.sendToNavigationMessage += onNavigationMessage;
		sendToNavigationMessage += toolBar.onNavigationMessage;
	}
}
