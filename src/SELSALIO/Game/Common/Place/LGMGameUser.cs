using SELSALIO.Models;

namespace SELSALIO.Game.Common.Place
{
	/// <summary>
	/// A user seated at the game, with the view that shows them.
	/// </summary>
	public class LGMGameUser : LGMGameObject
	{
		public int m_id;
		public LGMUser m_user;
		public ILGVGameUser m_view;

		public LGMGameUser(int id)
		{
			m_id = id;
			m_user = LGMUser.lgUser(id);
			m_view = null;
		}

		/// <summary>
		/// null detaches the view.
		/// </summary>
		public void setView(ILGVGameUser view)
		{
			m_view = view;
		}
	}
}
