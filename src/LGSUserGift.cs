/*
 * Shows the gift list for one user. After setting up the navigation bar, it creates the list
 * prefab and gives it a user taken from the scene content. If the content is another user, that
 * user's gifts are shown. If the content is missing or is the current user, the current user's own
 * gifts are shown and the gift notification is switched off.
 */
using UnityEngine;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;

public class LGSUserGift : SELSALIO.Modules.Navigator.LGVSceneBase
{
	[SerializeField] protected LGVObject UserGiftPrefab;
	[SerializeField] protected RectTransform UserGiftPlace;



	protected override void OnLGSceneCreate()
	{
		base.OnLGSceneCreate();

		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideGiftButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption,
			localizable("gifts.titleGift","User Gifts")));

		GameObject userfind = UserGiftPrefab.instantiate();
		userfind.transform.SetParent(UserGiftPlace,false);

		// Because the content is cast with as, content that is not a user becomes null and falls
		// through to the own-gifts branch.
		SELSALIO.Models.LGMUser user = content as SELSALIO.Models.LGMUser;
		if (user != null && user != SELSALIO.Models.LGMUser.lgMe())
			userfind.GetComponent<LGVUserGiftList>().setUser(user);
		else
		{
			LGVNavBarLobby.m_GiftNotify = false;
			sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.turnOffGiftNotification));		
			userfind.GetComponent<LGVUserGiftList>().setUser(SELSALIO.Models.LGMUser.lgMe());
		}
	}
}
