/*
 * Sets up the user search screen: when the scene is created it hides two navigation-bar buttons,
 * sets a localized caption, and then places a new instance of the search panel prefab under its
 * placeholder.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;

public class LGSUserFind : SELSALIO.Modules.Navigator.LGVSceneBase
{
	[SerializeField] protected LGVObject UserFindPrefab;
	[SerializeField] protected RectTransform UserFindPlace;



	protected override void OnLGSceneCreate()
	{
		base.OnLGSceneCreate();

		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption,
			localizable("userfind.titleUserFind","User Find")));

		// Passing false to SetParent keeps the prefab's own local layout instead of preserving its
		// world position.
		GameObject userfind = UserFindPrefab.instantiate();
		userfind.transform.SetParent(UserFindPlace,false);
	}



}
