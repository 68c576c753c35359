using System;
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Durak.Place;

namespace SELSALIO.Game.Durak
{
	/// <summary>
	/// The rules of Durak. Every client of the table runs them on the same packets in the same
	/// order (the server relays each packet to all players, the sender too), so all of them reach
	/// the same state; the only chance is the server's shuffle. A local action (turn, take, pass,
	/// phase) is checked and sent, and takes effect when its packet comes back through receive.
	///
	/// In a bout current() attacks and next() defends. The field holds columns of two slots: an
	/// attack card on an even slot and its cover on the odd slot after it (a gap card while it is
	/// unbeaten). Packets: ShuffleDeck (c0, c1, ... card ids, bottom first), Turn (place, card,
	/// pos), Take, Pass and Phase (place).
	/// </summary>
	public class LGMDurak : LGMGame
	{
		private const int HandSize = 6;
		private const int BoutLimit = 6;

		public LGMCardTrump m_trump;
		public LGMDurakDeck m_deck;
		public LGMCardTrash m_trash;
		public LGMCardField m_field;

		// options: game type 1 throw-in, 2 transfer, 3 "do zavala" (no limit of six attacks a bout)
		private int m_gameType = 1;
		private bool m_teams;
		private bool m_priorityOn;
		private bool m_addnearonly;
		private bool m_quick;

		// state, saved in RecoverData: 2 playing, 5 over
		private int m_state;
		private int m_ctr;
		private int m_phase;
		private int m_passedPlayers;	// a bit per seat id
		private int m_takes;
		private int m_current;
		private int m_next;
		private int m_first;			// the seat that opened the bout: it refills first
		private int m_priority;
		private int m_prepriority;
		private int m_losers;			// a bit per seat id, 0 for a draw
		private List<int> m_players = new List<int>();
		private List<int> m_winners = new List<int>();

		public LGMDurak()
		{
			m_trump = new LGMCardTrump();
			m_deck = new LGMDurakDeck();
			m_trash = new LGMCardTrash();
			m_field = new LGMCardField();
			m_field.m_rows = 2;
		}

		public override LGMGamePlace placeNew(LGMPlace place)
		{
			return new LGMDurakPlace(place.m_id, place, place.m_user);
		}

		// ##########################################################################
		// options

		public void gameTypeSet(int type) { m_gameType = type; }
		public void teamsSet(bool teams) { m_teams = teams; }
		/// <summary>
		/// Priority: the players move by turns. The attacker lays his cards and hands the move to
		/// the defender (phase), the defender beats them or takes, then the attackers may throw in
		/// one after another, each ending his move or passing; only priority() may play.
		/// </summary>
		public void prioritySet(bool priority) { m_priorityOn = priority; }
		/// <summary>
		/// Only the defender's two neighbours may attack.
		/// </summary>
		public void addnearonlySet(bool addnearonly) { m_addnearonly = addnearonly; }
		/// <summary>
		/// An attacker with nothing to throw in passes by himself.
		/// </summary>
		public void quickSet(bool quick) { m_quick = quick; }

		// ##########################################################################
		// state asked by the adapter and the views

		public int current() { return m_current; }
		public int next() { return m_next; }
		public int priority() { return m_priority; }
		public int prepriority() { return m_prepriority; }
		public int takes() { return m_takes; }
		/// <summary>
		/// 0 the bout opens, 1 the defender's move, 2 the defender takes, 3 all is beaten.
		/// </summary>
		public int getphase() { return m_phase; }
		public bool isEmpty() { return m_deck.cardCount() == 0; }

		/// <summary>
		/// The local player's playable cards: card id to the field slots it may go to.
		/// </summary>
		public Dictionary<int, List<int>> getAvail()
		{
			Dictionary<int, List<int>> avail = new Dictionary<int, List<int>>();
			LGMCardHand h = hand(myPlace());
			if (h == null) return avail;
			foreach (LGMCard c in h.cards())
			{
				List<int> l = slots(myPlace(), c);
				if (l.Count > 0) avail.Add(c.m_id, l);
			}
			return avail;
		}

		/// <summary>
		/// What a seat wins (hundredths): the pot of all bets is shared by those who did not lose;
		/// a draw gives every bet back. While playing, only a seat out of a game without teams has
		/// its share fixed.
		/// </summary>
		public override int getWinForPlace(LGMGamePlace place)
		{
			if (place == null || m_convention == null || !m_players.Contains(place.m_id)) return 0;
			int pot = m_convention.m_bet * m_players.Count;
			if (m_state == 5)
				return (m_losers & bit(place.m_id)) != 0 ? 0 : pot / (m_players.Count - m_players.FindAll(s => (m_losers & bit(s)) != 0).Count);
			return (m_state == 2 && !m_teams && m_winners.Contains(place.m_id)) ? pot / (m_players.Count - 1) : 0;
		}

		// ##########################################################################
		// the local player's actions

		public void turn(int card, int pos)
		{
			LGMCardHand h = hand(myPlace());
			LGMCard c = h != null ? h.cardFind(card) : null;
			if (c == null || !slots(myPlace(), c).Contains(pos)) return;
			LGData d = packet("Turn");
			d.attrAddInt("card", card);
			d.attrAddInt("pos", pos);
			send(d);
		}

		public void take()
		{
			if (mayTake(myPlace())) send(packet("Take"));
		}

		public void pass()
		{
			if (mayPass(myPlace())) send(packet("Pass"));
		}

		/// <summary>
		/// Ends the move under priority: hands new cards to the defender, or passes.
		/// </summary>
		public void phase()
		{
			if (mayEnd(myPlace())) send(packet("Phase"));
		}

		// ##########################################################################
		// from the server

		/// <summary>
		/// The server's order for a new deal (a permutation of 0..size-1, comma separated), sent to
		/// this client only. An unfair deal is refused and shuffled again; a fair one goes to all.
		/// </summary>
		public override void shuffle(LGMError error, string data)
		{
			if (error != null || data == null || m_state == 2 || adapter() == null) return;
			string[] order = data.Split(',');
			LGMCardDeck deck = LGMCardDeck.deck(order.Length);
			LGData deal = packet("ShuffleDeck");
			for (int i = 0; i < order.Length; i++)
			{
				LGMCard c = deck.cardAt(order[i].stringToInt());
				if (c == null) return;
				deal.attrAddInt("c" + i, c.m_id);
			}
			if (m_deck.shuffleCheck(deal)) adapter().gameSendAll(deal);
			else adapter().doShuffle();
		}

		public override void receive(LGMError error, LGData data)
		{
			if (error != null || data == null) return;
			int state = m_state;
			int s = data.attrInt("place");
			bool done = false;
			if (data.name() == "ShuffleDeck") deal(data);
			else if (data.name() == "Turn") done = doTurn(s, data.attrInt("card"), data.attrInt("pos"));
			else if (data.name() == "Take" && mayTake(s)) done = doTake();
			else if (data.name() == "Pass" && mayPass(s)) done = doPass(s);
			else if (data.name() == "Phase" && mayEnd(s)) done = gaps() > 0 ? handOver() : doPass(s);
			if (done)
			{
				m_ctr++;
				settle();
				changed(-1);
			}
			if (m_view != null) m_view.receive(data);
			// the game's end goes to the server as a vote on the results
			if (state == 2 && m_state == 5 && adapter() != null && adapter().root != null) adapter().gameSendGameEnd();
		}

		public override void loadRecoverData(LGMError error, LGData data, bool immediate)
		{
			LGData r = (error == null && data != null) ? data.node("RecoverData") : null;
			if (r != null && r.node("gameInfo") != null) restore(r);
			base.loadRecoverData(error, data, immediate);
		}

		public override void gameEnd(LGMGameResult result)
		{
			// a game ended by a vote is over too, so the next begin deals again
			if (m_state == 2) m_state = 5;
			if (adapter() != null) adapter().m_state = m_state;
			base.gameEnd(result);
		}

		// ##########################################################################
		// rules

		private void deal(LGData data)
		{
			if (m_state == 2) return;
			m_players.Clear();
			m_winners.Clear();
			m_losers = 0;
			m_ctr = 0;
			foreach (LGMGamePlace p in m_places)
			{
				m_players.Add(p.m_id);
				p.m_scoreGame = 0;
			}
			m_players.Sort();
			m_field.cleanImmediate();
			m_trash.cleanImmediate();
			m_deck.fillFromNode(data);
			if (m_deck.m_view is ILGVCardDeck) (m_deck.m_view as ILGVCardDeck).onShuffle();
			if (isEmpty() || m_players.Count < 2) return;

			// the bottom card is the trump; hands of six go round from seat 1, taken from the top;
			// the lowest trump opens, or seat 1 when nobody has a trump
			m_trump.m_id = m_deck.cardAt(0).m_id;
			LGMCard low = null;
			int first = m_players[0];
			foreach (int s in m_players)
			{
				hand(s).cleanImmediate();
				hand(s).m_trump = (int)m_trump.m_suit;
				for (int i = 0; i < HandSize && !isEmpty(); i++) draw(s);
				foreach (LGMCard c in hand(s).cards())
				{
					if (c.m_suit == m_trump.m_suit && (low == null || c.m_value < low.m_value))
					{
						low = c;
						first = s;
					}
				}
			}
			m_state = 2;
			startBout(first);
			changed(low != null ? low.m_id : -1);
		}

		private bool doTurn(int s, int id, int pos)
		{
			LGMCardHand h = hand(s);
			LGMCard c = h != null ? h.cardFind(id) : null;
			if (c == null || !slots(s, c).Contains(pos)) return false;
			c.move(m_field, pos);
			if (pos % 2 == 1)
			{
				if (m_priorityOn && gaps() == 0) m_phase = 3;
				return true;
			}
			m_passedPlayers = 0;
			if (s == m_next)
			{
				// a transfer: the defender becomes the attacker of the next player
				m_current = s;
				m_next = defenderFor(s);
				if (m_priorityOn) handOver();
			}
			else if (m_takes != 0 && m_view is ILGVDurak)
			{
				(m_view as ILGVDurak).takeAdd(c.m_view);
			}
			return true;
		}

		private bool doTake()
		{
			m_takes = 1;
			m_passedPlayers = 0;
			m_phase = 2;
			if (m_view is ILGVDurak) (m_view as ILGVDurak).takeStart();
			return true;
		}

		private bool doPass(int s)
		{
			m_passedPlayers |= bit(s);
			return true;
		}

		private bool handOver()
		{
			m_phase = 1;
			setPriority(m_next);
			return true;
		}

		/// <summary>
		/// After a move: the phase without priority, the next attacker to move under priority, and
		/// the end of the bout once all is beaten (or taken) and no attacker may add more.
		/// </summary>
		private void settle()
		{
			int n = m_field.cardCount();
			if (!m_priorityOn) m_phase = n == 0 ? 0 : m_takes != 0 ? 2 : gaps() > 0 ? 1 : 3;
			if (n == 0 || (m_takes == 0 && gaps() > 0)) return;
			int h = holder(m_current);
			if (h == 0)
			{
				endBout(m_takes != 0);
			}
			else if (m_priorityOn && h != m_priority)
			{
				m_current = h;
				setPriority(h);
			}
		}

		/// <summary>
		/// The field goes to the trash or to the defender who takes; hands are refilled to six in
		/// turn order from the bout's first attacker, the defender last; who has no cards left when
		/// the deck is empty is out. A defender who held attacks next, else the player after him.
		/// </summary>
		private void endBout(bool taken)
		{
			int d = m_next;
			if (taken && m_view is ILGVDurak) (m_view as ILGVDurak).takeFinish();
			foreach (LGMCard c in new List<LGMCard>(m_field.cards()))
			{
				if (!c.m_gap) c.move(taken ? (LGMCardCollection)hand(d) : m_trash);
			}
			m_field.cleanImmediate();

			List<int> order = new List<int>();
			for (int k = 0, i = m_players.IndexOf(m_first); k < m_players.Count; k++)
			{
				int s = m_players[(i + k) % m_players.Count];
				if (s != d && active(s)) order.Add(s);
			}
			if (active(d)) order.Add(d);
			foreach (int s in order)
			{
				while (hand(s).cardCount() < HandSize && !isEmpty()) draw(s);
			}
			foreach (int s in order)
			{
				if (isEmpty() && hand(s).cardCount() == 0)
				{
					m_winners.Add(s);
					seat(s).m_scoreGame = m_winners.Count;
				}
			}

			if (!over()) startBout(!taken && active(d) ? d : step(d, 1));
		}

		/// <summary>
		/// The game is over when at most one player holds cards (he is the loser), or with teams
		/// when all of one team are out (the other team loses); nobody loses when all are out.
		/// </summary>
		private bool over()
		{
			List<int> left = m_players.FindAll(s => active(s));
			if (m_teams)
			{
				bool oddOut = left.TrueForAll(s => s % 2 == 0);
				bool evenOut = left.TrueForAll(s => s % 2 == 1);
				if (!oddOut && !evenOut) return false;
				if (!(oddOut && evenOut)) left = m_players.FindAll(s => s % 2 == (oddOut ? 0 : 1));
			}
			else if (left.Count > 1)
			{
				return false;
			}
			m_losers = 0;
			foreach (int s in left) m_losers |= bit(s);
			m_state = 5;
			return true;
		}

		private void startBout(int attacker)
		{
			m_first = m_current = m_priority = attacker;
			m_prepriority = 0;
			m_next = defenderFor(attacker);
			m_takes = 0;
			m_passedPlayers = 0;
			m_phase = 0;
		}

		/// <summary>
		/// The field slots card c of seat s may go to now: the defender covers an unbeaten attack
		/// with a higher card of its suit or a trump, or in the transfer game lays a card of the
		/// attack's rank; the attacker opens with any card; attackers throw in cards of ranks on the
		/// field while the bout has room.
		/// </summary>
		private List<int> slots(int s, LGMCard c)
		{
			List<int> l = new List<int>();
			int n = m_field.cardCount();
			if (m_state != 2 || !active(s) || (m_priorityOn && s != m_priority)) return l;
			if (s == m_next)
			{
				if (m_takes != 0) return l;
				for (int i = 1; i < n; i += 2)
				{
					if (m_field.cardAt(i).m_gap && beats(c, m_field.cardAt(i - 1))) l.Add(i);
				}
				if (mayTransfer(c)) l.Add(n);
			}
			else if (n == 0 ? s == m_current : (mayAttack(s) && room() > 0 && onField(c.m_value)))
			{
				l.Add(n);
			}
			return l;
		}

		private bool beats(LGMCard c, LGMCard attack)
		{
			return c.m_suit == attack.m_suit ? c.m_value > attack.m_value : c.m_suit == m_trump.m_suit;
		}

		/// <summary>
		/// Before anything is beaten, all attacks of one rank pass on with one more card of it, if
		/// the next defender holds enough cards to meet them.
		/// </summary>
		private bool mayTransfer(LGMCard c)
		{
			int n = m_field.cardCount();
			if (m_gameType != 2 || n == 0 || n / 2 >= BoutLimit) return false;
			for (int i = 0; i < n; i += 2)
			{
				if (!m_field.cardAt(i + 1).m_gap || m_field.cardAt(i).m_value != c.m_value) return false;
			}
			int d = defenderFor(m_next);
			return d != 0 && hand(d).cardCount() > n / 2;
		}

		/// <summary>
		/// How many cards may still be thrown in: six attacks a bout (no limit "do zavala"), and
		/// never more unbeaten cards than the defender holds.
		/// </summary>
		private int room()
		{
			int limit = m_gameType == 3 ? int.MaxValue : BoutLimit;
			return Math.Min(limit - m_field.cardCount() / 2, hand(m_next).cardCount() - gaps());
		}

		private bool mayAttack(int s)
		{
			return active(s) && s != m_next && !mate(s, m_next) && (!m_addnearonly || s == step(m_next, -1) || s == step(m_next, 1));
		}

		/// <summary>
		/// An attacker who still has to pass before the bout may end.
		/// </summary>
		private bool eligible(int s)
		{
			return mayAttack(s) && hand(s).cardCount() > 0 && room() > 0 && (!m_quick || hand(s).cards().Exists(c => onField(c.m_value)));
		}

		/// <summary>
		/// The first seat from s on that still has to pass, or 0.
		/// </summary>
		private int holder(int s)
		{
			for (int k = 0, i = Math.Max(m_players.IndexOf(s), 0); k < m_players.Count; k++)
			{
				int p = m_players[(i + k) % m_players.Count];
				if (eligible(p) && !passed(p)) return p;
			}
			return 0;
		}

		private bool mayTake(int s)
		{
			return m_state == 2 && s == m_next && m_takes == 0 && gaps() > 0 && (!m_priorityOn || s == m_priority);
		}

		private bool mayPass(int s)
		{
			return m_state == 2 && mayAttack(s) && m_field.cardCount() > 0 && (m_takes != 0 || gaps() == 0) && !passed(s) && (!m_priorityOn || s == m_priority);
		}

		private bool mayEnd(int s)
		{
			return m_priorityOn && m_state == 2 && s == m_priority && s == m_current && s != m_next && m_field.cardCount() > 0
				&& (m_phase == 0 || m_phase == 3) && (gaps() > 0 || mayPass(s));
		}

		/// <summary>
		/// Whether seat s is expected to move now (its clock runs).
		/// </summary>
		private bool acting(int s)
		{
			if (m_priorityOn) return s == m_priority;
			if (s == m_next) return m_takes == 0 && gaps() > 0;
			if (m_field.cardCount() == 0) return s == m_current;
			return (m_takes != 0 || gaps() == 0) && eligible(s) && !passed(s);
		}

		/// <summary>
		/// The defender of attacker a: the next player in the game, with teams the next opponent.
		/// </summary>
		private int defenderFor(int a)
		{
			for (int k = 0, s = a; k < m_players.Count; k++)
			{
				s = step(s, 1);
				if (s == 0 || s == a) break;
				if (!mate(a, s)) return s;
			}
			return 0;
		}

		/// <summary>
		/// The next player still in the game after seat s (dir 1) or before it (dir -1).
		/// </summary>
		private int step(int s, int dir)
		{
			int n = m_players.Count, i = m_players.IndexOf(s);
			for (int k = 1; i >= 0 && k < n; k++)
			{
				int p = m_players[((i + dir * k) % n + n) % n];
				if (active(p)) return p;
			}
			return 0;
		}

		private bool active(int s) { return m_players.Contains(s) && !m_winners.Contains(s); }
		// teams sit crosswise: seats 1 and 3 against 2 and 4
		private bool mate(int a, int b) { return m_teams && a != b && (a - b) % 2 == 0; }
		private bool passed(int s) { return (m_passedPlayers & bit(s)) != 0; }
		private int gaps() { return m_field.cardCount() - m_field.cardCountNoGap(); }
		private bool onField(LGCardValue v) { return m_field.cards().Exists(c => !c.m_gap && c.m_value == v); }
		private static int bit(int s) { return 1 << s; }

		private void setPriority(int s)
		{
			m_prepriority = m_priority;
			m_priority = s;
		}

		private void draw(int s)
		{
			m_deck.cardAt(m_deck.cardCount() - 1).move(hand(s));
		}

		private LGMDurakPlace seat(int s) { return placeById(s) as LGMDurakPlace; }
		private LGMCardHand hand(int s) { return seat(s) != null ? seat(s).m_hand : null; }
		private int myPlace() { return m_adapterHelper != null ? m_adapterHelper.m_myPlace : 0; }
		private LGADurak adapter() { return m_adapterHelper as LGADurak; }

		// ##########################################################################
		// packets, saved state, seats and views

		private LGData packet(string name)
		{
			LGData d = LGData.lgData(name);
			d.attrAddInt("place", myPlace());
			return d;
		}

		private void send(LGData d)
		{
			if (adapter() != null) adapter().gameSendAll(d);
		}

		/// <summary>
		/// After every change: the saved state, the seats' states, lights and clocks, the trump
		/// (the card while the deck lasts, then its suit) and the table.
		/// </summary>
		private void changed(int showstart)
		{
			if (adapter() != null)
			{
				adapter().m_state = m_state;
				adapter().gameSaveRecoverData(save());
			}
			foreach (LGMGamePlace p in m_places)
			{
				bool act = m_state == 2 && acting(p.m_id);
				p.m_light = p.m_id != m_next ? LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen
					: m_takes != 0 ? LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightRed : LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightYellow;
				if (m_state == 2 && p.m_scoreGame != 0) p.m_state = p.isOccupy() ? LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateOccupyBot : LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateEmptyBot;
				else if (act) p.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive;
				else if (m_state == 2 && p.m_id == m_next) p.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateShine;
				else p.m_state = p.isOccupy() ? LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateOccupy : LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateEmpty;
				if (adapter() != null && !act) adapter().gameStopTimerForPlace(p.m_place);
				else if (adapter() != null && !adapter().gameIsTimerRunningForPlace(p.m_place)) adapter().gameStartTimerForPlace(p.m_place);
				if (p.m_view != null) p.m_view.update();
			}
			ILGVCardTrump trump = m_trump.m_view as ILGVCardTrump;
			if (trump != null)
			{
				trump.m_showCard = m_state == 2 && !isEmpty();
				trump.m_showSuit = m_state == 2 && isEmpty();
				trump.update();
			}
			if (m_view is ILGVDurak) (m_view as ILGVDurak).updateDurak(showstart);
		}

		/// <summary>
		/// The RecoverData node: the counters LGADurak compares, the deck, the winners, the table,
		/// the players, the trump and each seat's hand (user0 is seat 1), and a player node a seat.
		/// </summary>
		private LGData save()
		{
			LGData r = LGData.lgData("RecoverData");
			r.attrAddInt("state", m_state);
			r.attrAddInt("ctr", m_ctr);
			r.attrAddInt("phase", m_phase);
			r.attrAddInt("passes", m_players.FindAll(s => passed(s)).Count);
			r.attrAddInt("passedPlayers", m_passedPlayers);
			r.attrAddInt("takes", m_takes);
			r.attrAddInt("current", m_current);
			r.attrAddInt("next", m_next);
			r.attrAddInt("first", m_first);
			r.attrAddInt("priority", m_priority);
			r.attrAddInt("prepriority", m_prepriority);
			r.attrAddInt("losers", m_losers);
			list(r.nodeAdd("deck"), "c", m_deck.cards().ConvertAll(c => c.m_id));
			list(r.nodeAdd("winners"), "w", m_winners);
			LGData info = r.nodeAdd("gameInfo");
			list(info.nodeAdd("table"), "c", m_field.cards().ConvertAll(c => c.m_gap ? 0 : c.m_id));
			list(info.nodeAdd("avail"), "p", m_players);
			info.attrAddInt("deckInfo.kozyr", m_trump.m_id);
			foreach (LGMGamePlace p in m_places)
			{
				list(info.nodeAdd("user" + (p.m_id - 1)), "c", (p as LGMDurakPlace).m_hand.cards().ConvertAll(c => c.m_id));
				LGData player = r.nodeAdd("player");
				player.attrAddInt("place", p.m_id);
				player.attrAddInt("misser", (p.m_id == myPlace() && adapter().gameIsMiss()) ? 1 : 0);
			}
			return r;
		}

		private void restore(LGData r)
		{
			m_state = r.attrInt("state");
			m_ctr = r.attrInt("ctr");
			m_phase = r.attrInt("phase");
			m_passedPlayers = r.attrInt("passedPlayers");
			m_takes = r.attrInt("takes");
			m_current = r.attrInt("current");
			m_next = r.attrInt("next");
			m_first = r.attrInt("first");
			m_priority = r.attrInt("priority");
			m_prepriority = r.attrInt("prepriority");
			m_losers = r.attrInt("losers");
			m_players = list(r.node("gameInfo.avail"), "p");
			m_winners = list(r.node("winners"), "w");
			m_deck.fillFromNode(r.node("deck"));
			if (m_deck.m_view is ILGVCardDeck) (m_deck.m_view as ILGVCardDeck).onShuffle();
			m_trump.m_id = r.attrInt("gameInfo.deckInfo.kozyr");
			m_field.cleanImmediate();
			List<int> table = list(r.node("gameInfo.table"), "c");
			for (int i = 0; i < table.Count; i++)
			{
				if (table[i] != 0) LGMCard.card(table[i]).move(m_field, i);
			}
			foreach (LGMGamePlace p in m_places) p.m_scoreGame = m_winners.IndexOf(p.m_id) + 1;
		}

		private static void list(LGData node, string prefix, List<int> values)
		{
			for (int i = 0; i < values.Count; i++) node.attrAddInt(prefix + i, values[i]);
		}

		private static List<int> list(LGData node, string prefix)
		{
			List<int> values = new List<int>();
			for (int i = 0; node != null && node.isAttr(prefix + i); i++) values.Add(node.attrInt(prefix + i));
			return values;
		}
	}
}
