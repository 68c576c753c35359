/*
 * Slot convention with a single place, one chip priced at 100 for a bet of 100, no fee, no time
 * limits and no password. Saving writes fixed insurance 0, team_size 1 and swapsides 1 attributes,
 * and loading reads nothing.
 */
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Slots.Data;

namespace SELSALIO.Game.Slots.Convention
{
	public class LGMSlotsConvention:LGMGameConvention
	{
		public LGMSlotsConvention()
		{
		}

		protected sealed override void doLoadConvention(LGData d)
		{
			
		}

		protected sealed override void doSaveConvention(LGData d)
		{
			d.attrAddInt("insurance", 0);
			d.attrAddInt("team_size", 1);
			d.attrAddInt("swapsides", 1);
		}

		private void setDefaultBet()
		{
			m_chipPrice = 100;
			m_chipCount = 1;
			m_bet       = m_chipPrice * m_chipCount;
		}

		public override void loadDefault()
		{
			m_name        = string.Empty;
			m_placeCount  = 1;

			setDefaultBet();

			m_fee         = 0;

			m_timeTurn    = 0;
			m_timeGame    = 0;

			m_password    = string.Empty;
			m_private     = false;
			m_watch       = false;
		}
	}
}
