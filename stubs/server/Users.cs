// Plain stand-in for the game server: the users, kept in memory.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace GameServer
{
    public sealed class User
    {
        public readonly int m_id;
        public readonly DateTime m_register = DateTime.UtcNow;
        /// <summary>The last logon's time.</summary>
        public DateTime m_enter = DateTime.UtcNow;
        /// <summary>The games finished, by game id: wins, draws, losses (one who left lost).</summary>
        public readonly Dictionary<int, int[]> m_stats = new Dictionary<int, int[]>();
        public string m_login;
        public string m_password;
        public string m_nick;
        /// <summary>Device code of a quick logon, game-center code, social external key: the ways in without a password.</summary>
        public string m_quick;
        public string m_gcid;
        public string m_secret;
        public int m_gender;
        public string m_birthday = string.Empty;
        public int m_avatar = 1;
        public string m_color = "FFFFFF";
        public int m_status;
        public int m_rating;
        public int m_language;
        public int m_country;
        /// <summary>Where the user is reached from (the locator's answer, sent back in the logon's session node).</summary>
        public int m_placeLanguage;
        public int m_placeCountry;
        public int m_placeCity;
        /// <summary>Money in hundredths.</summary>
        public long m_balance = UserStore.StartBalance;
        /// <summary>Where the user is: the logon reply's location (handle, room, table).</summary>
        public string m_handle = "lobby";
        public string m_room = string.Empty;
        public string m_table = string.Empty;

        public User(int id)
        {
            m_id = id;
        }

        /// <summary>Takes the place the client reports in the logon's session node.</summary>
        public void place(XElement session)
        {
            m_placeLanguage = Wire.toInt(session, "language");
            m_placeCountry = Wire.toInt(session, "country");
            m_placeCity = Wire.toInt(session, "city");
        }

        /// <summary>The user node of the logon and profile replies.</summary>
        public XElement profile()
        {
            return Wire.el("user",
                "id", m_id,
                "login", Wire.urlEncode(m_login),
                "password", Wire.urlEncode(m_password),
                "nick", Wire.urlEncode(m_nick),
                "register", m_register.ToString("yyyy-MM-dd HH:mm:ss"),
                "gender", m_gender,
                "birthday", m_birthday,
                "avatar", m_avatar,
                "color", m_color,
                "status", m_status,
                "rating", m_rating,
                "language", m_language,
                "place_language", m_placeLanguage,
                "country", m_country,
                "place_country", m_placeCountry,
                "place_city", m_placeCity,
                "place_city_ru", string.Empty,
                "place_city_en", string.Empty);
        }

        public XElement location()
        {
            return Wire.el("location", "handle", m_handle, "room", m_room, "table", m_table);
        }
    }

    public sealed class UserStore
    {
        /// <summary>Money of a new user, in hundredths.</summary>
        public const long StartBalance = 100000;

        readonly Dictionary<int, User> m_users = new Dictionary<int, User>();
        /// <summary>External keys given out for social accounts: "social:socid" -> key.</summary>
        readonly Dictionary<string, string> m_external = new Dictionary<string, string>();
        int m_next = 1001;

        /// <summary>A new user with a made-up login ("guest1001", "user1002") and password.</summary>
        public User create(string prefix)
        {
            User u = new User(m_next++);
            u.m_login = prefix + u.m_id;
            u.m_password = Wire.randomWord(8);
            u.m_nick = u.m_login;
            m_users.Add(u.m_id, u);
            return u;
        }

        public User find(int id)
        {
            return m_users.TryGetValue(id, out User u) ? u : null;
        }

        public User find(Func<User, bool> match)
        {
            foreach (User u in m_users.Values)
            {
                if (match(u))
                {
                    return u;
                }
            }
            return null;
        }

        public User findLogin(string login)
        {
            return find(u => string.Equals(u.m_login, login, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The external key of a social account (the same key each time), for the social logon.</summary>
        public string externalKey(string social, string socid)
        {
            string account = social + ":" + socid;
            if (!m_external.TryGetValue(account, out string key))
            {
                key = Wire.randomWord(32);
                m_external.Add(account, key);
            }
            return key;
        }

        public bool isExternalKey(string key)
        {
            return m_external.ContainsValue(key);
        }
    }
}
