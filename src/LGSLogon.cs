/*
 * Login screen for an account entered by name and password. Typing in either field re-checks both
 * fields and toggles the logon button, and ending an edit with both filled submits at once. A
 * submit stores the pair on the app object, subscribes to the session's open event, shows a wait
 * modal and starts loginGalvira. The result arrives later in onSessionOpen, which unsubscribes,
 * hides the modal and routes failures to the error or update scenes.
 */
using System.CodeDom;
using System.Runtime;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Common.File;

public class LGSLogon : LGVSceneBase {
    // ASSETS
	public InputField login;
	public Text loginPlaceHolder;
	public InputField password;
	public Text passwordPlaceHolder;
	public Text logonButtonLabel;
	public Text remindButtonLabel;
	public Text infoButtonLabel;
	public Button logonButton;

    // LOGIC
	void onSessionOpen(LGEvent e)
	{
		logMsg("<size=20><color=red>EVENT onSessionOpen " + e.m_data.ToString() + "</color></size>");
		// Unsubscribed first so one logon attempt is answered by one call of this handler, and a
		// later open event is not routed through this scene.
		eventUnsign(LGSession.eventOpen, onSessionOpen);
		app().modalmanager().modalWaitHide(true);
		// User logon and connection codes both open LGSError with the errors.error11002 key,
		// version opens LGSUpdate, and any other positive code opens LGSError without a key; zero
		// or below causes no navigation here.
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
		string s_login = login.text;
		string s_password = password.text;
		logMsg("onLogonTouch");
        // Stricter than ValidateLoginPassword: a login of three characters such as "abc" enables
        // the button, yet a press does nothing because 3 > 3 is false; the password needs only one
        // character.
        if (s_login.Length > 3 && s_password.Length > 0)
		{
			// Kept on the app object, where LGSLogonLast later reads the same pair to log in
			// again.
			app().m_login = s_login;
			app().m_password = s_password;
			// Subscribed before the login starts so the handler is registered by the time the
			// session reports eventOpen.
			eventSign(LGSession.eventOpen, onSessionOpen);
			app().modalmanager().modalWaitShow("wait.SessionOpen");
			if (! app().session().loginGalvira(s_login, s_password))
			{
				app().modalmanager().modalWaitHide(false);
				m_navigator.gotoScene("LGSError");
			}
		}
	}

	public void onRemindButtonPress()
	{
		m_navigator.gotoScene("LGSRemind");
	}

	public void onInfoButtonPress()
	{
		m_navigator.gotoScene("LGSHelp");
	}

	/// <summary>
	/// Enables the button only while both fields hold at least one character and returns the same
	/// verdict, so the change handlers keep the button in step and the end-edit handlers use it as
	/// a gate.
	/// </summary>
	protected bool ValidateLoginPassword()
	{
		if (login.text.Length > 0 && password.text.Length > 0)
		{
			logonButton.interactable = true;
			return true;
		}
		else
		{
			logonButton.interactable = false;
			return false;
		}
	}

	public void onLoginValueChange(string s)
	{
		ValidateLoginPassword();
	}

	public void onLoginEndEdit(string s)
	{
		// Finishing an edit in either field submits when both are filled, without a button press.
		if (ValidateLoginPassword()) onLogonButtonPress();
	}

	public void onPasswordValueChange(string s)
	{
		ValidateLoginPassword();
	}

	public void onPasswordEndEdit(string s)
	{
		if (ValidateLoginPassword()) onLogonButtonPress();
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
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("enter.titleLogonLG", "Logon GalviRa")));
		logonButton.interactable = false;
		loginPlaceHolder.text = localizable("enter.login_login", "e-mail or login");
		passwordPlaceHolder.text = localizable("enter.login_pass", "password");
		logonButtonLabel.text = localizable("enter.login_logon", "Login");
		remindButtonLabel.text = localizable("enter.login_remind", "Remind password");
		infoButtonLabel.text = localizable("enter.information", "Information");
    }
}
