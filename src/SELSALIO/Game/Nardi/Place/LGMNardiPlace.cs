using SELSALIO.Models;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Nardi.Place
{
	/// <summary>
	/// Another player's seat (or any seat, for a watcher): its colour (1 white, 2 black), its
	/// opening die and the dice of its move (0 while none), as the game model sets them.
	/// </summary>
	public class LGMNardiPlace : LGMGamePlace
	{
		public int m_color;
		public int m_dice1;
		public int m_dice2;
		public int m_firstDice;

		public LGMNardiPlace()
			: base()
		{
		}

		public LGMNardiPlace(int id, LGMPlace place, LGMUser user)
			: base(id, place, user)
		{
		}
	}
}
