/*
 * Holds one paying combination of a spin result: which combination and line, the 1-based window
 * cells it covers, the bet and win, free spins, extra rounds, a bonus flag and a multiplier.
 * SlotSpinResult builds these both from its own line matching and from loaded data and sums win()
 * and winRound() into its totals. Values are set once in the constructor and only read afterwards.
 */
using System.Collections.Generic;

namespace SELSALIO.Game
{
    namespace Slots
    {
        public class SlotSpinResultComb
        {
            private int m_id;
            private int m_position;
            private int m_freespin;
    
            private bool m_isBonus;
            private List<int> m_cells;
            private int m_bet;
            private int m_win;
            private int m_winRound;
            private int m_mult;

            public SlotSpinResultComb(int id, int position, List<int> cells, int bet, int win, int freespin = 0, bool bonus = false, int winRound = 0, int mult = 0)
            {
                m_id = id;
                m_position = position;

                m_isBonus = bonus;
                // The list is stored as passed, so cells() returns that same instance, and changes
                // made through it show in cell() and cellCount().
                m_cells = cells;

                m_bet = bet;
                m_win = win;
                m_freespin = freespin;
                m_winRound = winRound;
                m_mult = mult;
            }

            public int id()
            {
                return m_id;
            }
            public int position()
            {
                return m_position;
            }
            public int cellCount()
            {
                return m_cells.Count;
            }
            public int cell(int i)
            {
                return m_cells[i];
            }
            public List<int> cells()
            {
                return m_cells;
            }
            public int bet()
            {
                return m_bet;
            }
            public int win()
            {
                return m_win;
            }
            public int winRound()
            {
                return m_winRound;
            }
            public int mult()
            {
                return m_mult;
            }
            public bool isBonus()
            {
                return m_isBonus;
            }
            public int freespin()
            {
                return m_freespin;
            }
        }

    }

}
