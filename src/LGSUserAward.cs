/*
 * Shows a user's award list. When the navigation content is another user, that user's awards are
 * shown. With no user or the current user, the own list is shown and the award notification in the
 * navigation bar is switched off.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Models;

/* LGSUserAward - сцена для проверки наград игрока
 * 
 * 		Navigation
 * 				Navigation param = LGMUser или none
 * 
 * 		Base classes
 * 				LGVSceneBase
 * 
 * 		Methods
 * 				OnLGSceneCreate()->
 * 					создаем список наград
 * 					если это мы - выключаем уведомление о наградах
 * 
 * 		Popups
 * 				none
 * 
 		Login
			none
 */
public class LGSUserAward : LGVSceneBase
{
	[SerializeField]
	protected LGVObject UserAwardPrefab = null;
	[SerializeField]
	protected RectTransform UserAwardPlace = null;

	protected override void OnLGSceneCreate()
	{
		base.OnLGSceneCreate();
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideAwardButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));

		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("awards.titleAward", "User Awards")));


		// The list prefab is placed under UserAwardPlace and given the content user; the branch
		// below then sets the user it finally shows.
		GameObject go = UserAwardPrefab.instantiate() as GameObject;
		go.transform.SetParent(UserAwardPlace, false);

		go.GetComponent<LGVUserAwardList>().setUser(content as LGMUser);


		LGMUser user = content as LGMUser;			
		// Only a different user keeps the notification; null content falls through to the
		// own-awards branch.
		if (user != null && user != LGMUser.lgMe())
		{
			go.GetComponent<LGVUserAwardList>().setUser(user);
		}
		else
		{
			// Clears the static notify flag and tells the navigation bar to turn off the
			// notification.
			LGVNavBarLobby.m_AwardNotify = false;
			sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.turnOffAwardNotification));
			go.GetComponent<LGVUserAwardList>().setUser(LGMUser.lgMe());
		}
	}
}
