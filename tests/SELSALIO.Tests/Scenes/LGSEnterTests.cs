using System;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using Xunit;

// The entry scene's ways in, through the start, the session and the server stand-in.
public class LGSEnterTests
{
	static LGVNavigator navigator() { return Screens.navigator(); }

	static LGVSceneBase top() { return Screens.top(); }

	// a new account registered from the entry scene, on to the lobby: its login
	public static string register(Harness h, string name)
	{
		h.until<LGSEnter>().onRegisterButtonPress();
		LGSRegister register = h.until<LGSRegister>();
		register.Login.text = name + DateTime.Now.Ticks + "@mail.example";
		register.Password.text = "secret";
		register.onRegisterButtonPress();
		h.until<LGSLobby>();
		return register.Login.text;
	}

	// each button opens its logon scene; with no stored account the last-account way stays shut
	[Fact]
	public void EntryButtonsOpenTheLogonScenes()
	{
		using (Harness h = new Harness())
		{
			LGSEnter enter = h.until<LGSEnter>();
			Assert.False(enter.lastButton.gameObject.activeSelf);
			(Action press, Type scene)[] ways = {
				(enter.onQuickButtonPress, typeof(LGSLogonQuick)),
				(enter.onLogonButtonPress, typeof(LGSLogon)),
				(enter.onSocialButtonPress, typeof(LGSLogonSocial)),
				(enter.onGameButtonPress, typeof(LGSLogonGooglePlay)),
				(enter.onRegisterButtonPress, typeof(LGSRegister)),
			};
			foreach ((Action press, Type scene) in ways)
			{
				press();
				Assert.True(h.runUntil(() => top().GetType() == scene && navigator().noAnimPlaying), scene.Name);
				navigator().sceneBack();
				h.until<LGSEnter>();
			}
			enter.onLastButtonPress();
			h.runUntil(() => false, 0.5);
			Assert.Same(enter, top());
		}
	}

	// register and the session moves on to the lobby; after logout the entry offers the stored account, which
	// logs on again
	[Fact]
	public void AfterRegisterAndLogoutTheLastAccountLogsOnAgain()
	{
		using (Harness h = new Harness())
		{
			string login = register(h, "enter");

			LGApplication.app().m_login = null;
			LGApplication.app().session().logout();
			LGSEnter enter = h.until<LGSEnter>();
			Assert.True(enter.lastButton.gameObject.activeSelf);

			enter.onLastButtonPress();
			h.until<LGSLogonLast>().onLogonButtonPress();
			h.until<LGSLobby>();
			Assert.True(LGApplication.app().session().isLogon());
			Assert.Equal(login, LGApplication.app().m_login);
		}
	}
}
