using System;
using System.Collections.Generic;
using System.Linq;
using SELSALIO.Common;
using SELSALIO.Game.Bura;
using SELSALIO.Game.Bura.Convention;
using SELSALIO.Game.Bura.Place;
using SELSALIO.Game.Common.Card;
using SELSALIO.Models;
using Xunit;

namespace SELSALIO.Tests.Bura
{
	/// <summary>
	/// The rules of LGMBura, driven as at a table: a deal and moves arrive as the packets every
	/// client receives; getAvail answers for the seat the test sits at.
	/// </summary>
	public class LGMBuraTests
	{
		const int S = 1, Cl = 2, D = 3, H = 4;

		// card id of a rank (6..14) and suit
		static int C(int rank, int suit) { return (suit - 1) * 13 + rank - 1; }

		// a table of seats with me at seat me, dealt so that seat i gets hands[i-1]; deck lists the
		// cards left in the deck from the bottom (the trump) up, or is empty when the trump is dealt
		static LGMBura Table(int me, int type, int maxScore, int[] deck, params int[][] hands)
		{
			LGMBura m = new LGMBura();
			m.gameTypeSet(type);
			m.maxScoreSet(maxScore);
			m.m_adapterHelper = new LGABura() { m_myPlace = me };
			m.m_convention = new LGMBuraConvention() { m_bet = 100 };
			for (int i = 1; i <= hands.Length; i++)
			{
				var p = m.placeNew(new LGMPlace(i));
				p.m_game = m;
				p.create();
				m.m_places.Add(p);
			}
			Deal(m, deck, hands);
			return m;
		}

		static void Deal(LGMBura m, int[] deck, params int[][] hands)
		{
			LGData deal = LGData.lgData("ShuffleDeck");
			int k = 0;
			foreach (int id in deck.Concat(hands.SelectMany(h => h).Reverse())) deal.attrAddInt("c" + k++, id);
			m.receive(null, deal);
		}

		static void Play(LGMBura m, int place, string what, params int[] cards)
		{
			LGData d = LGData.lgData(what);
			d.attrAddInt("place", place);
			d.attrAddStr("cards", string.Join(",", cards));
			m.receive(null, d);
		}

		static LGMBuraPlace Seat(LGMBura m, int seat) { return m.placeById(seat) as LGMBuraPlace; }

		static string Sets(List<List<int>> avail)
		{
			return string.Join(" ", avail.Select(o => string.Join(",", o.OrderBy(i => i))).OrderBy(s => s));
		}

		[Fact]
		public void HigherCardOfTheSuitOrATrumpHoldsTheTrick()
		{
			// hearts are trumps; seat 1 leads, the trick goes to the seat holding it at the end
			LGMBura m = Table(3, 2, 2, new[] { C(14, H), C(6, D), C(9, D), C(12, D) },
				new[] { C(13, Cl), C(13, S), C(8, D) },
				new[] { C(10, Cl), C(12, S), C(7, D) },
				new[] { C(12, Cl), C(7, H), C(6, S) });
			Play(m, 1, "Turn", C(13, Cl));
			Play(m, 2, "Turn", C(10, Cl));   // the ten ranks above the king
			Assert.Equal(2, m.current());
			Assert.Equal(3, m.getAvail().Count);   // any one card answers
			Play(m, 3, "Turn", C(12, Cl));   // beats no card of the holder

			Assert.Equal(17, Seat(m, 2).m_scoreRound);
			Assert.Equal(2, m.next());
			Assert.Contains(C(12, D), Seat(m, 2).m_hand.cards().ConvertAll(c => c.m_id));   // the taker draws first

			Play(m, 2, "Turn", C(12, S));
			Play(m, 3, "Turn", C(7, H));
			Play(m, 1, "Turn", C(13, S));    // a higher spade, but the holder's card is a trump
			Assert.Equal(7, Seat(m, 3).m_scoreRound);
			Assert.Equal(3, m.current());
		}

		[Fact]
		public void SeveralCardsOfOneSuitAreTakenWhenEachIsBeaten()
		{
			int[][] hands = { new[] { C(14, Cl), C(6, Cl), C(13, D) }, new[] { C(10, Cl), C(7, H), C(8, S) } };
			LGMBura m = Table(1, 2, 2, new[] { C(14, H), C(6, D) }, hands);
			Assert.Equal(Sets(new List<List<int>> { new List<int> { C(14, Cl) }, new List<int> { C(6, Cl) }, new List<int> { C(13, D) },
				new List<int> { C(14, Cl), C(6, Cl) } }), Sets(m.getAvail()));

			Play(m, 1, "Turn", C(14, Cl), C(6, Cl));
			Play(m, 2, "Turn", C(10, Cl));              // as many cards as the leader laid, or refused
			Assert.Equal(2, m.m_field.cardCountNoGap());
			Play(m, 2, "Turn", C(10, Cl), C(8, S));     // the eight beats nothing
			Assert.Equal(21, Seat(m, 1).m_scoreRound);

			m = Table(1, 2, 2, new[] { C(14, H), C(6, D) }, hands);
			Play(m, 1, "Turn", C(14, Cl), C(6, Cl));
			Play(m, 2, "Turn", C(10, Cl), C(7, H));     // the trump beats the ace, the ten the six
			Assert.Equal(21, Seat(m, 2).m_scoreRound);
		}

		[Fact]
		public void ACombinationLeadIsNotBeaten()
		{
			LGMBura m = Table(1, 1, 2, new[] { C(6, H), C(6, D) },
				new[] { C(14, S), C(14, Cl), C(14, D) }, new[] { C(7, H), C(8, H), C(9, H) });
			Assert.Equal(LGMBura.ComboMoska, m.isInCombo(Seat(m, 1).m_hand.cards()));
			Assert.Equal(LGMBura.ComboBura, m.isInCombo(Seat(m, 2).m_hand.cards()));
			Assert.Equal(LGMBura.ComboMolodka, m.isInCombo(new[] { C(6, S), C(9, S), C(12, S) }.Select(LGMCard.card).ToList()));
			Assert.Null(m.isInCombo(new[] { C(6, S), C(9, S), C(12, D) }.Select(LGMCard.card).ToList()));
			Assert.Contains(m.getAvail(), o => o.SequenceEqual(new[] { 0, LGMBura.ComboMoska, -C(14, S), -C(14, Cl), -C(14, D) }));

			Play(m, 1, "Combo");
			Play(m, 2, "Turn", C(7, H), C(8, H), C(9, H));   // three trumps would beat three aces
			Assert.Equal(33, Seat(m, 1).m_scoreRound);

			// a deal whose first four hands (three cards each from the top) hold a combination is refused
			int[] fair = { C(6, S), C(7, Cl), C(8, D), C(9, S), C(10, Cl), C(11, D), C(12, S), C(13, Cl), C(14, D), C(6, H), C(7, S), C(8, Cl) };
			int[] unfair = fair.Take(9).Concat(new[] { C(6, H), C(7, H), C(8, H) }).ToArray();
			Func<int[], bool> check = top => {
				LGData deal = LGData.lgData("ShuffleDeck");
				List<int> ids = LGMCardDeck.deck(36).cards().ConvertAll(c => c.m_id).Except(top).Concat(top.Reverse()).ToList();
				for (int i = 0; i < ids.Count; i++) deal.attrAddInt("c" + i, ids[i]);
				return m.m_deck.shuffleCheck(deal);
			};
			Assert.True(check(fair));
			Assert.False(check(unfair));
		}

		[Fact]
		public void BuraShownOnTheLeadWinsTheRound()
		{
			int[][] hands = { new[] { C(7, H), C(8, H), C(10, H) }, new[] { C(14, S), C(14, Cl), C(6, D) } };
			LGMBura bura = Table(1, 2, 2, new[] { C(6, H), C(7, D) }, hands);
			Assert.Equal(2, bura.m_winByBura);
			Play(bura, 1, "Bura");
			Assert.Equal(1, Seat(bura, 1).m_scoreGame);
			Assert.Equal(4, (bura.m_adapterHelper as LGABura).m_state);

			LGMBura kozel = Table(1, 1, 2, new[] { C(6, H), C(7, D) }, hands);
			Assert.Equal(0, kozel.m_winByBura);
			Play(kozel, 1, "Bura");
			Assert.Equal(0, Seat(kozel, 1).m_scoreGame);
			Assert.Equal(2, (kozel.m_adapterHelper as LGABura).m_state);
		}

		[Fact]
		public void MostPointsWinTheRoundAndMaxScoreTheGame()
		{
			// six cards: the hands empty the deck; seat 2's last card (a club) is the trump
			int[][] hands = { new[] { C(6, D), C(7, D), C(8, D) }, new[] { C(14, D), C(10, D), C(9, Cl) } };
			LGMBura m = Table(1, 2, 2, new int[0], hands);
			Play(m, 1, "Turn", C(6, D), C(7, D), C(8, D));
			Play(m, 2, "Turn", C(14, D), C(10, D), C(9, Cl));
			Assert.Equal(1, Seat(m, 2).m_scoreGame);
			Assert.Equal(4, (m.m_adapterHelper as LGABura).m_state);
			Assert.Equal(0, m.getWinForPlace(m.placeById(2)));

			// the next round keeps the score and its winner leads; he reaches the max score
			Deal(m, new int[0], new[] { C(6, S), C(7, S), C(8, S) }, new[] { C(14, S), C(10, S), C(9, Cl) });
			Assert.Equal(1, Seat(m, 2).m_scoreGame);
			Assert.Equal(2, m.next());
			Play(m, 2, "Turn", C(14, S));
			Play(m, 1, "Turn", C(6, S));
			Play(m, 2, "Turn", C(10, S), C(9, Cl));   // two suits: a lead is of one suit
			Assert.Equal(0, m.m_field.cardCount());
			Play(m, 2, "Turn", C(10, S));
			Play(m, 1, "Turn", C(7, S));
			Play(m, 2, "Turn", C(9, Cl));
			Play(m, 1, "Turn", C(8, S));

			Assert.Equal(5, (m.m_adapterHelper as LGABura).m_state);
			Assert.Equal(200, m.getWinForPlace(m.placeById(2)));
			Assert.Equal(0, m.getWinForPlace(m.placeById(1)));
		}

		[Fact]
		public void SurrenderLosesTheBets()
		{
			LGMBura m = Table(1, 2, 2, new[] { C(6, H), C(7, D) },
				new[] { C(14, S), C(14, Cl), C(6, D) }, new[] { C(7, S), C(8, Cl), C(9, D) });
			Assert.Equal(0, m.getWinForPlace(m.placeById(2)));
			m.onSendSurrenderBefore(m.placeById(1));
			Assert.Equal(200, m.getWinForPlace(m.placeById(2)));
			Assert.Equal(0, m.getWinForPlace(m.placeById(1)));
			Assert.Equal(5, (m.m_adapterHelper as LGABura).m_state);   // LGABura verifies it as a finish
			m.onSendSurrenderAfter(m.placeById(1));
			Assert.Equal(2, (m.m_adapterHelper as LGABura).m_state);
		}
	}
}
