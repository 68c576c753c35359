// Nardi: the program (start, session, scene, window, adapter, model, view with its board, dice and
// opening roll window) creates a table with its convention view and plays a game from the opening roll to its end
// against another user, a plain protocol client: it rolls with the server's numbers and moves a checker a step the
// rules allow (the program's model knows them: every client of a distributed game runs the same rules).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Nardi;
using SELSALIO.Game.Nardi.Place;

public class NardiGameTests
{
	[Fact]
	public void createATableWithAConventionAndPlayAGameFromTheOpeningRollToItsEnd()
	{
		using (Harness h = new Harness("nardi"))
		{
			LGVNardi view = created(h);
			LGMNardi nardi = (LGMNardi)view.m_model;
			LGANardi adapter = (LGANardi)nardi.m_adapterHelper;
			using (OtherPlayer other = new OtherPlayer(h, nardi.m_convention.m_table, "nardid"))
			{
				LGVGameVoteBegin vote = null;
				Assert.True(h.runUntil(() => (vote = h.root.GetComponentInChildren<LGVGameVoteBegin>()) != null));
				vote.onButtonOkTouch();
				Assert.True(h.runUntil(() => view.m_firstDice != null && view.m_board != null));

				// the program's opening die comes from its window, its moves from the board's calls its views make; the
				// other rolls and moves a step, or asks for the end of the game it won (the winner asks)
				LGMNardiPlace seat = (LGMNardiPlace)nardi.placeById(other.seat);
				Func<XElement, int> die = reply => int.Parse(((string)reply.Element("data").Attribute("array")).Split(',')[0]) % 6 + 1;
				LGMNardiPlaceMy my = (LGMNardiPlaceMy)nardi.placeMy();
				Func<string> table = () => adapter.m_state + " " + nardi.current() + " " + seat.m_firstDice + my.m_firstDice + " " + seat.m_dice1 + my.m_dice1 + " "
					+ string.Concat(nardi.m_board.m_cells.Select(c => c.m_shashkas.Count + ","));
				bool ended = false;
				for (int moves = 0; !ended && moves < 1000; moves++)
				{
					string before = table();
					LGMShashka mine = nardi.m_board.m_cells.SelectMany(c => c.m_shashkas).FirstOrDefault(s => s.m_active);
					if (mine != null)
					{
						nardi.m_board.stepNextShashka(mine.m_id);
						nardi.m_board.stepNextCell(mine.m_paths.OrderBy(p => p.Value.Count).Last().Key);
						nardi.m_board.stepEnd();
					}
					else if (adapter.m_state == 1 && seat.m_firstDice == 0)
						other.command("game", new XElement("data", new XElement("FirstDice", new XAttribute("place", other.seat),
							new XAttribute("value", die(other.command("random", new XElement("data", new XAttribute("size", 1), new XAttribute("max", 6))))))));
					else if (adapter.m_state == 2 && nardi.current() == other.seat && seat.m_dice1 == 0)
						other.command("game", new XElement("data", new XElement("Dice", new XAttribute("place", other.seat),
							new XAttribute("d1", die(other.command("random", new XElement("data", new XAttribute("size", 1), new XAttribute("max", 6))))),
							new XAttribute("d2", die(other.command("random", new XElement("data", new XAttribute("size", 1), new XAttribute("max", 6))))))));
					else if (adapter.m_state == 2 && nardi.current() == other.seat)
					{
						int[] step = legal(nardi)[0];
						other.command("game", new XElement("data", new XElement("Move", new XAttribute("place", other.seat), new XAttribute("c0", step[0]), new XAttribute("c1", step[1]))));
					}
					else if (adapter.m_state == 5 && nardi.current() == other.seat)
						other.command("voting_request", new XElement("data", new XAttribute("subject", "finish"), new XElement("result",
							nardi.m_places.Select(p => new XElement("user", new XAttribute("id", p.m_user.m_id), new XAttribute("win", nardi.getWinForPlace(p)))))));
					Assert.True(h.runUntil(() => (ended = other.ended()) || table() != before, 30), before);
				}
				Assert.True(ended);
			}
		}
	}

	// Nardi: the user who made the table and plays gets up from the game's menu to watch: the game ends as left
	// and the user sees the results; the user sits again with the free seat's join button, in a seat view a seat, its
	// own the player's, accepts the next game from the results and is dealt again
	[Fact]
	public void userGetsUpAndSitsAgain()
	{
		using (Harness h = new Harness("nardi"))
		{
			LGVNardi view = created(h);
			LGMNardi nardi = (LGMNardi)view.m_model;
			using (OtherPlayer other = new OtherPlayer(h, nardi.m_convention.m_table, "nardid"))
			{
				LGVGameVoteBegin vote = null;
				Assert.True(h.runUntil(() => (vote = h.root.GetComponentInChildren<LGVGameVoteBegin>()) != null));
				vote.onButtonOkTouch();
				// the other's opening die differs from the user's: the opening roll's window closes, the menu opens
				LGMNardiPlaceMy my = (LGMNardiPlaceMy)nardi.placeMy();
				Assert.True(h.runUntil(() => my.m_firstDice > 0));
				other.command("game", new XElement("data", new XElement("FirstDice", new XAttribute("place", other.seat), new XAttribute("value", my.m_firstDice % 6 + 1))));
				Assert.True(h.runUntil(() => LGApplication.app().modalmanager().modalCount() == 0));
				view.openGameMenu();
				h.root.GetComponentInChildren<LGVGameMenu>().onButtonWatchTouch();
				LGVGameResult results = null;
				Assert.True(h.runUntil(() => other.ended() && nardi.placeMy() == null && (results = h.root.GetComponentInChildren<LGVGameResult>()) != null));
				int seat = 3 - other.seat;
				((Component)nardi.placeById(seat).m_view).GetComponentInChildren<LGVGamePlaceBase>().m_joinButton.onClick.Invoke();
				Assert.True(h.runUntil(() => nardi.placeMy() == nardi.placeById(seat)));
				Assert.Equal(2, view.GetComponentsInChildren<LGVGamePlace>().Length);
				Assert.IsAssignableFrom<LGVGamePlaceMy>(nardi.placeMy().m_view);
				Assert.False(((Component)nardi.placeById(other.seat).m_view).GetComponentInChildren<LGVGamePlaceBase>().m_joinButton.gameObject.activeSelf);
				// the next game's offer comes to the results shown
				Assert.True(h.runUntil(() => results.GetComponentsInChildren<Button>().Any(b => b.name == "exitButton2")));
				other.command("game_accept");
				results.onButtonPlayAgainTouch();
				Assert.True(h.runUntil(() => view.m_firstDice != null && view.m_board != null));
			}
		}
	}

	// the user logs on and makes a table with the room's create button, then the convention view's: the game, the user
	// seated
	static LGVNardi created(Harness h)
	{
		Assert.True(h.runUntil(() => LGApplication.app() != null && LGApplication.app().session().isConfig()));
		LGApplication app = LGApplication.app();
		app.session().loginGuest();
		Assert.True(h.runUntil(() => app.navigator().LastSceneInStack() is LGSLobby));
		// the room's create button, then the convention view's
		app.navigator().gotoScene("LGSGame", new LGMTable("nardid", 1, 0));
		LGVNardidConvention convention = null;
		Assert.True(h.runUntil(() => (convention = h.root.GetComponentInChildren<LGVNardidConvention>()) != null));
		convention.onCreateTouch();
		LGVNardi view = null;
		Assert.True(h.runUntil(() => (view = h.root.GetComponentInChildren<LGVNardi>()) != null && view.m_model?.placeMy() != null));
		return view;
	}

	// the steps {from, to, die} the seat to move may take now
	static List<int[]> legal(LGMNardi n)
	{
		object get(string name, params object[] args) => args.Length == 0 && typeof(LGMNardi).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) is FieldInfo f
			? f.GetValue(n) : typeof(LGMNardi).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(n, args);
		return (List<int[]>)get("legal", get("position"), get("m_dice"), get("m_heads"));
	}
}
