using System;
using System.Linq;
using SELSALIO.Models;
using SELSALIO.Modules;
using Xunit;

// The ways to log on, from the entry scene and the modals, through the session and the server stand-in.
public class LogonTests
{
	static LGApplication app() { return LGApplication.app(); }

	// logs out as the profile does; the session's close returns to the entry scene
	static void logout(Harness h)
	{
		app().session().logout();
		h.until<LGSEnter>();
	}

	// register through the entry scene's enter modal, and a taken login is refused with the error's text,
	// the wait overlay gone and back free; the login modal maps a wrong password to the error scene and logs on
	// with the right one; the logon scene leaves a too-short login be, maps a wrong password to the error scene
	// with its text and logs on with the right one
	[Fact]
	public void RegisterAndLogOnWithLoginAndPassword()
	{
		using (Harness h = new Harness())
		{
			string login = "logon" + DateTime.Now.Ticks + "@mail.example";
			for (int i = 0; i < 2; i++)
			{
				h.until<LGSEnter>().onEnterButtonPress();
				h.modal<LGVModalEnter>().onRegisterPress();
				LGVModalRegister register = h.modal<LGVModalRegister>();
				register.Login.text = login;
				register.Password.text = "secret";
				register.onLoginValueChange(login);
				register.onAgreeChange(true);
				Assert.True(register.registerButton.interactable);
				register.onRegisterButtonPress();
				if (i == 0)
				{
					h.until<LGSLobby>();
					Assert.Equal(login, LGMUser.lgMe().m_login);
					logout(h);
				}
			}
			Assert.Equal("errors.error11002", h.until<LGSError>().errorText.text);
			Assert.False(app().modalmanager().isModalWaitShow());
			Assert.False(app().isBackButtonLock());
			Screens.navigator().sceneBack();

			foreach (string password in new[] { "wrong", "secret" })
			{
				h.until<LGSEnter>().onEnterButtonPress();
				h.modal<LGVModalEnter>().onLoginPress();
				LGVModalLogin modal = h.modal<LGVModalLogin>();
				modal.login.text = login;
				modal.password.text = password;
				modal.onLogonButtonPress();
				if (password == "wrong")
				{
					Assert.Equal("errors.error11002", h.until<LGSError>().errorText.text);
					Screens.navigator().sceneBack();
				}
			}
			h.until<LGSLobby>();
			logout(h);

			Screens.navigator().gotoScene("LGSLogon");
			LGSLogon scene = h.until<LGSLogon>();
			scene.login.text = "abc";
			scene.password.text = "secret";
			scene.onLogonButtonPress();
			h.wait(0.5);
			Assert.Same(scene, Screens.top());
			Assert.NotEqual("abc", app().m_login);

			scene.login.text = login;
			scene.password.text = "wrong";
			scene.onLogonButtonPress();
			Assert.Equal("errors.error11002", h.until<LGSError>().errorText.text);
			Screens.navigator().sceneBack();
			Assert.Same(scene, h.until<LGSLogon>());
			scene.password.text = "secret";
			scene.onLogonButtonPress();
			h.until<LGSLobby>();
			Assert.True(app().session().isLogon());
		}
	}

	// a guest through the enter modal (no account stored yet), then the quick logon of this device, which the
	// terms switch lets through
	[Fact]
	public void GuestAndQuickLogon()
	{
		using (Harness h = new Harness())
		{
			h.until<LGSEnter>().onEnterButtonPress();
			h.modal<LGVModalEnter>().onGuestPress();
			h.until<LGSLobby>();
			Assert.True(app().session().isGuest());
			logout(h);

			h.until<LGSEnter>().onQuickButtonPress();
			LGSLogonQuick quick = h.until<LGSLogonQuick>();
			Assert.False(quick.logonButton.interactable);
			quick.onAgreeChange(true);
			Assert.True(quick.logonButton.interactable);
			quick.onLogonButtonPress();
			h.until<LGSLobby>();
			Assert.True(app().session().isLogon());
			Assert.False(app().session().isGuest());
		}
	}

	// VK, then Facebook: the network's sign-in, the secret key for its token, the social logon; the platform
	// account from the entry button (Google Play on this platform; the Game Center scene is the same code)
	[Fact]
	public void SocialAndPlatformLogon()
	{
		using (Harness h = new Harness())
		{
			h.until<LGSEnter>().onSocialButtonPress();
			LGSLogonSocial social = h.until<LGSLogonSocial>();
			social.onAgreeChange(true);
			social.onLogonButtonVKPress();
			h.until<LGSLobby>();
			int vk = app().session().id();
			logout(h);

			h.until<LGSEnter>().onSocialButtonPress();
			social = h.until<LGSLogonSocial>();
			social.onAgreeChange(true);
			social.onLogonButtonFBPress();
			h.until<LGSLobby>();
			int fb = app().session().id();
			logout(h);

			h.until<LGSEnter>().onGameButtonPress();
			LGSLogonGooglePlay play = h.until<LGSLogonGooglePlay>();
			play.onAgreeChange(true);
			play.onLogonButtonPress();
			h.until<LGSLobby>();
			Assert.Equal(3, new[] { vk, fb, app().session().id() }.Distinct().Count(id => id > 0));
		}
	}

	// the test build (version 1.00 of the durak project, whose release is 3.03) is told to update
	[Fact]
	public void AnOldVersionIsToldToUpdate()
	{
		using (Harness h = new Harness("test"))
		{
			h.until<LGSEnter>().onQuickButtonPress();
			LGSLogonQuick quick = h.until<LGSLogonQuick>();
			quick.onAgreeChange(true);
			quick.onLogonButtonPress();
			h.until<LGSUpdate>();
			Assert.False(app().session().isLogon());
		}
	}
}
