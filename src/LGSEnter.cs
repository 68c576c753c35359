using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Common.File;

/// <summary>
/// Entry screen after the splash and after a session closes: its buttons open the logon scenes
/// and the enter modal (guest, modal logon and register). A successful logon is followed by the
/// session itself, so this screen never leaves on its own.
/// </summary>
public class LGSEnter : LGVSceneBase {
    // ASSETS
	public Text quickButtonLabel;
	public Text logonButtonLabel;
	public Text lastButtonLabel;
	public Text socialButtonLabel;
	public Text gameButtonLabel;
	public Text registerButtonLabel;
	public Button lastButton;

    // LOGIC
	/// <summary>
	/// The logons of the modals over this screen, which wait for no result themselves: a refused
	/// one goes to the error screens as in LGSLogon.
	/// </summary>
	void onSessionOpen(LGEvent e)
	{
		app().modalmanager().modalWaitHide(true);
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

	public void onEnterButtonPress()
	{
		app().modalmanager().modalShow("LGVModalEnter", true);
	}

	public void onQuickButtonPress()
	{
		m_navigator.gotoScene("LGSLogonQuick");
	}

	public void onLogonButtonPress()
	{
		m_navigator.gotoScene("LGSLogon");
	}

	public void onLastButtonPress()
	{
		if (loadLast())
			m_navigator.gotoScene("LGSLogonLast");
	}

	public void onSocialButtonPress()
	{
		m_navigator.gotoScene("LGSLogonSocial");
	}

	/// <summary>
	/// The platform account: Google Play on Android, Game Center elsewhere.
	/// </summary>
	public void onGameButtonPress()
	{
		if (Application.platform == RuntimePlatform.Android)
			m_navigator.gotoScene("LGSLogonGooglePlay");
		else
			m_navigator.gotoScene("LGSLogonGameCenter");
	}

	public void onRegisterButtonPress()
	{
		m_navigator.gotoScene("LGSRegister");
	}

	/// <summary>
	/// Reads the account saved by the last logon into the app, where LGSLogonLast takes it, and
	/// tells whether it is usable (the same test as LGVModalEnter: login over two characters and a
	/// password). Files emptied by the profile's remember switch count as no account.
	/// </summary>
	protected bool loadLast()
	{
		LGFileString fileLogin = new LGFileString();
		LGFileString filePassword = new LGFileString();
		if (!fileLogin.load("userData/login") || !filePassword.load("userData/password"))
			return false;
		string login = fileLogin.contentString();
		string password = filePassword.contentString();
		if (login.Length < 3 || password.Length < 1)
			return false;
		app().m_login = login;
		app().m_password = password;
		LGFileString fileNick = new LGFileString();
		app().m_nick = fileNick.load("userData/nick") ? fileNick.contentString() : null;
		LGFileString fileLast = new LGFileString();
		app().m_last = fileLast.load("userData/last") ? fileLast.contentString() : null;
		return true;
	}

	protected override void OnLGSceneCreate()
	{
		base.OnLGSceneCreate();
		logMsg("<color=green>Enter " + GetType().ToString() + "</color>");
		// The screen just above the splash: back would return to it.
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideBackButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideBankButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideAwardButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideGiftButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideMessageButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("enter.titleHello", "Welcome")));
		quickButtonLabel.text = localizable("enter.titleLogonQuick", "Quick logon");
		logonButtonLabel.text = localizable("enter.login_logon", "Login");
		lastButtonLabel.text = localizable("enter.titleLogonLast", "Enter as...");
		socialButtonLabel.text = localizable("enter.titleLogonSocial", "Logon via ...");
		gameButtonLabel.text = localizable("enter.titleLogonGame", "Logon via Game Center");
		registerButtonLabel.text = localizable("enter.login_register", "Register");
	}

	protected override void OnLGSceneShowBegin()
	{
		base.OnLGSceneShowBegin();
		// Read on every show: a closed session returns here after the files may have changed.
		lastButton.gameObject.SetActive(loadLast());
		// Listens only while shown: a logon scene above handles its own result.
		eventSign(LGSession.eventOpen, onSessionOpen);
	}

	protected override void OnLGSceneHideBegin()
	{
		base.OnLGSceneHideBegin();
		eventUnsign(LGSession.eventOpen, onSessionOpen);
	}
}
