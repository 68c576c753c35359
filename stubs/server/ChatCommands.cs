// Plain stand-in for the game server: the chat of a table (the client's LGChat). A table's chat room has the table's
// id; a user at the table enters it (/chat/room_enter), reads the lines written so far (/chat/room_info) and writes
// (/chat/room_message); every line goes to everyone at the table who entered the room, the writer too.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public static class ChatCommands
    {
        /// <summary>Lines a room keeps for those who come later.</summary>
        const int Kept = 50;

        static readonly Dictionary<int, List<XElement>> s_lines = new Dictionary<int, List<XElement>>();
        /// <summary>The room each user entered last (a client is in one table's chat at a time).</summary>
        static readonly Dictionary<int, int> s_entered = new Dictionary<int, int>();

        public static void register(Hub hub)
        {
            Dispatcher d = hub.m_dispatcher;
            d.server("/chat/room_enter", enter);
            d.server("/chat/room_info", info);
            d.server("/chat/room_message", message);
        }

        /// <summary>The table of the room the path names (room.id or message.room), with the sender at it.</summary>
        static Table table(Command c, string path, out int user)
        {
            Table t = c.m_hub.m_tables.table(Wire.toInt(c.m_cmd, path));
            user = c.session().m_user.m_id;
            return t != null && t.users().Contains(user) ? t : throw new Refused(Errors.Unknown);
        }

        /// <summary>&lt;room id/&gt;: the sender gets the room's lines from now on.</summary>
        static IEnumerable<XElement> enter(Command c)
        {
            Table t = table(c, "room.id", out int user);
            s_entered[user] = t.m_id;
            return Enumerable.Empty<XElement>();
        }

        /// <summary>&lt;room id/&gt; → &lt;messages&gt;&lt;message room user nick text/&gt;…&lt;/messages&gt;, oldest first.</summary>
        static IEnumerable<XElement> info(Command c)
        {
            Table t = table(c, "room.id", out _);
            return new[] { new XElement("messages", s_lines.TryGetValue(t.m_id, out List<XElement> lines) ? lines.Select(l => new XElement(l)) : null) };
        }

        /// <summary>&lt;message room text/&gt;: the line, with its writer and the writer's nick, to those in the room.</summary>
        static IEnumerable<XElement> message(Command c)
        {
            Table t = table(c, "message.room", out int user);
            XElement line = Wire.el("message", "room", t.m_id, "user", user, "nick", Wire.urlEncode(c.session().m_user.m_nick),
                "text", c.attr("message.text") ?? string.Empty);
            if (!s_lines.TryGetValue(t.m_id, out List<XElement> lines))
            {
                lines = new List<XElement>();
                s_lines.Add(t.m_id, lines);
            }
            lines.Add(line);
            if (lines.Count > Kept)
            {
                lines.RemoveAt(0);
            }
            foreach (int reader in t.users().Where(u => s_entered.TryGetValue(u, out int room) && room == t.m_id).ToList())
            {
                c.m_hub.m_sessions.ofUser(reader)?.push("/chat/room_message", new XElement(line));
            }
            return Enumerable.Empty<XElement>();
        }
    }
}
