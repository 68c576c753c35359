// Plain stand-in for the game server: the lobby commands (room counters, entering and leaving rooms, the tables of a
// room, creating, joining and leaving tables) and their pushes to the other clients (lobby_update, room_update,
// table_update, table_drop). No game is played here.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace GameServer
{
    public static class LobbyCommands
    {
        /// <summary>Joining refused: wrong password (the client shows errors.error20002).</summary>
        public const int TableJoin = 20002;

        public static void register(Hub hub)
        {
            Dispatcher d = hub.m_dispatcher;
            d.server("/lobby/point_info", pointInfo);
            d.server("/lobby/room_enter", roomEnter);
            d.server("/lobby/room_info2", roomInfo);
            d.server("/lobby/room_leave", roomLeave);
            d.server("/lobby/table_info2", tableInfo);
            d.server("/lobby/table_create", tableCreate);
            d.server("/lobby/table_join", tableJoin);
            d.server("/lobby/table_leave", tableLeave);
            d.server("/lobby/lobby_return", lobbyReturn);
        }

        /// <summary>&lt;point path="a.1;b.1"/&gt; → &lt;point info="a.1:users,tables;b.1:0,0"/&gt;, one entry a path asked;
        /// these rooms' counters are then pushed to the sender as they change.</summary>
        static IEnumerable<XElement> pointInfo(Command c)
        {
            int user = c.session().m_user.m_id;
            string[] paths = (c.attr("point.path") ?? string.Empty).Split(';').Where(p => p.Length > 0).ToArray();
            c.m_hub.m_tables.m_lobby[user] = new HashSet<string>(paths);
            IEnumerable<string> info = paths.Select(p => c.m_hub.m_tables.room(p)?.point() ?? p + ":0,0");
            return new[] { Wire.el("point", "info", string.Join(";", info)) };
        }

        /// <summary>&lt;room id handle update version/&gt; → &lt;tables&gt; the room's records &lt;/tables&gt;; the sender then
        /// gets the room's room_update.</summary>
        static IEnumerable<XElement> roomEnter(Command c)
        {
            Room r = room(c);
            r.m_present.Add(c.session().m_user.m_id);
            counted(c.m_hub, r);
            return new[] { new XElement("tables", r.shown().Select(t => t.record())) };
        }

        /// <summary>&lt;room id handle/&gt; → &lt;room id handle&gt;&lt;tables&gt;…&lt;/tables&gt;&lt;/room&gt;.</summary>
        static IEnumerable<XElement> roomInfo(Command c)
        {
            Room r = room(c);
            XElement e = Wire.el("room", "id", r.m_id, "handle", r.m_handle);
            e.Add(new XElement("tables", r.shown().Select(t => t.record())));
            return new[] { e };
        }

        /// <summary>&lt;room id handle return/&gt;: the sender leaves the room.</summary>
        static IEnumerable<XElement> roomLeave(Command c)
        {
            Room r = room(c);
            if (r.m_present.Remove(c.session().m_user.m_id))
            {
                counted(c.m_hub, r);
            }
            return Enumerable.Empty<XElement>();
        }

        /// <summary>&lt;table id room handle/&gt; → the table; a table that is gone is an error.</summary>
        static IEnumerable<XElement> tableInfo(Command c)
        {
            return new[] { table(c).xml() };
        }

        /// <summary>&lt;table room handle version/&gt; → &lt;table id/&gt;: a new table, the sender waiting at it for the
        /// game's convention (&lt;table&gt;/apply_convention); the room hears of it with its convention.</summary>
        static IEnumerable<XElement> tableCreate(Command c)
        {
            Room r = c.m_hub.m_tables.room(c.attr("table.handle") ?? string.Empty, Wire.toInt(c.m_cmd, "table.room")) ?? throw new Refused(Errors.Unknown);
            Table t = c.m_hub.m_tables.create(r);
            t.m_waiters.Add(c.session().m_user.m_id);
            c.m_hub.m_dispatcher.server(t.path() + "/apply_convention", applyConvention);
            changed(c.m_hub, t, c.m_session);
            return new[] { Wire.el("table", "id", t.m_id) };
        }

        /// <summary>&lt;data&gt;&lt;convention …/&gt;&lt;/data&gt; to &lt;table&gt;/apply_convention, from a user at the table →
        /// the convention echoed; the room sees the table's new rules.</summary>
        static IEnumerable<XElement> applyConvention(Command c)
        {
            string path = c.attr("path");
            Table t = c.m_hub.m_tables.table(path.Substring(0, path.LastIndexOf('/')));
            XElement convention = c.node("convention");
            if (t == null || convention == null || !t.users().Contains(c.session().m_user.m_id))
            {
                throw new Refused(Errors.Unknown);
            }
            t.applyConvention(convention);
            changed(c.m_hub, t, c.m_session);
            return new[] { new XElement(convention) };
        }

        /// <summary>&lt;table id room handle watch="yes|no" key version/&gt; → &lt;table id/&gt;: the sender waits for a seat
        /// (a player) or watches; a private table needs its password as key (URL-encoded).</summary>
        static IEnumerable<XElement> tableJoin(Command c)
        {
            Table t = table(c);
            int user = c.session().m_user.m_id;
            if (t.m_private && WebUtility.UrlDecode(c.attr("table.key") ?? string.Empty) != t.m_password)
            {
                throw new Refused(TableJoin);
            }
            t.remove(user);
            bool watch = c.attr("table.watch") == "yes";
            (watch ? t.m_watchers : t.m_waiters).Add(user);
            tell(c.m_hub, t, user, watch ? "watcher_add" : "waiter_add");
            changed(c.m_hub, t, c.m_session);
            return new[] { Wire.el("table", "id", t.m_id) };
        }

        /// <summary>&lt;table id room handle return/&gt;: the sender leaves the table (a table already gone is fine).</summary>
        static IEnumerable<XElement> tableLeave(Command c)
        {
            Table t = c.m_hub.m_tables.table(Wire.toInt(c.m_cmd, "table.id"));
            if (t != null)
            {
                leave(c.m_hub, t, c.session().m_user.m_id, c.m_session);
            }
            return Enumerable.Empty<XElement>();
        }

        /// <summary>&lt;room currency type/&gt;: back to the lobby, out of every room and table.</summary>
        static IEnumerable<XElement> lobbyReturn(Command c)
        {
            int user = c.session().m_user.m_id;
            foreach (Room r in c.m_hub.m_tables.rooms().ToList())
            {
                foreach (Table t in r.m_tables.Values.Where(t => t.users().Contains(user)).ToList())
                {
                    leave(c.m_hub, t, user, c.m_session);
                }
                if (r.m_present.Remove(user))
                {
                    counted(c.m_hub, r);
                }
            }
            return Enumerable.Empty<XElement>();
        }

        /// <summary>The user leaves the table; the others at it are told (table_update). A table with no player and no
        /// waiter left is removed: the room loses it (table_del) and its watchers are sent away (/lobby/table_drop).</summary>
        public static void leave(Hub hub, Table t, int user, Session sender)
        {
            GameCommands.leaving(hub, t, user);
            bool player = t.m_seats.Contains(user);
            string kind = player ? "player_del" : t.m_watchers.Contains(user) ? "watcher_del" : "waiter_del";
            if (!t.remove(user))
            {
                return;
            }
            if (!t.isEmpty())
            {
                tell(hub, t, user, kind);
                changed(hub, t, sender);
                return;
            }
            t.m_room.m_tables.Remove(t.m_id);
            foreach (int watcher in t.m_watchers)
            {
                hub.m_sessions.ofUser(watcher)?.push("/lobby/table_drop", Wire.el("table", "id", t.m_id));
            }
            if (t.m_convention != null)
            {
                roomUpdate(hub, t.m_room, sender, new XElement("table_del", Wire.el("table", "id", t.m_id)));
            }
            counted(hub, t.m_room);
        }

        /// <summary>The table changed (users, seats, rules): its record goes to the room's other clients
        /// (room_update table_set) once its convention is applied, and the room's counter to the lobbies.</summary>
        public static void changed(Hub hub, Table t, Session sender)
        {
            if (t.m_convention != null)
            {
                roomUpdate(hub, t.m_room, sender, new XElement("table_set", t.record()));
            }
            counted(hub, t.m_room);
        }

        /// <summary>&lt;table&gt;/table_update &lt;kind&gt;&lt;user id [places]/&gt;&lt;/kind&gt; to the others at the table.</summary>
        static void tell(Hub hub, Table t, int user, string kind)
        {
            XElement u = Wire.el("user", "id", user);
            int seat = System.Array.IndexOf(t.m_seats, user);
            if (seat >= 0)
            {
                u.Add(new XAttribute("places", seat + 1));
            }
            foreach (int other in t.users().Where(o => o != user))
            {
                hub.m_sessions.ofUser(other)?.push(t.path() + "/table_update", new XElement(kind, u));
            }
        }

        static void roomUpdate(Hub hub, Room r, Session sender, XElement change)
        {
            foreach (int user in r.m_present.Where(u => sender == null || u != sender.m_user.m_id))
            {
                hub.m_sessions.ofUser(user)?.push(r.path() + "/room_update", new XElement(change));
            }
        }

        /// <summary>The room's counter to every lobby that shows it: /lobby/lobby_update &lt;handle_set&gt;&lt;point info/&gt;.</summary>
        static void counted(Hub hub, Room r)
        {
            string point = r.m_handle + "." + r.m_id;
            foreach (KeyValuePair<int, HashSet<string>> lobby in hub.m_tables.m_lobby.Where(l => l.Value.Contains(point)))
            {
                hub.m_sessions.ofUser(lobby.Key)?.push("/lobby/lobby_update", new XElement("handle_set", Wire.el("point", "info", r.point())));
            }
        }

        static Room room(Command c)
        {
            return c.m_hub.m_tables.room(c.attr("room.handle") ?? string.Empty, Wire.toInt(c.m_cmd, "room.id")) ?? throw new Refused(Errors.Unknown);
        }

        static Table table(Command c)
        {
            Table t = c.m_hub.m_tables.table(Wire.toInt(c.m_cmd, "table.id"));
            return t != null && t.m_room.m_handle == c.attr("table.handle") ? t : throw new Refused(Errors.Unknown);
        }
    }
}
