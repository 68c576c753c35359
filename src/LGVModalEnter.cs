/*
 * Shows the entry dialog, which offers guest play, login or registration. onStart reads the saved
 * nick, last, login and password values from userData files and copies them onto the shared
 * LGApplication object. If a login longer than two characters and a non-empty password are stored
 * and session().isGuest() is false, it greets the user by nick and relabels the buttons.
 * onGuestPress then logs in with those stored credentials if they pass the same check, or as a
 * guest otherwise, and shows the session wait dialog. The login and register buttons just swap
 * this dialog for another one by name.
 */
using UnityEngine;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;
using UnityEngine.UI;
using SELSALIO.Modules.Navigator;
using SELSALIO.Common.Events;

// LGVModalEnter

public class LGVModalEnter : LGVModal
{
	[SerializeField] protected Text      TitleLabel;
	[SerializeField] protected Button    guestButton;
	[SerializeField] protected Button    loginButton;
	[SerializeField] protected Button    registerButton;

	[SerializeField] protected Text      guestButtonLabel;
	[SerializeField] protected Text      loginButtonLabel;
	[SerializeField] protected Text      registerButtonLabel;

	/// <summary>
	/// m_login and m_password are set only by onStart when userData/login loads, so without that
	/// file they stay null and onGuestPress falls back to a guest login.
	/// </summary>
	private string m_nick;
	private string m_login;
	private string m_password;

	public void onGuestPress()
	{
		// The dialog is hidden before any check, so it closes even when the press does nothing
		// else.
		LGApplication.app().modalmanager().modalHide(typeof(LGVModalEnter), true);

		// An open guest session is kept, and no new login starts.
		if (LGApplication.app().session().isGuest()) return; // Already logged

		// These are the same thresholds onStart uses: a non-empty password and a login of at least
		// three characters, so "abc" with "x" logs in with the saved account, while "ab" falls
		// back to a guest login.
		if (m_password != null && m_login != null && m_password.Length > 0 && m_login.Length > 2 && !LGApplication.app().session().isGuest())
		{
			LGApplication.app().session().loginGalvira(m_login, m_password);
			LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
		}
		else {
			LGApplication.app().session().loginGuest();
			LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
		}
	}// onGuestPress


	public void onLoginPress()
	{
		LGApplication.app().modalmanager().modalHide(typeof(LGVModalEnter), true);
		LGApplication.app().modalmanager().modalShow("LGVModalLogin", true);
	}// onLoginPress

	public void onRegisterPress()
	{
		LGApplication.app().modalmanager().modalHide(typeof(LGVModalEnter), true);
		LGApplication.app().modalmanager().modalShow("LGVModalRegister", true);
	}// onRegisterPress

	public override void onStart()
	{
		base.onStart();

		SELSALIO.Common.File.LGFileString fileNick = new SELSALIO.Common.File.LGFileString();
		// A file that fails to load leaves its field untouched.
		if (fileNick.load("userData/nick"))
		{
			m_nick = fileNick.contentString();
			LGApplication.app().m_nick = m_nick;
		}

		SELSALIO.Common.File.LGFileString fileLast = new SELSALIO.Common.File.LGFileString();
		if (fileLast.load("userData/last"))
		{
			string last = fileLast.contentString();
			LGApplication.app().m_last = last;
		}

		// Only the login file decides which labels are shown; the password file is read inside
		// this branch, and the greeting also needs session().isGuest() to be false.
		SELSALIO.Common.File.LGFileString file = new SELSALIO.Common.File.LGFileString();
		if (file.load("userData/login"))
		{
			m_login = file.contentString();
			logMsg("onEnter");
			LGApplication.app().m_login = m_login;

			SELSALIO.Common.File.LGFileString filePassword = new SELSALIO.Common.File.LGFileString();
			filePassword.load("userData/password");
			m_password = filePassword.contentString();

			LGApplication.app().m_password = m_password;

			if (m_password.Length > 0 && m_login.Length > 2 && !LGApplication.app().session().isGuest())
			{
				// If the nick file was absent, m_nick is null, which concatenates as empty, so the
				// title ends in a comma and a space.
				TitleLabel.text = localizable("enter.titleHello", "Welcome") + ", " + m_nick;
				// In this case the guest button carries the enter.logonLast caption, matching
				// onGuestPress, which logs in with the saved account under the same condition.
				guestButtonLabel.text = localizable("enter.logonLast", "Guest");
				loginButtonLabel.text = localizable("enter.last_leave", "Login");
				registerButtonLabel.text = localizable("enter.login_register", "Register");
			}
			else {
				TitleLabel.text = localizable("enter.titleHello", "Welcome");
				guestButtonLabel.text = localizable("enter.login_guest", "Guest");
				loginButtonLabel.text = localizable("enter.login_logon", "Login");
				registerButtonLabel.text = localizable("enter.login_register", "Register");
			}
		}
		else {
			TitleLabel.text = localizable("enter.titleHello", "Welcome");
			guestButtonLabel.text = localizable("enter.login_guest", "Guest");
			loginButtonLabel.text = localizable("enter.login_logon", "Login");
			registerButtonLabel.text = localizable("enter.login_register", "Register");

		}
	}//onStart
}
