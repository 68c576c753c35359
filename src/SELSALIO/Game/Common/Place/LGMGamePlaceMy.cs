using SELSALIO.Models;

namespace SELSALIO.Game.Common.Place
{
	/// <summary>
	/// The local player's own seat.
	/// </summary>
	public class LGMGamePlaceMy : LGMGamePlace
	{
		public LGMGamePlaceMy()
			: base()
		{
		}

		public LGMGamePlaceMy(int id, LGMPlace place, LGMUser user)
			: base(id, place, user)
		{
		}
	}
}
