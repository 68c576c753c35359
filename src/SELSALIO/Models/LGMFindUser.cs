using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Models
{
    /// <summary>
    /// One user search: its filters, the key made of them and the users found. The key joins the
    /// filters with "/" (nick/gender/online/country/countryGeo, e.g. "ann/2/1/0/7"), so lgFind reads
    /// them back from the right and a nick may hold "/" itself. The users found count as valid for
    /// 30000 ms (30 s) after they arrive.
    /// </summary>
    public class LGMFindUser : LGMObject
    {
        public string m_key;
        public string m_nick;
        public int m_gender;
        public bool m_online;
        public int m_country;
        public int m_countryGeo;

        private List<LGMUser> _m_users;
        private long m_lastUpdate;

        public List<LGMUser> m_users
        {
            get { return _m_users; }
            set
            {
                _m_users = value;
                m_lastUpdate = LGCommon.now();
            }
        }

        public string eventFindUser
        {
            get { return "/event/find/user/" + m_key; }
        }

        public static string makeKey(string nick, int gender, bool online, int country, int countryGeo)
        {
            return nick + "/" + gender + "/" + (online ? "1" : "0") + "/" + country + "/" + countryGeo;
        }

        public static LGMFindUser lgFind(string key)
        {
            string[] part = key.Split('/');
            int n = part.Length;
            LGMFindUser f = new LGMFindUser();
            f.m_key = key;
            f.m_nick = string.Join("/", part, 0, n - 4);
            f.m_gender = LGCommon.stringToInt(part[n - 4]);
            f.m_online = part[n - 3] == "1";
            f.m_country = LGCommon.stringToInt(part[n - 2]);
            f.m_countryGeo = LGCommon.stringToInt(part[n - 1]);
            return f;
        }

        public bool isValid()
        {
            return m_users != null && m_lastUpdate + 30000L >= LGCommon.now();
        }
    }
}
