using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Models
{
    // A room is "<handle>.<id>" in the lobby (path(".")) and "/<handle>/<id>" on the server
    // (m_path), which pushes "<m_path>/room_update". Its tables come as records (see LGMTable):
    //   room_enter reply:  <tables><table id="7" desc2="..."/>...</tables>
    //   room_info2 reply:  <room id="1" handle="durak2_podkidnoy"><tables>...</tables></room>
    //   room_update push:  <table_set><table id="7" desc2="..."/></table_set>
    //                      <table_del><table id="7"/></table_del>

    /// <summary>
    /// A lobby room: its handle and id, the user counter, the stakes and seat counts its filters
    /// offer, and its tables by id.
    /// </summary>
    public class LGMRoom : LGMObject
    {
        public LGMRoom() : base()
        {
            m_path = null;
            m_name = string.Empty;
            m_icon = string.Empty;
            m_userCount = 0;
            // The stakes of the convention pickers, in hundredths; m_bets[0] is the lowest.
            m_bets = new int[] { 2500, 10000, 20000, 50000, 100000, 500000, 2500000, 10000000, 25000000, 50000000 };
            m_places = new int[] { 2, 3, 4, 5, 6 };
            m_tables = new Dictionary<int, LGMTable>();
        }

        /// <summary>
        /// path is "<handle>.<id>", e.g. "durak2_podkidnoy.1", or a server path "/<handle>/<id>".
        /// </summary>
        public LGMRoom(string path) : this()
        {
            m_path = path;
            m_name = m_handle;
        }

        /// <summary>
        /// Setting splits at '/' or '.': the last two parts are handle and id, a single part is
        /// the handle alone.
        /// </summary>
        public string m_path
        {
            get
            {
                return "/" + m_handle + "/" + m_id;
            }
            set
            {
                string[] p = (value ?? string.Empty).Split(new char[] { '/', '.' }, System.StringSplitOptions.RemoveEmptyEntries);
                int n = p.Length > 2 ? p.Length - 2 : 0;
                m_handle = p.Length > n ? p[n] : string.Empty;
                m_id = p.Length > n + 1 ? LGCommon.stringToInt(p[n + 1]) : 0;
            }
        }

        public string path(string separator)
        {
            return m_handle + separator + m_id;
        }

        public void clean()
        {
            m_tables.Clear();
        }

        /// <summary>
        /// The records are the room's whole table list: listed tables are updated or added,
        /// the others removed. Table objects already known are kept.
        /// </summary>
        public void updateTableModelsByData(LGData data)
        {
            List<int> ids = new List<int>();
            for (int i = 0; data != null && i < data.nodeCount(); i++)
                ids.Add(updateTableModelByData(data.node(i)).m_id);

            foreach (int id in new List<int>(m_tables.Keys))
            {
                if (!ids.Contains(id))
                    m_tables.Remove(id);
            }
        }

        /// <summary>
        /// One record: the table with its id is added if new, then updated from desc2, desc or,
        /// lacking both, the record as table XML.
        /// </summary>
        public LGMTable updateTableModelByData(LGData data)
        {
            int id = data.attrInt("id");
            LGMTable table;
            if (!m_tables.TryGetValue(id, out table))
            {
                table = new LGMTable(m_handle, m_id, id);
                m_tables.Add(id, table);
            }

            if (data.isAttr("desc2"))
                table.updateTableModelByStringData2(data.attrStr("desc2"));
            else if (data.isAttr("desc"))
                table.updateTableModelByStringData(data.attrStr("desc"));
            else
                table.updateTableModelByXmlData(data);

            return table;
        }

        public string m_handle;

        public string m_name;

        public string m_icon;

        public int m_userCount;

        public int[] m_bets;

        public int[] m_places;

        public Dictionary<int, LGMTable> m_tables;
    }
}
