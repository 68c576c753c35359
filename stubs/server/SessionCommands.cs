// Plain stand-in for the game server: the session commands (logon, register, logout, wake, poll, profile, balance).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public static class SessionCommands
    {
        public static void register(Hub hub)
        {
            Dispatcher d = hub.m_dispatcher;
            d.proxy("/session/user/logon", logon);
            d.proxy("/session/user/register", register);
            d.proxy("/session/user/logout", logout);
            d.proxy("/session/user/wake", wake);
            d.proxy("/session/query", query);
            d.proxy("/session/user/profile/common/load", profileLoad);
            d.proxy("/session/user/profile/common/save", profileSave);
            d.server("/bankerfun/balance_get", balanceGet);
        }

        /// <summary>A client older than its project's release is told to update (LGMError.errorSessionVersion).</summary>
        const int OldVersion = 11004;

        /// <summary>The release of each project (session@project, LGConfig's ids) that the server serves.</summary>
        static readonly Dictionary<string, decimal> s_releases = new Dictionary<string, decimal> {
            { "51", 3.03m }, { "47", 3.03m }, { "117", 3.03m }, { "70", 1.10m }, { "113", 1.00m } };

        /// <summary>&lt;session project version/&gt; of a logon or register: refused when older than the release.</summary>
        static void checkVersion(Command c)
        {
            if (s_releases.TryGetValue(c.attr("session.project") ?? string.Empty, out decimal release)
                && decimal.TryParse(c.attr("session.version"), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal version)
                && version < release)
            {
                throw new Refused(OldVersion);
            }
        }

        /// <summary>&lt;user guest=""/&gt;, &lt;user login password/&gt;, &lt;user quick gcid/&gt; (game center),
        /// &lt;user quick/&gt; (device), &lt;user secret/&gt; (social external key); values URL-encoded.</summary>
        static IEnumerable<XElement> logon(Command c)
        {
            checkVersion(c);
            UserStore users = c.m_hub.m_users;
            XElement n = c.node("user") ?? throw new Refused(Errors.Unknown);
            string login = Wire.urlDecode(Wire.attr(n, "login"));
            string quick = Wire.urlDecode(Wire.attr(n, "quick"));
            string gcid = Wire.urlDecode(Wire.attr(n, "gcid"));
            string secret = Wire.urlDecode(Wire.attr(n, "secret"));
            User u;
            if (n.Attribute("guest") != null)
            {
                u = users.create("guest");
            }
            else if (login != null)
            {
                string password = Wire.urlDecode(Wire.attr(n, "password"));
                u = users.findLogin(login);
                if (u == null || u.m_password != password)
                {
                    throw new Refused(Errors.UserLogon);
                }
            }
            else if (!string.IsNullOrEmpty(gcid))
            {
                u = users.find(x => x.m_gcid == gcid) ?? users.create("user");
                u.m_gcid = gcid;
            }
            else if (!string.IsNullOrEmpty(quick))
            {
                u = users.find(x => x.m_quick == quick) ?? users.create("user");
                u.m_quick = quick;
            }
            else if (!string.IsNullOrEmpty(secret))
            {
                u = users.find(x => x.m_secret == secret);
                if (u == null)
                {
                    if (!users.isExternalKey(secret))
                    {
                        throw new Refused(Errors.UserLogon);
                    }
                    u = users.create("user");
                    u.m_secret = secret;
                }
            }
            else
            {
                throw new Refused(Errors.Unknown);
            }
            return open(c, u);
        }

        /// <summary>&lt;user login password nick/&gt; + &lt;code/&gt;; a login already taken is refused as a logon error.</summary>
        static IEnumerable<XElement> register(Command c)
        {
            checkVersion(c);
            UserStore users = c.m_hub.m_users;
            string login = Wire.urlDecode(c.attr("user.login"));
            string password = Wire.urlDecode(c.attr("user.password"));
            string nick = Wire.urlDecode(c.attr("user.nick"));
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password) || users.findLogin(login) != null)
            {
                throw new Refused(Errors.UserLogon);
            }
            User u = users.create("user");
            u.m_login = login;
            u.m_password = password;
            u.m_nick = string.IsNullOrEmpty(nick) ? login : nick;
            return open(c, u);
        }

        /// <summary>The logon reply: session sid/key/hsh, the user's profile, the user's location.</summary>
        static IEnumerable<XElement> open(Command c, User u)
        {
            XElement place = c.node("session");
            if (place != null)
            {
                u.place(place);
            }
            u.m_enter = DateTime.UtcNow;
            Session s = c.m_hub.m_sessions.open(u);
            return new[] { Wire.el("session", "sid", s.m_sid, "key", s.m_key, "hsh", s.m_hsh), u.profile(), u.location() };
        }

        /// <summary>The session named by &lt;session hsh sid key/&gt;&lt;user id/&gt; (logout, wake, push token).</summary>
        public static Session claimed(Command c)
        {
            Session s = c.m_hub.m_sessions.find(c.attr("session.hsh"));
            if (s == null || s.m_sid != c.attr("session.sid") || s.m_key != c.attr("session.key") || s.m_user.m_id != Wire.toInt(c.m_cmd, "user.id"))
            {
                throw new Refused(Errors.UserLogon);
            }
            return s;
        }

        static IEnumerable<XElement> logout(Command c)
        {
            c.m_hub.m_sessions.close(claimed(c));
            return Enumerable.Empty<XElement>();
        }

        /// <summary>Back from sleep: the session still stands; the client then binds a new socket.</summary>
        static IEnumerable<XElement> wake(Command c)
        {
            claimed(c);
            return Enumerable.Empty<XElement>();
        }

        /// <summary>The poll without a socket: &lt;query wait&gt; holds server commands; the answer holds their
        /// replies, then the pushes that waited.</summary>
        static IEnumerable<XElement> query(Command c)
        {
            Session s = c.session();
            List<XElement> answer = new List<XElement>();
            XElement q = c.node("query");
            if (q != null)
            {
                foreach (XElement cmd in q.Elements("cmd_cts"))
                {
                    answer.Add(c.m_hub.m_dispatcher.runServer(cmd, s));
                }
            }
            answer.AddRange(s.takePending());
            return answer;
        }

        /// <summary>&lt;user id/&gt; of the sender → its profile (with login and password, so only its own).</summary>
        static IEnumerable<XElement> profileLoad(Command c)
        {
            User u = c.session().m_user;
            if (Wire.toInt(c.m_cmd, "user.id") != u.m_id)
            {
                throw new Refused(Errors.Unknown);
            }
            return new[] { u.profile() };
        }

        /// <summary>&lt;user login password nick gender birthday language country avatar color/&gt; of the sender.</summary>
        static IEnumerable<XElement> profileSave(Command c)
        {
            User u = c.session().m_user;
            XElement n = c.node("user") ?? throw new Refused(Errors.ProfileSave);
            string login = Wire.urlDecode(Wire.attr(n, "login"));
            string nick = Wire.urlDecode(Wire.attr(n, "nick"));
            if (!string.IsNullOrEmpty(nick) && c.m_hub.m_users.find(x => x != u && string.Equals(x.m_nick, nick, System.StringComparison.OrdinalIgnoreCase)) != null)
            {
                throw new Refused(Errors.ProfileSave);
            }
            if (login != null && login != u.m_login)
            {
                User other = c.m_hub.m_users.findLogin(login);
                if (login.Length < 1 || (other != null && other != u))
                {
                    throw new Refused(Errors.ProfileSave);
                }
                u.m_login = login;
            }
            string password = Wire.urlDecode(Wire.attr(n, "password"));
            u.m_password = string.IsNullOrEmpty(password) ? u.m_password : password;
            u.m_nick = string.IsNullOrEmpty(nick) ? u.m_nick : nick;
            u.m_birthday = Wire.attr(n, "birthday") ?? u.m_birthday;
            u.m_color = Wire.attr(n, "color") ?? u.m_color;
            u.m_gender = n.Attribute("gender") != null ? Wire.toInt(n, "gender") : u.m_gender;
            u.m_language = n.Attribute("language") != null ? Wire.toInt(n, "language") : u.m_language;
            u.m_country = n.Attribute("country") != null ? Wire.toInt(n, "country") : u.m_country;
            u.m_avatar = n.Attribute("avatar") != null ? Wire.toInt(n, "avatar") : u.m_avatar;
            return Enumerable.Empty<XElement>();
        }

        /// <summary>&lt;user id/&gt; → &lt;user id balance/&gt;, the sender's money encoded as balanceDecode reads it.</summary>
        static IEnumerable<XElement> balanceGet(Command c)
        {
            Session s = c.session();
            return new[] { Wire.el("user", "id", s.m_user.m_id, "balance", Wire.balanceEncode(s.m_user.m_balance, s.m_key)) };
        }
    }
}
