/*
 * The player's own slot place: onCreate marks it occupied and clears it, a player entering clears
 * it, and a player leaving calls clear(0.1f). onTimerUpdate defers to the base class, and
 * onSetView and onClear take no action.
 */
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;


namespace SELSALIO.Game.Slots.Place
{
	public class LGMSlotsPlaceMy:LGMGamePlaceMy
	{
		public LGMSlotsPlaceMy()
		{

		}

		public LGMSlotsPlaceMy(int id, LGMPlace place, LGMUser user) : base(id, place, user)
		{

		}

		protected sealed override void onSetView()
		{

		}

		protected sealed override bool onCreate()
		{
			m_state = LGMGamePlaceState.LGMGamePlaceStateOccupy;
			
			clear();
			
			return true;
		}

		protected sealed override void onDestroy()
		{
			clear();
		}

		protected sealed override void onClear()
		{
			if(m_game.isGameRun())
			{
				
			}
		}

		protected sealed override void onPlayerEnter(LGMGameUser user)
		{
			clear();
		}
		
		protected sealed override void onPlayerLeave(LGMGameUser user)
		{
			clear(0.1f);
		}

		protected sealed override void onTimerUpdate()
		{
			base.onTimerUpdate();
		}
	}
}
