using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Nardi.Convention
{
	/// <summary>
	/// Nardi options: the colour of the first seat (1 white, 2 black), whether the colours change
	/// after each game, and mars (a game lost without a checker borne off costs twice the bet).
	/// </summary>
	public class LGMNardiConvention : LGMGameConvention
	{
		public int m_color;
		public bool m_colorChange;
		public bool m_mars;

		public LGMNardiConvention()
			: base()
		{
			m_color = 1;
			m_colorChange = false;
			m_mars = false;
		}

		/// <summary>
		/// Long nardi is the game of the handle "nardid"; another nardi handle plays the short game.
		/// The handle is the table's, or while a table is being created the adapter's.
		/// </summary>
		public bool isLong()
		{
			string handle = m_table != null ? m_table.m_handle : m_adapter != null ? m_adapter.gameHandle() : string.Empty;
			return handle == "nardid";
		}

		protected override sealed void doLoadConvention(LGData d)
		{
			m_color = d.attrInt("color") == 2 ? 2 : 1;
			m_colorChange = d.attrInt("swapsides") == 1;
			m_mars = d.attrInt("mars") == 1;
		}

		protected override sealed void doSaveConvention(LGData d)
		{
			d.attrAddInt("color", m_color);
			d.attrAddInt("swapsides", m_colorChange ? 1 : 0);
			d.attrAddInt("mars", m_mars ? 1 : 0);
		}

		public override void loadDefault()
		{
			LGData data = restoreConvention();

			if (data != null)
			{
				loadConvention(data);
				return;
			}
			m_name = string.Empty;
			m_placeCount = 2;
			m_chipPrice = 2500;
			m_chipCount = 1;
			m_bet = m_chipPrice * m_chipCount;
			m_fee = 11;
			m_timeTurn = 20;
			m_timeGame = 60;
			m_password = string.Empty;
			m_private = false;
			m_watch = true;
			m_color = 1;
			m_colorChange = false;
			m_mars = false;
		}
	}
}
