using System;
using System.Collections.Generic;
using System.Linq;
using SELSALIO.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Durak;
using SELSALIO.Game.Durak.Convention;
using SELSALIO.Game.Durak.Place;
using SELSALIO.Models;
using Xunit;

namespace SELSALIO.Tests.Durak
{
	/// <summary>
	/// The rules of LGMDurak, driven as at a table: a deal and moves arrive as the packets every
	/// client receives; getAvail answers for the seat the test sits at.
	/// </summary>
	public class LGMDurakTests
	{
		const int S = 1, Cl = 2, D = 3, H = 4;

		// card id of a rank (6..14) and suit
		static int C(int rank, int suit) { return (suit - 1) * 13 + rank - 1; }

		// a table of seats with me at seat me, dealt so that seat i gets hands[i-1]; deck lists the
		// cards left in the deck from the bottom (the trump) up, or is empty when the trump is dealt
		static LGMDurak Table(int me, Action<LGMDurak> options, int[] deck, params int[][] hands)
		{
			LGMDurak m = new LGMDurak();
			if (options != null) options(m);
			m.m_adapterHelper = new LGADurak() { m_myPlace = me };
			m.m_convention = new LGMDurakConvention() { m_bet = 100 };
			for (int i = 1; i <= hands.Length; i++)
			{
				var p = m.placeNew(new LGMPlace(i));
				p.m_game = m;
				p.create();
				m.m_places.Add(p);
			}
			LGData deal = LGData.lgData("ShuffleDeck");
			int k = 0;
			foreach (int id in deck.Concat(hands.Reverse().SelectMany(h => h))) deal.attrAddInt("c" + k++, id);
			m.receive(null, deal);
			return m;
		}

		static void Play(LGMDurak m, int place, string what, int card = 0, int pos = 0)
		{
			LGData d = LGData.lgData(what);
			d.attrAddInt("place", place);
			d.attrAddInt("card", card);
			d.attrAddInt("pos", pos);
			m.receive(null, d);
		}

		static List<int> Hand(LGMDurak m, int seat)
		{
			return (m.placeById(seat) as LGMDurakPlace).m_hand.cards().ConvertAll(c => c.m_id);
		}

		[Fact]
		public void HigherCardOfTheSuitOrATrumpBeats()
		{
			// hearts are trumps; seat 1 holds the lowest trump and attacks seat 2
			LGMDurak m = Table(2, null, new[] { C(14, H) },
				new[] { C(6, H), C(9, S), C(9, H), C(7, Cl), C(8, Cl), C(10, Cl) },
				new[] { C(10, S), C(8, S), C(13, D), C(7, H), C(11, H), C(6, S) });
			Assert.Equal(1, m.current());
			Assert.Equal(2, m.next());

			Play(m, 1, "Turn", C(9, S), 0);
			var avail = m.getAvail();
			Assert.Equal(new[] { C(10, S), C(7, H), C(11, H) }.OrderBy(i => i), avail.Keys.OrderBy(i => i));

			Play(m, 1, "Turn", C(9, H), 2);   // a trump attack: only a higher trump beats it
			avail = m.getAvail();
			Assert.Equal(new List<int> { 1, 3 }, avail[C(11, H)]);
			Assert.Equal(new List<int> { 1 }, avail[C(7, H)]);

			Play(m, 2, "Turn", C(8, S), 1);   // refused by every client alike
			Assert.True(m.m_field.cardAt(1).m_gap);
			Play(m, 2, "Turn", C(10, S), 1);
			Assert.Equal(C(10, S), m.m_field.cardAt(1).m_id);
		}

		[Fact]
		public void WhoMayThrowIn()
		{
			int[][] hands = {
				new[] { C(6, H), C(9, S), C(6, S), C(7, S), C(8, S), C(6, Cl) },
				new[] { C(10, S), C(11, S), C(12, S), C(13, S), C(14, S), C(7, Cl) },
				new[] { C(8, Cl), C(10, Cl), C(11, Cl), C(12, Cl), C(13, Cl), C(14, Cl) },
				new[] { C(9, D), C(6, D), C(7, D), C(8, D), C(10, D), C(11, D) } };
			Func<int, Action<LGMDurak>, LGMDurak> attacked = (me, options) => {
				LGMDurak t = Table(me, options, new[] { C(14, H) }, hands);
				Play(t, 1, "Turn", C(9, S), 0);
				return t;
			};

			// seat 1 attacks seat 2; seat 4 may add its nine, but not when only the defender's
			// neighbours may, nor as the defender's partner
			Assert.True(attacked(4, null).getAvail().ContainsKey(C(9, D)));
			Assert.False(attacked(4, m => m.addnearonlySet(true)).getAvail().ContainsKey(C(9, D)));
			Assert.False(attacked(4, m => m.teamsSet(true)).getAvail().ContainsKey(C(9, D)));

			// with priority the defender waits until the attacker ends his move
			LGMDurak p = attacked(2, m => m.prioritySet(true));
			Assert.Empty(p.getAvail());
			Play(p, 1, "Phase");
			Assert.Equal(2, p.priority());
			Assert.True(p.getAvail().ContainsKey(C(10, S)));
		}

		[Fact]
		public void ThrowInNeedsTheRankAndRoom()
		{
			// "do zavala" (3) lifts the limit of six attacks: the defender's cards still bound them
			foreach (int type in new[] { 1, 3 })
			{
				LGMDurak m = Table(3, t => t.gameTypeSet(type), new[] { C(10, H) },
					new[] { C(6, H), C(9, S), C(9, Cl), C(9, D), C(7, S), C(8, S) },
					new[] { C(7, H), C(8, H), C(11, H), C(12, H), C(13, H), C(14, H) },
					new[] { C(9, H), C(7, Cl), C(6, S), C(6, Cl), C(6, D), C(10, D) });

				Play(m, 1, "Turn", C(9, S), 0);
				Assert.Equal(new[] { C(9, H) }, m.getAvail().Keys);   // only ranks on the field

				int[,] moves = { { 2, C(7, H), 1 }, { 1, C(9, Cl), 2 }, { 2, C(8, H), 3 }, { 1, C(9, D), 4 }, { 2, C(11, H), 5 },
					{ 1, C(7, S), 6 }, { 2, C(12, H), 7 }, { 1, C(8, S), 8 }, { 2, C(13, H), 9 }, { 3, C(9, H), 10 } };
				for (int i = 0; i < moves.GetLength(0); i++) Play(m, moves[i, 0], "Turn", moves[i, 1], moves[i, 2]);
				Assert.Empty(m.getAvail());   // a seven fits the field, but the defender has one card for one attack

				// the last cover ends the bout by itself: the defender is out, the next one attacks
				Play(m, 2, "Turn", C(14, H), 11);
				Assert.Equal(0, m.m_field.cardCount());
				Assert.Equal(12, m.m_trash.cardCount());
				Assert.Equal(3, m.current());
				Assert.Equal(1, m.next());
			}
		}

		[Fact]
		public void TransferPassesTheAttackOn()
		{
			int[][] hands = {
				new[] { C(6, H), C(9, S), C(7, Cl), C(8, Cl), C(10, Cl), C(11, Cl) },
				new[] { C(9, Cl), C(10, S), C(13, D), C(7, D), C(8, D), C(6, S) },
				new[] { C(9, D), C(12, Cl), C(13, Cl), C(14, Cl), C(6, D), C(6, Cl) } };
			LGMDurak podkidnoy = Table(2, null, new[] { C(14, H) }, hands);
			Play(podkidnoy, 1, "Turn", C(9, S), 0);
			Assert.False(podkidnoy.getAvail().ContainsKey(C(9, Cl)));

			LGMDurak perevodnoy = Table(2, m => m.gameTypeSet(2), new[] { C(14, H) }, hands);
			Play(perevodnoy, 1, "Turn", C(9, S), 0);
			Assert.Equal(new List<int> { 2 }, perevodnoy.getAvail()[C(9, Cl)]);
			Play(perevodnoy, 2, "Turn", C(9, Cl), 2);
			Assert.Equal(2, perevodnoy.current());
			Assert.Equal(3, perevodnoy.next());
			Assert.True(perevodnoy.m_field.cardAt(3).m_gap);
		}

		[Fact]
		public void TakerGetsTheFieldAndHandsRefillInTurnOrder()
		{
			// the deck keeps the trump at the bottom, then eight and seven of spades on top
			LGMDurak m = Table(1, null, new[] { C(14, H), C(8, S), C(7, S) },
				new[] { C(6, H), C(9, S), C(7, Cl), C(8, Cl), C(10, Cl), C(11, Cl) },
				new[] { C(10, S), C(13, D), C(7, D), C(8, D), C(6, S), C(12, D) },
				new[] { C(9, D), C(12, Cl), C(13, Cl), C(14, Cl), C(6, D), C(6, Cl) });

			Play(m, 1, "Turn", C(9, S), 0);
			Play(m, 2, "Take");
			Assert.Equal(1, m.takes());
			Play(m, 3, "Turn", C(9, D), 2);   // attackers may still add while the defender takes
			Play(m, 1, "Pass");
			Assert.Equal(2, m.m_field.cardCount() / 2);
			Play(m, 3, "Pass");

			Assert.Contains(C(9, S), Hand(m, 2));
			Assert.Contains(C(9, D), Hand(m, 2));
			Assert.Contains(C(7, S), Hand(m, 1));   // the first attacker draws first
			Assert.Contains(C(8, S), Hand(m, 3));
			Assert.Equal(1, m.m_deck.cardCount());
			Assert.Equal(3, m.current());           // the taker is skipped
			Assert.Equal(1, m.next());
		}

		[Fact]
		public void LastOneWithCardsLosesAndTheOtherWinsThePot()
		{
			// twelve cards: the deck is empty after the deal
			LGMDurak m = Table(1, null, new int[0],
				new[] { C(6, H), C(9, S), C(9, Cl), C(9, D), C(7, S), C(8, S) },
				new[] { C(7, H), C(8, H), C(11, H), C(12, H), C(13, H), C(14, H) });

			int[,] moves = { { 1, C(9, S), 0 }, { 2, C(7, H), 1 }, { 1, C(9, Cl), 2 }, { 2, C(8, H), 3 }, { 1, C(9, D), 4 },
				{ 2, C(11, H), 5 }, { 1, C(7, S), 6 }, { 2, C(12, H), 7 }, { 1, C(8, S), 8 }, { 2, C(13, H), 9 } };
			for (int i = 0; i < moves.GetLength(0); i++) Play(m, moves[i, 0], "Turn", moves[i, 1], moves[i, 2]);
			Play(m, 1, "Pass");
			Assert.Equal(2, m.current());   // the defender held, so he attacks

			Play(m, 2, "Turn", C(14, H), 0);
			Assert.Empty(m.getAvail());
			Play(m, 1, "Take");

			Assert.Equal(5, (m.m_adapterHelper as LGADurak).m_state);
			Assert.Equal(0, m.getWinForPlace(m.placeById(1)));
			Assert.Equal(200, m.getWinForPlace(m.placeById(2)));
		}

		[Fact]
		public void DealWithTooManyCardsOfASuitIsRefused()
		{
			// 24 cards in rank order alternate the suits; the hands are dealt six at a time from the top
			List<int> fair = new List<int>();
			for (int rank = 9; rank <= 14; rank++)
				for (int suit = 1; suit <= 4; suit++) fair.Add(C(rank, suit));
			int[] five = { C(9, S), C(10, S), C(11, S), C(12, S), C(13, S), C(9, Cl) };
			List<int> unfair = fair.Except(five).Concat(five).ToList();

			Func<List<int>, bool> check = ids => {
				LGData deal = LGData.lgData("ShuffleDeck");
				for (int i = 0; i < ids.Count; i++) deal.attrAddInt("c" + i, ids[i]);
				return new LGMDurakDeck().shuffleCheck(deal);
			};
			Assert.True(check(fair));
			Assert.False(check(unfair));
		}
	}
}
