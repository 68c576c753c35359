// Plain stand-in for the game server: one client's WebSocket (binary packs, bind, replies in order, pushes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace GameServer
{
    public sealed class Connection
    {
        readonly Hub m_hub;
        readonly WebSocket m_ws;
        /// <summary>Packs to send, written in order by one writer task.</summary>
        readonly Channel<byte[]> m_out = Channel.CreateUnbounded<byte[]>(new UnboundedChannelOptions { SingleReader = true });
        Session m_session;
        int m_seq;
        /// <summary>Pushes made while a pack's commands run; they follow the replies.</summary>
        List<XElement> m_held;
        /// <summary>Pushes made while a command runs that its reply follows (Session.pushAhead).</summary>
        List<XElement> m_ahead;

        public Connection(Hub hub, WebSocket ws)
        {
            m_hub = hub;
            m_ws = ws;
        }

        /// <summary>Reads packs until the client goes; each client frame is a pack followed by one 0x00.</summary>
        public async Task run()
        {
            Task writer = write();
            byte[] buffer = new byte[16384];
            MemoryStream pack = new MemoryStream();
            try
            {
                while (m_ws.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult r = await m_ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }
                    if (r.MessageType != WebSocketMessageType.Binary)
                    {
                        continue;
                    }
                    for (int i = 0; i < r.Count; i++)
                    {
                        if (buffer[i] != 0)
                        {
                            pack.WriteByte(buffer[i]);
                        }
                        else if (pack.Length > 0)
                        {
                            receive(pack);
                        }
                    }
                    if (r.EndOfMessage && pack.Length > 0)
                    {
                        receive(pack);
                    }
                }
            }
            catch (WebSocketException)
            {
            }
            lock (m_hub.m_sync)
            {
                if (m_session != null && m_session.m_socket == this)
                {
                    m_session.m_socket = null;
                }
            }
            Hub.log("socket closed" + (m_session == null ? string.Empty : " for " + m_session.m_user.m_id));
            m_out.Writer.TryComplete();
            await writer;
        }

        async Task write()
        {
            try
            {
                await foreach (byte[] bytes in m_out.Reader.ReadAllAsync())
                {
                    await m_ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Binary, true, CancellationToken.None);
                }
                if (m_ws.State == WebSocketState.Open || m_ws.State == WebSocketState.CloseReceived)
                {
                    await m_ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                }
            }
            catch (WebSocketException)
            {
            }
        }

        /// <summary>Ends the connection from the server's side (the session ended or moved to another socket).</summary>
        public void close()
        {
            m_out.Writer.TryComplete();
        }

        /// <summary>Queues one pack with the given elements (replies, pushes).</summary>
        public void send(IEnumerable<XElement> nodes)
        {
            if (m_held != null)
            {
                m_held.AddRange(nodes);
                return;
            }
            m_out.Writer.TryWrite(Wire.frame(m_seq++, m_session == null ? "00000000" : m_session.m_hsh, nodes));
        }

        /// <summary>Queues a push before the reply of the command running, or sends it now when none runs.</summary>
        public void sendAhead(XElement cmd)
        {
            if (m_ahead != null)
            {
                m_ahead.Add(cmd);
                return;
            }
            send(new[] { cmd });
        }

        void receive(MemoryStream bytes)
        {
            string text = Encoding.UTF8.GetString(bytes.GetBuffer(), 0, (int)bytes.Length);
            bytes.SetLength(0);
            XElement pack = Wire.parse(text);
            if (pack == null || pack.Name.LocalName != "pack")
            {
                Hub.log("socket: not a pack: " + text);
                return;
            }
            lock (m_hub.m_sync)
            {
                List<XElement> replies = new List<XElement>();
                m_held = new List<XElement>();
                m_ahead = new List<XElement>();
                foreach (XElement cmd in pack.Elements())
                {
                    string name = cmd.Name.LocalName;
                    if (name == "cmd_ctp" && Wire.attr(cmd, "path") == "/session/bind")
                    {
                        if (!bind(Wire.attr(pack, "hsh")))
                        {
                            break;
                        }
                        replies.Add(Wire.el("msg_ptc", "id", 0, "path", "/session/bind"));
                        m_held.AddRange(m_session.takePending());
                    }
                    else if (name == "cmd_cts")
                    {
                        XElement reply = m_hub.m_dispatcher.runServer(cmd, m_session);
                        replies.AddRange(m_ahead);
                        m_ahead.Clear();
                        replies.Add(reply);
                    }
                }
                List<XElement> held = m_held;
                m_held = null;
                m_ahead = null;
                if (replies.Count > 0)
                {
                    send(replies);
                }
                if (held.Count > 0)
                {
                    send(held);
                }
            }
        }

        /// <summary>Ties the socket to the session whose hsh the bind pack carries; an unknown hsh ends the socket.</summary>
        bool bind(string hsh)
        {
            Session s = m_hub.m_sessions.find(hsh);
            if (s == null)
            {
                Hub.log("socket: bind with unknown hsh " + hsh);
                close();
                return false;
            }
            if (s.m_socket != null && s.m_socket != this)
            {
                s.m_socket.close();
            }
            m_session = s;
            s.m_socket = this;
            m_seq = 0;
            Hub.log("socket bound for " + s.m_user.m_id);
            return true;
        }
    }
}
