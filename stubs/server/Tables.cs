// Plain stand-in for the game server: the lobby's rooms and the tables the clients make in them, kept in memory.
// A room is "/<handle>/<id>" ("<handle>.<id>" in the lobby's counters), a table "/<handle>/<room>/<id>". Bets are
// in hundredths, times in seconds, users are the session user ids.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    /// <summary>A table: the player of each seat (0 = free), the users who joined but hold no seat (waiters), the
    /// watchers, and the rules its creator applied (the convention).</summary>
    public sealed class Table
    {
        /// <summary>Convention attributes that are table fields, not rules shown to others (key is the password), and
        /// the keys desc2 has already (the client's convention refuses a key twice).</summary>
        static readonly string[] Own = { "name", "places", "bet", "fee", "time_turn", "time_game", "key", "private", "watch", "custom", "teamplay",
            "game_id", "turn_time", "game_time", "observe", "users", "watchers" };

        public readonly Room m_room;
        public readonly int m_id;
        public int m_gameId;
        public int m_bet;
        public int m_fee;
        public int m_turnTime;
        public int m_gameTime;
        public bool m_private;
        public bool m_observe = true;
        /// <summary>The password as the creator typed it (the convention's key); a join sends it URL-encoded.</summary>
        public string m_password = string.Empty;
        /// <summary>Comma list of the game's own rules: Durak's deck ("36"), Nardi's "mars,color".</summary>
        public string m_custom = string.Empty;
        public int m_teamplay;
        /// <summary>Seat i+1 holds m_seats[i]; two seats until a convention says how many.</summary>
        public int[] m_seats = new int[2];
        public readonly List<int> m_waiters = new List<int>();
        public readonly List<int> m_watchers = new List<int>();
        /// <summary>The convention element as applied, null before; the game's states (game@state, ';'-separated).</summary>
        public XElement m_convention;
        public string m_state = "user_wait";

        public Table(Room room, int id)
        {
            m_room = room;
            m_id = id;
            m_gameId = SELSALIO.LGConfig.gameId(room.m_handle);
        }

        public string path()
        {
            return m_room.path() + "/" + m_id;
        }

        /// <summary>Everyone at the table: players, waiters, watchers.</summary>
        public IEnumerable<int> users()
        {
            return m_seats.Where(u => u > 0).Concat(m_waiters).Concat(m_watchers).Distinct();
        }

        /// <summary>The user leaves seat, waiting list and watchers; false if the user was not at the table.</summary>
        public bool remove(int user)
        {
            bool was = users().Contains(user);
            for (int i = 0; i < m_seats.Length; i++)
            {
                m_seats[i] = m_seats[i] == user ? 0 : m_seats[i];
            }
            m_waiters.Remove(user);
            m_watchers.Remove(user);
            return was;
        }

        /// <summary>No one left to play: no seated player and no waiter.</summary>
        public bool isEmpty()
        {
            return m_waiters.Count == 0 && m_seats.All(u => u == 0);
        }

        /// <summary>Takes the creator's &lt;convention name places bet chip_price chip_count fee time_turn time_game key
        /// private watch …game's own…/&gt;; players keep their seats while there are enough.</summary>
        public void applyConvention(XElement c)
        {
            m_convention = new XElement(c);
            int places = Wire.toInt(c, "places");
            if (places > 0)
            {
                int[] seats = new int[places];
                System.Array.Copy(m_seats, seats, System.Math.Min(places, m_seats.Length));
                m_seats = seats;
            }
            m_bet = Wire.toInt(c, "bet");
            m_fee = Wire.toInt(c, "fee");
            m_turnTime = Wire.toInt(c, "time_turn");
            m_gameTime = Wire.toInt(c, "time_game");
            m_password = Wire.attr(c, "key") ?? string.Empty;
            m_private = Wire.toInt(c, "private") != 0;
            m_observe = c.Attribute("watch") == null || Wire.toInt(c, "watch") != 0;
            m_teamplay = Wire.toInt(c, "teamplay");
            string mars = Wire.attr(c, "mars"), deck = Wire.attr(c, "deck");
            // Durak's deck code as the count of cards the client reads back: 2 is 24, 3 is 52, any other 36
            m_custom = Wire.attr(c, "custom") ?? (deck == null ? null : deck == "2" ? "24" : deck == "3" ? "52" : "36")
                ?? (mars != null ? mars + "," + (Wire.attr(c, "color") ?? "0") : string.Empty);
        }

        /// <summary>The rules the lobby shows: custom, teamplay, then the game's own convention attributes
        /// (values that would break the "k=v:k=v" form are left out).</summary>
        List<KeyValuePair<string, string>> rules()
        {
            List<KeyValuePair<string, string>> r = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("custom", m_custom),
                new KeyValuePair<string, string>("teamplay", m_teamplay.ToString())
            };
            foreach (XAttribute a in m_convention == null ? Enumerable.Empty<XAttribute>() : m_convention.Attributes())
            {
                string name = a.Name.LocalName;
                if (!Own.Contains(name) && a.Value.IndexOfAny(new[] { ':', '=' }) < 0 && !string.IsNullOrEmpty(a.Value))
                {
                    r.Add(new KeyValuePair<string, string>(name, a.Value));
                }
            }
            return r;
        }

        /// <summary>game_id=1:bet=2500:fee=0:turn_time=30:game_time=300:private=0:observe=1:users=1001,0:watchers=1003:custom=36:teamplay=0…</summary>
        public string desc2()
        {
            string s = "game_id=" + m_gameId + ":bet=" + m_bet + ":fee=" + m_fee + ":turn_time=" + m_turnTime + ":game_time=" + m_gameTime
                + ":private=" + (m_private ? 1 : 0) + ":observe=" + (m_observe ? 1 : 0)
                + ":users=" + string.Join(",", m_seats) + ":watchers=" + string.Join(",", m_watchers);
            return s + string.Concat(rules().Select(p => ":" + p.Key + "=" + p.Value));
        }

        /// <summary>The room's record of the table: &lt;table id desc2/&gt;.</summary>
        public XElement record()
        {
            return Wire.el("table", "id", m_id, "desc2", desc2());
        }

        /// <summary>The table as table_info2 (and a game's context) gives it, with its players by seat and its watchers.</summary>
        public XElement xml()
        {
            XElement t = Wire.el("table", "id", m_id, "room", m_room.m_id, "handle", m_room.m_handle, "game_id", m_gameId, "bet", m_bet, "fee", m_fee,
                "turn_time", m_turnTime, "game_time", m_gameTime, "places", m_seats.Length, "private", m_private ? 1 : 0, "observe", m_observe ? 1 : 0, "custom", m_custom);
            XElement convention = new XElement("convention");
            foreach (KeyValuePair<string, string> p in rules())
            {
                convention.Add(new XAttribute(p.Key, p.Value));
            }
            XElement players = new XElement("users");
            for (int i = 0; i < m_seats.Length; i++)
            {
                if (m_seats[i] > 0)
                {
                    players.Add(Wire.el("user", "id", m_seats[i], "places", i + 1));
                }
            }
            t.Add(convention, players, new XElement("watchers", m_watchers.Select(u => Wire.el("user", "id", u))), Wire.el("game", "state", m_state));
            return t;
        }
    }

    /// <summary>A room: its tables by id and the users who entered it (the clients its room_update reaches).</summary>
    public sealed class Room
    {
        public readonly string m_handle;
        public readonly int m_id;
        public readonly Dictionary<int, Table> m_tables = new Dictionary<int, Table>();
        public readonly HashSet<int> m_present = new HashSet<int>();

        public Room(string handle, int id)
        {
            m_handle = handle;
            m_id = id;
        }

        public string path()
        {
            return "/" + m_handle + "/" + m_id;
        }

        /// <summary>The tables the room's clients are told of: those whose convention is applied (the client builds a
        /// table's cell from the first record it hears).</summary>
        public IEnumerable<Table> shown()
        {
            return m_tables.Values.Where(t => t.m_convention != null);
        }

        /// <summary>"durak2_podkidnoy.1:3,2": users in the room or at its tables, then tables.</summary>
        public string point()
        {
            int users = m_present.Concat(m_tables.Values.SelectMany(t => t.users())).Distinct().Count();
            return m_handle + "." + m_id + ":" + users + "," + m_tables.Count;
        }
    }

    public sealed class TableStore
    {
        /// <summary>The rooms the lobby scenes name: the Durak, Bura and Nardi rooms and the slot machines' rooms.</summary>
        static readonly string[] Rooms = { "durak2_podkidnoy", "durak2_perevodnoy", "durak2_dozavala", "durak2_teams", "durak2_teams_p",
            "bura", "bkozel2", "nardid", "slots_bogatyrs", "slots_gnomes" };

        readonly Dictionary<string, Room> m_rooms = new Dictionary<string, Room>();
        /// <summary>The room counters each user's lobby shows ("handle.id"), from its last point_info.</summary>
        public readonly Dictionary<int, HashSet<string>> m_lobby = new Dictionary<int, HashSet<string>>();
        int m_next = 1;

        public TableStore()
        {
            foreach (string handle in Rooms)
            {
                m_rooms.Add(handle + ".1", new Room(handle, 1));
            }
        }

        /// <summary>A room by handle and id, null if there is none.</summary>
        public Room room(string handle, int id)
        {
            return m_rooms.TryGetValue(handle + "." + id, out Room r) ? r : null;
        }

        /// <summary>A room by its lobby path "handle.id", null if there is none.</summary>
        public Room room(string point)
        {
            return m_rooms.TryGetValue(point, out Room r) ? r : null;
        }

        public IEnumerable<Room> rooms()
        {
            return m_rooms.Values;
        }

        /// <summary>A table by its id (unique over all rooms), null if there is none.</summary>
        public Table table(int id)
        {
            return m_rooms.Values.Select(r => r.m_tables.TryGetValue(id, out Table t) ? t : null).FirstOrDefault(t => t != null);
        }

        /// <summary>A table by its path "/handle/room/id", null if there is none.</summary>
        public Table table(string path)
        {
            return m_rooms.Values.SelectMany(r => r.m_tables.Values).FirstOrDefault(t => t.path() == path);
        }

        /// <summary>A new table in the room, with a new id.</summary>
        public Table create(Room room)
        {
            Table t = new Table(room, m_next++);
            room.m_tables.Add(t.m_id, t);
            return t;
        }
    }
}
