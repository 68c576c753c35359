using System;
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Nardi.Convention;
using SELSALIO.Game.Nardi.Place;

namespace SELSALIO.Game.Nardi
{
	/// <summary>
	/// The rules of nardi, long (handle nardid) and short. Every client runs them on the same
	/// packets in the same order (the server relays each packet to all players, the sender too),
	/// so all of them reach the same position; the only chance is the server's random numbers,
	/// asked for by the seat that rolls and passed on to all in a packet. A local move is built on
	/// the board (LGMBoard.stepNextShashka ... stepEnd), sent, and played when it comes back.
	///
	/// Cells: 0 white's bear-off, 1..24 the points, 25 black's bear-off, 26 and 27 the white and
	/// black bars (short game). White goes from 24 down to 1 and bears off to 0. In the short game
	/// black goes the other way, 1 up to 24; in the long game it goes round the same way as white,
	/// from its head on 12 down to 1 and on from 24 to 13. A checker's distance is what it still
	/// has to go: 24 on the long game's head, 25 on the bar, 0 borne off; its home is 1..6.
	///
	/// The opening roll: each seat rolls one die, the higher moves first, equal dice roll again.
	/// Packets: FirstDice (place, value), Dice (place, d1, d2), Move (place, c0, c1, ... the cells
	/// one checker passes, a die a step).
	/// </summary>
	public class LGMNardi : LGMGame
	{
		private const int White = 1;
		private const int Black = 2;
		private const int Checkers = 15;

		public LGMBoard m_board;
		public LGMNardiPanel m_panel;
		/// <summary>
		/// Opening roll windows showing (counted by LGVNardiFirstDice).
		/// </summary>
		public int m_animate;
		/// <summary>
		/// The game's number at this table, from 0: the colours change with it.
		/// </summary>
		public int m_partiya;

		// state, saved in RecoverData: 0 before the first game, 1 the opening roll, 2 playing, 5 over
		private int m_state;
		private int m_ctr;
		private int m_current;					// the seat that moves
		private int m_roll1;					// its roll, 0 before it rolled
		private int m_roll2;
		private List<int> m_dice = new List<int>();	// the dice it has still to play
		private int m_heads;					// checkers it took from the head (long game)
		private bool m_firstMove;				// its head was full when it rolled
		private int m_winner;
		private bool m_mars;					// the loser bore off nothing
		private int[] m_colors = new int[3];	// a seat's colour, seats 1 and 2
		private int[] m_first = new int[3];		// a seat's opening die in this round of the opening roll
		private int m_asked;					// what the random numbers asked for are: 1 an opening die, 2 a roll
		private LGMNardiShashka[] m_shashkas = new LGMNardiShashka[2 * Checkers + 1];

		public LGMNardi()
		{
			m_board = new LGMBoard();
			m_board.m_model = this;
			m_board.onStep = onStep;
			m_panel = new LGMNardiPanel();
			for (int id = 1; id <= 2 * Checkers; id++)
			{
				m_shashkas[id] = new LGMNardiShashka();
				m_shashkas[id].m_id = id;
				m_shashkas[id].m_color = id <= Checkers ? White : Black;
				m_shashkas[id].m_board = m_board;
			}
		}

		/// <summary>
		/// The game's state, for the logs: 0 before the first game, 1 the opening roll, 2 playing,
		/// 5 over.
		/// </summary>
		public int m_nardi
		{
			get { return m_state; }
		}

		public override LGMGamePlace placeNew(LGMPlace place)
		{
			if (place.m_id == myPlace()) return new LGMNardiPlaceMy(place.m_id, place, place.m_user);
			return new LGMNardiPlace(place.m_id, place, place.m_user);
		}

		public bool isLong()
		{
			LGMNardiConvention c = m_convention as LGMNardiConvention;
			return c != null && c.isLong();
		}

		/// <summary>
		/// The seat that moves (0 before the opening roll is decided).
		/// </summary>
		public int current() { return m_current; }

		/// <summary>
		/// What a seat wins (hundredths), once the game is over: with mars each stakes twice the bet,
		/// else the bet; the loser pays the bet, or with a mars his whole stake.
		/// </summary>
		public override int getWinForPlace(LGMGamePlace place)
		{
			LGMNardiConvention c = m_convention as LGMNardiConvention;
			if (place == null || c == null || m_state != 5 || m_winner == 0 || !seated(place.m_id)) return 0;
			int stake = c.m_bet * (c.m_mars ? 2 : 1);
			int lost = (c.m_mars && m_mars) ? stake : c.m_bet;
			return place.m_id == m_winner ? stake + lost : stake - lost;
		}

		// ##########################################################################
		// the server's events

		/// <summary>
		/// Builds the board on entering the table; before a game it shows the opening position.
		/// </summary>
		protected override void onContext(LGMGameContext context)
		{
			if (m_state == 0) setup();
			mirror();
		}

		/// <summary>
		/// A new game: the opening position, the colours (changed every other game if the
		/// convention says so) and the opening roll offered to both seats.
		/// </summary>
		public override void gameBegin(bool begin)
		{
			if (m_view != null) base.gameBegin(begin);
			if (!begin || m_state == 1 || m_state == 2) return;
			if (m_state == 5) m_partiya++;
			setup();
			m_state = 1;
			if (view() != null) view().hideDices();
			changed();
			if (m_view != null) base.roundBegin(true);
			if (m_board.m_view != null) m_board.m_view.update();
			offer();
		}

		public override void gameEnd(LGMGameResult result)
		{
			// a game ended by a vote is over too, so the next begin sets up again
			if (m_state == 1 || m_state == 2) m_state = 5;
			m_asked = 0;
			m_dice.Clear();
			changed();
			base.gameEnd(result);
		}

		public override void receive(LGMError error, LGData data)
		{
			if (error != null || data == null) return;
			int state = m_state;
			int s = data.attrInt("place");
			bool done = false;
			if (data.name() == "FirstDice") done = doFirst(s, data.attrInt("value"));
			else if (data.name() == "Dice") done = doDice(s, data.attrInt("d1"), data.attrInt("d2"));
			else if (data.name() == "Move") done = doMove(s, list(data, "c"));
			if (done)
			{
				m_ctr++;
				changed();
			}
			if (m_view != null) m_view.receive(data);
			if (!done) return;
			// equal opening dice: both roll again; a seat to move without dice rolls
			if (m_state == 1 && m_first[1] == 0 && m_first[2] == 0) offer();
			if (m_state == 2 && m_dice.Count == 0 && m_current == myPlace()) roll();
			// the game's end goes to the server as a vote on the results
			if (state == 2 && m_state == 5 && adapter() != null && adapter().root != null) adapter().gameSendGameEnd();
		}

		/// <summary>
		/// Numbers the server drew for this client (comma separated, each below max; taken modulo
		/// six, so one counted from 1 reads the same): an opening die or a roll, sent to all.
		/// </summary>
		public override void random(LGMError error, string data)
		{
			int asked = m_asked;
			m_asked = 0;
			if (error != null || data == null || adapter() == null) return;
			string[] n = data.Split(',');
			LGData d = null;
			if (asked == 1 && m_state == 1 && m_first[myPlace()] == 0)
			{
				d = packet("FirstDice");
				d.attrAddInt("value", n[0].stringToInt() % 6 + 1);
			}
			else if (asked == 2 && m_state == 2 && m_current == myPlace() && m_dice.Count == 0 && n.Length > 1)
			{
				d = packet("Dice");
				d.attrAddInt("d1", n[0].stringToInt() % 6 + 1);
				d.attrAddInt("d2", n[1].stringToInt() % 6 + 1);
			}
			if (d != null) adapter().gameSendAll(d);
		}

		public override void loadRecoverData(LGMError error, LGData data, bool immediate)
		{
			LGData r = (error == null && data != null) ? data.node("RecoverData") : null;
			if (r != null && r.node("board") != null)
			{
				restore(r);
				show();
				if (m_state == 1) offer();
				showRoll();
				if (m_state == 2 && m_dice.Count == 0 && m_current == myPlace()) roll();
			}
			base.loadRecoverData(error, data, immediate);
		}

		/// <summary>
		/// The local seat rolls its opening die (asked by the opening roll's window).
		/// </summary>
		public void turnFirstDice(LGMGamePlace place)
		{
			if (m_state != 1 || place.m_id != myPlace() || !seated(place.m_id) || m_first[myPlace()] != 0 || m_asked != 0 || adapter() == null) return;
			m_asked = 1;
			adapter().gameRandom(1, 6);
		}

		// ##########################################################################
		// rules

		private bool doFirst(int s, int value)
		{
			if (m_state != 1 || !seated(s) || m_first[s] != 0 || value < 1 || value > 6) return false;
			m_first[s] = value;
			int o = m_first[3 - s];
			LGMGamePlace p = placeById(s);
			if (view() != null && p is LGMNardiPlaceMy) view().firstDiceWindowMyTurn(value, p as LGMNardiPlaceMy, o == value);
			else if (view() != null && p is LGMNardiPlace) view().firstDiceWindowTurn(value, p as LGMNardiPlace, o == value);
			if (o == value)
			{
				m_first[1] = 0;
				m_first[2] = 0;
			}
			else if (o != 0)
			{
				m_state = 2;
				m_current = value > o ? s : 3 - s;
			}
			return true;
		}

		private bool doDice(int s, int d1, int d2)
		{
			if (m_state != 2 || s != m_current || m_dice.Count > 0 || d1 < 1 || d1 > 6 || d2 < 1 || d2 > 6) return false;
			m_roll1 = d1;
			m_roll2 = d2;
			m_dice.Add(d1);
			m_dice.Add(d2);
			// a double is played four times
			if (d1 == d2) m_dice.AddRange(new int[] { d1, d2 });
			m_heads = 0;
			m_firstMove = isLong() && cell(head(color())).m_shashkas.Count == Checkers;
			showRoll();
			if (legal(position(), m_dice, m_heads).Count == 0) endMove();
			return true;
		}

		/// <summary>
		/// Plays the steps of a path one die a step, as long as each is legal.
		/// </summary>
		private bool doMove(int s, List<int> path)
		{
			if (m_state != 2 || s != m_current || m_dice.Count == 0) return false;
			bool moved = false;
			for (int i = 1; i < path.Count; i++)
			{
				int[] step = legal(position(), m_dice, m_heads).Find(t => t[0] == path[i - 1] && t[1] == path[i]);
				if (step == null) break;
				LGMShashka sh = cell(step[0]).shashka();
				cell(step[0]).m_shashkas.Remove(sh);
				LGMShashka hit = cell(step[1]).shashka();
				if (hit != null && hit.m_color != sh.m_color)
				{
					cell(step[1]).m_shashkas.Remove(hit);
					cell(bar(hit.m_color)).m_shashkas.Add(hit);
				}
				cell(step[1]).m_shashkas.Add(sh);
				if (isLong() && step[0] == head(color())) m_heads++;
				m_dice.Remove(step[2]);
				moved = true;
			}
			if (moved && (m_dice.Count == 0 || legal(position(), m_dice, m_heads).Count == 0)) endMove();
			return moved;
		}

		/// <summary>
		/// The seat that moved wins when all its checkers are off, else the other seat moves.
		/// </summary>
		private void endMove()
		{
			m_dice.Clear();
			m_roll1 = 0;
			m_roll2 = 0;
			if (cell(off(color())).m_shashkas.Count == Checkers)
			{
				m_winner = m_current;
				m_mars = cell(off(3 - color())).m_shashkas.Count == 0;
				m_state = 5;
				return;
			}
			m_current = 3 - m_current;
		}

		/// <summary>
		/// The steps the seat to move may take now, each {from, to, die}, by die then cell: those
		/// that begin a way of playing as many dice as can be played; when only one of two dice can
		/// be played, the higher one if it can.
		/// </summary>
		private List<int[]> legal(int[][] b, List<int> dice, int heads)
		{
			List<int[]> steps = new List<int[]>();
			int best = 0;
			int c = color();
			List<int> values = new List<int>(dice);
			values.Sort();
			for (int k = 0; k < values.Count; k++)
			{
				if (k > 0 && values[k] == values[k - 1]) continue;
				for (int from = 0; from < b[c].Length; from++)
				{
					int to = target(b, c, from, values[k], heads);
					if (to < 0) continue;
					List<int> rest = new List<int>(dice);
					rest.Remove(values[k]);
					int n = 1 + longest(apply(b, c, from, to), c, rest, heads + (from == head(c) ? 1 : 0));
					if (n > best) steps.Clear();
					if (n >= best) steps.Add(new int[] { from, to, values[k] });
					best = Math.Max(best, n);
				}
			}
			if (best == 1 && dice.Count == 2 && dice[0] != dice[1] && steps.Exists(t => t[2] == values[1])) steps.RemoveAll(t => t[2] != values[1]);
			return steps;
		}

		private int longest(int[][] b, int c, List<int> dice, int heads)
		{
			int best = 0;
			for (int k = 0; k < dice.Count && best < dice.Count; k++)
			{
				for (int from = 0; from < b[c].Length && best < dice.Count; from++)
				{
					int to = target(b, c, from, dice[k], heads);
					if (to < 0) continue;
					List<int> rest = new List<int>(dice);
					rest.RemoveAt(k);
					best = Math.Max(best, 1 + longest(apply(b, c, from, to), c, rest, heads + (from == head(c) ? 1 : 0)));
				}
			}
			return best;
		}

		/// <summary>
		/// Where a checker of colour c on cell from goes with die v, or -1. A point is closed by one
		/// checker of the other colour in the long game, by two in the short one (one is hit); in the
		/// short game a checker on the bar enters first. The long game takes one checker from the
		/// head a move (two on the first move with double six, four or three) and builds no six
		/// points in a row unless a checker of the other colour is already past them. All checkers
		/// at home, one is borne off with its exact die, or a higher one from the farthest point.
		/// </summary>
		private int target(int[][] b, int c, int from, int v, int heads)
		{
			if (b[c][from] == 0 || from == off(c)) return -1;
			if (!isLong() && b[c][bar(c)] > 0 && from != bar(c)) return -1;
			if (isLong() && from == head(c) && heads >= ((m_firstMove && m_roll1 == m_roll2 && (v == 6 || v == 4 || v == 3)) ? 2 : 1)) return -1;
			int d = dist(c, from) - v;
			if (d > 0)
			{
				int to = cellOf(c, d);
				if (b[3 - c][to] > (isLong() ? 0 : 1)) return -1;
				if (isLong() && b[c][to] == 0 && blocks(apply(b, c, from, to), c, to)) return -1;
				return to;
			}
			for (int i = 0; i < b[c].Length; i++)
			{
				if (b[c][i] > 0 && (dist(c, i) > 6 || (d < 0 && dist(c, i) > dist(c, from)))) return -1;
			}
			return off(c);
		}

		/// <summary>
		/// Whether the points of colour c in a row through cell at are six or more, with no checker
		/// of the other colour past them.
		/// </summary>
		private bool blocks(int[][] b, int c, int at)
		{
			int o = 3 - c;
			int lo = dist(o, at);
			int hi = lo;
			while (lo > 1 && b[c][cellOf(o, lo - 1)] > 0) lo--;
			while (hi < 24 && b[c][cellOf(o, hi + 1)] > 0) hi++;
			if (hi - lo < 5) return false;
			for (int d = 1; d < lo; d++)
			{
				if (b[o][cellOf(o, d)] > 0) return false;
			}
			return true;
		}

		private int[][] apply(int[][] b, int c, int from, int to)
		{
			int[][] n = new int[][] { null, (int[])b[1].Clone(), (int[])b[2].Clone() };
			n[c][from]--;
			n[c][to]++;
			if (!isLong() && to != off(c) && n[3 - c][to] == 1)
			{
				n[3 - c][to] = 0;
				n[3 - c][bar(3 - c)]++;
			}
			return n;
		}

		/// <summary>
		/// The board's checkers counted by colour and cell.
		/// </summary>
		private int[][] position()
		{
			int[][] b = new int[][] { null, new int[m_board.m_cells.Count], new int[m_board.m_cells.Count] };
			foreach (LGMBoardCell cl in m_board.m_cells)
			{
				foreach (LGMShashka s in cl.m_shashkas) b[s.m_color][cl.m_id]++;
			}
			return b;
		}

		private int dist(int c, int cell)
		{
			if (cell == off(c)) return 0;
			if (cell == bar(c)) return 25;
			if (c == White) return cell;
			if (!isLong()) return 25 - cell;
			return cell <= 12 ? cell + 12 : cell - 12;
		}

		private int cellOf(int c, int d)
		{
			if (d <= 0) return off(c);
			if (c == White) return d;
			if (!isLong()) return 25 - d;
			return d > 12 ? d - 12 : d + 12;
		}

		private static int off(int c) { return c == White ? 0 : 25; }
		private static int bar(int c) { return c == White ? 26 : 27; }
		private int head(int c) { return isLong() ? cellOf(c, 24) : -1; }

		// ##########################################################################
		// the move the local player builds on the board

		/// <summary>
		/// Each cell the checker on top of cell from may reach now, with the cells it passes: a die
		/// a step, each step one the rules allow then.
		/// </summary>
		private Dictionary<int, List<int>> paths(int from)
		{
			Dictionary<int, List<int>> paths = new Dictionary<int, List<int>>();
			walk(position(), new List<int>(m_dice), m_heads, new List<int> { from }, paths);
			return paths;
		}

		private void walk(int[][] b, List<int> dice, int heads, List<int> path, Dictionary<int, List<int>> paths)
		{
			int from = path[path.Count - 1];
			List<int[]> steps = legal(b, dice, heads);
			for (int i = 0; i < steps.Count; i++)
			{
				int[] t = steps[i];
				// the lowest die of those reaching a cell is the one played there
				if (t[0] != from || steps.FindIndex(x => x[0] == t[0] && x[1] == t[1]) != i) continue;
				List<int> p = new List<int>(path);
				p.Add(t[1]);
				if (!paths.ContainsKey(t[1])) paths.Add(t[1], p);
				List<int> rest = new List<int>(dice);
				rest.Remove(t[2]);
				if (t[1] != off(color())) walk(apply(b, color(), t[0], t[1]), rest, heads + (t[0] == head(color()) ? 1 : 0), p, paths);
			}
		}

		private void onStep(List<int> path)
		{
			if (adapter() == null || m_state != 2 || m_current != myPlace()) return;
			LGData d = packet("Move");
			list(d, "c", path);
			adapter().gameSendAll(d);
		}

		// ##########################################################################
		// seats, packets, saved state and views

		private int myPlace() { return m_adapterHelper != null ? m_adapterHelper.m_myPlace : 0; }
		private LGANardi adapter() { return m_adapterHelper as LGANardi; }
		private ILGVNardi view() { return m_view as ILGVNardi; }
		private bool seated(int s) { return (s == 1 || s == 2) && placeById(s) != null; }
		private int color() { return m_colors[m_current]; }
		private LGMBoardCell cell(int id) { return m_board.cell(id); }

		private void roll()
		{
			if (m_asked != 0 || adapter() == null) return;
			m_asked = 2;
			adapter().gameRandom(2, 6);
		}

		/// <summary>
		/// The roll goes to the board's dice once the opening roll's window has closed (m_animate):
		/// both are driven by the same dice events.
		/// </summary>
		private void showRoll()
		{
			if (view() == null || m_roll1 == 0) return;
			if (m_animate > 0)
			{
				eventSign("LGMNardiRoll" + m_uniqueId, onShowRoll);
				eventSchedule("LGMNardiRoll" + m_uniqueId, 1, 500, 500, this);
				return;
			}
			view().rollDices(m_roll1 * 10 + m_roll2);
		}

		private void onShowRoll(LGEvent e)
		{
			eventUnsign("LGMNardiRoll" + m_uniqueId, onShowRoll);
			showRoll();
		}

		/// <summary>
		/// The opening roll's window: each seat is offered its die (the local seat's window rolls
		/// it), and a die already rolled is shown.
		/// </summary>
		private void offer()
		{
			foreach (LGMGamePlace p in m_places)
			{
				if (view() == null || !seated(p.m_id)) continue;
				if (p is LGMNardiPlaceMy) view().firstDiceWindowOfferToTheMyPlace(p as LGMNardiPlaceMy);
				else view().firstDiceWindowOfferToThePlace(p as LGMNardiPlace);
				if (m_first[p.m_id] == 0) continue;
				if (p is LGMNardiPlaceMy) view().firstDiceWindowMyTurn(m_first[p.m_id], p as LGMNardiPlaceMy, false);
				else view().firstDiceWindowTurn(m_first[p.m_id], p as LGMNardiPlace, false);
			}
		}

		/// <summary>
		/// A fresh game: the board of the game's kind with its opening position, the seats' colours,
		/// nobody to move.
		/// </summary>
		private void setup()
		{
			int length = isLong() ? 26 : 28;
			if (m_board.m_length != length)
			{
				m_board.m_length = length;
				m_board.m_cells.Clear();
				for (int i = 0; i < length; i++)
				{
					LGMNardiCell cl = new LGMNardiCell();
					cl.m_id = i;
					cl.m_board = m_board;
					m_board.m_cells.Add(cl);
				}
			}
			foreach (LGMBoardCell cl in m_board.m_cells) cl.m_shashkas.Clear();
			// distance and count: all on the head, or two, five, three and five
			int[] start = isLong() ? new int[] { 24, 15 } : new int[] { 24, 2, 13, 5, 8, 3, 6, 5 };
			for (int c = White, id = 1; c <= Black; c++)
			{
				for (int i = 0; i < start.Length; i += 2)
				{
					for (int k = 0; k < start[i + 1]; k++) cell(cellOf(c, start[i])).m_shashkas.Add(m_shashkas[id++]);
				}
			}
			LGMNardiConvention conv = m_convention as LGMNardiConvention;
			int first = (conv != null && conv.m_color == Black) ? Black : White;
			if (conv != null && conv.m_colorChange && m_partiya % 2 == 1) first = 3 - first;
			m_colors[1] = first;
			m_colors[2] = 3 - first;
			m_first[1] = m_first[2] = 0;
			m_current = m_roll1 = m_roll2 = m_heads = m_winner = m_ctr = 0;
			m_mars = false;
			m_dice.Clear();
		}

		private LGData packet(string name)
		{
			LGData d = LGData.lgData(name);
			d.attrAddInt("place", myPlace());
			return d;
		}

		/// <summary>
		/// After every change: the saved state, then the views.
		/// </summary>
		private void changed()
		{
			if (adapter() != null)
			{
				adapter().m_state = m_state;
				adapter().gameSaveRecoverData(save());
			}
			show();
		}

		/// <summary>
		/// The seats' colours and dice, states and clocks (the seat to move is active), the
		/// checkers the local player may move, the board and the panel.
		/// </summary>
		private void show()
		{
			mirror();
			foreach (LGMGamePlace p in m_places)
			{
				bool act = m_state == 2 && p.m_id == m_current;
				p.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen;
				if (act) p.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive;
				else p.m_state = p.isOccupy() ? LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateOccupy : LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateEmpty;
				if (adapter() != null && !act) adapter().gameStopTimerForPlace(p.m_place);
				else if (adapter() != null && !adapter().gameIsTimerRunningForPlace(p.m_place)) adapter().gameStartTimerForPlace(p.m_place);
				if (p.m_view != null) p.m_view.update();
			}
			for (int id = 1; id <= 2 * Checkers; id++)
			{
				m_shashkas[id].m_active = false;
				m_shashkas[id].m_paths.Clear();
			}
			if (m_state == 2 && m_current == myPlace() && m_dice.Count > 0)
			{
				foreach (int[] t in legal(position(), m_dice, m_heads))
				{
					LGMShashka s = cell(t[0]).shashka();
					if (s.m_active) continue;
					s.m_active = true;
					s.m_paths = paths(t[0]);
				}
			}
			m_board.dropPath();
			m_panel.m_selectLeft = m_state == 2 && m_panel.m_colorLeft == color();
			m_panel.m_selectRight = m_state == 2 && m_panel.m_colorRight == color();
			m_panel.update();
		}

		/// <summary>
		/// The seats get their colours, opening dice and the mover's roll, for the views.
		/// </summary>
		private void mirror()
		{
			foreach (LGMGamePlace p in m_places)
			{
				int s = seated(p.m_id) ? p.m_id : 0;
				int d1 = (s != 0 && s == m_current) ? m_roll1 : 0;
				int d2 = (s != 0 && s == m_current) ? m_roll2 : 0;
				LGMNardiPlaceMy my = p as LGMNardiPlaceMy;
				if (my != null)
				{
					my.m_color = m_colors[s];
					my.m_firstDice = m_first[s];
					my.m_dice1 = d1;
					my.m_dice2 = d2;
				}
				LGMNardiPlace other = p as LGMNardiPlace;
				if (other != null)
				{
					other.m_color = m_colors[s];
					other.m_firstDice = m_first[s];
					other.m_dice1 = d1;
					other.m_dice2 = d2;
				}
			}
		}

		/// <summary>
		/// The RecoverData node: the counters LGANardi compares, the move under way, each cell's
		/// checkers (bottom first) and a player node a seat.
		/// </summary>
		private LGData save()
		{
			LGData r = LGData.lgData("RecoverData");
			r.attrAddInt("state", m_state);
			r.attrAddInt("ctr", m_ctr);
			r.attrAddInt("partiya", m_partiya);
			r.attrAddInt("current", m_current);
			r.attrAddInt("roll1", m_roll1);
			r.attrAddInt("roll2", m_roll2);
			r.attrAddInt("heads", m_heads);
			r.attrAddInt("firstmove", m_firstMove ? 1 : 0);
			r.attrAddInt("winner", m_winner);
			r.attrAddInt("mars", m_mars ? 1 : 0);
			list(r.nodeAdd("dice"), "d", m_dice);
			LGData board = r.nodeAdd("board");
			foreach (LGMBoardCell cl in m_board.m_cells)
			{
				list(board.nodeAdd("c" + cl.m_id), "s", cl.m_shashkas.ConvertAll(s => s.m_id));
			}
			foreach (LGMGamePlace p in m_places)
			{
				LGData player = r.nodeAdd("player");
				player.attrAddInt("place", p.m_id);
				player.attrAddInt("color", seated(p.m_id) ? m_colors[p.m_id] : 0);
				player.attrAddInt("first", seated(p.m_id) ? m_first[p.m_id] : 0);
				player.attrAddInt("misser", (p.m_id == myPlace() && adapter() != null && adapter().gameIsMiss()) ? 1 : 0);
			}
			return r;
		}

		private void restore(LGData r)
		{
			m_partiya = r.attrInt("partiya");
			setup();
			m_state = r.attrInt("state");
			m_ctr = r.attrInt("ctr");
			m_current = r.attrInt("current");
			m_roll1 = r.attrInt("roll1");
			m_roll2 = r.attrInt("roll2");
			m_heads = r.attrInt("heads");
			m_firstMove = r.attrInt("firstmove") == 1;
			m_winner = r.attrInt("winner");
			m_mars = r.attrInt("mars") == 1;
			m_dice = list(r.node("dice"), "d");
			foreach (LGMBoardCell cl in m_board.m_cells)
			{
				cl.m_shashkas.Clear();
				foreach (int id in list(r.node("board.c" + cl.m_id), "s"))
				{
					if (id > 0 && id <= 2 * Checkers) cl.m_shashkas.Add(m_shashkas[id]);
				}
			}
			for (int i = 0; i < r.nodeCount(); i++)
			{
				LGData player = r.node(i);
				int s = player.attrInt("place");
				if (player.name() != "player" || s < 1 || s > 2) continue;
				m_colors[s] = player.attrInt("color");
				m_first[s] = player.attrInt("first");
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
