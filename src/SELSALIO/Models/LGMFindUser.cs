using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Models
{
	/// <summary>
	/// One user search: its filters, kept in the key that names it, and the users found. Found
	/// users count for five minutes.
	/// </summary>
	public class LGMFindUser : LGMObject
	{
		public string m_key;
		public string m_nick;
		public int m_gender;
		public bool m_online;
		public int m_country;
		public int m_countryGeo;

		private List<LGMUser> m_usersValue;
		private long m_lastUpdate;

		protected LGMFindUser(string key)
		{
			m_key = key;
			m_lastUpdate = 0;

			// the key is nick|gender|online|country|countryGeo; the nick may hold '|' itself
			string[] part = key.Split('|');
			int n = part.Length;
			m_nick = string.Join("|", part, 0, n - 4);
			m_gender = LGCommon.stringToInt(part[n - 4]);
			m_online = part[n - 3] == "1";
			m_country = LGCommon.stringToInt(part[n - 2]);
			m_countryGeo = LGCommon.stringToInt(part[n - 1]);
		}

		public static string makeKey(string nick, int gender, bool online, int country, int countryGeo)
		{
			return nick + "|" + gender + "|" + (online ? "1" : "0") + "|" + country + "|" + countryGeo;
		}

		public static LGMFindUser lgFind(string key)
		{
			return new LGMFindUser(key);
		}

		public string eventFindUser
		{
			get
			{
				return "/event/find/user/" + m_key;
			}
		}

		public List<LGMUser> m_users
		{
			get
			{
				return m_usersValue;
			}
			set
			{
				m_usersValue = value;
				m_lastUpdate = LGCommon.now();
			}
		}

		public bool isValid()
		{
			return m_usersValue != null && m_lastUpdate + 300000L >= LGCommon.now();
		}
	}
}
