/*
 * Hosts a user profile view. On creation it places the info prefab, keeps its component and passes
 * it the scene content as the user. Every later show of the scene asks that component to reopen.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Prefab;
using SELSALIO.Models;
using SELSALIO.Modules.Storage;
using SELSALIO.Modules;
using SELSALIO.Common;

public class LGSUserInfo : SELSALIO.Modules.Navigator.LGVSceneBase
{
	[SerializeField] protected RectTransform infoPlace;
	[SerializeField] protected LGVObject infoPrefab;

	protected LGVUserInfo m_info;


	protected override void OnLGSceneCreate()
	{
		base.OnLGSceneCreate();

		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption,
			localizable("userinfo.titleUserInfo","User Info")));

		GameObject info = infoPrefab.instantiate();
		info.transform.SetParent(infoPlace,false);
		m_info = info.GetComponent<LGVUserInfo>();
		// Content that is not a user is stored here as null.
		m_info.m_user = content as LGMUser;
	}

	protected override void OnLGSceneShowBegin()
	{
		base.OnLGSceneShowBegin();
		// The check skips reopening if a show arrives while no component has been stored yet.
		if (m_info != null)
			m_info.reopen();
	}
}
