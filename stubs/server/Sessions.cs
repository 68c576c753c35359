// Plain stand-in for the game server: the logon sessions (sid, key, hsh) and their pushes.
using System.Collections.Generic;
using System.Xml.Linq;

namespace GameServer
{
    /// <summary>One logged-on user: the credentials the logon gave out, the bound socket if any, and the
    /// pushes that wait for the socket or for the next /session/query poll.</summary>
    public sealed class Session
    {
        public readonly User m_user;
        public readonly string m_sid;
        public readonly string m_key;
        public readonly string m_hsh;
        /// <summary>The bound socket, null while the client has none (sleep, HTTP polling).</summary>
        public Connection m_socket;
        readonly List<XElement> m_pending = new List<XElement>();

        public Session(User user, string sid, string key, string hsh)
        {
            m_user = user;
            m_sid = sid;
            m_key = key;
            m_hsh = hsh;
        }

        /// <summary>Sends a push (cmd_stc with id 0, so it never takes a waiting request's id) to this client.</summary>
        public void push(string path, params XElement[] nodes)
        {
            XElement cmd = Wire.el("cmd_stc", "id", 0, "path", path);
            cmd.Add(nodes);
            Hub.log("push " + m_user.m_id + " " + path);
            if (m_socket != null)
            {
                m_socket.send(new[] { cmd });
            }
            else
            {
                m_pending.Add(cmd);
            }
        }

        /// <summary>A push this client must read before the reply of the command it is running (the seat a
        /// waiter_to_player reply names); without a socket it waits like any push.</summary>
        public void pushAhead(string path, params XElement[] nodes)
        {
            XElement cmd = Wire.el("cmd_stc", "id", 0, "path", path);
            cmd.Add(nodes);
            Hub.log("push " + m_user.m_id + " " + path);
            if (m_socket != null)
            {
                m_socket.sendAhead(cmd);
            }
            else
            {
                m_pending.Add(cmd);
            }
        }

        /// <summary>The pushes kept while no socket was bound; they leave the session.</summary>
        public List<XElement> takePending()
        {
            List<XElement> list = new List<XElement>(m_pending);
            m_pending.Clear();
            return list;
        }
    }

    public sealed class SessionStore
    {
        readonly Dictionary<string, Session> m_byHsh = new Dictionary<string, Session>();
        readonly Dictionary<int, Session> m_byUser = new Dictionary<int, Session>();

        /// <summary>A new session for the user; an older one of the same user ends (its socket is closed).</summary>
        public Session open(User user)
        {
            if (m_byUser.TryGetValue(user.m_id, out Session old))
            {
                close(old);
            }
            string hsh;
            do
            {
                hsh = Wire.randomWord(8);
            } while (m_byHsh.ContainsKey(hsh));
            Session s = new Session(user, Wire.randomWord(8), Wire.randomWord(128), hsh);
            m_byHsh.Add(hsh, s);
            m_byUser.Add(user.m_id, s);
            return s;
        }

        public void close(Session s)
        {
            m_byHsh.Remove(s.m_hsh);
            m_byUser.Remove(s.m_user.m_id);
            s.m_socket?.close();
            s.m_socket = null;
        }

        /// <summary>The session of a pack's hsh (x-mepspackhsh header, pack@hsh), null if none.</summary>
        public Session find(string hsh)
        {
            return hsh != null && m_byHsh.TryGetValue(hsh, out Session s) ? s : null;
        }

        /// <summary>The session of a user, to push to other clients; null when the user is not logged on.</summary>
        public Session ofUser(int userId)
        {
            return m_byUser.TryGetValue(userId, out Session s) ? s : null;
        }
    }
}
