using System;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using Xunit;

// J1 to the entry scene and the ways in from it, through the start, the session and the server stand-in.
public class LGSEnterTests
{
	static LGVNavigator navigator() { return LGApplication.app().navigator(); }

	static LGVSceneBase top() { return navigator().LastSceneInStack(); }

	// runs frames until the scene on top is a T with no animation left, and returns it
	static T until<T>(Harness h) where T : LGVSceneBase
	{
		Assert.True(h.runUntil(() => LGApplication.app() != null && navigator() != null && top() is T && navigator().noAnimPlaying), "no " + typeof(T).Name + " on top");
		return (T)top();
	}

	// the splash goes to the entry; its buttons open the logon scenes, the last account only once one is stored:
	// register (J15), the session moves on to the lobby, and after logout the entry offers that account
	[Fact]
	public void SplashGoesToEntryWhoseButtonsOpenTheLogonScenes()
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

			enter.onRegisterButtonPress();
			LGSRegister register = until<LGSRegister>(h);
			register.Login.text = "enter" + DateTime.Now.Ticks + "@mail.example";
			register.Password.text = "secret";
			register.onRegisterButtonPress();
			until<LGSLobby>(h);

			LGApplication.app().m_login = null;
			LGApplication.app().session().logout();
			Assert.Same(enter, until<LGSEnter>(h));
			Assert.True(enter.lastButton.gameObject.activeSelf);
			Assert.Equal(register.Login.text, LGApplication.app().m_login);
		}
	}
}
