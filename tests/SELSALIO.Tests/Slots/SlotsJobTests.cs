using System;
using System.Reflection;
using SELSALIO.Common;
using SELSALIO.Game.Slots;
using SELSALIO.Modules;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// the slot machine from the slot lobby through the game scene and the casino adapter, against the server stand-in.
public class SlotsJobTests
{
	Harness h;

	[Fact]
	public void spinGambleBonusAndABetAboveTheBalance()
	{
		using (h = new Harness("bogatyrs"))
		{
			Assert.True(h.runUntil(() => LGApplication.app()?.navigator()?.LastSceneInStack() is LGSEnter, 20));
			((LGSEnter)LGApplication.app().navigator().LastSceneInStack()).onQuickButtonPress();
			Assert.True(h.runUntil(() => LGApplication.app().navigator().LastSceneInStack() is LGSLogonQuick, 5));
			((LGSLogonQuick)LGApplication.app().navigator().LastSceneInStack()).onLogonButtonPress();
			Assert.True(h.runUntil(() => LGApplication.app().navigator().LastSceneInStack() is LGSLobbySlot, 15));
			// the bogatyrs tile
			typeof(LGSLobbySlot).GetMethod("onNardidPress", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(LGApplication.app().navigator().LastSceneInStack(), new object[] { null });
			Assert.True(h.runUntil(() => game.model() != null && game.model().isActionBet() && enabled(game.controls().m_btnSpin), 20));
			Assert.Equal(100000, LGApplication.app().session().balance());

			// a coin of 10 on 3 lines bets 30; the reels stop with three bogatyrs on line 1: 20 a coin
			SlotControls controls = game.controls();
			controls.m_tBets[1].GetComponent<Toggle>().isOn = true;
			controls.m_tLines[1].GetComponent<Toggle>().isOn = true;
			spin("3,2,3,1,0");
			Assert.Equal(200, game.model().resultWin());
			Assert.Equal("200", controls.m_textWin.GetComponent<Text>().text);
			Assert.Equal(117000, LGApplication.app().session().balance());

			// the gamble: red against a red card doubles the win, taken
			press(controls.m_btnGamble);
			SlotGamble gamble = controls.GetComponentsInChildren<SlotGamble>(true)[0];
			Assert.True(h.runUntil(() => gamble.gameObject.activeSelf && enabled(gamble.m_btnRed.gameObject)));
			draws("30");
			press(gamble.m_btnRed.gameObject);
			Assert.True(h.runUntil(() => enabled(gamble.m_btnTake.gameObject)));
			press(gamble.m_btnTake.gameObject);
			Assert.True(h.runUntil(() => !gamble.gameObject.activeSelf));
			Assert.Equal(400, gamble.gambleWin());
			Assert.Equal(137000, LGApplication.app().session().balance());

			// three dragons on line 1 (2 a coin) start the dragon: one head killed for a bet, then leave
			spin("6,6,5,0,0", false);
			SlotBonusZmei dragon = controls.m_bonusZmei;
			Assert.True(h.runUntil(() => dragon.gameObject.activeSelf && enabled(dragon.m_head1.gameObject)));
			draws("0,1,0");
			press(dragon.m_head1.gameObject);
			Animator hero = dragon.m_ilya.GetComponent<Animator>();
			Assert.True(h.runUntil(() => hero.GetBool("Attack")));
			// the hero's animation events
			AnimIlya events = dragon.m_ilya.GetComponent<AnimIlya>();
			events.onAttackMiddle();
			events.onAttackEnd();
			events.onBlockEnd();
			press(dragon.m_exit.gameObject);
			Assert.True(h.runUntil(() => !dragon.gameObject.activeSelf && enabled(controls.m_btnSpin)));
			Assert.Equal(30, game.model().bonusWin());
			Assert.Equal(139000, LGApplication.app().session().balance());

			// a coin of 1000 on 3 lines is more than the balance: the game says so and sends nothing
			controls.m_tBets[3].GetComponent<Toggle>().isOn = true;
			press(controls.m_btnSpin);
			Assert.True(controls.m_popup.activeSelf);
			Assert.NotNull(game.model().result());
			Assert.True(enabled(controls.m_btnSpin));
		}
	}

	// the reels stop where the stops say (one draw a reel, the server's), then the win is shown
	void spin(string stops, bool passive = true)
	{
		draws(stops);
		press(game.controls().m_btnSpin);
		Assert.True(h.runUntil(() => game.model().result() != null && (!passive || game.isStatePassive()), 20));
	}

	// the numbers the server draws next (a test's own call)
	static void draws(string values)
	{
		LGData data = new LGData("data");
		data.nodeAdd("draws");
		data.attrAdd("draws.values", values);
		LGApplication.app().session().sendServer("/casino/draws", data, null, null);
	}

	static bool enabled(GameObject button)
	{
		return button.GetComponent<GameButton>().isEnable();
	}

	static void press(GameObject button)
	{
		Assert.True(enabled(button));
		button.GetComponent<Button>().onClick.Invoke();
	}
}
