using System.Collections.Generic;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Data
{
	/// <summary>
	/// Results of a game, one row per player in the order added: cash won (hundredths, negative
	/// for a loss), rating before and after, and the server's result and reason words.
	/// </summary>
	public class LGMGameResult
	{
		private class Row
		{
			public LGMUser m_user;
			public int m_cash;
			public int m_rateAfter;
			public int m_rateBefore;
			public string m_result;
			public string m_reason;
		}

		private List<Row> m_rows = new List<Row>();

		/// <summary>
		/// Set when the results are shown while the game goes on (a player settled early).
		/// </summary>
		public bool m_isIntermediate;

		public void add(LGMUser user, int cash, int rateAfter, int rateBefore, string result, string reason)
		{
			Row r = new Row();
			r.m_user = user;
			r.m_cash = cash;
			r.m_rateAfter = rateAfter;
			r.m_rateBefore = rateBefore;
			r.m_result = result;
			r.m_reason = reason;
			m_rows.Add(r);
		}

		public int count()
		{
			return m_rows.Count;
		}

		public LGMUser user(int i)
		{
			return m_rows[i].m_user;
		}

		public int cash(int i)
		{
			return m_rows[i].m_cash;
		}

		public int rateBefore(int i)
		{
			return m_rows[i].m_rateBefore;
		}

		public int rateAfter(int i)
		{
			return m_rows[i].m_rateAfter;
		}

		/// <summary>
		/// Text key of the row's result: "game.game_result_" + result, then "_" + reason when
		/// there is one (e.g. "game.game_result_win", "game.game_result_lose_surrender").
		/// </summary>
		public string localizedResult(int i)
		{
			string key = "game.game_result_" + m_rows[i].m_result;
			if (!string.IsNullOrEmpty(m_rows[i].m_reason)) key += "_" + m_rows[i].m_reason;

			return key;
		}
	}
}
