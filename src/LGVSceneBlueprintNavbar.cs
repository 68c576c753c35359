/*
 * Scene blueprint that, in init, creates its navigation bar from navbarType under navbarPlace. It
 * then links the bar and the scene in both directions through navigation messages.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules;

public class LGVSceneBlueprintNavbar : LGVSceneBlueprint
{
	public RectTransform navbarPlace;
	[HideInInspector]
	public LGVNavBarBase navBar;

	public LGVObject navbarType;
   
	public LGVSceneBlueprintNavbar()
	{
	}

	public void setNavBarCaption(string capt)
	{
		// Before init runs, navBar is null and the call does nothing.
		if (navBar != null)
		{
			navBar.caption.text = capt;
		}
	}

	public override void init()
	{
		base.init();
		
		GameObject navBarOb = navbarType.instantiate();
		navBarOb.transform.SetParent(navbarPlace, false);
		navBar = navBarOb.GetComponent<LGVNavBarBase>();
		
		navBar.sendToNavigationMessage += onNavigationMessage;
		sendToNavigationMessage += navBar.onNavigationMessage;
	}
}
