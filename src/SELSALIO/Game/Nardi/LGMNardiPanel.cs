namespace SELSALIO.Game.Nardi
{
	/// <summary>
	/// The side panel: the colours of the left and right seats and which of them moves.
	/// </summary>
	public class LGMNardiPanel
	{
		public ILGVNardiPanel m_view;
		public int m_colorLeft;
		public int m_colorRight;
		public bool m_selectLeft;
		public bool m_selectRight;

		/// <summary>
		/// Forgets the colours and the side to move, before a game's colours are set again.
		/// </summary>
		public void clean()
		{
			m_colorLeft = 0;
			m_colorRight = 0;
			m_selectLeft = false;
			m_selectRight = false;
		}

		public void update()
		{
			if (m_view != null) m_view.update();
		}
	}
}
