/*
 * Terms-gated logon screen whose button press calls session().loginGamecenter with app().vendor()
 * and app().gcId(). It uses the same call and localized texts as LGSLogonGameCenter, except that
 * neither handler writes to the log. Accepting the terms through the toggle enables the button. A
 * press subscribes to eventOpen and shows a wait modal, and onSessionOpen later unsubscribes,
 * hides the modal and turns failure codes into scene changes.
 */
using System.CodeDom;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Models;

public class LGSLogonGooglePlay : LGVSceneBase {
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
		// Removed at once so one logon attempt is answered by one call of this handler.
		eventUnsign(LGSession.eventOpen, onSessionOpen);
		app().modalmanager().modalWaitHide(true);
		// User logon and connection errors both open LGSError with errors.error11002, version
		// errors open LGSUpdate, and other positive codes open LGSError without a key; a zero or
		// negative code causes no navigation here.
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
		eventSign(LGSession.eventOpen, onSessionOpen);
		app().modalmanager().modalWaitShow("wait.SessionOpen");
		// When the call returns false, the modal opened just above is hidden at once and LGSError
		// is shown.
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
		// Reset together so the button stays disabled until onAgreeChange receives true from the
		// toggle.
		AgreeToggle.boolValue = false;
		logonButton.interactable = false;
		aboutText.text = localizable("enter.login_game_about", "Use this way to enter every our app on all your devices.");
		agreeLabel.text = localizable("enter.register_agree", "I agree with the terms");
		rulesButtonLabel.text = localizable("enter.register_rules", "Read rules");
		logonButtonLabel.text = localizable("enter.register_enter", "Enter");
		infoButtonLabel.text = localizable("enter.information", "Information");
    }
}
