/*
 * Slot game model: placeNew wraps each place in an LGMSlotsPlaceMy tied back to this game,
 * onCreate clears state and unsubscribes all events, and onDestroy clears again. onContext and
 * onClear check conditions but take no action.
 */
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Slots.Convention;
using SELSALIO.Game.Slots.Data;
using SELSALIO.Game.Slots.Place;

namespace SELSALIO.Game.Slots
{
	public class LGMSlots:LGMGame
	{
		public LGMSlots()
		{
			
		}

		public sealed override LGMGamePlace placeNew(LGMPlace place)
		{
			LGMGamePlace p   = new LGMSlotsPlaceMy(place.m_id, place, place.m_user);
			p.m_game         = this;

			return p;
		}

		protected sealed override bool onCreate()
		{
			clear();

			eventUnsignAll();

			return true;
		}

		protected sealed override void onContext(LGMGameContext context)
		{
			LGMSlotsPlaceMy my = placeMy() as LGMSlotsPlaceMy;

			if(my != null)
			{

			}
		}

		protected sealed override void onDestroy()
		{
			clear();
		}

		protected sealed override void onClear()
		{
			if(isGameRun())
			{
				
			}
		}
	}
}
