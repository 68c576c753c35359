/*
 * Keeps a tree of room categories. Each category holds child categories and rooms keyed by m_path,
 * plus m_order, one list that records the insertion sequence of both kinds of key. Adding goes
 * through subcategoryAdd, roomAdd or roomAddFixed, which reject a path already present in the
 * matching dictionary. allRooms and roomDeepFind walk the tree recursively, checking a category's
 * own rooms before its subcategories. Every constructor creates empty collections, so callers can
 * add without null checks.
 */
using System.Collections.Generic;

namespace SELSALIO.Models
{
    public class LGMCategory : LGMObject
    {
        public LGMCategory()
        {
            m_id = 0;
            m_name = string.Empty;
            m_userCount = 0;
            m_subcategories = new Dictionary<string, LGMCategory>();
            m_rooms = new Dictionary<string, LGMRoom>();
            m_order = new List<string>();
            m_fixedRooms = new List<LGMRoom>();
        }

        public LGMCategory(string name)
        {
            m_id = 0;
            m_name = name;
            m_userCount = 0;
            m_subcategories = new Dictionary<string, LGMCategory>();
            m_rooms = new Dictionary<string, LGMRoom>();
            m_order = new List<string>();
            m_fixedRooms = new List<LGMRoom>();
        }

        public LGMCategory(string name, int id)
        {
            m_id = id;
            m_name = name;
            m_userCount = 0;
            m_subcategories = new Dictionary<string, LGMCategory>();
            m_rooms = new Dictionary<string, LGMRoom>();
            m_order = new List<string>();
            m_fixedRooms = new List<LGMRoom>();
        }
        
        public List<LGMRoom> allRooms()
        {
            List<LGMRoom> c = new List<LGMRoom>();
            c.AddRange(m_rooms.Values);
            foreach (LGMCategory cat in m_subcategories.Values)
            {
                c.AddRange(cat.allRooms());
            }
            return c;
        }

        /// <summary>
        /// Unlike roomDeepFind, this looks only at direct rooms and uses the indexer, so an unknown
        /// name throws KeyNotFoundException instead of returning null.
        /// </summary>
        public LGMRoom roomFind(string name)
        {
            return m_rooms[name];
        }
        
        /// <summary>
        /// TryGetValue leaves r null on a miss. The search then visits subcategories in dictionary
        /// enumeration order and returns the first match, or null if there is none.
        /// </summary>
        public LGMRoom roomDeepFind(string name)
        {
            LGMRoom r;
            m_rooms.TryGetValue(name, out r);
            if (r != null)
                return r;
            
            foreach (LGMCategory cat in m_subcategories.Values)
            {
                r = cat.roomDeepFind(name);
                if (r != null)
                    return r;
            }
            return null;
        }

        /// <summary>
        /// Subcategory and room paths are checked in separate dictionaries. The same path can
        /// therefore be added once as each kind and then appears twice in m_order.
        /// </summary>
        public bool subcategoryAdd(LGMCategory category)
        {
            if (m_subcategories.ContainsKey(category.m_path))
                return false;
            
            m_subcategories.Add(category.m_path, category);
            m_order.Add(category.m_path);
            
            return true;
        }
        
        public bool roomAdd(LGMRoom room)
        {
            if (m_rooms.ContainsKey(room.m_path))
                return false;
            
            m_rooms.Add(room.m_path, room);
            m_order.Add(room.m_path);
            
            return true;
        }

        /// <summary>
        /// The room becomes fixed only if roomAdd accepted it; a duplicate path leaves m_fixedRooms
        /// unchanged and returns false.
        /// </summary>
        public bool roomAddFixed(LGMRoom room)
        {
            if (!this.roomAdd(room))
                return false;
            
            m_fixedRooms.Add(room);
            
            return true;
        }
        
        public string m_name;
        
        public int m_userCount;
        
        public string m_icon;
        
        public string m_path;
        
        public Dictionary<string, LGMCategory> m_subcategories;
        
        public Dictionary<string, LGMRoom> m_rooms;
        
        public List<string> m_order;
        
        public List<LGMRoom> m_fixedRooms;
    }
}
