using System.Collections.Generic;

namespace SELSALIO.Game.Common.Board
{
	/// <summary>
	/// A cell of the board: a stack of checkers (the last one on top) and whether the selected
	/// checker may go there (m_active).
	/// </summary>
	public class LGMBoardCell
	{
		public int m_id;
		public bool m_active;
		public List<LGMShashka> m_shashkas = new List<LGMShashka>();
		public LGMBoard m_board;
		public ILGVBoardCell m_view;

		/// <summary>
		/// The checker on top, or null.
		/// </summary>
		public LGMShashka shashka()
		{
			return m_shashkas.Count > 0 ? m_shashkas[m_shashkas.Count - 1] : null;
		}

		/// <summary>
		/// The checker under the top one, or null.
		/// </summary>
		public LGMShashka prevShashka()
		{
			return m_shashkas.Count > 1 ? m_shashkas[m_shashkas.Count - 2] : null;
		}

		/// <summary>
		/// Redraws the cell, then its checkers.
		/// </summary>
		public void update()
		{
			if (m_view != null) m_view.update();
			foreach (LGMShashka s in m_shashkas) s.update();
		}
	}
}
