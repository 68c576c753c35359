/*
 * Game context that keeps only the data.game node of the received data in m_dataSlots; the
 * two-argument constructor calls load at once.
 */
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common.Data;

namespace SELSALIO.Game.Slots.Data
{
	public class LGMSlotsContext:LGMGameContext
	{
		public LGData m_dataSlots;

		public LGMSlotsContext()
		{
			m_dataSlots = null;
		}

		public LGMSlotsContext(LGMTable table, LGData data)
		{
			m_dataSlots = null;
			
			load(table, data);
		}

		protected sealed override void doLoad(LGMTable table, LGData data)
		{
			m_dataSlots = data.node("data.game");
		}
	}
}
