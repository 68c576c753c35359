/*
 * Plays the same bonus round offline: outcomes come from local random numbers, not the server. A
 * head click runs attempt, which adds damage and may kill the head and add points. The same
 * attack, block and stby animation chain then ends in onBlockEnd. Killing all three heads adds a
 * fixed bonus, and 100 damage or more loses everything. exitGame writes the points to the model
 * and calls game.bonusEnd.
 */
using System;
using SELSALIO.Common.Events;
using SELSALIO.Common;

using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots
{
    public class SlotBonusZmeiLocal : MonoBehaviour
    {
        public GameButton m_head1;
        public GameButton m_head2;
        public GameButton m_head3;
        public GameButton m_exit;

        public Text m_pointsText;
        public Text m_message;

        protected bool m_death1 = false;
        protected bool m_death2 = false;
        protected bool m_death3 = false;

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

        protected Animator m_head1Animator;
        protected Animator m_head2Animator;
        protected Animator m_head3Animator;

        protected int m_currentHead;

        protected int m_damage;
        /// <summary>
        /// Range for damage added per attempt; Random.Range with ints excludes the upper bound, so
        /// 7 to 47 yields 7 to 46.
        /// </summary>
        protected int m_damageStepMin;
        protected int m_damageStepMax;

        /// <summary>
        /// Win per kill in bets, also upper-exclusive, so 1 to 3 yields 1 or 2 bets.
        /// </summary>
        protected int m_winMin;
        protected int m_winMax;
        protected int m_winAll;

        protected int m_points;

        protected bool m_success;

        /// <summary>
        /// Cached from game.model() in initBonus; it supplies the current bet and receives the
        /// final win.
        /// </summary>
        protected SlotModel m_model;
        /// <summary>
        /// Static, so it is shared by every instance. Start on a later instance still initializes
        /// when its own cached components are null.
        /// </summary>
        protected static bool m_start = false;

        // Use this for initialization
        void Start()
        {
            Debug.Log("Start m_start="+m_start);
            // Initializes on the first instance, and on any later instance whose own animator
            // reference is still null.
            if (m_start == false || m_animatorIlya == null)
                initBonus();
        }

        private void onEnabled()
        {
            Debug.Log("onEnabled m_start=" + m_start);

        }

        private void initBonus()
        {
            Debug.Log("initBonus m_start=" + m_start);
            m_animatorIlya = m_ilya.GetComponent<Animator>();

            m_head1Animator = m_head1.GetComponent<Animator>();
            m_head2Animator = m_head2.GetComponent<Animator>();
            m_head3Animator = m_head3.GetComponent<Animator>();

            m_mmtFire1 = m_fire1.GetComponent<MMT.MobileMovieTexture>();
            m_mmtFire2 = m_fire2.GetComponent<MMT.MobileMovieTexture>();
            m_mmtFire3 = m_fire3.GetComponent<MMT.MobileMovieTexture>();

            m_model = game.model();
            m_start = true;
        }

        /// <summary>
        /// Relies on initBonus having run through Start; the cached animators and model are null
        /// before that. It resets damage, win ranges, heads and texts for a new round.
        /// </summary>
        public void bonusStart()
        {
            Debug.Log("bonusStart m_start=" + m_start);
            Debug.Log("gameObject=" + gameObject.activeSelf);
            gameObject.SetActive(true);
            m_points = 0;
            m_damage = 0;

            m_head1Animator.enabled = true;
            m_head2Animator.enabled = true;
            m_head3Animator.enabled = true;
            m_animatorIlya.enabled = true;

            m_fire1.SetActive(false);
            m_fire2.SetActive(false);
            m_fire3.SetActive(false);

            m_damageStepMin = 7;
            m_damageStepMax = 47;

            m_winMin = 1;
            m_winMax = 3;
            m_winAll = 20;
            m_currentHead = 0;

            m_death1 = false;
            m_death2 = false;
            m_death3 = false;

            m_head1.setActive(true);
            m_head2.setActive(true);
            m_head3.setActive(true);

            m_head1.enable(true);
            m_head2.enable(true);
            m_head3.enable(true);

            m_pointsText.text = BaseResource.resource("bonus_points") + " " + m_points.ToString();
            m_ilya.transform.SetAsFirstSibling();
            m_result.SetActive(false);
            m_message.text = BaseResource.resource("bonus_step");

            m_count = 0;
        }

        /// <summary>
        /// One strike: damage always increases, even on a kill, and a kill comes with roughly even
        /// odds. For example, at damage 60 a roll of 45 reaches 105 and loses the round in
        /// onBlockEnd.
        /// </summary>
        protected void attempt()
        {
            int damageAdd = UnityEngine.Random.Range(m_damageStepMin, m_damageStepMax);
            m_damage += damageAdd;
            m_success = UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f;
            if (m_success == true)
            {
                int win = UnityEngine.Random.Range(m_winMin, m_winMax);
                // The win scales with the current bet; with bet 5 a roll of 2 adds 10 points.
                m_points += win * m_model.betCurrent();
                m_count++;
            }
        }

        /// <summary>
        /// Draws Ilya on top and locks all heads until onBlockEnd.
        /// </summary>
        protected void onAttackStart()
        {
                m_ilya.transform.SetAsLastSibling();
            m_head1.enable(false);
            m_head2.enable(false);
            m_head3.enable(false);
        }

        public void onHead1()
        {
            Debug.Log("onHead1");
            attempt();
            m_death1 = m_success;
            m_currentHead = 1;

            m_animatorIlya.SetTrigger("Attack");
            onAttackStart();
        }

        public void onHead2()
        {
            Debug.Log("onHead2");
            attempt();
            m_death2 = m_success;
            m_currentHead = 2;

            m_head2.enable(false);
            m_animatorIlya.SetTrigger("Attack");
            onAttackStart();
        }

        public void onHead3()
        {
            Debug.Log("onHead3");
            attempt();
            m_death3 = m_success;
            m_currentHead = 3;
            
            m_head3.enable(false);
            m_animatorIlya.SetTrigger("Attack");
            onAttackStart();
        }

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
        }

        public void onAttackEnd()
        {
            m_animatorIlya.SetTrigger("Block");
        }

        /// <summary>
        /// Applies the outcome of attempt once the block animation ends; the loss branch runs
        /// first, so three kills count only while damage stays below 100.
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

            m_fire1.SetActive(false);
            m_fire2.SetActive(false);
            m_fire3.SetActive(false);

            m_damageControl.damage(m_damage);
            m_pointsText.text = "Очков: " + m_points.ToString();
            m_ilya.transform.SetAsFirstSibling();
            if (m_damage >= 100)
            {
                m_animatorIlya.SetTrigger("Dead");
                Debug.Log("m_animatorIlya Dead");
                m_head1.enable(false);
                m_head2.enable(false);
                m_head3.enable(false);
                Invoke("resultShow", 2.0f);
                return;
            }

            // The shown total is m_winAll times the bet, for example 20 × 5 = 100.
            if (m_count == 2)
                m_message.text = BaseResource.resourceSplit("bonus_all", "points", (m_winAll * m_model.betCurrent()).ToString());
            m_animatorIlya.SetTrigger("Stby");

            // The all-heads bonus is added to the points before the result panel reads them.
            if (m_count == 3 && m_damage < 100)
            {
                m_points += m_winAll * m_model.betCurrent();
                Invoke("resultShow", 1.0f);
            }
        }

        /// <summary>
        /// Closes the round 3 seconds after the panel appears; with no third kill and damage below
        /// 100, the panel text is not set here.
        /// </summary>
        protected void resultShow()
        {
            Invoke("exitGame", 3.0f);

            m_result.SetActive(true);
            Text message = m_result.GetComponentInChildren<Text>();
            if (m_damage >= 100)
            {
                message.text = BaseResource.resource("bonus_lose");
                // A loss zeroes the points, so exitGame records no win.
                m_points = 0;
            }
            else
            {
                if (m_count == 3)
                {
                    message.text = BaseResource.resourceSplit("bonus_win", "points", m_points.ToString());
                }
            }
        }
        /// <summary>
        /// Writes the final points to the model and returns control through game.bonusEnd.
        /// </summary>
        public void exitGame()
        {
            m_model.bonusWinSet(m_points);
            gameObject.SetActive(false);
            game.bonusEnd();
        }
    }
}
