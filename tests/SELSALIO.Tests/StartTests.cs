using Xunit;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;

public class StartTests
{
	// the start's objects bring the application up: splash, the session config from the server stand-in, then the
	// entry scene on top of the splash
	[Fact]
	public void StartShowsTheSplashThenTheEntrySceneOnceTheSessionConfigArrived()
	{
		using (Harness h = new Harness())
		{
			Assert.True(h.runUntil(() => LGApplication.app()?.navigator()?.LastSceneInStack() is LGSEnter));
			LGVNavigator navigator = LGApplication.app().navigator();
			Assert.Equal(2, navigator.sceneCount());
			Assert.True(LGApplication.app().session().isConfig());
		}
	}
}
