// Plain stand-in for the game server: commands by path, for the proxy (HTTP) and the server (socket or poll).
using System.Collections.Generic;
using System.Xml.Linq;

namespace GameServer
{
    /// <summary>The children of a successful reply; throw Refused to fail.</summary>
    public delegate IEnumerable<XElement> Handler(Command c);

    /// <summary>One command as received: &lt;cmd_xxx id path&gt; with its children, and the sender's session.</summary>
    public sealed class Command
    {
        public readonly Hub m_hub;
        public readonly XElement m_cmd;
        /// <summary>The sender's session, null before logon.</summary>
        public readonly Session m_session;

        public Command(Hub hub, XElement cmd, Session session)
        {
            m_hub = hub;
            m_cmd = cmd;
            m_session = session;
        }

        public XElement node(string name)
        {
            return m_cmd.Element(name);
        }

        /// <summary>An attribute by dotted path under the command ("user.id").</summary>
        public string attr(string path)
        {
            return Wire.attr(m_cmd, path);
        }

        /// <summary>The sender's session; a command that needs one fails without it.</summary>
        public Session session()
        {
            if (m_session == null)
            {
                throw new Refused(Errors.Unknown);
            }
            return m_session;
        }
    }

    public sealed class Dispatcher
    {
        readonly Hub m_hub;
        readonly Dictionary<string, Handler> m_proxy = new Dictionary<string, Handler>();
        readonly Dictionary<string, Handler> m_server = new Dictionary<string, Handler>();

        public Dispatcher(Hub hub)
        {
            m_hub = hub;
        }

        /// <summary>A command sent over HTTP to the proxy CGI (cmd_ctr, cmd_ctp).</summary>
        public void proxy(string path, Handler h)
        {
            m_proxy.Add(path, h);
        }

        /// <summary>A command sent to the server (cmd_cts) over the socket or inside /session/query.</summary>
        public void server(string path, Handler h)
        {
            m_server.Add(path, h);
        }

        /// <summary>The proxy's answer: &lt;ok&gt; with the handler's children, or &lt;error code error/&gt;.</summary>
        public XElement runProxy(XElement cmd, Session session)
        {
            int error = run(m_proxy, cmd, session, out IEnumerable<XElement> nodes);
            if (error != 0)
            {
                return Wire.error(error);
            }
            XElement ok = new XElement("ok");
            ok.Add(nodes);
            return ok;
        }

        /// <summary>The server's answer &lt;msg_stc id path error&gt;; the client reads an error only from an
        /// &lt;error code/&gt; child, so a failure carries one.</summary>
        public XElement runServer(XElement cmd, Session session)
        {
            int error = run(m_server, cmd, session, out IEnumerable<XElement> nodes);
            XElement msg = Wire.el("msg_stc", "id", Wire.attr(cmd, "id") ?? "0", "path", Wire.attr(cmd, "path") ?? string.Empty, "error", error);
            msg.Add(error != 0 ? new[] { Wire.el("error", "code", error) } : nodes);
            return msg;
        }

        /// <summary>A table's command path with its numbers as "*": "/slots_bogatyrs/1/7/turn_make" is
        /// "/slots_bogatyrs/*/*/turn_make", the path a handler for every table of that game registers.</summary>
        public static string pattern(string path)
        {
            string[] parts = path.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Length > 0 && int.TryParse(parts[i], out _))
                {
                    parts[i] = "*";
                }
            }
            return string.Join("/", parts);
        }

        int run(Dictionary<string, Handler> handlers, XElement cmd, Session session, out IEnumerable<XElement> nodes)
        {
            nodes = null;
            string path = Wire.attr(cmd, "path") ?? string.Empty;
            string who = session == null ? "-" : session.m_user.m_id.ToString();
            if (!handlers.TryGetValue(path, out Handler h) && !handlers.TryGetValue(pattern(path), out h))
            {
                Hub.log(cmd.Name.LocalName + " " + path + " from " + who + ": unknown command");
                return Errors.Unknown;
            }
            try
            {
                // The handler runs to its end here, so its pushes are made before the reply is sent.
                nodes = new List<XElement>(h(new Command(m_hub, cmd, session)));
                Hub.log(cmd.Name.LocalName + " " + path + " from " + who + ": ok");
                return 0;
            }
            catch (Refused r)
            {
                Hub.log(cmd.Name.LocalName + " " + path + " from " + who + ": error " + r.m_code);
                return r.m_code;
            }
        }
    }
}
