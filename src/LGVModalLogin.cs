/*
 * Takes a login and password and opens a session with them. The logon button stays disabled until
 * both fields hold text, and this is rechecked on every edit; ending the edit of either field
 * while both are filled submits at once. Submitting stores the values on LGApplication, hides this
 * dialog, shows the session wait dialog and calls loginGalvira, and if that call returns false the
 * wait dialog is hidden and the error scene loads. The other buttons replace this dialog with the
 * remind, help, enter or register dialog.
 */
using UnityEngine;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;
using UnityEngine.UI;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Common.Events;

// LGVModalLogin

public class LGVModalLogin : LGVModal
{
	[SerializeField] protected Text      TitleLabel;

	public InputField login;
	public Text      loginPlaceHolder;
	public InputField password;
	public Text      passwordPlaceHolder;
	public Text      logonButtonLabel;
	public Text      remindButtonLabel;
	public Text      infoButtonLabel;
	public Text      infoBackLabel;

	public Button    logonButton;

	public void onLogonButtonPress()
	{
		string l = login.text;
		string p = password.text;

		logMsg("onLogonTouch");

		// This is stricter than ValidateLoginPassword: the login needs at least four characters,
		// so a three-character login enables the button, but pressing it does nothing and the
		// dialog stays open.
		if (l.Length > 3 && p.Length > 0)
		{
			LGApplication.app().m_login = l;
			LGApplication.app().m_password = p;
			LGApplication.app().modalmanager().modalHide(typeof(LGVModalLogin), true);

			LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
			// Only a false return is handled here; after a true return this method leaves the wait
			// dialog showing.
			if (!LGApplication.app().session().loginGalvira(l, p))
			{
				LGApplication.app().modalmanager().modalWaitHide(false);
				LGApplication.app().navigator().gotoScene("LGSError");
			}

		}
	}//onLogonButtonPress

	public void onRemindButtonPress()
	{
		LGApplication.app().modalmanager().modalHide(typeof(LGVModalLogin), true);
		LGApplication.app().modalmanager().modalShow("LGVModalRemind", true);
	}//onRemindButtonPress

	public void onInfoButtonPress()
	{
		LGApplication.app().modalmanager().modalHide(typeof(LGVModalLogin), true);
		LGApplication.app().modalmanager().modalShow("LGVModalHelp", true);
	}//onInfoButtonPress

	public void onBackPress()
	{
		LGApplication.app().modalmanager().modalHide(typeof(LGVModalLogin), true);
		LGApplication.app().modalmanager().modalShow("LGVModalEnter", true);
	}// onBackPress

	public void onRegisterPress()
	{
		LGApplication.app().modalmanager().modalHide(typeof(LGVModalLogin), true);
		LGApplication.app().modalmanager().modalShow("LGVModalRegister", true);
	}// onRegisterPress

	protected bool ValidateLoginPassword()
	{
		if (login.text.Length > 0 && password.text.Length > 0)
		{
			logonButton.interactable = true;
			return true;
		}

		logonButton.interactable = false;
		return false;
	}//ValidateLoginPassword

	public void onLoginValueChange(string s)
	{
		ValidateLoginPassword();
	}

	public void onLoginEndEdit(string s)
	{
		// Unity's InputField end-edit also fires when a field loses focus, so leaving either field
		// while both hold text submits the form.
		if (ValidateLoginPassword())
		{
			onLogonButtonPress();
		}
	}

	public void onPasswordValueChange(string s)
	{
		ValidateLoginPassword();
	}

	public void onPasswordEndEdit(string s)
	{
		if (ValidateLoginPassword())
		{
			onLogonButtonPress();
		}
	}

	public override void onStart()
	{
		base.onStart();
		TitleLabel.text = localizable("enter.titleHello", "Welcome");

		// The button starts disabled because no value-change handler has run yet to enable it.
		logonButton.interactable = false;

		loginPlaceHolder.text = localizable("enter.login_login", "e-mail or login");
		passwordPlaceHolder.text = localizable("enter.login_pass", "password");
		logonButtonLabel.text = localizable("enter.login_logon", "Login");
		remindButtonLabel.text = localizable("enter.login_remind", "Remind password");
		infoButtonLabel.text = localizable("enter.information", "Information");
		infoBackLabel.text = localizable("enter.back", "back");
	}//onStart
}
