/*
 * Returning-user screen that shows the saved nickname, last date and avatar. It logs in again with
 * the login and password kept on the app object, which LGSLogon fills on submit. Creation builds
 * the avatar from a prefab under AvatarPlace and fills it from a stored image file. The logon
 * press subscribes to eventOpen, shows a wait modal and calls loginGalvira, with onSessionOpen
 * handling the result. Leaving returns to the previous scene.
 */
using System.CodeDom;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Common.File;
using SELSALIO.Models;

public class LGSLogonLast : LGVSceneBase {
    // ASSETS
	public Text nickText;
	public Text dateText;
	public Text logonButtonLabel;
	public Text leaveButtonLabel;
	public Text infoButtonLabel;
	public Button logonButton;
	public RectTransform AvatarPlace;
	public LGVObject AvatarPrefab;
	/// <summary>
	/// Component of the avatar instance created in OnLGSceneCreate; it is null until then.
	/// </summary>
	protected LGVAvatar m_avatar;

    // LOGIC
	void onSessionOpen(LGEvent e)
	{
		logMsg("<size=20><color=red>EVENT onSessionOpen " + e.m_data.ToString() + "</color></size>");
		eventUnsign(LGSession.eventOpen, onSessionOpen);
		app().modalmanager().modalWaitHide(true);
		// User logon and connection codes open LGSError with errors.error11002, version opens
		// LGSUpdate, and other positive codes open LGSError; zero or below does nothing here.
		if (e.m_error == LGMError.errorSessionUserLogon)
			m_navigator.gotoScene("LGSError", "errors.error11002");
		else if (e.m_error == LGMError.errorSessionEmergency)
			m_navigator.gotoScene("LGSError");
		else if (e.m_error == LGMError.errorSessionVersion)
			m_navigator.gotoScene("LGSUpdate");
		else if (e.m_error == LGMError.errorSessionConnection)
			m_navigator.gotoScene("LGSError", "errors.error11002");
		else if (e.m_error > 0)
			m_navigator.gotoScene("LGSError");
	}

	public void onLogonButtonPress()
	{
		// The stored pair is passed to loginGalvira as it stands, with no length check on this
		// screen.
		string s_login = app().m_login;
		string s_password = app().m_password;
		eventSign(LGSession.eventOpen, onSessionOpen);
		app().modalmanager().modalWaitShow("wait.SessionOpen");
		if (! app().session().loginGalvira(s_login, s_password))
		{
			app().modalmanager().modalWaitHide(false);
			m_navigator.gotoScene("LGSError");
		}
	}

	public void onLeaveButtonPress()
	{
		m_navigator.sceneBack();
	}

	public void onInfoButtonPress()
	{
		m_navigator.gotoScene("LGSHelp");
	}

	protected override void OnLGSceneCreate()
	{
		base.OnLGSceneCreate();
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideBankButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideAwardButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideGiftButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideMessageButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("enter.titleLogonLast", "Enter as...")));
		logonButtonLabel.text = localizable("enter.register_enter", "Enter");
		leaveButtonLabel.text = localizable("enter.last_leave", "Leave and use another account");
		infoButtonLabel.text = localizable("enter.information", "Information");
		GameObject o_a = AvatarPrefab.instantiate();
		m_avatar = o_a.GetComponent<LGVAvatar>();
		// Passing false keeps the prefab's local position and size, so the avatar is laid out
		// relative to AvatarPlace rather than keeping its world placement.
		m_avatar.transform.SetParent(AvatarPlace, false);
		LGFileImage o_image = new LGFileImage();
		o_image.load("userData/avatar.png");
		m_avatar.setImage(o_image.contentImage());
		// Falls back to the login when no nickname is stored. The date is set only for strings of
		// two or more characters, so null, "" or a single character leave dateText as authored in
		// the scene.
		nickText.text = (app().m_nick != null) ? app().m_nick : app().m_login;
		if (app().m_last != null && app().m_last.Length > 1)
			dateText.text = app().m_last;
    }
}
