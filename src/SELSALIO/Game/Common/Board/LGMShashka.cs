using System.Collections.Generic;

namespace SELSALIO.Game.Common.Board
{
	/// <summary>
	/// A checker: its colour (0 none, 1 white, 2 black), whether the local player may move it now
	/// (m_active, with the cells it may reach in m_paths) and whether it is the one selected.
	/// </summary>
	public class LGMShashka
	{
		public int m_id;
		public int m_color;
		public bool m_active;
		public bool m_select;
		public LGMBoard m_board;
		public ILGVShashka m_view;

		/// <summary>
		/// Each cell the checker may reach in the move being built, with the cells it passes on the
		/// way: its own cell first, the reached one last.
		/// </summary>
		public Dictionary<int, List<int>> m_paths = new Dictionary<int, List<int>>();

		public bool isEmpty() { return m_color == 0; }
		public bool isWhite() { return m_color == 1; }
		public bool isBlack() { return m_color == 2; }

		public void update()
		{
			if (m_view != null) m_view.update();
		}
	}
}
