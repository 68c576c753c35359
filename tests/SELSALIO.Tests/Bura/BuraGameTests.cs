// Bura: the program (start, session, scene, window, adapter, model, view) creates a table with its
// convention view and plays a game to its end against another user, a plain protocol client whose moves the test
// takes from the program's own model (in a distributed game every client knows the whole deal).
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using UnityEngine;
using Xunit;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Game.Bura;
using SELSALIO.Game.Bura.Place;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Modal;

public class BuraGameTests
{
	[Fact]
	public void createATableWithAConventionAndPlayAGameToItsEnd()
	{
		using (Harness h = new Harness("bura"))
		{
			Assert.True(h.runUntil(() => LGApplication.app() != null && LGApplication.app().session().isConfig()));
			LGApplication app = LGApplication.app();
			app.session().loginGuest();
			Assert.True(h.runUntil(() => app.navigator().LastSceneInStack() is LGSLobby));
			// the room's create button, then the convention view's
			app.navigator().gotoScene("LGSGame", new LGMTable("bura", 1, 0));
			LGVBuraConvention convention = null;
			Assert.True(h.runUntil(() => (convention = h.root.GetComponentInChildren<LGVBuraConvention>()) != null));
			convention.onCreateTouch();
			LGVBura view = null;
			Assert.True(h.runUntil(() => (view = h.root.GetComponentInChildren<LGVBura>()) != null && view.m_model?.placeMy() != null));
			LGMBura bura = (LGMBura)view.m_model;
			LGABura adapter = (LGABura)bura.m_adapterHelper;
			using OtherPlayer other = new OtherPlayer(h, bura.m_convention.m_table, "bura");
			LGVGameVoteBegin vote = null;
			Assert.True(h.runUntil(() => (vote = h.root.GetComponentInChildren<LGVGameVoteBegin>()) != null));
			vote.onButtonOkTouch();

			// a move of whoever is to move, or the other's ask to end the round or the game it won (the winner asks); then on
			// when the table changed
			bool ended = false;
			Func<string> table = () => adapter.m_state + " " + bura.next() + " " + bura.m_field.cardCount() + " " + bura.m_deck.cardCount()
				+ string.Concat(bura.m_places.Select(p => " " + ((LGMBuraPlace)p).m_hand.cardCount()));
			for (int moves = 0; !ended && moves < 300; moves++)
			{
				string before = table();
				int lead = bura.m_field.cards().Count(c => !c.m_gap);
				if (adapter.m_state == 2 && bura.next() == adapter.m_myPlace)
					view.onButtonRedTouch(view.placeMy());
				else if (adapter.m_state == 2 && bura.next() == other.seat)
					other.command("game", new XElement("data", new XElement("Turn", new XAttribute("place", other.seat),
						new XAttribute("cards", string.Join(",", ((LGMBuraPlace)bura.placeById(other.seat)).m_hand.cards().Take(Math.Max(lead, 1)).Select(c => c.m_id))))));
				else if (adapter.m_state > 3 && bura.current() == other.seat)
					other.command("voting_request", new XElement("data", new XAttribute("subject", adapter.m_state == 4 ? "round_end" : "finish"), new XElement("result",
						bura.m_places.Select(p => new XElement("user", new XAttribute("id", p.m_user.m_id), new XAttribute("win", bura.getWinForPlace(p)))))));
				Assert.True(h.runUntil(() => (ended = other.ended()) || table() != before, 30), before);
			}
			Assert.True(ended);
		}
	}

	// on a field narrower than a card: the first card played is laid out on the field
	[Fact]
	public void aCardPlayedComesToAFieldNarrowerThanACard()
	{
		using (Harness h = new Harness("bura"))
		{
			Assert.True(h.runUntil(() => LGApplication.app() != null && LGApplication.app().session().isConfig()));
			LGApplication.app().session().loginGuest();
			Assert.True(h.runUntil(() => LGApplication.app().navigator().LastSceneInStack() is LGSLobby));
			LGApplication.app().navigator().gotoScene("LGSGame", new LGMTable("bura", 1, 0));
			LGVBuraConvention convention = null;
			Assert.True(h.runUntil(() => (convention = h.root.GetComponentInChildren<LGVBuraConvention>()) != null));
			convention.onCreateTouch();
			LGVBura view = null;
			Assert.True(h.runUntil(() => (view = h.root.GetComponentInChildren<LGVBura>()) != null && view.m_model?.placeMy() != null));
			view.find<RectTransform>("Field").sizeDelta = new Vector2(60, 140);
			LGMBura bura = (LGMBura)view.m_model;
			using OtherPlayer other = new OtherPlayer(h, bura.m_convention.m_table, "bura");
			LGVGameVoteBegin vote = null;
			Assert.True(h.runUntil(() => (vote = h.root.GetComponentInChildren<LGVGameVoteBegin>()) != null));
			vote.onButtonOkTouch();
			Assert.True(h.runUntil(() => ((LGABura)bura.m_adapterHelper).m_state == 2));
			if (bura.next() == other.seat)
				other.command("game", new XElement("data", new XElement("Turn", new XAttribute("place", other.seat),
					new XAttribute("cards", ((LGMBuraPlace)bura.placeById(other.seat)).m_hand.cards()[0].m_id))));
			else
				view.onButtonRedTouch(view.placeMy());
			// the frames run apart, so that a layout that never ends fails the test
			Task<bool> laid = Task.Run(() => h.runUntil(() => view.m_field.cards().Any(c => c != null && ((LGVCard)c).placed)));
			Assert.True(laid.Wait(System.TimeSpan.FromSeconds(30)) && laid.Result);
		}
	}
}
