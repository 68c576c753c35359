// a game at a table, through the window the game scene creates and the real adapter, against the
// server stand-in; the other player is a plain protocol client (DurakTable).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Gof;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Durak;
using SELSALIO.Game.Durak.Place;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Modules.Chat;

public class GameTests
{
	// the unbeaten attack's slot of the field, -1 when all is beaten
	static int open(LGMDurak m)
	{
		return Enumerable.Range(0, m.m_field.cardCount()).FirstOrDefault(i => i % 2 == 1 && m.m_field.cardAt(i).m_gap, -1);
	}

	// seat 1, the user, moves with the view's own handlers (a card dragged to a slot, take, pass); seat 2, the other,
	// sends the packets its model would: each beats what it can, takes what it cannot, opens with a card and passes
	static void move(DurakTable t, int seat)
	{
		LGMDurak m = t.model();
		List<LGMCard> hand = ((LGMDurakPlace)m.placeById(seat)).m_hand.cards();
		int slot = open(m);
		LGMCard card = null;
		string packet = null;
		if (m.next() == seat && m.takes() == 0 && slot > 0)
		{
			LGMCard attack = m.m_field.cardAt(slot - 1);
			card = hand.FirstOrDefault(c => c.m_suit == attack.m_suit ? c.m_value > attack.m_value : c.m_suit == m.m_trump.m_suit);
			packet = card != null ? "Turn" : "Take";
		}
		else if (m.next() != seat && m.m_field.cardCount() == 0 && m.current() == seat)
		{
			card = hand[0];
			slot = 0;
			packet = "Turn";
		}
		else if (m.next() != seat && m.m_field.cardCount() > 0 && (m.takes() != 0 || slot < 0))
			packet = "Pass";
		if (packet == null)
			return;
		if (seat == 2)
			t.other.command(t.path + "/game", new XElement("data", new XElement(packet, new XAttribute("place", 2),
				card == null ? null : new[] { new XAttribute("card", card.m_id), new XAttribute("pos", slot) })));
		else if (packet == "Turn")
			t.view.onDrag((LGVCard)card.m_view, slot, null);
		else if (packet == "Take")
			t.view.onButtonRedTouch(null);
		else
			t.view.onButtonGreenTouch(null);
	}

	// from the room's list the user comes to watch the table the other sits at: the game scene joins it and shows
	// the game; the user sits down with the free seat's join button, in that seat, and the other sees it; both are dealt;
	// from the game's menu the user gets up to watch, the other sees that too
	[Fact]
	public void userWatchesSitsDownThenWatches()
	{
		using (Harness h = new Harness())
		using (DurakTable t = new DurakTable(h))
		{
			t.sit(ready: false);
			LGApplication.app().navigator().gotoScene("LGSRoom", new LGMRoom(DurakTable.Handle + ".1"));
			LGVQuickCollection cells = DurakTable.top().GetComponentInChildren<LGVQuickCollection>();
			LGMTable table = null;
			Assert.True(h.runUntil(() => (table = cells.m_tablesBefore.Concat(cells.m_tables).Concat(cells.m_tablesAfter).FirstOrDefault(c => c.m_id == t.id)) != null));
			cells.onCellWatchTouch(table);
			Assert.IsType<LGSGame>(DurakTable.top());
			t.came(true);
			// the other took seat 1; seat 2, free, shows the watcher its join button
			Button join = ((Component)t.model().placeById(2).m_view).GetComponentInChildren<LGVGamePlaceBase>().m_joinButton;
			Assert.True(join.gameObject.activeSelf);
			join.onClick.Invoke();
			Assert.True(h.runUntil(() => t.model().placeMy() == t.model().placeById(2)));
			int me = LGApplication.app().session().id();
			Assert.Contains(t.other.take(), p => t.verb(p) == "table_update" && (int?)p.Element("player_add")?.Element("user").Attribute("id") == me
				&& (int)p.Element("player_add").Element("user").Attribute("places") == 2);
			Assert.Equal(new[] { t.other.user, me }, t.model().m_places.Select(p => p.m_user.m_id));
			// both want the game: the user who sat is dealt with the other
			t.other.command(t.path + "/game_ready");
			t.begin();
			Assert.True(h.runUntil(() => t.model().m_places.All(p => ((LGMDurakPlace)p).m_hand.cardCount() == 6)));
			t.view.openGameMenu();
			h.root.GetComponentInChildren<LGVGameMenu>().onButtonWatchTouch();
			Assert.True(h.runUntil(() => t.adapter().m_joinType == LGMGofTable.Watcher && t.model().placeMy() == null));
			XElement update = t.other.take().Single(p => t.verb(p) == "table_update");
			Assert.Equal(new[] { "player_del", "watcher_add" }, update.Elements().Select(e => e.Name.LocalName));
		}
	}

	// two players play Durak from the deal to its end: the server relays every packet to both, the models come to
	// the same end, the responsible one asks to finish with the results, the other agrees, the server ends the game with
	// them and both see the loser pay the winner the bet
	[Fact]
	public void durakPlayedToTheEnd()
	{
		using (Harness h = new Harness())
		using (DurakTable t = new DurakTable(h, deck: 2))
		{
			t.join(false);
			t.sit();
			t.begin();
			LGMDurak m = t.model();
			string seen = null;
			XElement end = null;
			bool asked = false;
			Assert.True(h.runUntil(() =>
			{
				foreach (XElement p in t.other.take())
				{
					if (t.verb(p) == "voting_request")
						t.other.command(t.path + "/voting_accept", new XElement("data", new XAttribute("subject", "finish")));
					end = t.verb(p) == "game_end" ? p : end;
				}
				// in a state the seats have moved in already, the move waits to come back
				string state = string.Join(",", m.m_field.cardCount(), m.takes(), m.current(), m.next(), m.m_deck.cardCount(), t.adapter().m_state,
					string.Join(",", m.m_places.Select(p => ((LGMDurakPlace)p).m_hand.cardCount())));
				if (t.adapter().m_state == 2 && state != seen)
				{
					seen = state;
					move(t, 1);
					move(t, 2);
				}
				// the other is the responsible one: it asks to finish, with the results its model gives
				if (t.adapter().m_state == 5 && m.current() == 2 && !asked)
				{
					asked = true;
					t.other.command(t.path + "/voting_request", new XElement("data", new XAttribute("subject", "finish"), new XElement("result",
						m.m_places.Select(p => new XElement("user", new XAttribute("id", p.m_user.m_id), new XAttribute("score", p.m_scoreGame), new XAttribute("win", m.getWinForPlace(p)))))));
				}
				return end != null;
			}, 120));
			// each gets the share of the pot the models give, less the bet: the loser pays the winner the bet
			Assert.All(m.m_places, p => Assert.Equal(m.getWinForPlace(p) - 2500,
				(int)end.Descendants("user").Single(u => (int)u.Attribute("id") == p.m_user.m_id).Element("result").Attribute("cash")));
			Assert.True(h.runUntil(() => h.root.GetComponentInChildren<LGVGameResult>() != null));
		}
	}

	// a game ends by a vote the other asks for or when the other leaves: the seat to move has its clock running
	// down a second a second, on its timer too; the other asks for a draw, the user's game agrees, the server closes
	// the vote and ends the game, the results show a draw, both players by name, and stay when the next game is
	// offered; the user plays again, the other leaves during the game and the user wins its bet
	[Fact]
	public void voteAndLeaveEndTheGame()
	{
		using (Harness h = new Harness())
		using (DurakTable t = new DurakTable(h))
		{
			t.join(false);
			t.sit();
			t.begin();
			LGADurak a = t.adapter();
			LGMGamePlace seat = t.model().placeById(t.model().current());
			Text clock = ((Component)seat.m_view).GetComponentsInChildren<Transform>(true).Single(c => c.name == "placeTimerTurnPlace")
				.GetComponentsInChildren<LGVGamePlaceTimer>(true)[0].transform.Find("m_label").GetComponent<Text>();
			int time = a.gameCurrentTurnTimeForPlace(seat.m_place);
			Stopwatch passed = Stopwatch.StartNew();
			Assert.True(a.gameIsTimerRunningForPlace(seat.m_place) && h.runUntil(() => clock.text == "00:" + (time - 3).ToString("00")));
			Assert.InRange(passed.Elapsed.TotalSeconds, 2, 4);
			t.other.command(t.path + "/voting_request", new XElement("data", new XAttribute("subject", "draw"), new XElement("result",
				t.model().m_places.Select(p => new XElement("user", new XAttribute("id", p.m_user.m_id), new XAttribute("score", 0), new XAttribute("win", 0))))));
			string me = "guest" + LGApplication.app().session().id() + " ", other = "guest" + t.other.user + " ";
			Assert.True(h.runUntil(() => results(h).OrderBy(r => r).SequenceEqual(new[] { me + "0.00", other + "0.00" }.OrderBy(r => r))));
			Assert.Contains(t.other.take(), p => t.verb(p) == "voting_accept");
			// the next game's offer comes to the results shown: they offer to play again or to leave
			Assert.True(h.runUntil(() => h.root.GetComponentInChildren<LGVGameResult>().GetComponentsInChildren<Button>().Any(b => b.name == "exitButton2")));
			t.other.command(t.path + "/game_accept");
			h.root.GetComponentInChildren<LGVGameResult>().onButtonPlayAgainTouch();
			Assert.True(h.runUntil(() => a.m_state == 2));
			t.other.command("/lobby/table_leave", new XElement("table", new XAttribute("id", t.id), new XAttribute("room", 1), new XAttribute("handle", DurakTable.Handle)));
			Assert.True(h.runUntil(() => results(h).SequenceEqual(new[] { me + "25.00", other + "-25.00" })));
		}
	}

	// each row of the results shown, the highest first: the name and the cash
	static IEnumerable<string> results(Harness h)
	{
		LGVGameResult shown = h.root.GetComponentInChildren<LGVGameResult>();
		return shown == null ? new string[0] : shown.GetComponentsInChildren<LGVGameResultElement>().Where(e => e.CashWin.text.Length > 0).Select(e => e.Nick.text + " " + e.CashWin.text);
	}

	// the table's chat: a line the other wrote before shows, by the other's name, when the user comes to watch and
	// opens the chat; the user's line goes to the other and comes back to the user's chat; the other's next line shows
	// at once
	[Fact]
	public void tableChat()
	{
		using (Harness h = new Harness())
		using (DurakTable t = new DurakTable(h))
		{
			Func<string, XElement> line = text => new XElement("message", new XAttribute("room", t.id), new XAttribute("text", text));
			t.other.command("/chat/room_enter", new XElement("room", new XAttribute("id", t.id)));
			t.other.command("/chat/room_message", line("hello"));
			t.join(true);
			t.view.find<RectTransform>("ChatButtonPlace").GetComponentInChildren<Button>().onClick.Invoke();
			LGVChat chat = h.root.GetComponentInChildren<LGVChat>();
			Text lines = chat.transform.Find("m_lines").GetComponent<Text>();
			string other = "guest" + t.other.user;
			Assert.True(h.runUntil(() => lines.text.EndsWith(other + ": hello\n")));
			chat.transform.Find("m_input").GetComponent<InputField>().text = "hi";
			chat.onSendTouch();
			int me = LGApplication.app().session().id();
			Assert.True(h.runUntil(() => lines.text.EndsWith(other + ": hello\nguest" + me + ": hi\n")));
			Assert.Contains(t.other.take(), p => (string)p.Attribute("path") == "/chat/room_message" && (int)p.Element("message").Attribute("user") == me);
			t.other.command("/chat/room_message", line("bye"));
			Assert.True(h.runUntil(() => lines.text.EndsWith(": hi\n" + other + ": bye\n")));
		}
	}
}
