using SELSALIO.Modules;
using UnityEngine;
using Xunit;

// The screens the navigator itself shows, and leaving the app, from the entry scene.
public class SystemScenesTests
{
	// a scene the code names but the build lacks and the asset list does not offer is reported "not available";
	// back returns from it, back on the entry scene asks to exit; "no" stays, "yes" quits
	[Fact]
	public void MissingSceneIsNotAvailableAndBackLeadsToTheExitDialog()
	{
		using (Harness h = new Harness())
		{
			h.until<LGSEnter>();
			Screens.navigator().gotoScene("LGSChat");
			Assert.Equal("Not available now", h.until<LGSNotAvailable>().errorText.text);

			Input.PressKey(KeyCode.Escape);
			h.until<LGSEnter>();
			h.wait(0.6);
			Input.PressKey(KeyCode.Escape);
			h.modal<LGVModalExit>().onNoPress();
			Assert.True(h.runUntil(() => Screens.modals().modalCount() == 0));
			h.wait(0.6);
			Input.PressKey(KeyCode.Escape);
			h.modal<LGVModalExit>().onYesPress();
			Assert.True(PlayerLoop.quitRequested);
			Assert.IsType<LGSEnter>(Screens.top());
		}
	}

	// the navigator's jumps: a pop to the scene on top keeps it; the session's location of the lobby, with a scene
	// above the lobby, brings the lobby back into view
	[Fact]
	public void PopToTheTopSceneAndLocationOfTheLobbyBelow()
	{
		using (Harness h = new Harness())
		{
			LGSEnter enter = h.until<LGSEnter>();
			Screens.navigator().scenePopTo(new[] { "LGSEnter" });
			Assert.Same(enter, h.until<LGSEnter>());
			Assert.True(h.runUntil(() => LGApplication.app().session().isConfig()));
			LGApplication.app().session().loginGuest();
			LGSLobby lobby = h.until<LGSLobby>();
			Screens.navigator().gotoScene("LGSRules");
			h.until<LGSRules>();
			Screens.navigator().location("/lobby");
			Assert.Same(lobby, h.until<LGSLobby>());
			Assert.True(lobby.gameObject.activeInHierarchy);
		}
	}
}
