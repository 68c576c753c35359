using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Models
{
    // The table data the model reads and writes. Bets are in hundredths, times in seconds.
    //
    // XML (table_info2, the game's context reply; written back by toXml/toXmlFull):
    //   <table id="7" room="1" handle="durak2_podkidnoy" game_id="1" bet="2500" fee="0"
    //          turn_time="30" game_time="300" places="4" private="0" observe="1" custom="36">
    //     <convention custom="36" teamplay="0"/>      optional: the table's convention
    //     <users><user id="1001" places="1"/></users>  optional: players; places lists seat ids, the last counts
    //     <watchers><user id="1003"/></watchers>       optional
    //     <game state="user_wait"/>                    optional: kept as m_gameNode
    //   </table>
    //
    // desc2 (room records <table id="7" desc2="..."/>): keys and values as "k=v:k=v", e.g.
    //   "game_id=1:bet=2500:fee=0:turn_time=30:game_time=300:private=0:observe=1:
    //    users=1001,0,0,0:watchers=1003:custom=36:teamplay=0"
    //   users holds the player id of each seat (0 = free), so its length is the seat count. The
    //   whole string is also the table's convention (LGMConvention.fromString).
    //
    // desc (older records <table id="7" desc="..."/>): "bet;turn_time;game_time;private;observe;custom;users",
    //   e.g. "2500;30;300;0;1;36;1001,0,0,0".
    //
    // m_path is the server path of the table, "/<handle>/<room>/<id>".

    /// <summary>
    /// A table of a room: its seats (m_places, ids from 1), watchers, stake, clocks and
    /// convention, filled from the server's table data (see above).
    /// </summary>
    public class LGMTable : LGMObject
    {
        /// <summary>
        /// How the user joined the table; compared with LGGameBase.m_joinType.
        /// </summary>
        public static class LGMTableJoinType
        {
            public const int LGMTableJoinTypePlayer = 1;
        }

        public LGMTable() : base()
        {
            init();
        }

        /// <summary>
        /// A path such as "/durak2_podkidnoy/1/7" or "lobby/durak2_podkidnoy/1/7"; see m_path.
        /// </summary>
        public LGMTable(string path) : base()
        {
            init();
            m_path = path;
        }

        public LGMTable(string handle, int roomId, int tableId) : base(tableId)
        {
            init();
            m_handle = handle;
            m_room = roomId;
        }

        private void init()
        {
            m_handle = string.Empty;
            m_password = string.Empty;
            m_wantToPlayOnPlace = -1;
            m_places = new List<LGMPlace>();
            m_watchers = new List<LGMUser>();
            m_waiters = new List<LGMUser>();
            m_userData = new Dictionary<int, LGData>();
            m_convention = new LGMConvention(this);
            customSet(null);
        }

        /// <summary>
        /// The last three parts of the path (split at '/' or '.') are handle, room and table id;
        /// a shorter path gives the leading ones, e.g. "durak2_offline" only the handle.
        /// </summary>
        public string m_path
        {
            get
            {
                return "/" + m_handle + "/" + m_room + "/" + m_id;
            }
            set
            {
                string[] p = (value ?? string.Empty).Split(new char[] { '/', '.' }, System.StringSplitOptions.RemoveEmptyEntries);
                int n = p.Length > 3 ? p.Length - 3 : 0;
                m_handle = p.Length > n ? p[n] : string.Empty;
                m_room = p.Length > n + 1 ? LGCommon.stringToInt(p[n + 1]) : 0;
                m_id = p.Length > n + 2 ? LGCommon.stringToInt(p[n + 2]) : 0;
            }
        }

        public int gameId()
        {
            return m_gameId;
        }

        /// <summary>
        /// Drops everything the server told about the table; handle, room, id and the password
        /// typed by the user stay.
        /// </summary>
        public void clean()
        {
            placesSet(0);
            m_watchers.Clear();
            m_waiters.Clear();
            m_userData.Clear();
            m_convention.clean();
            customSet(null);
            m_bet = 0;
            m_fee = 0;
            m_turnTime = 0;
            m_gameTime = 0;
            m_private = false;
            m_observe = false;
            m_data = null;
            m_gameNode = null;
            placesCount();
        }

        /// <summary>
        /// Identity attributes that are absent keep their values; so do the convention, users,
        /// watchers and game nodes.
        /// </summary>
        public void updateTableModelByXmlData(LGData data)
        {
            if (data.isAttr("id"))
                m_id = data.attrInt("id");
            if (data.isAttr("room"))
                m_room = data.attrInt("room");
            if (data.isAttr("handle"))
                m_handle = data.attrStr("handle");

            m_gameId = data.attrInt("game_id");
            m_bet = data.attrInt("bet");
            m_fee = data.attrInt("fee");
            m_turnTime = data.attrInt("turn_time");
            m_gameTime = data.attrInt("game_time");
            m_private = data.attrInt("private") != 0;
            m_observe = data.attrInt("observe") != 0;
            customSet(data.attrStr("custom"));
            placesSet(data.attrInt("places"));

            if (data.isNode("convention"))
                m_convention.m_xml = data.node("convention");

            LGData users = data.node("users");
            if (users != null)
            {
                foreach (LGMPlace place in m_places)
                    place.m_user = null;
                m_userData.Clear();

                for (int i = 0; i < users.nodeCount(); i++)
                {
                    LGData user = users.node(i);
                    LGMPlace place = placeById(lastNumber(user.attrStr("places")));
                    if (place != null)
                        place.m_user = LGMUser.lgUser(user.attrInt("id"));
                    else
                        waiterAdd(user.attrInt("id"));
                }
            }

            LGData watchers = data.node("watchers");
            if (watchers != null)
            {
                m_watchers.Clear();
                for (int i = 0; i < watchers.nodeCount(); i++)
                    watcherAdd(watchers.node(i).attrInt("id"));
            }

            if (data.isNode("game"))
                m_gameNode = data.node("game");

            placesCount();
        }

        public void updateTableModelByStringData(string data)
        {
            string[] f = data.Split(';');
            m_bet = LGCommon.stringToInt(f[0]);
            m_turnTime = LGCommon.stringToInt(f[1]);
            m_gameTime = LGCommon.stringToInt(f[2]);
            m_private = LGCommon.stringToInt(f[3]) != 0;
            m_observe = LGCommon.stringToInt(f[4]) != 0;
            customSet(f[5]);
            usersSet(f[6]);
        }

        public void updateTableModelByStringData2(string data)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            foreach (string kv in data.Split(':'))
            {
                string[] p = kv.Split('=');
                if (p.Length == 2)
                    d[p[0]] = p[1];
            }

            string v;
            m_gameId = LGCommon.stringToInt(d.TryGetValue("game_id", out v) ? v : "0");
            m_bet = LGCommon.stringToInt(d.TryGetValue("bet", out v) ? v : "0");
            m_fee = LGCommon.stringToInt(d.TryGetValue("fee", out v) ? v : "0");
            m_turnTime = LGCommon.stringToInt(d.TryGetValue("turn_time", out v) ? v : "0");
            m_gameTime = LGCommon.stringToInt(d.TryGetValue("game_time", out v) ? v : "0");
            m_private = (d.TryGetValue("private", out v) ? v : "0") != "0";
            m_observe = (d.TryGetValue("observe", out v) ? v : "0") != "0";
            m_convention.fromString(data);
            customSet(d.TryGetValue("custom", out v) ? v : null);
            usersSet(d.TryGetValue("users", out v) ? v : string.Empty);

            m_watchers.Clear();
            foreach (string id in (d.TryGetValue("watchers", out v) ? v : string.Empty).Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
                watcherAdd(LGCommon.stringToInt(id));
        }

        /// <summary>
        /// Applies one user's data (an element with id) to the seat that user holds; the user
        /// must already be seated. With timeUpdate the seat's current clocks are taken from the
        /// user's turn_time and game_time.
        /// </summary>
        public void updateUserDataByXmlDataWithTimeUpdate(LGData user, bool timeUpdate)
        {
            int id = user.attrInt("id");
            LGMPlace place = lastPlaceForPlayerWithId(id);
            if (place == null)
                return;

            m_userData[id] = user;

            if (timeUpdate && user.isAttr("turn_time"))
                place.setUpCurrentTurnTimerAndGameTimer(user.attrInt("turn_time"), user.attrInt("game_time"));
        }

        /// <summary>
        /// Every child of users is one user's data.
        /// </summary>
        public void updateUsersDataByXmlDataWithTimeUpdate(LGData users, bool timeUpdate)
        {
            if (users == null)
                return;

            for (int i = 0; i < users.nodeCount(); i++)
                updateUserDataByXmlDataWithTimeUpdate(users.node(i), timeUpdate);
        }

        /// <summary>
        /// The table element with one user element per seated player; a user carries the
        /// children of the last data received for that user.
        /// </summary>
        public LGData toXml()
        {
            LGData data = new LGData("table");
            data.attrAddInt("id", m_id);
            data.attrAddInt("room", m_room);
            data.attrAdd("handle", m_handle);
            data.attrAddInt("game_id", m_gameId);
            data.attrAddInt("bet", m_bet);
            data.attrAddInt("fee", m_fee);
            data.attrAddInt("turn_time", m_turnTime);
            data.attrAddInt("game_time", m_gameTime);
            data.attrAddInt("places", m_places.Count);
            data.attrAddInt("private", m_private ? 1 : 0);
            data.attrAddInt("observe", m_observe ? 1 : 0);
            data.attrAdd("custom", string.Join(",", m_customs2));

            foreach (LGMPlace place in m_places)
            {
                if (place.m_user == null)
                    continue;

                LGData user = data.nodeAdd("user");
                user.attrAddInt("id", place.m_user.m_id);
                user.attrAddInt("places", place.m_id);

                LGData last;
                if (m_userData.TryGetValue(place.m_user.m_id, out last))
                {
                    for (int i = 0; i < last.nodeCount(); i++)
                        user.nodeAdd(last.node(i));
                }
            }

            return data;
        }

        /// <summary>
        /// toXml named "data" plus the game node; the game reads it as "data" inside its table
        /// data (e.g. "data.game").
        /// </summary>
        public LGData toXmlFull()
        {
            LGData data = toXml();
            data.nameSet("data");
            if (m_gameNode != null)
                data.nodeAdd(m_gameNode);
            return data;
        }

        public LGMPlace place(int index)
        {
            return m_places[index];
        }

        public LGMPlace placeById(int id)
        {
            return m_places.Find(p => p.m_id == id);
        }

        public LGMPlace lastPlaceForPlayerWithId(int id)
        {
            return m_places.FindLast(p => p.m_user != null && p.m_user.m_id == id);
        }

        public LGMUser playerById(int id)
        {
            LGMPlace place = lastPlaceForPlayerWithId(id);
            return place == null ? null : place.m_user;
        }

        public LGMUser watcherById(int id)
        {
            return m_watchers.Find(u => u.m_id == id);
        }

        public LGMUser watcher(int index)
        {
            return m_watchers[index];
        }

        public void playerAdd(int id, int placeId)
        {
            LGMPlace place = placeById(placeId);
            if (place != null)
                place.m_user = LGMUser.lgUser(id);
            placesCount();
        }

        public void playerDelFromPlace(int id, LGMPlace place)
        {
            if (place != null && place.m_user != null && place.m_user.m_id == id)
                place.m_user = null;
            m_userData.Remove(id);
            placesCount();
        }

        public LGMUser waiterAdd(int id)
        {
            return userAdd(m_waiters, id);
        }

        public LGMUser waiterDel(int id)
        {
            return userDel(m_waiters, id);
        }

        public LGMUser watcherAdd(int id)
        {
            return userAdd(m_watchers, id);
        }

        public LGMUser watcherDel(int id)
        {
            return userDel(m_watchers, id);
        }

        /// <summary>
        /// Renumbers the seats: key = old seat id, value = new one; m_places is then sorted by
        /// id. A null order changes nothing.
        /// </summary>
        public void changeOrder(Dictionary<int, int> order)
        {
            if (order == null)
                return;

            foreach (LGMPlace place in m_places)
            {
                int id;
                if (order.TryGetValue(place.m_id, out id))
                    place.m_id = id;
            }
            m_places.Sort((a, b) => a.m_id.CompareTo(b.m_id));
        }

        private LGMUser userAdd(List<LGMUser> users, int id)
        {
            LGMUser user = LGMUser.lgUser(id);
            if (!users.Exists(u => u.m_id == id))
                users.Add(user);
            return user;
        }

        private LGMUser userDel(List<LGMUser> users, int id)
        {
            users.RemoveAll(u => u.m_id == id);
            return LGMUser.lgUser(id);
        }

        /// <summary>
        /// Seats keep their objects (the game holds them); only seats above count go.
        /// </summary>
        private void placesSet(int count)
        {
            while (m_places.Count > count)
                m_places.RemoveAt(m_places.Count - 1);
            while (m_places.Count < count)
                m_places.Add(new LGMPlace(m_places.Count + 1));
        }

        private void usersSet(string users)
        {
            string[] ids = users.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            placesSet(ids.Length);
            for (int i = 0; i < ids.Length; i++)
            {
                int id = LGCommon.stringToInt(ids[i]);
                m_places[i].m_user = id > 0 ? LGMUser.lgUser(id) : null;
            }
            placesCount();
        }

        private void placesCount()
        {
            m_placeOccupied = m_places.FindAll(p => p.m_user != null).Count;
            m_placeFree = m_places.Count - m_placeOccupied;
        }

        /// <summary>
        /// custom is a comma list, e.g. the deck "36" or Nardi's "mars,color"; the convention
        /// turns it into the texts the lobby shows.
        /// </summary>
        private void customSet(string custom)
        {
            if (custom == null || custom.Length == 0)
            {
                m_customs2 = new string[0];
                m_expandCustom = string.Empty;
                m_expandCustoms2 = new string[0];
                return;
            }

            m_customs2 = custom.Split(',');
            m_expandCustom = m_convention.expandCustomField(custom);
            m_expandCustoms2 = m_convention.expandCustomField2(custom);
        }

        private static int lastNumber(string list)
        {
            if (list == null || list.Length == 0)
                return 0;

            string[] values = list.Split(',');
            return LGCommon.stringToInt(values[values.Length - 1]);
        }

        public string m_handle;

        public int m_room;

        public int m_bet;

        public int m_fee;

        public int m_turnTime;

        public int m_gameTime;

        public bool m_private;

        /// <summary>
        /// URL-encoded, sent as the key of table_join when not empty.
        /// </summary>
        public string m_password;

        public bool m_observe;

        public bool m_wantToWatch;

        public int m_wantToPlayOnPlace;

        public int m_placeFree;

        public int m_placeOccupied;

        public List<LGMPlace> m_places;

        public List<LGMUser> m_watchers;

        public string m_expandCustom;

        public string[] m_expandCustoms2;

        public string[] m_customs2;

        public LGMConvention m_convention;

        /// <summary>
        /// The game's saved state (first child of the load reply).
        /// </summary>
        public LGData m_data;

        public LGData m_gameNode;

        private int m_gameId;

        private List<LGMUser> m_waiters;

        private Dictionary<int, LGData> m_userData;
    }
}
