/*
 * Automated player that runs a batch of slot spins and reports the return rate. spin resets the
 * counters and calls respin, which sends a bet, round or bonus-16 turn; turnMake records the
 * results of each turn, and turnOffer either sends the next turn or writes the final report. Bonus
 * offers go to bonusOffer, which always sends the first offered head. The running summary shows
 * spins, bonus count and win, total bet and win, and percent returned.
 */
using System;
using System.Collections.Generic;

using SELSALIO.Common.Events;
using SELSALIO.Common;

using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots
{
    public class SlotBot : LGObject
    {
        public int m_count;
        public int m_current;

        public int m_bonuses;
        public int m_win;
        public List<int> m_bonusWinList;
        protected int m_bonusWin;
        public int m_lines;

        protected SlotModel m_model;
        protected Text m_txtMsg;

        /// <summary>
        /// Runs 2000 spins on 30 lines; the message text comes from game.controls(), which must
        /// already exist when the bot is constructed.
        /// </summary>
        public SlotBot()
        {
            m_count = 2000;
            m_lines = 30;
            m_win = 0;

            m_model = new SlotModel("slots_bogatyrs");
            m_txtMsg = game.controls().m_message.GetComponent<Text>();

            m_bonusWinList = new List<int>();
        }

        /// <summary>
        /// Inside this method the local "game" is the place.game node and hides the class of the
        /// same name.
        /// </summary>
        public void turnMake(LGData user)
        {
            LGData game = user.node("place.game");
            int win = game.attrInt("win");
            LGData turn = user.node("place.turn");
            if (turn == null)
            {
                return;
            }

            // A window turn adds the spin's win; a finished bonus 16 adds turn.win to both the
            // list and the bonus total.
            if (turn.isNode("window"))
            {
                m_win += win;
                return;
            }

            else if (turn.isNode("bonus"))
            {
                LGData bonus = turn.node("bonus");
                int bonusId = bonus.attrInt("id");
                if (bonusId == 16)
                {
                    string game2 = bonus.attrStr("turn.game");
                    if (game2 == "end")
                    {
                        int winb = bonus.attrInt("turn.win");
                        m_bonusWinList.Add(winb);
                        m_bonusWin = m_bonusWin + winb;
                        
                        Debug.Log("### bonus=" + bonus.toString());
                        Debug.Log("win=" + winb.ToString() + " : " + m_bonusWin.ToString());
                }
            }
            }
        }

        /// <summary>
        /// Continues the loop after each offer: no place.turn means a bonus is pending, and
        /// otherwise the bot spins again until m_current reaches m_count.
        /// </summary>
        public void turnOffer(LGData data)
        {
            LGData user = data.node("users.user");
            LGData turn = user.node("place.turn");
            if (turn == null)
            {
                m_model.actionsReset();
                LGData bonus = user.node("place.bonus");
                bonusOffer(bonus);
                return;
            }

            string[] actions = turn.attrStr("actions").Split(',');
            m_model.actionsSet(actions);

            if (m_current < m_count)
                respin();
            else
            {
                game.balanceShow(-1);

                // Return percent over total bet: 100 spins × 30 lines = 3000, and wins of 2700
                // give "90.0"; the format pads to two integer digits, so 5.5 shows as "05.5".
                int cost = m_current * m_lines;
                float percent = 100f * ( m_win + m_bonusWin) / cost;
                m_txtMsg.text = "C" + m_current.ToString() + " б" + m_bonuses + ":" + m_bonusWin + " bt:" + cost + " wn:" + ( m_win + m_bonusWin)+ " %" + String.Format("{0:00.0}",percent );

                string blist = String.Empty;
                for (int i = 0; i < m_bonusWinList.Count; i++)
                {
                    blist = blist + m_bonusWinList[i] + ",";
                }
                Debug.Log("бонусы="+blist);
            }
        }

        /// <summary>
        /// Picks actions[0] for any damage or action count, so the bot always strikes the first
        /// head offered.
        /// </summary>
        protected void bonusOffer(LGData bonus)
        {
            int bonusId = bonus.attrInt("id");
            if (bonusId != 16) return;

            LGData turn = bonus.node("turn");
            if (turn == null)
            {
                return;
            }

            int damage = turn.attrInt("damage");
            string[] actions = turn.attrStr("actions").Split(',');
            LGData userTurn = null;
            if (damage < 80 && actions.Length == 2)
            {
                userTurn = new LGData("turn");
                userTurn.attrAddStr("action", actions[0]);
                userTurn.attrAddInt("place", 1);
                game.eventSend(game.eTurnSend, userTurn);
            }
            else if (damage > 70)
            {
                userTurn = new LGData("turn");
                userTurn.attrAddStr("action", actions[0]);
                userTurn.attrAddInt("place", 1);
                game.eventSend(game.eTurnSend, userTurn);
            }
            else
            {
                userTurn = new LGData("turn");
                userTurn.attrAddStr("action", actions[0]);
                userTurn.attrAddInt("place", 1);
                game.eventSend(game.eTurnSend, userTurn);
            }
        }

        /// <summary>
        /// Starts a fresh batch; every counter and the bonus list are cleared first.
        /// </summary>
        public void spin()
        {
            m_current = 0;
            m_bonuses = 0;
            m_bonusWin = 0;
            m_win = 0;

            m_bonusWinList = new List<int>();
                
            respin();
        }

        protected void respin()
        {
            Debug.Log("respin m_current=" + m_current);
            // A pending bonus 16 takes priority over spinning and counts as a bonus, not a spin.
            if (m_model.isActionBonus(16))
            {
                LGData turn = new LGData("turn");
                turn.attrAddInt("action", 16);
                turn.attrAddInt("place", 1);
                game.eventSend(game.eTurnSend, turn);

                m_bonuses++;
                return;
            }

            if (m_model.isActionBet())
            {
                m_current++;
                // The summary refreshes every 10 spins.
                if (m_current % 10 == 0)
                {
                    int cost = m_current * m_lines;
                    float percent = 100f * (m_win + m_bonusWin) / cost;
                    m_txtMsg.text = "C" + m_current.ToString() + " б" + m_bonuses + ":" + m_bonusWin + " bt:" + cost + " wn:" + (m_win + m_bonusWin) + " %" + String.Format("{0:00.0}", percent);
                    game.balanceShow(-1);
                }
            }

            LGData userTurn = new LGData("turn");
            userTurn.attrAddStr("action", m_model.isActionRound() ? "round" : "bet");
            userTurn.attrAddInt("place", 1);
            // Bets 1 coin on each of the m_lines lines.
            userTurn.attrAddStr("coins", "1,1:" + m_lines.ToString());
            game.eventSend(game.eTurnSend, userTurn);
        }
    }
}
