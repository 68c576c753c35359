/*
 * Fades a full-screen splash and four border images to transparent, then moves to the "LGSEnter"
 * scene once two readiness flags are both set. The flag sca means session configuration is done,
 * and gca means game-center authentication is done or was never running. Each flag has its own
 * handler, and the handler that sets the second flag unsubscribes every event and navigates. The
 * game-center check runs only once, after the fade has finished.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Common;
using SELSALIO.Common.Events;	

public class LGSAppLoad : LGVSceneBase
{
	public Image Top;

	public Image Bottom;

	public Image Left;

	public Image Right;

	public Image BG;

	private AspectRatioFitter aspectRatioFitter;

	protected bool gca;

	protected bool sca;

	protected bool m_sceneNotFinished = true;

	private Color TopBottomAlphaStart;

	private Color SplashAlphaStart;

	private Color TopBottomAlphaEnd;

	private Color SplashAlphaEnd;

	private float SceneTime;

	public void nextwindow()
	{
		m_navigator.gotoScene("LGSEnter");
	}

	protected override void OnLGSceneAwake()
	{
		base.OnLGSceneAwake();
		// End colours copy the start colours with alpha set to zero, so the fade changes only
		// transparency.
		TopBottomAlphaStart = Top.color;
		TopBottomAlphaEnd = Top.color;
		TopBottomAlphaEnd.a = 0f;
		SplashAlphaStart = BG.color;
		SplashAlphaEnd = BG.color;
		SplashAlphaEnd.a = 0f;
	}

	protected void onSessionConfig(LGEvent e)
	{
		sca = true;
		if (gca)
		{
			eventUnsignAll();
			nextwindow();
		}
	}

	protected void onGameCenterAuth(LGEvent e)
	{
		gca = true;
		if (sca)
		{
			eventUnsignAll();
			nextwindow();
		}
	}

	protected override void OnLGSceneShowBegin()
	{
		base.OnLGSceneShowBegin();
	}

	protected override void OnLGSceneShowEnd()
	{
		base.OnLGSceneShowEnd();
		// Covers configuration that finished before this subscription was made.
		if (LGApplication.app().session().isConfig())
		{
			sca = true;
		}
		eventSign(LGSession.eventConfig, onSessionConfig);
	}

	protected override void LGScUpdate()
	{
		base.LGScUpdate();
		// Each frame adds at most 0.016, so the fade takes at least about 63 frames to reach t =
		// 1, however long a frame is; Color.Lerp clamps t at 1.
		SceneTime += Mathf.Min(Time.deltaTime, 0.016f);
		BG.color = Color.Lerp(SplashAlphaStart, SplashAlphaEnd, SceneTime);
		Top.color = Color.Lerp(TopBottomAlphaStart, TopBottomAlphaEnd, SceneTime);
		Bottom.color = Top.color;
		Left.color = Top.color;
		Right.color = Top.color;
		// Runs once: the fade must be nearly done (alpha below 0.02, reached when SceneTime is
		// about 0.98 from an opaque start) and the scene must not have finished yet.
		if (!(BG.color.a < 0.02) || !m_sceneNotFinished)
		{
			return;
		}
		m_sceneNotFinished = false;
		logMsg("<color=green>Enter " + GetType().ToString() + "</color>");
		// If authentication is still running, wait for its event; otherwise treat it as done at
		// once.
		if (LGApplication.app().gameCenter().isAuthProcessing())
		{
			logMsg("<color=#560056> LGSAppLoad GameCenter processing </color>");
			eventSign(LGGameCenter.eventGameCenterAuth, onGameCenterAuth);
			return;
		}
		logMsg("<color=#560056> LGSAppLoad GameCenter NO processing </color>");
		gca = true;
		if (sca)
		{
			eventUnsignAll();
			nextwindow();
		}
	}
}
