/*
 * Parses one reel strip from LGData (its id, window value and comma-separated symbol ids) and
 * answers symbol lookups that wrap around the strip ends.
 */
using SELSALIO.Common;
using System.Collections.Generic;

namespace SELSALIO.Game.Slots
{
    public class SlotReel
    {
        private int m_id;
        private int m_window;
        private List<int> m_symbols;

        public SlotReel(LGData data)
        {
            m_id = data.attrInt("id");
            m_window = data.attrInt("window");
            // Each comma-separated piece must be an integer symbol id, or int.Parse throws.
            string[] symbols = data.attrStr("symbols").Split(',');

            m_symbols = new List<int>();
            for (int i = 0; i < symbols.Length; i++)
            {
                m_symbols.Add(int.Parse(symbols[i]));
            }
        }

        public int id()
        {
            return m_id;
        }

        public int window()
        {
            return m_window;
        }

        public int symbol(int i)
        {
            // Applies a single wrap in either direction: with 10 symbols, symbol(10) reads index 0
            // and symbol(-1) reads index 9, so only indices -10 to 19 fall inside the list.
            if (i >= m_symbols.Count)
            {
                return m_symbols[i - m_symbols.Count];
            }
            else if (i < 0)
            {
                return m_symbols[m_symbols.Count + i];
            }
            else
            {
                return m_symbols[i];
            }
        }

        public int symbolCount()
        {
            return m_symbols.Count;
        }

    }

}
