/*
 * Holds one position entry read from LGData: an integer id, a total-bet flag and a list of integer
 * coordinates.
 */
using SELSALIO.Common;
using System.Collections.Generic;

namespace SELSALIO.Game.Slots
{
    public class SlotPosition
    {
        private LGData m_data;
        private int m_id;
        private bool m_isTotalbet;
        private List<int> m_coords;

        public SlotPosition(LGData data)
        {
            m_data = data;
            m_id = m_data.attrInt("id");
            // Only the exact string yes sets the flag.
            m_isTotalbet = m_data.attrStr("totalbet") == "yes";
            m_coords = new List<int>();
            string s = m_data.attrStr("coords");
            // Expects comma-separated integers, for example 2,7,12 gives [2, 7, 12]; int.Parse
            // throws on an empty or non-numeric piece.
            var coords = s.Split(',');
            foreach (string str in coords)
                m_coords.Add(int.Parse(str));
        }

        public List<int> coords()
        {
            return m_coords;
        }

        public int coordCount()
        {
            return m_coords.Count;
        }

        public int coord(int i)
        {
            return (m_coords[i]);
        }

        public int coordInverse(int i)
        {
            // Reads from the end: with [2, 7, 12], coordInverse(0) is 12.
            return (m_coords[m_coords.Count - 1 - i]);
        }

        public int id()
        {
            return m_id;
        }

        public bool isTotalBet()
        {
            return m_isTotalbet;
        }

    }
}
