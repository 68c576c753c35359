/*
 * Runs the server-driven bonus round against three heads: the player picks a head, the server
 * decides the outcome, and the scene plays Ilya's attack, the head's fire or death, and the damage
 * bar. bonusStart subscribes to the bonus events and sends turn action 16. The first reply with id
 * 16 enables the offered heads. A head click sends action 1 to 3, and onBonusTurnMakeData stores
 * the outcome and triggers Attack; nothing in this class calls onAttackMiddle, onAttackEnd or
 * onBlockEnd, which play the rest. exitGame drops every subscription, stores the win in the model
 * and calls game.bonusEnd.
 */
using System;
using SELSALIO.Common.Events;
using SELSALIO.Common;

using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots
{
    public class SlotBonusZmei : MonoBehaviour
    {
        public GameButton m_head1;
        public GameButton m_head2;
        public GameButton m_head3;
        public GameButton m_exit;

        public Text m_pointsText;
        public Text m_message;

        /// <summary>
        /// True once a head is dead; onBlockEnd hides dead heads and re-enables living ones.
        /// </summary>
        protected bool m_death1 = false;
        protected bool m_death2 = false;
        protected bool m_death3 = false;

        /// <summary>
        /// Number of dead heads, recounted from the server's history list; at 2 the message
        /// switches to the bonus_all text.
        /// </summary>
        protected int m_count;

        public GameObject m_fire1;
        protected MMT.MobileMovieTexture m_mmtFire1;
        public GameObject m_fire2;
        protected MMT.MobileMovieTexture m_mmtFire2;
        public GameObject m_fire3;
        protected MMT.MobileMovieTexture m_mmtFire3;
        public GameObject m_ilya;
        public SlotBonusZmeiDamage m_damageControl;

        public GameObject m_result;

        protected Animator m_animatorIlya;
        protected AnimIlya m_animIlya;

        protected Animator m_head1Animator;
        protected Animator m_head2Animator;
        protected Animator m_head3Animator;

        /// <summary>
        /// Head struck by the current attack, 1 to 3; the 0 set by bonusStart matches no branch in
        /// onAttackMiddle.
        /// </summary>
        protected int m_currentHead;

        /// <summary>
        /// Ilya's damage as a percentage taken from the server; 100 or more ends the round as a
        /// loss in onBlockEnd and resultShow.
        /// </summary>
        protected int m_damage;
        protected int m_points;
        protected int m_winAll;

        protected bool m_success;
        /// <summary>
        /// Set when the server reports turn.game "end"; it keeps the exit button hidden and
        /// schedules the result panel.
        /// </summary>
        protected bool m_end;

        public string[] m_actions;
        private string[] m_history;

        /// <summary>
        /// Frame counter for the intro sequence in Update; it stops advancing after 101.
        /// </summary>
        private int m_animStarter = 0;

        // Use this for initialization
        void Awake()
        {
            m_animatorIlya = m_ilya.GetComponent<Animator>();
            m_animIlya = m_ilya.GetComponent<AnimIlya>();

            m_head1Animator = m_head1.GetComponent<Animator>();
            m_head2Animator = m_head2.GetComponent<Animator>();
            m_head3Animator = m_head3.GetComponent<Animator>();

            m_mmtFire1 = m_fire1.GetComponent<MMT.MobileMovieTexture>();
            m_mmtFire2 = m_fire2.GetComponent<MMT.MobileMovieTexture>();
            m_mmtFire3 = m_fire3.GetComponent<MMT.MobileMovieTexture>();
            m_animStarter = 0;
        }

        void Start()
        {
        }

        /// <summary>
        /// Plays a one-time intro, one step per frame, so its timing follows the frame rate: fires
        /// on at frames 1, 3 and 5, off at 20, heads shown and animated at 21 to 26, Fire triggers
        /// at 36 to 38, Death triggers at 46 to 48, then Ilya's stby, attack, block and dead
        /// objects in turn from 60 to 91.
        /// </summary>
        void Update()
        {
            // Once the counter passes 101 the method returns at once, so the sequence runs only
            // once per component lifetime.
            if (m_animStarter > 101) return;
            m_animStarter++;
            if (m_animStarter == 1)
                m_fire1.SetActive(true); 
            else if (m_animStarter == 3)
                m_fire2.SetActive(true);
            else if (m_animStarter == 5)
                m_fire3.SetActive(true);
            else if (m_animStarter == 20)
            {
                m_fire1.SetActive(false);
                m_fire2.SetActive(false);
                m_fire3.SetActive(false);
            }
            else if (m_animStarter == 21)
                m_head1.setActive(true);
            else if (m_animStarter == 22)
                m_head1Animator.enabled = true;
            else if (m_animStarter == 23)
                m_head2.setActive(true);
            else if (m_animStarter == 24)
                m_head2Animator.enabled = true;
            else if (m_animStarter == 25)
                m_head3.setActive(true);
            else if (m_animStarter == 26)
                m_head3Animator.enabled = true;
            else if (m_animStarter == 36)
                m_head1Animator.SetTrigger("Fire");
            else if (m_animStarter == 37)
                m_head2Animator.SetTrigger("Fire");
            else if (m_animStarter == 38)
                m_head3Animator.SetTrigger("Fire");
            else if (m_animStarter == 46)
                m_head1Animator.SetTrigger("Death");
            else if (m_animStarter == 47)
                m_head2Animator.SetTrigger("Death");
            else if (m_animStarter == 48)
            {
                Debug.Log("starter::48");
                m_head3Animator.SetTrigger("Death");
            }
            else if (m_animStarter == 60)
            {
                m_ilya.SetActive(true);
                m_animIlya.m_stby.SetActive(true);
                Debug.Log("starter::60");
            }
            else if (m_animStarter == 71)
            {
                Debug.Log("starter::71");
                m_animIlya.m_stby.SetActive(false);
                m_animIlya.m_attack.SetActive(true);
            }
            else if (m_animStarter == 81)
            {
                m_animIlya.m_attack.SetActive(false);
                m_animIlya.m_block.SetActive(true);
            }
            else if (m_animStarter == 91)
            {
                m_animIlya.m_block.SetActive(false);
                m_animIlya.m_dead.SetActive(true);
            }
            else if (m_animStarter == 100)
                m_animatorIlya.enabled = true;
            else if (m_animStarter == 101)
                game.afterBonusZmeiLoad();
        }

        /// <summary>
        /// Resets every field and UI part for a new round, subscribes to the bonus events and sends
        /// the opening turn; the heads stay disabled until the first offer arrives.
        /// </summary>
        public void bonusStart()
        {
            Debug.Log("BonusStart gameObject=" + gameObject.activeSelf);
            gameObject.SetActive(true);
            m_points = 0;
            m_damage = 0;
            m_end = false;

            m_head1Animator.enabled = true;
            m_head2Animator.enabled = true;
            m_head3Animator.enabled = true;
            m_animatorIlya.enabled = true;

            m_fire1.SetActive(false);
            m_fire2.SetActive(false);
            m_fire3.SetActive(false);

            m_currentHead = 0;

            m_death1 = false;
            m_death2 = false;
            m_death3 = false;

            // The exit button is hidden at the start and is shown only by bonusReplace or
            // onBlockEnd.
            m_exit.enable(false);
            m_exit.setActive(false);

            m_head1.setActive(true);
            m_head2.setActive(true);
            m_head3.setActive(true);

            m_head1.enable(false);
            m_head2.enable(false);
            m_head3.enable(false);

            m_pointsText.text = BaseResource.resource("bonus_points") + " " + m_points.ToString();
            // First sibling means Ilya is drawn behind the heads; onBonusTurnMakeData moves him to
            // last sibling so he is drawn on top during an attack.
            m_ilya.transform.SetAsFirstSibling();
            m_result.SetActive(false);
            m_message.text = BaseResource.resource("bonus_start");

            m_count = 0;

            // The first offer goes to onBonusFirstTurnOfferData, which replaces itself with
            // onBonusTurnOfferData.
            game.eventSign(game.eBonusTurnMakeData, onBonusTurnMakeData);
            game.eventSign(game.eBonusTurnOfferData, onBonusFirstTurnOfferData);

            // Action 16 with place 1 is the same turn SlotBot sends when the model offers bonus
            // 16.
            LGData turn = new LGData("turn");
            turn.attrAddInt("action", 16);
            turn.attrAddInt("place", 1);

            game.eventSend(game.eTurnSend, turn);
        }

        /// <summary>
        /// Rebuilds the scene from an existing bonus node without sending a turn: it copies win,
        /// damage and total win, derives dead heads from the history, and subscribes straight to
        /// onBonusTurnOfferData instead of the first-offer handler.
        /// </summary>
        public void bonusReplace(LGData bonus)
        {
            Debug.Log("bonusReplace bonus=" + bonus.toString());
            LGData turnBonus = bonus.node("turn");
            if (turnBonus == null)
            {
                return;
            }

            m_head1Animator.enabled = true;
            m_head2Animator.enabled = true;
            m_head3Animator.enabled = true;
            m_animatorIlya.enabled = true;

            m_points = turnBonus.attrInt("win");
            m_damage = turnBonus.attrInt("damage");
            m_winAll = turnBonus.attrInt("all");

            // The history must have at least three comma-separated entries, or indexing it throws.
            m_actions = turnBonus.attrStr("actions").Split(',');
            m_history = turnBonus.attrStr("history").Split(',');
            // An entry of "0" marks a dead head; for example history "0,1,0" kills heads 1 and 3,
            // gives m_count 2 and selects the bonus_all message.
            m_death1 = m_history[0] == "0";
            m_death2 = m_history[1] == "0";
            m_death3 = m_history[2] == "0";

            m_count = 0;
            for (int i = 0; i < m_history.Length; i++)
            {
                if (m_history[i] == "0")
                    m_count++;
            }

            if (m_death1)
                m_head1.setActive(false);
            else
                m_head1.enable(true);

            if (m_death2)
                m_head2.setActive(false);
            else
                m_head2.enable(true);

            if (m_death3)
                m_head3.setActive(false);
            else
                m_head3.enable(true);

            m_exit.enable(true);
            m_exit.setActive(true);

            m_fire1.SetActive(false);
            m_fire2.SetActive(false);
            m_fire3.SetActive(false);

            m_damageControl.damage(m_damage);
            m_pointsText.text = "Очков: " + m_points.ToString();
            m_ilya.transform.SetAsFirstSibling();

            if (m_count == 2)
                m_message.text = BaseResource.resourceSplit("bonus_all", "points", m_winAll.ToString());
            else if (m_count == 0)
                m_message.text = BaseResource.resource("bonus_start");
            else
                m_message.text = BaseResource.resource("bonus_step");

            game.eventSign(game.eBonusTurnOfferData, onBonusTurnOfferData);
            game.eventSign(game.eBonusTurnMakeData, onBonusTurnMakeData);
        }

        /// <summary>
        /// Handles the server's verdict on a head strike: result above 0 is a kill, and damage and
        /// points replace the stored values.
        /// </summary>
        protected void onBonusTurnMakeData(LGEvent e)
        {
            LGData userTurn = e.m_data as LGData;
            int sid = userTurn.attrInt("id");
            // Replies for other bonus ids are ignored.
            if (sid != 16) return;

            int result = userTurn.attrInt("turn.result");
            m_success = result > 0;

            m_damage = userTurn.attrInt("turn.damage");
            m_points = userTurn.attrInt("turn.win");

            string action = userTurn.attrStr("turn.action");
            // Only actions "1" to "3" start the attack animation; other actions still update m_end
            // below.
            if (action == "1" || action == "2" || action == "3")
            {
                if (action == "1")
                {
                    m_death1 = m_success;
                    m_currentHead = 1;
                }
                else if (action == "2")
                {
                    m_death2 = m_success;
                    m_currentHead = 2;
                }
                else if (action == "3")
                {
                    m_death3 = m_success;
                    m_currentHead = 3;
                }
                m_animatorIlya.SetTrigger("Attack");
                // Last sibling draws Ilya over the heads until onBlockEnd moves him back.
                m_ilya.transform.SetAsLastSibling();
            }

            string game2 = userTurn.attrStr("turn.game");
            m_end = game2 == "end";
            // The server's reply to the "end" turn from onExit closes the round here.
            if (action == "end")
            {
                exitGame();
                }
            }

        /// <summary>
        /// Handles only the first offer: it switches the subscription so later offers go to
        /// onBonusTurnOfferData, then enables every head listed in actions.
        /// </summary>
        protected void onBonusFirstTurnOfferData(LGEvent e)
        {
            LGData data = e.m_data as LGData;
            int sid = data.attrInt("id");
            if (sid != 16) return;

            // Later offers must not enable heads while an attack is still playing; onBlockEnd does
            // that instead.
            game.eventUnsign(game.eBonusTurnOfferData, onBonusFirstTurnOfferData);
            game.eventSign(game.eBonusTurnOfferData, onBonusTurnOfferData);

           Debug.Log("bonus=" + data.toString());
            LGData turn = data.node("turn");
            if (turn == null)
            {
                return;
            }

            m_points = turn.attrInt("win");

            string[] actions = turn.attrStr("actions").Split(',');
            foreach (string action in actions)
            {
                if (action == "1")
                    m_head1.enable(true);
                if (action == "2")
                    m_head2.enable(true);
                if (action == "3")
                    m_head3.enable(true);
            }
            m_exit.enable(false);
            m_exit.setActive(false);
        }

        /// <summary>
        /// Updates points, damage, total win and dead heads from each later offer without touching
        /// the UI; onBlockEnd applies these values when the animation ends.
        /// </summary>
        protected void onBonusTurnOfferData(LGEvent e)
        {
            LGData data = e.m_data as LGData;
            int sid = data.attrInt("id");
            if (sid != 16) return;

            Debug.Log("bonus=" + data.toString());
            LGData turn = data.node("turn");
            if (turn == null)
            {
                return;
            }

            m_points = turn.attrInt("win");
            m_damage = turn.attrInt("damage");
            m_winAll = turn.attrInt("all");

            m_actions = turn.attrStr("actions").Split(',');
            // Same rule as bonusReplace: at least three history entries, and "0" means dead.
            m_history = turn.attrStr("history").Split(',');
            m_death1 = m_history[0] == "0";
            m_death2 = m_history[1] == "0";
            m_death3 = m_history[2] == "0";

            m_count = 0;
            for (int i = 0; i < m_history.Length; i++)
            {
                if (m_history[i] == "0")
                    m_count++;
            }
        }

        /// <summary>
        /// Disables every button once a turn is sent, so no second turn can be sent before the
        /// reply; onBlockEnd turns the living heads back on.
        /// </summary>
        protected void buttonDisable()
        {
            m_head1.enable(false);
            m_head2.enable(false);
            m_head3.enable(false);
            m_exit.enable(false);
        }

        public void onHead1()
        {
            buttonDisable();

            LGData turn = new LGData("turn");
            turn.attrAddInt("action", 1);
            turn.attrAddInt("place", 1);

            game.eventSend(game.eTurnSend, turn);
        }

        public void onHead2()
        {
            buttonDisable();
            
            LGData turn = new LGData("turn");
            turn.attrAddInt("action", 2);
            turn.attrAddInt("place", 1);

            game.eventSend(game.eTurnSend, turn);
        }

        public void onHead3()
        {
            buttonDisable();
            LGData turn = new LGData("turn");
            turn.attrAddInt("action", 3);
            turn.attrAddInt("place", 1);

            game.eventSend(game.eTurnSend, turn);
        }

        /// <summary>
        /// Plays the hit on the struck head: Death if the attack succeeded, otherwise Fire, and it
        /// restarts that head's fire movie from position 0.
        /// </summary>
        public void onAttackMiddle()
        {
            if (m_currentHead == 1)
            {
                m_head1Animator.SetTrigger(m_success ? "Death" : "Fire");
                m_fire1.SetActive(true);
                m_mmtFire1.PlayPosition = 0;
                m_mmtFire1.Play();
            }
            if (m_currentHead == 2)
            {
                m_head2Animator.SetTrigger(m_success ? "Death" : "Fire");
                m_fire2.SetActive(true);
                m_mmtFire2.PlayPosition = 0;
                m_mmtFire2.Play();
            }
            if (m_currentHead == 3)
            {
                m_head3Animator.SetTrigger(m_success ? "Death" : "Fire");
                m_fire3.SetActive(true);
                m_mmtFire3.PlayPosition = 0;
                m_mmtFire3.Play();
            }

            if (m_success)
                game.sounds().playBonusAttemptWin();
            else
                game.sounds().playBonusAttemptLose();
        }

        /// <summary>
        /// Moves Ilya's animator from Attack to Block.
        /// </summary>
        public void onAttackEnd()
        {
            m_animatorIlya.SetTrigger("Block");
        }

        /// <summary>
        /// Closes an attack: it applies the dead flags, resets the fires, updates the damage bar
        /// and points, and then either plays Ilya's death and shows the loss, or returns to Stby.
        /// </summary>
        public void onBlockEnd()
        {
            if (m_death1)
                m_head1.setActive(false);
            else
                m_head1.enable(true);

            if (m_death2)
                m_head2.setActive(false);
            else
                m_head2.enable(true);

            if (m_death3)
                m_head3.setActive(false);
            else
                m_head3.enable(true);

            if (!m_end)
            {
                m_exit.enable(true);
                m_exit.setActive(true);
            }

            m_fire1.SetActive(false);
            m_fire2.SetActive(false);
            m_fire3.SetActive(false);

            m_damageControl.damage(m_damage);
            m_pointsText.text = "Очков: " + m_points.ToString();
            m_ilya.transform.SetAsFirstSibling();
            // At 100 damage or more, the heads stay disabled and the result appears after 2
            // seconds instead of returning to Stby.
            if (m_damage >= 100)
            {
                m_animatorIlya.SetTrigger("Dead");
                game.sounds().playBonusLose();
                Debug.Log("m_animatorIlya Dead");
                m_head1.enable(false);
                m_head2.enable(false);
                m_head3.enable(false);
                // Invoke finds resultShow by its name string, so renaming that method stops this
                // call without any build error.
                Invoke("resultShow", 2.0f);
                return;
            }
            if (m_count == 2)
                m_message.text = BaseResource.resourceSplit("bonus_all", "points", m_winAll.ToString());

            m_animatorIlya.SetTrigger("Stby");

            // When the server has ended the game, the result appears after 1 second.
            if (m_end)
                Invoke("resultShow", 1.0f);
        }

        /// <summary>
        /// Schedules exitGame 4 seconds ahead before any branch returns, so the panel always closes
        /// itself, then shows the loss text or the win text with the points.
        /// </summary>
        protected void resultShow()
        {
            Invoke("exitGame", 4.0f);

            m_result.SetActive(true);
            Text message = m_result.GetComponentInChildren<Text>();
            if (m_damage >= 100)
            {
                message.text = BaseResource.resource("bonus_lose");
                return;
            }
            if (m_count == 3)
            {
               game.sounds().playBonusWin();
                message.text = BaseResource.resourceSplit("bonus_win", "points", m_points.ToString());
            }
            else
            {
                game.sounds().playBonusWin();
                message.text = BaseResource.resourceSplit("bonus_win", "points", m_points.ToString());
            }
        }
        /// <summary>
        /// Removes all three handlers, so a later bonusStart or bonusReplace starts from a clean
        /// subscription state.
        /// </summary>
        public void exitGame()
        {
            game.eventUnsign(game.eBonusTurnMakeData, onBonusTurnMakeData);
            game.eventUnsign(game.eBonusTurnOfferData, onBonusFirstTurnOfferData);
            game.eventUnsign(game.eBonusTurnOfferData, onBonusTurnOfferData);
            // The points stored here become the round's bonus win in the model.
            game.model().bonusWinSet(m_points);
            gameObject.SetActive(false);
            m_result.SetActive(false);

            game.bonusEnd();
        }

        /// <summary>
        /// Asks the server to end the round; exitGame runs when the reply reaches
        /// onBonusTurnMakeData.
        /// </summary>
        public void onExit()
        {
            LGData turn = new LGData("turn");
            turn.attrAddStr("action", "end");
            turn.attrAddInt("place", 1);

            game.eventSend(game.eTurnSend, turn);
        }
    }
}
