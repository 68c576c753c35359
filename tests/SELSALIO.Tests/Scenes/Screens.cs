// Test helper: what the user sees, the scene on top of the navigator and the modals over it, waited for frame by frame.
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;
using SELSALIO.Modules.Navigator;
using Xunit;

public static class Screens
{
	public static LGVNavigator navigator() { return LGApplication.app().navigator(); }

	public static LGVModalManager modals() { return LGApplication.app().modalmanager(); }

	public static LGVSceneBase top() { return navigator().LastSceneInStack(); }

	// runs frames until the scene on top is a T with no animation left, and returns it
	public static T until<T>(this Harness h, double seconds = 15) where T : LGVSceneBase
	{
		Assert.True(h.runUntil(() => LGApplication.app()?.navigator() != null && top() is T && navigator().noAnimPlaying, seconds),
			"no " + typeof(T).Name + " on top but " + top()?.GetType().Name);
		return (T)top();
	}

	public static LGVModal lastModal() { return modals().modal(modals().modalCount() - 1); }

	// runs frames until the last modal shown is a T, and a few more for its Start, and returns it
	public static T modal<T>(this Harness h) where T : LGVModal
	{
		Assert.True(h.runUntil(() => lastModal() is T), "no " + typeof(T).Name + " shown");
		h.wait(0.1);
		return (T)lastModal();
	}

	// runs frames for that long (for what must not happen, and for timers)
	public static void wait(this Harness h, double seconds)
	{
		h.runUntil(() => false, seconds);
	}
}
