/*
 * Drives the registration screen. On creation it hides six navigation-bar buttons, sets the
 * caption and localized texts, and starts with the agree toggle and the register button disabled.
 * Every edit to either input field runs checkInputs, which unlocks the agree toggle only while
 * both fields have text, and the toggle in turn unlocks the register button. Pressing register
 * subscribes onSessionOpen, shows a wait modal and asks the session to register, and the reply's
 * error code picks the next scene.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Modules;
using SELSALIO.Common;
using SELSALIO.Common.Events;


public class LGSRegister : LGVSceneBase
{

	public Text LoginPlaceHolder;
	public Text PasswordPlaceHolder;
	public InputField Login;
	public InputField Password;
	public Text privateLabel;
	public Text agreeLabel;
	public Text rulesButtonLabel;
	public Text registerButtonLabel;
	public Text infoButtonLabel;
	public LGVToggle agreeToggle;
	public Button registerButton;

    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideBankButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideAwardButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideGiftButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideMessageButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("enter.titleRegister","Register CalleRio")));
		
		agreeToggle.boolValue = false;
		agreeToggle.interactable = false;
		registerButton.interactable = false;
		
		LoginPlaceHolder.text = localizable("enter.register_login", "e-mail");
		PasswordPlaceHolder.text = localizable("enter.register_pass", "password");
		privateLabel.text = localizable("enter.register_private", "Your e-mail will be kept private");
		agreeLabel.text = localizable("enter.register_agree", "I agree with the terms");
		rulesButtonLabel.text = localizable("enter.register_rules", "Read rules");
		registerButtonLabel.text = localizable("enter.register_register", "Register");
		infoButtonLabel.text = localizable("enter.information", "Information");
    }
    
	public void onRulesButtonPress()
	{
		m_navigator.gotoScene("LGSRules");
	}
	
	public void onInfoButtonPress()
	{
		m_navigator.gotoScene("LGSHelp");
	}
	
	/// <summary>
	/// The register button is enabled only when the toggle is on and both fields are non-empty;
	/// ticking the toggle with an empty password leaves it disabled.
	/// </summary>
	public void onAgreeChange(bool agree)
	{
		if (agree == true && Login.text.Length > 0 && Password.text.Length>0)
		{
			registerButton.interactable =true;
		}
		else
		{
			registerButton.interactable =false;
		}
	}

	/// <summary>
	/// Handles the reply to a registration request. It unsubscribes itself first so a later open
	/// event does not call it again, then hides the wait modal. The specific session errors are
	/// tested before the general positive-code check so each one reaches its own scene; a code of
	/// zero or below leaves the scene as it is.
	/// </summary>
	void onSessionOpen(LGEvent e)
	{
		eventUnsign(LGSession.eventOpen, onSessionOpen);
		LGApplication.app().modalmanager().modalWaitHide(true);
		
		if (e.m_error == SELSALIO.Models.LGMError.errorSessionUserLogon)
		{
			m_navigator.gotoScene("LGSError", "errors.error11002");
			return;
		}
		
		if (e.m_error == SELSALIO.Models.LGMError.errorSessionEmergency)
		{
			m_navigator.gotoScene("LGSError");
			return;
		}
		
		if (e.m_error == SELSALIO.Models.LGMError.errorSessionVersion)
		{
			m_navigator.gotoScene("LGSUpdate");
			return;
		}
		
		if (e.m_error == SELSALIO.Models.LGMError.errorSessionConnection)
		{
			m_navigator.gotoScene("LGSError", "errors.error11002");
			return;
		}
		
		// для ошибок со стороны сервера
		if (e.m_error > 0)
		{
			m_navigator.gotoScene("LGSError");
			return;
		}
	}

	public void onRegisterButtonPress()
	{
		// Subscribing comes before the register call so the handler is in place for the reply; if
		// the session refuses the request outright, the wait modal is hidden and the error scene
		// opens.
		eventSign(LGSession.eventOpen, onSessionOpen);
		LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
		
		if (!LGApplication.app().session().registerGalvira(Login.text, Password.text, null))
		{
			LGApplication.app().modalmanager().modalWaitHide(false);
			m_navigator.gotoScene("LGSError");
			return;
		}
	}
	/// <summary>
	/// Clearing either field both locks the agree toggle and turns it off, so agreement has to be
	/// given again once both fields are filled.
	/// </summary>
	protected void checkInputs()
	{
		if (Login.text.Length > 0 && Password.text.Length > 0)
		{
			agreeToggle.interactable =true;
		}
		else
		{
			agreeToggle.interactable =false;
			agreeToggle.boolValue = false;
		}
	}
	
	public void onLoginValueChange(string Value)
	{
		checkInputs();
	}
	
	public void onLoginEndEdit(string Value)
	{
		checkInputs();
	}
	
	public void onPasswordValueChange(string Value)
	{
		checkInputs();
	}
	
	public void onPasswordEndEdit(string Value)
	{
		checkInputs();
	}
	
}
