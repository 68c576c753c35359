/*
 * Shows the user's profile. It builds the profile view once, at creation, and refreshes it each
 * time the scene begins to show. Both profile-button handlers are overridden to do nothing while
 * this scene is open.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using UnityEngine.iOS;

public class  LGSProfile:LGVSceneBase
{
	[SerializeField] protected RectTransform profilePlace;
	[SerializeField] protected LGVObject profilePrefab;

	protected LGVUserInfo m_info;

	protected override void OnLGSceneCreate()
	{
	    base.OnLGSceneCreate();
        sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption,localizable("profile.title_profile","Profile")));
		// The view is built only here, once per scene; later showings reuse it through m_info.
		GameObject objInfo = profilePrefab.instantiate();
		// Passing false makes the view keep its own local layout inside profilePlace, rather than
		// keep its world position.
		objInfo.transform.SetParent(profilePlace,false);
		// GetComponent returns null if the prefab has no LGVUserInfo; the show handler checks for
		// that.
		m_info = objInfo.GetComponent<LGVUserInfo>();
	}

    protected override void OnLGSceneShowBegin()
	{
		base.OnLGSceneShowBegin();
		// The null check also covers a prefab with no LGVUserInfo.
		if(m_info != null)
			m_info.reopen();
	}

	protected override void onToolbarProfileButtonPress()
    { }

	protected override void onNavbarProfileButtonPress()
    { }
}
