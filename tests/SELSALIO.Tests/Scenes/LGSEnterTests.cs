using System;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using Xunit;

// The entry scene's ways in, through the start, the session and the server stand-in.
public class LGSEnterTests
{
	static LGVNavigator navigator() { return LGApplication.app().navigator(); }

	static LGVSceneBase top() { return navigator().LastSceneInStack(); }

	// runs frames until the scene on top is a T with no animation left, and returns it
	static T until<T>(Harness h) where T : LGVSceneBase
	{
		Assert.True(h.runUntil(() => LGApplication.app()?.navigator() != null && top() is T && navigator().noAnimPlaying), "no " + typeof(T).Name + " on top");
		return (T)top();
	}

	// each button opens its logon scene; with no stored account the last-account way stays shut
	[Fact]
	public void EntryButtonsOpenTheLogonScenes()
	{
		using (Harness h = new Harness())
		{
			LGSEnter enter = until<LGSEnter>(h);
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
				until<LGSEnter>(h);
			}
			enter.onLastButtonPress();
			h.runUntil(() => false, 0.5);
			Assert.Same(enter, top());
		}
	}

	// register (J15) and the session moves on to the lobby; after logout the entry offers the stored account, which
	// logs on again (J11)
	[Fact]
	public void AfterRegisterAndLogoutTheLastAccountLogsOnAgain()
	{
		using (Harness h = new Harness())
		{
			until<LGSEnter>(h).onRegisterButtonPress();
			LGSRegister register = until<LGSRegister>(h);
			register.Login.text = "enter" + DateTime.Now.Ticks + "@mail.example";
			register.Password.text = "secret";
			register.onRegisterButtonPress();
			until<LGSLobby>(h);

			LGApplication.app().m_login = null;
			LGApplication.app().session().logout();
			LGSEnter enter = until<LGSEnter>(h);
			Assert.True(enter.lastButton.gameObject.activeSelf);

			enter.onLastButtonPress();
			until<LGSLogonLast>(h).onLogonButtonPress();
			until<LGSLobby>(h);
			Assert.True(LGApplication.app().session().isLogon());
			Assert.Equal(register.Login.text, LGApplication.app().m_login);
		}
	}
}
