using System.Linq;
using SELSALIO.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Nardi;
using SELSALIO.Game.Nardi.Convention;
using SELSALIO.Game.Nardi.Place;
using SELSALIO.Models;
using Xunit;

namespace SELSALIO.Tests.Nardi
{
	/// <summary>
	/// The rules of LGMNardi, driven as at a table: the opening dice, rolls and moves arrive as the
	/// packets every client receives; the board answers which cells a checker may reach for the seat
	/// the test sits at. Seat 1 is white (the convention's colour), seat 2 black.
	/// </summary>
	public class LGMNardiTests
	{
		const int W = 1, B = 2;

		// a new game of long ("nardid") or short nardi, me at seat me
		static LGMNardi Table(int me, bool isLong, bool mars = false)
		{
			LGMNardi m = new LGMNardi();
			m.m_adapterHelper = new LGANardi() { m_myPlace = me };
			m.m_convention = new LGMNardiConvention() { m_bet = 100, m_mars = mars, m_table = new LGMTable(isLong ? "nardid" : "nardi", 1, 1) };
			for (int i = 1; i <= 2; i++)
			{
				var p = m.placeNew(new LGMPlace(i));
				p.m_game = m;
				p.create();
				m.m_places.Add(p);
			}
			m.gameBegin(true);
			return m;
		}

		static void Send(LGMNardi m, string what, int place, params (string, int)[] attrs)
		{
			LGData d = LGData.lgData(what);
			d.attrAddInt("place", place);
			foreach (var (name, value) in attrs) d.attrAddInt(name, value);
			m.receive(null, d);
		}

		static void First(LGMNardi m, int place, int value) { Send(m, "FirstDice", place, ("value", value)); }
		static void Roll(LGMNardi m, int place, int d1, int d2) { Send(m, "Dice", place, ("d1", d1), ("d2", d2)); }
		static void Move(LGMNardi m, int place, params int[] cells) { Send(m, "Move", place, cells.Select((c, i) => ("c" + i, c)).ToArray()); }

		// white (seat 1) wins the opening roll
		static LGMNardi Started(int me, bool isLong, bool mars = false)
		{
			LGMNardi m = Table(me, isLong, mars);
			First(m, 1, 5);
			First(m, 2, 2);
			return m;
		}

		// lays a colour's checkers out as (cell, count) pairs, the rest borne off
		static void Lay(LGMNardi m, int color, params int[] cellCount)
		{
			var all = m.m_board.m_cells.SelectMany(c => c.m_shashkas).Where(s => s.m_color == color).ToList();
			foreach (LGMBoardCell c in m.m_board.m_cells) c.m_shashkas.RemoveAll(s => s.m_color == color);
			int k = 0;
			for (int i = 0; i < cellCount.Length; i += 2)
				for (int j = 0; j < cellCount[i + 1]; j++) m.m_board.cell(cellCount[i]).m_shashkas.Add(all[k++]);
			while (k < all.Count) m.m_board.cell(color == W ? 0 : 25).m_shashkas.Add(all[k++]);
		}

		static int Count(LGMNardi m, int cell) { return m.m_board.cell(cell).m_shashkas.Count; }

		// the cells the checker on top of a cell may reach, as the board shows them once it is selected
		static int[] Targets(LGMNardi m, int cell)
		{
			m.m_board.stepNextShashka(m.m_board.cell(cell).shashka().m_id);
			return m.m_board.m_cells.Where(c => c.m_active).Select(c => c.m_id).ToArray();
		}

		[Fact]
		public void OpeningRollHigherDieMovesFirstEqualDiceRollAgain()
		{
			LGMNardi m = Table(1, true);
			First(m, 1, 4);
			First(m, 2, 4);
			Assert.Equal(0, m.current());
			Assert.Equal(0, (m.placeById(1) as LGMNardiPlaceMy).m_firstDice);

			First(m, 1, 2);
			First(m, 1, 6);   // one die a seat and round
			First(m, 2, 5);
			Assert.Equal(2, m.current());
			Assert.Equal(5, (m.placeById(2) as LGMNardiPlace).m_firstDice);
		}

		[Fact]
		public void LongGameOneCheckerClosesAPointAndOneLeavesTheHead()
		{
			LGMNardi m = Started(1, true);
			Lay(m, B, 12, 14, 19, 1);
			Roll(m, 1, 6, 5);
			Assert.Equal(new[] { 13, 18 }, Targets(m, 24));   // 19 is closed; 13 by way of 18

			Move(m, 1, 24, 19);                                // refused by every client alike
			Assert.Equal(15, Count(m, 24));
			Move(m, 1, 24, 18);
			Assert.False(m.m_board.cell(24).shashka().m_active);   // one checker a move from the head
			Assert.Equal(new[] { 13 }, Targets(m, 18));
		}

		[Fact]
		public void ShortGameHitsABlotWhichEntersFromTheBarFirst()
		{
			LGMNardi m = Started(1, false);
			Lay(m, W, 24, 2);
			Lay(m, B, 18, 1, 19, 2);
			Roll(m, 1, 6, 5);
			Assert.Equal(new[] { 13, 18 }, Targets(m, 24));   // two close a point, one is hit

			Move(m, 1, 24, 18, 13);
			Assert.Equal(1, Count(m, 27));
			Assert.Equal(2, m.current());

			Roll(m, 2, 3, 1);
			Move(m, 2, 19, 20);                                // the bar first
			Assert.Equal(2, Count(m, 19));
			Move(m, 2, 27, 3);
			Assert.Equal(0, Count(m, 27));
			Assert.Equal(1, Count(m, 3));
		}

		[Fact]
		public void DoubleIsPlayedFourTimesAndTwoLeaveTheHeadOnTheFirstMove()
		{
			LGMNardi m = Started(1, true);
			Roll(m, 1, 6, 6);
			Move(m, 1, 24, 18);
			Move(m, 1, 24, 18);
			Assert.Equal(2, m.current());                       // twelve is black's head: nothing more to play

			Roll(m, 2, 4, 4);
			Move(m, 2, 12, 8, 4);
			Move(m, 2, 12, 8, 4);
			Assert.Equal(2, Count(m, 4));
			Assert.Equal(1, m.current());
		}

		[Fact]
		public void BearingOffWhenAllAreHomeAHigherDieFromTheFarthest()
		{
			LGMNardi m = Started(1, true);
			Lay(m, W, 8, 1, 5, 1, 4, 1);
			Lay(m, B, 14, 15);
			Roll(m, 1, 6, 4);
			Assert.False(m.m_board.cell(4).shashka().m_active);   // eight is not home yet
			Assert.Equal(new[] { 1 }, Targets(m, 5));

			Move(m, 1, 8, 4);
			Assert.Equal(new[] { 0 }, Targets(m, 5));
			Assert.False(m.m_board.cell(4).shashka().m_active);
			Move(m, 1, 5, 0);
			Assert.Equal(13, Count(m, 0));
		}

		[Fact]
		public void MarsCostsTheLoserHisWholeStake()
		{
			// mars on: each stakes twice the bet of 100; (mars, black's checkers off, wins of seats 1 and 2)
			foreach (var (mars, off, win1, win2) in new[] { (true, 0, 400, 0), (true, 1, 300, 100), (false, 0, 200, 0) })
			{
				LGMNardi m = Started(2, true, mars);
				Lay(m, W, 1, 1);
				Lay(m, B, 13, 15 - off);
				Roll(m, 1, 1, 2);
				Move(m, 1, 1, 0);
				Assert.Equal(5, (m.m_adapterHelper as LGANardi).m_state);
				Assert.Equal(win1, m.getWinForPlace(m.placeById(1)));
				Assert.Equal(win2, m.getWinForPlace(m.placeById(2)));
			}
		}
	}
}
