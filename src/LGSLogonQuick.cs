/*
 * Quick logon screen that signs in with only app().vendor() once the terms toggle is on. Creation
 * disables the button and clears the toggle before setting the texts. A press subscribes to
 * eventOpen, shows a wait modal and calls loginQuick, and onSessionOpen then unsubscribes, hides
 * the modal and routes failure codes. Unlike the other logon screens shown, it also calls
 * eventUnsignAll when the scene starts hiding.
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

public class LGSLogonQuick : LGVSceneBase {
    // ASSETS
	public Text aboutText;
	public Text logonButtonLabel;
	public Text rulesButtonLabel;
	public Text infoButtonLabel;
	public Text agreeLabel;
	public LGVToggle AgreeToggle;
	public Button logonButton;

    // LOGIC
	protected override void OnLGSceneCreate()
	{
		base.OnLGSceneCreate();
		// Button off and toggle cleared first, so the screen opens with the terms unaccepted.
		logonButton.interactable = false;
		AgreeToggle.boolValue = false;
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideBankButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideAwardButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideGiftButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideMessageButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("enter.titleLogonQuick", "Quick logon")));

		aboutText.text = localizable("enter.login_quick_about", "Use this way to enter every our app on only this device.");
		agreeLabel.text = localizable("enter.register_agree", "I agree with the terms");
		rulesButtonLabel.text = localizable("enter.register_rules", "Read rules");
		logonButtonLabel.text = localizable("enter.register_enter", "Enter");
		infoButtonLabel.text = localizable("enter.information", "Information");
	}

	protected override void OnLGSceneShowBegin()
	{
		base.OnLGSceneShowBegin();
	}

	protected override void OnLGSceneHideBegin() 
	{ 
		base.OnLGSceneHideBegin(); 
		// Run after the base hook, so subscriptions made on this scene, including a pending
		// eventOpen one, are dropped as it hides.
		eventUnsignAll();
	}

	public void onAgreeChange(bool agree)
	{
		logonButton.interactable = agree;
	}

	void onSessionOpen(LGEvent e) 
	{
		logMsg("<size=20><color=red>EVENT onSessionOpen " + e.m_data.ToString() + "</color></size>");
		eventUnsign(LGSession.eventOpen, onSessionOpen);
		app().modalmanager().modalWaitHide(true);
		// User logon and connection both lead to LGSError with errors.error11002, version leads to
		// LGSUpdate, and any other positive code leads to LGSError; zero or below causes no
		// navigation.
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
		eventSign(LGSession.eventOpen, onSessionOpen);
		app().modalmanager().modalWaitShow("wait.SessionOpen");
		// Only the vendor value is sent. A false return hides the modal and shows LGSError without
		// waiting for eventOpen.
		if (! app().session().loginQuick(app().vendor()))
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
}
