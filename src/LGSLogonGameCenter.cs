/*
 * Logon screen that signs in with app().vendor() and app().gcId() once the user accepts the terms.
 * The agreement toggle alone enables the logon button. A press subscribes to the session's open
 * event, shows a wait modal and calls loginGamecenter. The outcome comes back in onSessionOpen,
 * which unsubscribes, hides the modal and routes failure codes to the error or update scenes.
 */
using System.CodeDom;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Models;

public class LGSLogonGameCenter : LGVSceneBase {
    // ASSETS
	public Text aboutText;
	public Text logonButtonLabel;
	public Text rulesButtonLabel;
	public Text infoButtonLabel;
	public Text agreeLabel;
	public LGVToggle AgreeToggle;
	public Button logonButton;

    // LOGIC
	void onSessionOpen(LGEvent e)
	{
		logMsg("<size=20><color=red>EVENT onSessionOpen " + e.m_data.ToString() + "</color></size>");
		eventUnsign(LGSession.eventOpen, onSessionOpen);
		app().modalmanager().modalWaitHide(true);
		// Codes map as on the name-and-password screen: user logon and connection go to LGSError
		// with errors.error11002, version to LGSUpdate, and any other positive code to LGSError;
		// zero or below leaves navigation alone.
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
		logMsg("onEnterTouch");
		// Subscribed before calling the session so the handler is registered before the result can
		// be reported.
		eventSign(LGSession.eventOpen, onSessionOpen);
		app().modalmanager().modalWaitShow("wait.SessionOpen");
		// A false return is handled at once: the modal is hidden and the error scene shown instead
		// of waiting for the event.
		if (! app().session().loginGamecenter(app().vendor(), app().gcId()))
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
		// The toggle value is the only condition for enabling logon in this scene.
		logonButton.interactable = agree;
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
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("enter.titleLogonGame", "Logon via Game Center")));
		// Both are reset on creation so each new scene starts with the terms unaccepted and the
		// button off, whatever state the prefab held.
		AgreeToggle.boolValue = false;
		logonButton.interactable = false;
		aboutText.text = localizable("enter.login_game_about", "Use this way to enter every our app on all your devices.");
		agreeLabel.text = localizable("enter.register_agree", "I agree with the terms");
		rulesButtonLabel.text = localizable("enter.register_rules", "Read rules");
		logonButtonLabel.text = localizable("enter.register_enter", "Enter");
		infoButtonLabel.text = localizable("enter.information", "Information");
    }
}
