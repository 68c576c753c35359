using System.Collections.Generic;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Data
{
	/// <summary>
	/// Results of a round, one row per seat in the order added: round score and game score so far,
	/// with their text keys.
	/// </summary>
	public class LGMGameRoundResult
	{
		private class Row
		{
			public LGMUser m_user;
			public int m_roundScore;
			public string m_roundResult;
			public int m_gameScore;
			public string m_gameResult;
		}

		private List<Row> m_rows = new List<Row>();

		public bool m_isIntermediate;

		public void add(LGMUser user, int roundScore, string roundResult, int gameScore, string gameResult)
		{
			Row r = new Row();
			r.m_user = user;
			r.m_roundScore = roundScore;
			r.m_roundResult = roundResult;
			r.m_gameScore = gameScore;
			r.m_gameResult = gameResult;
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

		public int roundScore(int i)
		{
			return m_rows[i].m_roundScore;
		}

		public int gameScore(int i)
		{
			return m_rows[i].m_gameScore;
		}

		public string roundResult(int i)
		{
			return m_rows[i].m_roundResult;
		}

		public string gameResult(int i)
		{
			return m_rows[i].m_gameResult;
		}
	}
}
