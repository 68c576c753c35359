/*
 * Holds the table settings for this game on top of the shared convention: a game type, a rules
 * value and a maximum score. Loading reads these three from attributes, then lets the adapter's
 * game handle override the game type. Saving writes them together with fixed insurance, team size
 * and teams values. loadDefault first tries a restored convention; if there is none, it fills
 * fixed defaults, including a 2500 bet from setDefaultBet.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Bura.Convention
{

    public class LGMBuraConvention : LGMGameConvention
    {
        public int m_gameType;
        public int m_rules;
        public int m_maxScore;

        /// <summary>
        /// All three settings start at 1 until a load or loadDefault replaces them.
        /// </summary>
        public LGMBuraConvention() : base()
        {
            m_gameType = 1;

            m_rules = 1;
            m_maxScore = 1;
        }

        protected sealed override void doLoadConvention(LGData d)
        {
            m_gameType = d.attrInt("gametype");
            m_rules = d.attrInt("rules");
            m_maxScore = d.attrInt("maxscore");

            // The game handle takes precedence over the stored gametype: bkozel2 handles force 1,
            // bura handles force 2, and any other handle keeps the loaded value.
            if (m_adapter.gameHandle() == "bkozel2" ||
                    m_adapter.gameHandle() == "bkozel2_offline")
            {
                m_gameType = 1;
            }
            if (m_adapter.gameHandle() == "bura" ||
                    m_adapter.gameHandle() == "bura_offline")
            {
                m_gameType = 2;
            }
        }

        protected sealed override void doSaveConvention(LGData d)
        {
            // These three attributes are written with the same fixed values on every save,
            // whatever the table state.
            d.attrAddInt("insurance", 0);
            d.attrAddInt("team_size", 1);
            d.attrAddStr("teams", string.Empty);

            d.attrAddInt("gametype", m_gameType);
            d.attrAddInt("rules", m_rules);
            d.attrAddInt("maxscore", m_maxScore);
        }

        private void setDefaultBet()
        {
            m_chipPrice = 2500;
            m_chipCount = 1;

            // With these defaults the bet is 2500 × 1 = 2500.
            m_bet = m_chipPrice * m_chipCount;
        }

        public override void loadDefault()
        {
            LGData d = restoreConvention();
            if (d != null)
            {
                loadConvention(d);
                // The bet is recomputed from the restored chip price and chip count so that it
                // always matches them.
                m_bet = m_chipPrice * m_chipCount;
            }
            else
            {
                m_name = string.Empty;
                m_placeCount = 2;
                setDefaultBet();
                m_fee = 11;
                m_timeTurn = 20;
                m_timeGame = 60;
                m_password = string.Empty;
                m_private = false;
                m_watch = true;
                if (m_adapter.gameHandle() == "bkozel2" ||
                            m_adapter.gameHandle() == "bkozel2_offline")
                {
                    m_gameType = 1;
                }
                if (m_adapter.gameHandle() == "bura" ||
                        m_adapter.gameHandle() == "bura_offline")
                {
                    m_gameType = 2;
                }
                // These defaults differ from the constructor's 1 and 1, so a fresh table starts
                // with rules 0 and max score 2.
                m_rules = 0;
                m_maxScore = 2;
            }
        }
    }
}
