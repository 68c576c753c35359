using System;
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Bura.Place;

namespace SELSALIO.Game.Bura
{
	/// <summary>
	/// The rules of Bura (game type 2) and of its "kozel" variant (bkozel2, type 1). Every client of
	/// the table runs them on the same packets in the same order (the server relays each packet to
	/// all players, the sender too); the only chance is the server's shuffle. A local action (turn,
	/// combo, bura) is checked and sent, and takes effect when its packet comes back to receive.
	///
	/// 36 cards; the bottom card of the deck is the trump. Each seat holds three cards. The leader
	/// lays one to three cards of one suit, or a combination; every other seat in turn lays as many
	/// cards. A seat whose cards each beat a card of those holding the trick (a higher card of the
	/// suit, or a trump against another suit) holds it now (current()); the cards of a combination
	/// are not beaten. The holder takes the trick and its points (ace 11, ten 10, king 4, queen 3,
	/// jack 2; the ten ranks above the king), all draw back to three one card at a time from him,
	/// and he leads. When the hands are out the seat with the most points wins the round; in Bura
	/// a leader holding three trumps may show them ("bura") and wins the round at once. The round's
	/// winner scores a game point and leads the next round; the first to maxScore points wins the
	/// game and the bets of all.
	///
	/// Field slot j * n + k holds card j of the k-th seat after the trick's opener (n seats, one
	/// row a seat). Packets: ShuffleDeck (c0, c1, ... card ids, bottom first), Turn (place, cards
	/// "id,id,..."), Combo and Bura (place).
	/// </summary>
	public class LGMBura : LGMGame
	{
		private const int HandSize = 3;

		// the combinations isInCombo names
		public const int ComboBura = 1;		// three trumps
		public const int ComboMolodka = 2;	// three cards of another suit
		public const int ComboMoska = 3;	// three aces

		public LGMCardTrump m_trump;
		public LGMBuraDeck m_deck;
		public LGMCardField m_field;
		public LGMCardField m_turner;
		/// <summary>
		/// 2 in Bura: the cards of the seats that do not hold the trick lie face down; 0 in kozel.
		/// </summary>
		public int m_facedown;
		/// <summary>
		/// 2 while the local player leads holding a bura he may show (Bura only), else 0.
		/// </summary>
		public int m_winByBura;

		private int m_gameType = 1;
		private int m_maxScore = 1;

		// state, saved in RecoverData: 0 before the first deal, 2 playing, 4 round over, 5 game over
		private int m_state;
		private int m_ctr;
		private int m_current;		// holds the trick; leads on an empty field
		private int m_next;			// moves now, 0 for nobody
		private int m_opener;		// opened the trick
		private int m_count;		// cards a seat lays in this trick
		private bool m_combo;		// the trick was opened with a combination
		private int m_surrender;	// the seat whose surrender is being voted on
		private int m_stateSaved;

		public LGMBura()
		{
			m_trump = new LGMCardTrump();
			m_deck = new LGMBuraDeck();
			m_deck.m_model = this;
			m_field = new LGMCardField();
			m_turner = new LGMCardField();
		}

		public override LGMGamePlace placeNew(LGMPlace place)
		{
			return new LGMBuraPlace(place.m_id, place, place.m_user);
		}

		protected override void onContext(LGMGameContext context)
		{
			rows();
		}

		// ##########################################################################
		// options

		/// <summary>
		/// 1 kozel, 2 bura.
		/// </summary>
		public void gameTypeSet(int type)
		{
			m_gameType = type;
			m_facedown = type == 2 ? 2 : 0;
		}

		/// <summary>
		/// The game points (rounds won) that win the game.
		/// </summary>
		public void maxScoreSet(int score) { m_maxScore = Math.Max(score, 1); }

		// ##########################################################################
		// state asked by the adapter and the views

		public int current() { return m_current; }
		public int next() { return m_next; }
		/// <summary>
		/// 0 a trick is led, 1 the others answer.
		/// </summary>
		public int phase() { return m_field.cardCount() == 0 ? 0 : 1; }

		/// <summary>
		/// The local player's plays now, each a list of card ids; a combination he may lead is
		/// one more entry: his seat index, the combination, the negated ids of its cards.
		/// </summary>
		public List<List<int>> getAvail()
		{
			List<List<int>> avail = options(myPlace());
			List<int> combo = comboOf(myPlace());
			if (combo != null) avail.Add(combo);
			return avail;
		}

		/// <summary>
		/// The combination three cards make, or null: three trumps (ComboBura), three cards of
		/// another suit (ComboMolodka), three aces (ComboMoska).
		/// </summary>
		public int? isInCombo(List<LGMCard> cards)
		{
			if (cards == null || cards.Count != HandSize) return null;
			if (cards.TrueForAll(c => c.m_suit == cards[0].m_suit)) return cards[0].m_suit == m_trump.m_suit ? ComboBura : ComboMolodka;
			if (cards.TrueForAll(c => c.m_value == LGCardValue.LGCardValueAce)) return ComboMoska;
			return null;
		}

		/// <summary>
		/// What a seat wins (hundredths): at the end the seats with the most game points share the
		/// bets of all; a seat that surrenders loses. Nothing while the game runs.
		/// </summary>
		public override int getWinForPlace(LGMGamePlace place)
		{
			if (place == null || m_convention == null || placeById(place.m_id) == null || (m_state != 5 && m_surrender == 0)) return 0;
			List<LGMGamePlace> left = m_places.FindAll(p => p.m_id != m_surrender);
			int best = 0;
			foreach (LGMGamePlace p in left) best = Math.Max(best, p.m_scoreGame);
			List<LGMGamePlace> winners = left.FindAll(p => p.m_scoreGame == best);
			return winners.Exists(p => p.m_id == place.m_id) ? m_convention.m_bet * m_places.Count / winners.Count : 0;
		}

		/// <summary>
		/// A surrender is a finished game in which the seat loses: LGABura verifies it as a finish.
		/// </summary>
		public override void onSendSurrenderBefore(LGMGamePlace place)
		{
			m_surrender = place != null ? place.m_id : 0;
			if (adapter() == null) return;
			m_stateSaved = adapter().m_state;
			adapter().m_state = 5;
		}

		public override void onSendSurrenderAfter(LGMGamePlace place)
		{
			m_surrender = 0;
			if (adapter() != null) adapter().m_state = m_stateSaved;
		}

		// ##########################################################################
		// the local player's actions

		/// <summary>
		/// Lays the cards, comma-joined ids, if they are one of getAvail's plays.
		/// </summary>
		public void turn(string cards)
		{
			List<int> ids = parse(cards);
			if (options(myPlace()).Exists(o => same(o, ids))) send(packet("Turn", cards));
		}

		/// <summary>
		/// Leads the combination getAvail offers, given as its entry joined by commas.
		/// </summary>
		public void combo(string cards)
		{
			List<int> entry = comboOf(myPlace());
			if (entry != null && same(entry, parse(cards))) send(packet("Combo", null));
		}

		/// <summary>
		/// Shows a bura: the round is won.
		/// </summary>
		public void bura()
		{
			if (mayBura(myPlace())) send(packet("Bura", null));
		}

		// ##########################################################################
		// from the server

		/// <summary>
		/// The server's order for a new deal (a permutation of 0..35, comma separated), sent to this
		/// client only. A deal that gives a hand a combination is refused and shuffled again; a fair
		/// one goes to all.
		/// </summary>
		public override void shuffle(LGMError error, string data)
		{
			if (error != null || data == null || m_state == 2 || adapter() == null) return;
			string[] order = data.Split(',');
			LGMCardDeck deck = LGMCardDeck.deck(order.Length);
			LGData deal = LGData.lgData("ShuffleDeck");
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
			else if (data.name() == "Turn") done = options(s).Exists(o => same(o, parse(data.attrStr("cards")))) && play(s, parse(data.attrStr("cards")), false);
			else if (data.name() == "Combo") done = comboOf(s) != null && play(s, hand(s).cards().ConvertAll(c => c.m_id), true);
			else if (data.name() == "Bura") done = mayBura(s) && roundOver(s);
			if (done)
			{
				m_ctr++;
				changed();
			}
			if (m_view != null) m_view.receive(data);
			// the end of a round or of the game goes to the server as a vote on the results
			if (state != 2 || adapter() == null || adapter().root == null) return;
			if (m_state == 4 && myPlace() == m_current) adapter().gameSendRoundEnd();
			if (m_state == 5) adapter().gameSendGameEnd();
		}

		public override void loadRecoverData(LGMError error, LGData data, bool immediate)
		{
			LGData r = (error == null && data != null) ? data.node("RecoverData") : null;
			if (r != null && r.node("gameInfo") != null) restore(r);
			base.loadRecoverData(error, data, immediate);
			m_winByBura = mayBura(myPlace()) ? 2 : 0;
		}

		public override void gameEnd(LGMGameResult result)
		{
			// a game ended by a vote is over too, so the next begin deals a new game
			if (m_state == 2 || m_state == 4) m_state = 5;
			m_next = 0;
			if (adapter() != null) adapter().m_state = m_state;
			base.gameEnd(result);
		}

		// ##########################################################################
		// rules

		/// <summary>
		/// Three cards a seat from the top, seat by seat; the bottom card is the trump. Seat 1 leads
		/// a new game, the last round's winner (after a drawn round: the last trick's taker) the
		/// next round.
		/// </summary>
		private void deal(LGData data)
		{
			if (m_state == 2) return;
			bool game = m_state != 4;
			rows();
			m_field.cleanImmediate();
			m_deck.fillFromNode(data);
			if (m_deck.m_view is ILGVCardDeck) (m_deck.m_view as ILGVCardDeck).onShuffle();
			if (placeCount() < 2 || m_deck.cardCount() < HandSize * placeCount()) return;

			m_trump.m_id = m_deck.cardAt(0).m_id;
			foreach (LGMGamePlace p in m_places)
			{
				LGMBuraPlace b = p as LGMBuraPlace;
				if (game) b.m_scoreGame = 0;
				b.m_scoreRound = 0;
				b.m_trick.cleanImmediate();
				b.m_hand.cleanImmediate();
				b.m_hand.m_trump = (int)m_trump.m_suit;
				for (int i = 0; i < HandSize; i++) draw(p.m_id);
			}
			if (game || m_current == 0) m_current = m_places[0].m_id;
			m_opener = m_next = m_current;
			m_count = 0;
			m_combo = false;
			m_ctr = 0;
			m_state = 2;
			changed();
		}

		/// <summary>
		/// Seat s lays the cards ids (checked by the caller): on an empty field it opens the trick.
		/// </summary>
		private bool play(int s, List<int> ids, bool combo)
		{
			int n = placeCount();
			if (m_field.cardCount() == 0)
			{
				m_opener = m_current = s;
				m_count = ids.Count;
				m_combo = combo;
			}
			int k = offset(s);
			for (int j = 0; j < ids.Count; j++) hand(s).cardFind(ids[j]).move(m_field, j * n + k);
			if (s != m_opener && !m_combo && beats(laid(s), laid(m_current))) m_current = s;
			m_next = step(s);
			if (m_next == m_opener) take();
			return true;
		}

		/// <summary>
		/// Whether each card of a beats another card of b.
		/// </summary>
		private bool beats(List<LGMCard> a, List<LGMCard> b)
		{
			if (a.Count == 0) return true;
			for (int i = 0; i < b.Count; i++)
			{
				List<LGMCard> rest = new List<LGMCard>(b);
				rest.RemoveAt(i);
				if (beats(a[0], b[i]) && beats(a.GetRange(1, a.Count - 1), rest)) return true;
			}
			return false;
		}

		private bool beats(LGMCard a, LGMCard b)
		{
			return a.m_suit == b.m_suit ? strength(a) > strength(b) : a.m_suit == m_trump.m_suit;
		}

		/// <summary>
		/// The holder takes the trick; all draw back to three, one card a seat at a time from him,
		/// while the deck has a card for every seat; he leads, or the round is over.
		/// </summary>
		private void take()
		{
			LGMBuraPlace h = seat(m_current);
			foreach (LGMCard c in new List<LGMCard>(m_field.cards()))
			{
				if (c.m_gap) continue;
				h.m_scoreRound += points(c);
				c.move(h.m_trick);
			}
			m_field.cleanImmediate();
			while (h.m_hand.cardCount() < HandSize && m_deck.cardCount() >= placeCount())
			{
				for (int k = 0, s = m_current; k < placeCount(); k++, s = step(s)) draw(s);
			}
			m_count = 0;
			m_combo = false;
			m_opener = m_next = m_current;
			if (h.m_hand.cardCount() == 0) roundOver(winner());
		}

		/// <summary>
		/// The seat with the most points in the round, 0 for a draw.
		/// </summary>
		private int winner()
		{
			int w = 0, best = -1;
			foreach (LGMGamePlace p in m_places)
			{
				if (p.m_scoreRound > best) { best = p.m_scoreRound; w = p.m_id; }
				else if (p.m_scoreRound == best) w = 0;
			}
			return w;
		}

		/// <summary>
		/// The round is won by w (0: drawn): a game point; the game is over at maxScore.
		/// </summary>
		private bool roundOver(int w)
		{
			if (w != 0)
			{
				m_places.Find(p => p.m_id == w).m_scoreGame++;
				m_current = w;
			}
			m_next = 0;
			m_state = m_places.Exists(p => p.m_scoreGame >= m_maxScore) ? 5 : 4;
			if (m_view != null)
			{
				LGMGameRoundResult result = new LGMGameRoundResult();
				foreach (LGMGamePlace p in m_places) result.add(p.m_user != null ? p.m_user.m_user : null, p.m_scoreRound, string.Empty, p.m_scoreGame, string.Empty);
				roundEnd(result);
			}
			return true;
		}

		/// <summary>
		/// The plays of seat s now: leading, any one to three cards of one suit; answering, any
		/// cards as many as the leader laid.
		/// </summary>
		private List<List<int>> options(int s)
		{
			List<List<int>> l = new List<List<int>>();
			LGMCardHand h = hand(s);
			if (m_state != 2 || s != m_next || h == null) return l;
			List<LGMCard> cards = h.cards();
			for (int mask = 1; mask < (1 << cards.Count); mask++)
			{
				List<LGMCard> set = cards.FindAll(c => (mask & (1 << cards.IndexOf(c))) != 0);
				if (m_field.cardCount() == 0 ? set.TrueForAll(c => c.m_suit == set[0].m_suit) : set.Count == m_count)
					l.Add(set.ConvertAll(c => c.m_id));
			}
			return l;
		}

		/// <summary>
		/// The getAvail entry of the combination seat s may lead now, or null.
		/// </summary>
		private List<int> comboOf(int s)
		{
			LGMCardHand h = hand(s);
			int? combo = h != null ? isInCombo(h.cards()) : null;
			if (m_state != 2 || s != m_next || m_field.cardCount() != 0 || combo == null) return null;
			List<int> l = new List<int> { s - 1, combo.Value };
			foreach (LGMCard c in h.cards()) l.Add(-c.m_id);
			return l;
		}

		private bool mayBura(int s)
		{
			LGMCardHand h = hand(s);
			return m_gameType == 2 && m_state == 2 && s == m_next && m_field.cardCount() == 0 && h != null && isInCombo(h.cards()) == ComboBura;
		}

		private static int points(LGMCard c)
		{
			switch (c.m_value)
			{
				case LGCardValue.LGCardValueAce: return 11;
				case LGCardValue.LGCardValue10: return 10;
				case LGCardValue.LGCardValueKing: return 4;
				case LGCardValue.LGCardValueQueen: return 3;
				case LGCardValue.LGCardValueJack: return 2;
			}
			return 0;
		}

		private static int strength(LGMCard c) { return points(c) * 20 + (int)c.m_value; }

		// the cards seat s laid in this trick
		private List<LGMCard> laid(int s)
		{
			List<LGMCard> l = new List<LGMCard>();
			for (int i = offset(s); i < m_field.cardCount(); i += placeCount()) l.Add(m_field.cardAt(i));
			return l;
		}

		private int offset(int s)
		{
			int n = placeCount();
			return (index(s) - index(m_opener) + n) % n;
		}

		private int step(int s) { return m_places[(index(s) + 1) % placeCount()].m_id; }
		private int index(int s) { return m_places.FindIndex(p => p.m_id == s); }

		private void rows() { m_field.m_rows = m_turner.m_rows = Math.Max(placeCount(), 1); }

		private void draw(int s)
		{
			m_deck.cardAt(m_deck.cardCount() - 1).move(hand(s));
		}

		private LGMBuraPlace seat(int s) { return placeById(s) as LGMBuraPlace; }
		private LGMCardHand hand(int s) { return seat(s) != null ? seat(s).m_hand : null; }
		private int myPlace() { return m_adapterHelper != null ? m_adapterHelper.m_myPlace : 0; }
		private LGABura adapter() { return m_adapterHelper as LGABura; }

		private static List<int> parse(string ids)
		{
			List<int> l = new List<int>();
			foreach (string id in (ids ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries)) l.Add(id.stringToInt());
			return l;
		}

		private static bool same(List<int> a, List<int> b)
		{
			return a.Count == b.Count && a.TrueForAll(b.Contains) && b.TrueForAll(a.Contains);
		}

		// ##########################################################################
		// packets, saved state and views

		private LGData packet(string name, string cards)
		{
			LGData d = LGData.lgData(name);
			d.attrAddInt("place", myPlace());
			if (cards != null) d.attrAddStr("cards", cards);
			return d;
		}

		private void send(LGData d)
		{
			if (adapter() != null) adapter().gameSendAll(d);
		}

		/// <summary>
		/// After every change: the saved state, the seats' states, lights and clocks (the seat to
		/// move runs), the trump and the table.
		/// </summary>
		private void changed()
		{
			m_winByBura = mayBura(myPlace()) ? 2 : 0;
			if (adapter() != null)
			{
				adapter().m_state = m_state;
				adapter().gameSaveRecoverData(save());
			}
			foreach (LGMGamePlace p in m_places)
			{
				bool act = m_state == 2 && p.m_id == m_next;
				p.m_light = act ? LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen : LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightWhite;
				p.m_state = act ? LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive
					: p.isOccupy() ? LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateOccupy : LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateEmpty;
				if (adapter() != null && !act) adapter().gameStopTimerForPlace(p.m_place);
				else if (adapter() != null && !adapter().gameIsTimerRunningForPlace(p.m_place)) adapter().gameStartTimerForPlace(p.m_place);
				if (p.m_view != null) p.m_view.update();
			}
			if (m_trump.m_view is ILGVCardTrump) (m_trump.m_view as ILGVCardTrump).update();
			if (m_view is ILGVBura) (m_view as ILGVBura).updateBura();
		}

		/// <summary>
		/// The RecoverData node: the state, the deck, the table, the trump and each seat's hand
		/// (user0 is seat 1), and a player node a seat with its game score and round points.
		/// </summary>
		private LGData save()
		{
			LGData r = LGData.lgData("RecoverData");
			r.attrAddInt("state", m_state);
			r.attrAddInt("ctr", m_ctr);
			r.attrAddInt("current", m_current);
			r.attrAddInt("next", m_next);
			r.attrAddInt("opener", m_opener);
			r.attrAddInt("count", m_count);
			r.attrAddInt("combo", m_combo ? 1 : 0);
			list(r.nodeAdd("deck"), "c", m_deck.cards().ConvertAll(c => c.m_id));
			LGData info = r.nodeAdd("gameInfo");
			list(info.nodeAdd("table"), "c", m_field.cards().ConvertAll(c => c.m_gap ? 0 : c.m_id));
			info.attrAddInt("deckInfo.kozyr", m_trump.m_id);
			foreach (LGMGamePlace p in m_places)
			{
				list(info.nodeAdd("user" + (p.m_id - 1)), "c", (p as LGMBuraPlace).m_hand.cards().ConvertAll(c => c.m_id));
				LGData player = r.nodeAdd("player");
				player.attrAddInt("place", p.m_id);
				player.attrAddInt("score", p.m_scoreGame);
				player.attrAddInt("points", p.m_scoreRound);
				player.attrAddInt("misser", (p.m_id == myPlace() && adapter() != null && adapter().gameIsMiss()) ? 1 : 0);
			}
			return r;
		}

		/// <summary>
		/// The seats restore their hands and scores themselves (LGMBuraPlace).
		/// </summary>
		private void restore(LGData r)
		{
			m_state = r.attrInt("state");
			m_ctr = r.attrInt("ctr");
			m_current = r.attrInt("current");
			m_next = r.attrInt("next");
			m_opener = r.attrInt("opener");
			m_count = r.attrInt("count");
			m_combo = r.attrInt("combo") != 0;
			rows();
			m_deck.fillFromNode(r.node("deck"));
			if (m_deck.m_view is ILGVCardDeck) (m_deck.m_view as ILGVCardDeck).onShuffle();
			m_trump.m_id = r.attrInt("gameInfo.deckInfo.kozyr");
			m_field.cleanImmediate();
			List<int> table = list(r.node("gameInfo.table"), "c");
			for (int i = 0; i < table.Count; i++)
			{
				if (table[i] != 0) LGMCard.card(table[i]).move(m_field, i);
			}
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
