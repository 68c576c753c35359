/*
 * Holds a user's rating and win, draw and lose counts for one game; update accumulates them from
 * result nodes.
 */
using SELSALIO.Common;

namespace SELSALIO.Models
{
    public class LGMUserStat : LGMObject
    {

        /// <summary>
        /// Result codes compared with a node's result attribute. They are public and writable, so
        /// reassigning them changes what update counts.
        /// </summary>
        static public int	resultWin = 1;
        static public int	resultDraw = 2;
        static public int	resultLose = 3;
        
        public int	m_gameId;
        public int	m_rate;
        public int	m_win;
        public int	m_draw;
        public int	m_lose;
    
        //Конструкторы
        protected LGMUserStat(int gameId)
        {
            
            m_gameId = gameId;
            m_rate = 0;
            m_win = 0;
            m_draw = 0;
            m_lose = 0;
        }

        /**
         * @return Stat
         */
        public static LGMUserStat lgStat()
        {
            return new LGMUserStat(0);
        }
    
        /**
         * @return Stat
         */
        public static LGMUserStat lgStat(int gameId)
        {
            return new LGMUserStat(gameId);
        }
    
        /**
         * Дополняет объект информацией о ставках
         * @param data Элемент с ответом
         */
        public void update(LGData data)
        {
            if (!data.isAttr("game_id"))
            {
                return;
            }
            int gameId = data.attrInt("game_id");
            // Ignores nodes with game_id below 1 and, once m_id is positive, nodes for any other
            // game. With m_id 0, a node with game_id 5 and result 2 adds one draw.
            if ((m_id > 0 && gameId > 0 && m_id != gameId) || gameId < 1)
            {
                return;
            }
            // A result other than the three codes changes no counter.
            int result = data.attrInt("result");
            if (result == (int) resultWin)
            {
                m_win++;
            }
            else if (result == (int) resultDraw)
            {
                m_draw++;
            }
            else if (result == (int) resultLose)
            {
                m_lose++;
            }
            // Copied even when the result was not recognised.
            m_rate = data.attrInt("rating_user");
        }
	}
}
