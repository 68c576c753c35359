/*
 * Social-network logon that runs in three asynchronous stages. A VK or Facebook button starts that
 * network's authorization. Its auth event asks the session for a secret key from the network's
 * token and id. The secret event then passes the key to loginSocial, whose eventOpen result is
 * routed as on the other logon screens. Each handler unsubscribes itself and subscribes the next
 * stage before starting it, and the terms toggle alone enables both buttons.
 */
using System.CodeDom;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Models;

public class LGSLogonSocial : LGVSceneBase {
    // ASSETS
	public Text aboutText;
	public Text selectText;
	public Text rulesButtonLabel;
	public Text infoButtonLabel;
	public Text agreeLabel;
	public LGVToggle AgreeToggle;
	public Button logonButtonVK;
	public Button logonButtonFB;

    // LOGIC
	void onSessionOpen(LGEvent e)
	{
		logMsg("<size=20><color=red>EVENT onSessionOpen " + e.m_data.ToString() + "</color></size>");
		eventUnsign(LGSession.eventOpen, onSessionOpen);
		app().modalmanager().modalWaitHide(true);
		// Codes are routed as on the other screens: user logon and connection go to LGSError with
		// errors.error11002, version goes to LGSUpdate, and other positive codes go to LGSError.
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

	public void onLogonButtonVKPress()
	{
		eventSign(LGSocial.eventSocialAuthVK, onAuthVK);
		app().social().authVK();
	}

	public void onLogonButtonFBPress()
	{
		eventSign(LGSocial.eventSocialAuthFB, onAuthFB);
		app().social().authFB();
		// When the game center is not initialized its m_skip flag is set; this runs right after
		// authFB is started, not after it finishes.
		if (! app().gameCenter().isInit())
			app().gameCenter().m_skip = true;
	}

	void onSessionSecret(LGEvent e)
	{
		logMsg("<size=20><color=red>EVENT onSessionSecret " + e.m_data.ToString() + "</color></size>");
		eventUnsign(LGSession.eventSecret, onSessionSecret);
		// A positive error hides the modal shown in the auth stage and goes to LGSError without
		// attempting loginSocial.
		if (e.m_error > 0)
		{
			app().modalmanager().modalWaitHide(true);
			m_navigator.gotoScene("LGSError");
			return;
		}
		// The key is the event payload taken as a string; a payload of any other type gives null,
		// which is passed on unchanged.
		string key = e.m_data as string;
		eventSign(LGSession.eventOpen, onSessionOpen);
		// No new wait modal is shown here because the one from onAuthVK or onAuthFB is still up.
		if (! app().session().loginSocial(key))
		{
			app().modalmanager().modalWaitHide(false);
			m_navigator.gotoScene("LGSError");
		}
	}
	
	void onAuthVK(LGEvent e)
	{
		logMsg("<size=20><color=red>EVENT onAuthVK " + e.m_data.ToString() + "</color></size>");
		eventUnsign(LGSocial.eventSocialAuthVK, onAuthVK);
		// Stops after unsubscribing when the navigator reports it cannot go back, so no secret
		// request or modal follows; the FB path has no such check.
		if (!m_navigator.canDoBack())
			return;
		eventSign(LGSession.eventSecret, onSessionSecret);
		app().modalmanager().modalWaitShow("wait.SessionOpen");
		// The first argument names the network, "vk" here and "fb" in onAuthFB, and is sent with
		// the token and id from the social module.
		if (! app().session().secretKey("vk", app().social().tokenVK(), app().social().idVK()))
		{
			app().modalmanager().modalWaitHide(false);
			m_navigator.gotoScene("LGSError");
		}
	}

	void onAuthFB(LGEvent e)
	{
		logMsg("<size=20><color=red>EVENT onAuthFB " + e.m_data.ToString() + "</color></size>");
		eventUnsign(LGSocial.eventSocialAuthFB, onAuthFB);
		eventSign(LGSession.eventSecret, onSessionSecret);
		app().modalmanager().modalWaitShow("wait.SessionOpen");
		if (! app().session().secretKey("fb", app().social().tokenFB(), app().social().idFB()))
		{
			app().modalmanager().modalWaitHide(false);
			m_navigator.gotoScene("LGSError");
		}
	}

	public void onRulesButtonPress()
	{
		m_navigator.gotoScene("LGSRules");
	}

	public void onInfoButtonPress()
	{
		m_navigator.gotoScene("LGSHelp");
	}

	public void onAgreeChange(bool agree)
	{
		logonButtonVK.interactable = agree;
		logonButtonFB.interactable = agree;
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
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("enter.titleLogonSocial", "Logon via ...")));
		AgreeToggle.boolValue = false;
		logonButtonVK.interactable = false;
		logonButtonFB.interactable = false;
		aboutText.text = localizable("enter.login_game_about", "Use this way to enter every our app on all your devices.");
		agreeLabel.text = localizable("enter.register_agree", "I agree with the terms");
		rulesButtonLabel.text = localizable("enter.register_rules", "Read rules");
		infoButtonLabel.text = localizable("enter.information", "Information");
		selectText.text = localizable("enter.loginSocialSelect", "Please, select your network:");
    }
}
