using SELSALIO.Common;
using SELSALIO.Common.File;
using SELSALIO.Models;
using SELSALIO.Modules;

namespace SELSALIO.Game.Common.Convention
{
	/// <summary>
	/// The rules a table is created with: the common part (name, seats, bet, fee, clocks,
	/// password, watching) and what a game adds in doLoadConvention/doSaveConvention. It travels
	/// as a "convention" element; the last one saved for a game is kept on the device and offered
	/// again by restoreConvention.
	/// </summary>
	public class LGMGameConvention
	{
		public LGGameBase m_adapter;
		public LGMTable m_table;

		public string m_name;
		public int m_placeCount;
		public int m_bet;
		public int m_chipPrice;
		public int m_chipCount;
		public int m_fee;
		public int m_timeTurn;
		public int m_timeGame;
		public string m_password;
		public bool m_private;
		public bool m_watch;

		public LGMGameConvention()
		{
			m_adapter = null;
			m_table = null;

			m_name = string.Empty;
			m_password = string.Empty;
		}

		public void loadConvention(LGData d)
		{
			m_name = d.attrStr("name") ?? string.Empty;
			m_placeCount = d.attrInt("places");
			m_bet = d.attrInt("bet");
			m_chipPrice = d.attrInt("chip_price");
			m_chipCount = d.attrInt("chip_count");
			m_fee = d.attrInt("fee");
			m_timeTurn = d.attrInt("time_turn");
			m_timeGame = d.attrInt("time_game");
			m_password = d.attrStr("key") ?? string.Empty;
			m_private = d.attrInt("private") == 1;
			m_watch = d.attrInt("watch") == 1;

			doLoadConvention(d);
		}

		/// <summary>
		/// Builds the element sent with apply_convention and keeps it as this game's last one.
		/// </summary>
		public LGData saveConvention()
		{
			LGData d = new LGData("convention");

			d.attrAddStr("name", m_name);
			d.attrAddInt("places", m_placeCount);
			d.attrAddInt("bet", m_bet);
			d.attrAddInt("chip_price", m_chipPrice);
			d.attrAddInt("chip_count", m_chipCount);
			d.attrAddInt("fee", m_fee);
			d.attrAddInt("time_turn", m_timeTurn);
			d.attrAddInt("time_game", m_timeGame);
			d.attrAddStr("key", m_password);
			d.attrAddInt("private", m_private ? 1 : 0);
			d.attrAddInt("watch", m_watch ? 1 : 0);

			doSaveConvention(d);

			LGFileData f = new LGFileData();
			f.contentDataSet(d);
			f.save(path());

			return d;
		}

		/// <summary>
		/// The last convention saved for this game on this device, or null.
		/// </summary>
		public LGData restoreConvention()
		{
			LGFileData f = new LGFileData();
			if (!f.load(path())) return null;

			return f.contentData();
		}

		protected virtual void doLoadConvention(LGData d)
		{
		}

		protected virtual void doSaveConvention(LGData d)
		{
		}

		public virtual void loadDefault()
		{
		}

		public virtual bool team()
		{
			return false;
		}

		/// <summary>
		/// Whether the user's balance covers the bet.
		/// </summary>
		public bool checkBalance()
		{
			return LGApplication.app().session().balance() >= m_bet;
		}

		public string betToString()
		{
			return LGCommon.moneyFormatted(m_bet / 100);
		}

		private string path()
		{
			return "convention/" + m_adapter.gameHandle();
		}
	}
}
