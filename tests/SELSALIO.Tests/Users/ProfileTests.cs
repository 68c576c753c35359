using UnityEngine.UI;
using Xunit;
using SELSALIO.Models;
using SELSALIO.Modules;

public class ProfileTests
{
	// the own profile from the bar's profile button: a nick another user has is refused with the profile error, a
	// free one is saved; sound and auto-end-turn off and "remember me" off outlive a restart; logging out returns to
	// the entry scene
	[Fact]
	public void ProfileSavesARefusesATakenNickKeepsTheSettingsAndLogsOut()
	{
		string data;
		using (Harness h = new Harness())
		using (new Peer("taken1", "pw", "Taken"))
		using (new Peer("owner1", "pw", "Owner"))
		{
			data = h.data;
			App.logon(h, "owner1", "pw");
			LGVProfile profile = App.profile(h, "Owner");

			App.get<InputField>(profile, "nickInput").text = "Taken";
			profile.onSaveTouch();
			Assert.True(h.runUntil(() => App.top is LGSError));
			Assert.Equal("errors.error11007", App.top.content);
			LGApplication.app().navigator().sceneBack();

			App.get<InputField>(profile, "nickInput").text = "Owner2";
			profile.onSaveTouch();
			Assert.True(h.runUntil(() => LGMUser.lgMe().m_nick == "Owner2"));

			profile.onSoundsChange(false);
			profile.onGameOptionChange(false);
			App.get<LGVToggle>(profile, "rememberToggle").boolValue = false;
			profile.onExitTouch();
			Assert.True(h.runUntil(() => App.top is LGSEnter));
			Assert.False(LGApplication.app().session().isLogon());
		}
		using (Harness h = new Harness())
		{
			System.Environment.SetEnvironmentVariable("SELSALIO_DATA", data);
			Assert.True(h.runUntil(() => LGApplication.app()?.navigator()?.LastSceneInStack() is LGSEnter));
			Assert.False(((LGSEnter)App.top).lastButton.gameObject.activeSelf);
			App.logon(h, "owner1", "pw");
			LGVProfile profile = App.profile(h, "Owner2");
			Assert.False(App.get<LGVToggle>(profile, "soundToggle").boolValue);
			Assert.False(App.get<LGVToggle>(profile, "gameOptionToggle").boolValue);
		}
	}
}
