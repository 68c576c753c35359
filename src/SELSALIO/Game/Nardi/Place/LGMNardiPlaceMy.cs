using SELSALIO.Models;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Nardi.Place
{
	/// <summary>
	/// The local player's seat: the same as LGMNardiPlace, and it rolls its own opening die.
	/// </summary>
	public class LGMNardiPlaceMy : LGMGamePlaceMy
	{
		public int m_color;
		public int m_dice1;
		public int m_dice2;
		public int m_firstDice;

		public LGMNardiPlaceMy()
			: base()
		{
		}

		public LGMNardiPlaceMy(int id, LGMPlace place, LGMUser user)
			: base(id, place, user)
		{
		}

		/// <summary>
		/// Rolls this seat's opening die (the window of the opening roll asks when it offers it).
		/// </summary>
		public void turnFirstDice()
		{
			LGMNardi nardi = m_game as LGMNardi;
			if (nardi != null) nardi.turnFirstDice(this);
		}
	}
}
