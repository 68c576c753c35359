/*
 * Describes a slot symbol loaded from a data node: its id, code, name and the ids of the symbols
 * it may stand in for. A non-empty replace list is what makes a symbol wild, and isReplace tells
 * line matching whether it may stand for a given id. The scatter and bonus flags start false and
 * change only through scatterSet and bonusSet. SlotSymbolCoord pairs a reel number x with a
 * 1-based row y, used to index reel lists.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using split = System.StringSplitOptions;

namespace SELSALIO.Game
{
    namespace Slots
    {
        public class SlotSymbol
        {
            private int m_id;
            private string m_code;
            private string m_name;
            private List<int> m_replace;
            private bool m_isScatter;
            private bool m_isBonus;
    
            public SlotSymbol(LGData data)
            {
                m_id = data.attrInt("id");
                m_code = data.attrStr("code");
                m_name = data.attrStr("name");
        
                m_replace = new List<int>();
        
                // The replace attribute is a comma-separated list of ids; when it is absent or
                // empty the list stays empty, so the symbol is not wild.
                if (data.isAttr("replace") == true && data.attrStr("replace").Length > 0)
                {
                    string[] rel = data.attrStr("replace").Split(',');
            
                    for (int i = 0; i < rel.Length; ++i)
                    {
                        m_replace.Add(int.Parse(rel[i]));
                    }
                }
        
                m_isScatter = false;
            }
    
            public bool isScatter()
            {
                return m_isScatter;
            }
            public bool isBonus()
            {
                return m_isBonus;
            }
            public bool isWild()
            {
                return (m_replace.Count > 0);
            }
            public bool isReplace(int id)
            {
                return (m_replace.IndexOf(id) >= 0);
            }
            public List<int> replace()
            {
                return m_replace;
            }
            public int id()
            {
                return m_id;
            }
            public string code()
            {
                return m_code;
            }
            public string name()
            {
                return m_name;
            }
    
            public void scatterSet(bool b)
            {
                m_isScatter = b;
            }
            public void bonusSet(bool b)
            {
                m_isBonus = b;
            }

        }


        public class SlotSymbolCoord
        {
            public SlotSymbolCoord(int _x, int _y, int _id)
            {
                x = _x;
                y = _y;
                id = _id;
            }
            public int id, x, y;
        }
    }
}
