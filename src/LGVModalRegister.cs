/*
 * Collects an e-mail and password and registers a new account. Editing either field enables the
 * agree toggle only while both fields hold text, and otherwise disables and clears it. The agree
 * toggle in turn enables the register button when it is set and both fields are filled.
 * Registering hides this dialog, shows the session wait dialog and calls registerGalvira, loading
 * the error scene if that returns false. The rules, help and back buttons swap this dialog for
 * another one by name.
 */
using UnityEngine;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;
using UnityEngine.UI;
using SELSALIO.Modules.Navigator;

// LGVModalRegister

public class LGVModalRegister : LGVModal
{
	[SerializeField] protected Text      TitleLabel = null;

	public Text      LoginPlaceHolder;
	public Text      PasswordPlaceHolder;

	public InputField   Login;
	public InputField   Password;

	public Text      privateLabel;
	public Text      agreeLabel;
	public Text      rulesButtonLabel;
	public Text      registerButtonLabel;
	public Text      infoButtonLabel;

	public LGVToggle    agreeToggle;

	public Text      infoBackLabel;
	public Button    registerButton;

	public void onRulesButtonPress()
	{
		LGApplication.app().modalmanager().modalHide(typeof(LGVModalRegister), true);
		LGApplication.app().modalmanager().modalShow("LGVModalRules", true);
	}//onRulesButtonPress

	public void onInfoButtonPress()
	{
		LGApplication.app().modalmanager().modalHide(typeof(LGVModalRegister), true);
		LGApplication.app().modalmanager().modalShow("LGVModalHelp", true);
	}//onInfoButtonPress

	public void onBackPress()
	{
		LGApplication.app().modalmanager().modalHide(typeof(LGVModalRegister), true);
		LGApplication.app().modalmanager().modalShow("LGVModalEnter", true);
	}//onBackPress

	/// <summary>
	/// The register button's state is recomputed only here, not by the field handlers, so it
	/// reflects the fields as they were when the toggle last changed.
	/// </summary>
	public void onAgreeChange(bool agree)
	{
		// The first else belongs to the inner if, so an unset toggle and empty fields both leave
		// the button disabled.
		if (agree)
			if (Login.text.Length > 0 && Password.text.Length > 0)
			{
				registerButton.interactable = true;
			}
			else {
				registerButton.interactable = false;
			}
		else {
			registerButton.interactable = false;
		}
	}//onAgreeChange

	public void onRegisterButtonPress()
	{
		LGApplication.app().modalmanager().modalHide(typeof(LGVModalRegister), true);

		LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");

		// The third argument is passed as null, and only a false return is handled here.
		if (!LGApplication.app().session().registerGalvira(Login.text, Password.text, null))
		{
			LGApplication.app().modalmanager().modalWaitHide(false);
			LGApplication.app().navigator().gotoScene("LGSError");
		}

	}//onRegisterButtonPress

	protected void checkInputs()
	{
		if (Login.text.Length > 0 && Password.text.Length > 0)
		{
			agreeToggle.interactable = true;
		}
		else
		{
			agreeToggle.interactable = false;
			// Clearing the toggle means the user must agree again once both fields are refilled.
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

	public override void onStart()
	{
		base.onStart();
		TitleLabel.text = localizable("enter.titleHello", "Welcome");
		// The toggle and button start off, so nothing can be submitted until both fields are
		// filled and the terms are accepted.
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
		infoBackLabel.text = localizable("enter.back", "back");
	}
}
