using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Data
{
	/// <summary>
	/// What a game is entered with: the table, and whatever a game reads from the table data
	/// (doLoad).
	/// </summary>
	public class LGMGameContext
	{
		public LGMTable m_table;

		public LGMGameContext()
		{
			m_table = null;
		}

		public void load(LGMTable table, LGData data)
		{
			m_table = table;

			doLoad(table, data);
		}

		protected virtual void doLoad(LGMTable table, LGData data)
		{
		}
	}
}
