using System;
using System.Collections.Generic;

namespace SELSALIO.Game.Common.Board
{
	/// <summary>
	/// A board of cells (ordered by id) holding stacks of checkers, and the move the local player
	/// builds on it: a checker is selected (stepNextShashka), a cell it may reach is chosen
	/// (stepNextCell) and the step is ended (stepEnd), which hands the checker's path to onStep;
	/// dropPath cancels. The game marks the checkers that may move and puts on each the cells it
	/// may reach (LGMShashka.m_paths).
	/// </summary>
	public class LGMBoard
	{
		public LGMGame m_model;
		public ILGVBoard m_view;
		public List<LGMBoardCell> m_cells = new List<LGMBoardCell>();
		/// <summary>
		/// The colour seen at the bottom: 1 white, 2 black (the board is turned for black).
		/// </summary>
		public int m_color;
		public int m_length;
		public LGMShashka m_shashka;

		/// <summary>
		/// Takes the path of an ended step: the cells the checker passes, its own cell first.
		/// </summary>
		public Action<List<int>> onStep;

		private List<int> m_path;

		public bool isWhite() { return m_color == 1; }
		public bool isBlack() { return m_color == 2; }

		public LGMBoardCell cell(int id)
		{
			return (id >= 0 && id < m_cells.Count) ? m_cells[id] : null;
		}

		public void stepNextShashka(int id)
		{
			LGMShashka s = null;
			foreach (LGMBoardCell c in m_cells)
			{
				if (s == null) s = c.m_shashkas.Find(x => x.m_id == id);
			}
			if (s == null || !s.m_active) return;
			dropPath();
			m_shashka = s;
			s.m_select = true;
			foreach (int c in s.m_paths.Keys) cell(c).m_active = true;
			update();
		}

		public void stepNextCell(int id)
		{
			if (m_shashka != null && m_shashka.m_paths.ContainsKey(id)) m_path = m_shashka.m_paths[id];
		}

		public void stepEnd()
		{
			List<int> path = m_path;
			dropPath();
			if (path != null && onStep != null) onStep(path);
		}

		public void dropPath()
		{
			if (m_shashka != null) m_shashka.m_select = false;
			m_shashka = null;
			m_path = null;
			foreach (LGMBoardCell c in m_cells) c.m_active = false;
			update();
		}

		/// <summary>
		/// Redraws the cells and their checkers.
		/// </summary>
		public void update()
		{
			foreach (LGMBoardCell c in m_cells) c.update();
		}
	}
}
