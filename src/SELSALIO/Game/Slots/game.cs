/*
 * Drives one slot-game screen in Unity. It wires the UI controls, shows the balance and runs a
 * frame-driven state machine in LateUpdate. An action sets a TRANSITION_* flag to Init; the next
 * LateUpdate moves it to Run and assigns m_state, and the LateUpdate after that resets it to None
 * and does the deferred work (bonus load, local spin result, label updates, gambleStart,
 * bonusStart). A spin is sent as a "turn" LGData through eTurnSend to the adapter. Server replies
 * come in through turnOffer and turnMake, which fill the SlotModel and re-broadcast on the
 * dispatcher. Nearly all state is static and shared through the m_game instance, and
 * adapterSlotSet must run before Awake.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Session;

namespace SELSALIO.Game.Slots
{
	public partial class game: MonoBehaviour
	{
        /// <summary>
        /// Action code that onReplace compares with the parsed "action" attribute of the replace
        /// data to resume a gamble.
        /// </summary>
        private const int GAMBLE_COLOR = 2;
        private const int BONUS_TREASURE = 3;
        /// <summary>
        /// Bonus ids are compared with entries of m_model.bonuses() and with the parsed replace
        /// action; only BONUS_ZMEI is acted on in this class.
        /// </summary>
        private const int BONUS_FREESPIN_MULTI = 9;
        private const int BONUS_EXPANDING = 12;
        private const int BONUS_TREASURE_QUEST = 13;
        private const int BONUS_FREESPIN_QUEST = 14;
        private const int BONUS_MULTI_ROULETTE = 15;
        private const int BONUS_ZMEI = 16; //дракончик

        private static SlotControls m_controls;
		private static GameButton m_btnSpin;
		private static GameButton m_btnStop;
		private static GameButton m_btnPaytable;
		private static GameButton m_btnMaxbet;
		private static GameButton m_btnGamble;
		private static GameButton m_btnBet;
		private static GameButton m_btnLines;

		public static Text       m_txtBet;
		private static Text      m_txtBetLine;
		private static Text      m_txtLines;
		private static Text      m_txtWin;
		private static Text      m_txtBalance;
		private static Text      m_txtMsg;

        private static bool m_isAutoplay = false;
        /// <summary>
        /// Recreated empty by every stateSpin; isStoppingId looks reel ids up in it.
        /// </summary>
        private static List<int> StopIdList;

        /// <summary>
        /// Per-window symbol stops, stored by symbolStopSet and returned as-is by symbolStop.
        /// </summary>
        private static List<List<int>> m_symbolStop = null;
        /// <summary>
        /// Keyed by window position, 1 to m_model.windowCount(), as animStop reads it.
        /// </summary>
        private static Dictionary<int, AnimPlayer> m_anims = null;
        /// <summary>
        /// Win animation objects registered via addAnim; stateSpin deactivates all of them and
        /// animListActive reactivates those on one reel.
        /// </summary>
        private static List<GameObject> AnimList = null;

        private static SlotModel m_model = null; // модель игры
        private static Caps m_caps = null;
        private static SlotPayTable m_payTable = null;
        private static SlotGamble m_gamble = null;
        private static AnimHandler m_animHandler = null;
        private static bool m_isShowPayTable = false;

        public static BaseResource m_resource = null; // ресурс игры
        private static SlotSounds m_sounds = null;

        private static LGVSlots m_viewSlot = null; // view cлота
        private static LGASlots m_adapter = null; // adapter cлота

        /// <summary>
        /// Used only in local mode, where it is the whole balance in points; in server mode the
        /// session balance in cents is read instead.
        /// </summary>
        private static long m_balance = 0; // баланс для local slot, points

        //бот
        private static SlotBot m_bot = null;

        //repalce
        private static LGData m_replaceData = null;
        /// <summary>
        /// Bonus node from a turn offer that had no "place.turn"; it is cleared when an offer
        /// carries a turn, and it lets gambleStart and afterBonusZmeiLoad restore a bonus in
        /// progress.
        /// </summary>
        private static LGData m_bonusData = null;

        //state
        public static int STATE_NONE = -1;
        public static int STATE_START = 1;
        public static int STATE_ENTER_PLAYER = 2;
        public static int STATE_BONUS_LOAD = 3;
        public static int STATE_SPIN = 4;
        public static int STATE_ACTIVE = 5;
        public static int STATE_PASSIVE = 6;
        public static int STATE_GAMBLE = 7;
        public static int STATE_BONUS = 8;
        public static int STATE_AFTER_GAMBLE_OR_BONUS = 9;
        private static int m_state = STATE_NONE;

        //state transition
        public enum Transition
        {
            None,
            Init,
            Run
        };

        private static game.Transition TRANSITION_START = Transition.None;
        private static game.Transition TRANSITION_ENTER_PLAYER = Transition.None;
        private static game.Transition TRANSITION_ACTIVE = Transition.None;
        private static game.Transition TRANSITION_SPIN = Transition.None;
        private static game.Transition TRANSITION_LINESELECT = Transition.None;
        private static game.Transition TRANSITION_BETSELECT = Transition.None;
        private static game.Transition TRANSITION_PASSIVE = Transition.None;
        private static game.Transition TRANSITION_GAMBLE = Transition.None;
        private static game.Transition TRANSITION_BONUS = Transition.None;
        /// <summary>
        /// When set, balance, spin results and wins are computed on the client and nothing is sent
        /// to the server.
        /// </summary>
        private static bool m_local = false; // local slot
        private static bool m_isBot = false;
        private static game m_game = null; // singleton
        private static bool m_isEnterAsPlayer = false;

        //dispatcher
        private LGObject m_dispatcher = null; // dispatcher

        /// <summary>
        /// Sent by sendSpin and handled by onTurnSend, which forwards the turn data to the adapter.
        /// </summary>
        public static string eTurnSend = "slots:eTurnSend"; // send turn to API
        /// <summary>
        /// Broadcast by turnOffer after actions are parsed, with the full offer data as payload.
        /// </summary>
        public static string eTurnOffer = "slots:eTurnOffer"; // on turn offer to client
        /// <summary>
        /// Broadcast by turnMake with the "place.turn" node once a new SlotSpinResult is set on the
        /// model.
        /// </summary>
        public static string eTurnMake = "slots:eTurnMake"; // on turn made from corver

        public static string eBonusTurnOfferData = "slots:eBonusTurnOfferData"; // on bonus turn offer to client
        public static string eBonusTurnMakeData = "slots:eBonusTurnMakeData"; // on bonus turn made from corver

        //construct, call before start
        void Awake()
        {
            Debug.Log("game::Awake");

            // m_adapter must already be set by adapterSlotSet, because the resource and model
            // constructors below call m_adapter.gameHandle().
            m_state = STATE_NONE;

            // one arg constructor singleton
            m_game = this;
            // dispatcher
            m_dispatcher = new LGObject();

            //new
            m_resource = new BaseResource(m_adapter.gameHandle());
            m_model = new SlotModel(m_adapter.gameHandle());
            StopIdList = new List<int>();

            //list of anims
            AnimList = new List<GameObject>();

            //controls
            m_controls = GetComponent<SlotControls>();
            m_btnSpin = m_controls.m_btnSpin.GetComponent<GameButton>();
            m_btnStop = m_controls.m_btnStop.GetComponent<GameButton>();
            m_btnPaytable = m_controls.m_btnPaytable.GetComponent<GameButton>();
            m_btnMaxbet = m_controls.m_btnMaxbet.GetComponent<GameButton>();
            m_btnGamble = m_controls.m_btnGamble.GetComponent<GameButton>();
            m_btnBet = m_controls.m_btnBet.GetComponent<GameButton>();
            m_btnLines = m_controls.m_btnLines.GetComponent<GameButton>();

            m_caps = m_controls.m_lines.GetComponent<Caps>();

            // texts
            m_txtBet = m_controls.m_textBet.GetComponent<Text>();
            m_txtBetLine = m_controls.m_textBetLine.GetComponent<Text>();
            m_txtLines = m_controls.m_textLines.GetComponent<Text>();
            if (m_controls.m_textWin != null) // not all games have win-label
            {
                m_txtWin = m_controls.m_textWin.GetComponent<Text>();
            }
            // m_txtBalance is assigned before balanceShow, which writes into it.
            m_txtBalance = m_controls.m_textBalance.GetComponent<Text>();

            // server game balance from session
            // local game balance 10000
            m_balance = m_local ? 10000 : LGApplication.app().session().balance();
            balanceShow(-1);

            m_txtMsg = m_controls.m_message.GetComponent<Text>();

            m_anims = new Dictionary<int, AnimPlayer>();
            m_isShowPayTable = false;
            // Gamble stays off until buttonEnable finds a result or replace data and a gamble
            // action in the model.
            m_btnGamble.enable(false);

            LGApplication.app().session().eventSign(LGSession.eventClose, onSessionClose);

            //api events
            eventSign(eTurnSend, onTurnSend); // on turn from adapter

            // bot
            if (m_isBot)
            {
                m_bot = new SlotBot();
            }            
        }

        private void onSessionClose(LGEvent e)
        {
            exit();
        }
        void Start()
        {
            // sounds
            m_sounds = GetComponentsInChildren<SlotSounds>(true)[0];

            // lines
            List<SlotGroup> groups = m_model.groupList();
            // Toggle ids are 1-based, and each line toggle is labelled with the number of
            // positions in its group.
            for (int i = 0; i < groups.Count; ++i)
            {
                SlotGroup g = groups[i];
                UnityEngine.UI.Toggle toggle = lineToggle(g.id());
                toggle.GetComponentInChildren<UnityEngine.UI.Text>().text = g.positions().Count.ToString();
            }
            
            //coins
            betToggle(m_model.coinCurrent()).isOn = true;
            List<SlotCoin> coins = m_model.coinList();
            for (int i = 0; i < coins.Count; ++i)
            {
                SlotCoin c = coins[i];
                UnityEngine.UI.Toggle toggle = betToggle(c.id());
                toggle.GetComponentInChildren<Text>().text = moneyShort(c.price());
            }

            // paytable if exists
            if (GetComponentsInChildren<SlotPayTable>(true).Length > 0)
            {
                m_payTable = GetComponentsInChildren<SlotPayTable>(true)[0];
            }

            // gamble if exists
            if (GetComponentsInChildren<SlotGamble>(true).Length > 0)
            {
                m_gamble = GetComponentsInChildren<SlotGamble>(true)[0];
            }

            // hide bet- and line-buttons panel
            m_controls.m_linesGroup.SetActive(false);
            m_controls.m_betGroup.SetActive(false);
            m_controls.m_btnAutoActive.SetActive(false);
            m_controls.m_preloader.SetActive(true);

            // state
            m_state = STATE_NONE;
            // The first LateUpdate moves this to Run and sets STATE_START, where the game waits
            // until onEnterAsPlayer sets m_isEnterAsPlayer.
            TRANSITION_START = Transition.Init;

            LGOrientation.setOrientationLandscapeOnly();

            Debug.Log("game::Start end");
        }

        void LateUpdate()
        {
            // Snapshot taken so that a state change made anywhere in this frame is logged once at
            // the end.
            int state = m_state;

            //progress
            if(m_state == STATE_START && m_isEnterAsPlayer)
            {
                TRANSITION_START = Transition.None;

                TRANSITION_ENTER_PLAYER = Transition.Init;
                m_state = STATE_NONE;
            }

            // start
            if(TRANSITION_START == Transition.Init)
            {
                TRANSITION_START = Transition.Run;
                m_state = STATE_START;
            }else if(TRANSITION_START == Transition.Run)
            {
                TRANSITION_START = Transition.None;
            }

            // enter as player
            if(TRANSITION_ENTER_PLAYER == Transition.Init)
            {
                TRANSITION_ENTER_PLAYER = Transition.Run;
                m_state = STATE_ENTER_PLAYER;
            }else if(TRANSITION_ENTER_PLAYER == Transition.Run) //sync
            {
                TRANSITION_ENTER_PLAYER = Transition.None;

                //bonus
                m_state = STATE_BONUS_LOAD;
                bonusLoad();
            }

            // active
            if (TRANSITION_ACTIVE == Transition.Init)
            {
                TRANSITION_ACTIVE = Transition.Run;
                m_state = STATE_ACTIVE;
            }
            else if (TRANSITION_ACTIVE == Transition.Run)
            {
                TRANSITION_ACTIVE = Transition.None;
            }

            // spin
            if (TRANSITION_SPIN == Transition.Init)
            {
                TRANSITION_SPIN = Transition.Run;
                m_state = STATE_SPIN;
            }
            else if (TRANSITION_SPIN == Transition.Run)
            {
                TRANSITION_SPIN = Transition.None;

                // In local mode the spin result is computed here, one frame after STATE_SPIN is
                // set; in server mode it arrives through turnMake.
                if (m_local)
                {
                    m_model.spinResultCalc();
                }
            }
            // line select
            if (TRANSITION_LINESELECT == Transition.Init)
            {
                TRANSITION_LINESELECT = Transition.Run;
                payTableHide();
            }
            else if (TRANSITION_LINESELECT == Transition.Run)
            {
                // Clears drawn lines but keeps the caps, then shows the new line count.
                TRANSITION_LINESELECT = Transition.None;
                delLines(false);
                m_txtLines.text = m_model.linesCurrent().ToString();
            }

            // bet select
            if (TRANSITION_BETSELECT == Transition.Init)
            {
                TRANSITION_BETSELECT = Transition.Run;
            }
            else if (TRANSITION_BETSELECT == Transition.Run)
            {
                TRANSITION_BETSELECT = Transition.None;
                m_txtBetLine.text = m_model.betLineCurrent().ToString();
            }

            // passive
            if (TRANSITION_PASSIVE == Transition.Init)
            {
                // m_state is set before buttonEnable so its isStatePassive check lets the paytable
                // button be enabled.
                TRANSITION_PASSIVE = Transition.Run;
                m_state = STATE_PASSIVE;
                buttonEnable(true);
            }
            else if (TRANSITION_PASSIVE == Transition.Run)
            {
                TRANSITION_PASSIVE = Transition.None;
            }

            // gamble
            if (TRANSITION_GAMBLE == Transition.Init)
            {
                TRANSITION_GAMBLE = Transition.Run;
                m_state = STATE_GAMBLE;
             
            }
            else if (TRANSITION_GAMBLE == Transition.Run)
            {
                // gambleStart runs one frame after STATE_GAMBLE is set; onGamble and onReplace
                // start this chain.
                TRANSITION_GAMBLE = Transition.None;
                gambleStart();
            }

            // bonus
            if (TRANSITION_BONUS == Transition.Init)
            {
                TRANSITION_BONUS = Transition.Run;
                m_state = STATE_BONUS;
            }
            else if (TRANSITION_BONUS == Transition.Run)
            {
                TRANSITION_BONUS = Transition.None;
                bonusStart();
            }

            if (state != m_state)
            {
                Debug.Log("LastUpdate state=" + m_state);
            }
        }

        void OnDestroy()
        {
            Debug.Log("game::OnDestroy");

            //events
            eventUnsignAll();

            // singleton
            m_game = null;

            m_replaceData = null;

            m_isEnterAsPlayer = false;

            // Restores portrait orientation, undoing the landscape-only setting from Start.
            LGOrientation.setOrientationPortraitOnly();
        }

        public static SlotSounds sounds()
        {
            return m_sounds;
        }
        public static SlotControls controls()
        {
            return m_controls;
        }
        public static void adapterSlotSet(LGVSlots v)
        {
            m_viewSlot = v;
            // m_adapter is null when the view's helper is not an LGASlots.
            m_adapter = m_viewSlot.m_adapterHelper as LGASlots;
        }
      
        public static void showCaps()
        {
            m_caps.showCaps();
        }
        public static void delCaps()
        {
            m_caps.delCaps();
        }
        private static long balancePoints()
        {
            if (m_local)
            {
                return m_balance;
            }
            // Session balance is in cents; integer division turns 12345 cents into 123 points.
            return LGApplication.app().session().balance() / 100;
        }
        /// <summary>
        /// -1 means "derive from the current balance", and any other negative value blanks the
        /// label. For example, local m_balance 250 gives 25000 cents and shows "250".
        /// </summary>
        public static void balanceShow(long cents = -1)
        {
            if (cents == -1)
            {
                if (m_local)
                {
                    cents = m_balance * 100;
                }
                else
                {
                    cents = LGApplication.app().session().balance();
                }
            }
            if(cents < 0)
            {
                m_txtBalance.text = string.Empty;
            }else
            {
                m_txtBalance.text = moneyFromCents(cents);
            }
        }

        public void onGamble()
        {
            // Only acts when the model offers a gamble; clearing the win display and disabling
            // buttons keeps input out until gambleExit.
            if (m_model.isActionGamble())
            {
                stopShowWin();
                buttonEnable(false);
                m_state = STATE_NONE;
                TRANSITION_GAMBLE = Transition.Init;
           }
        }

        protected void gambleStart()
        {
            m_gamble.gameObject.SetActive(true);

            // In local mode the win is taken out of the balance while it is at stake; gambleExit
            // adds back any gamble win.
            if (m_local)
            {
                m_balance -= m_model.resultWin();
            }
            balanceShow();

            // Bonus data from a turn offer means a gamble was in progress, so it is restored
            // instead of starting a new one with the last win.
            if(m_bonusData != null)
            {
                m_gamble.gambleReplace(m_bonusData);
            }else
            {
                m_gamble.gambleStart(m_model.resultWin());
            }
            
        }

        public void onBet()
        {
            m_controls.m_betGroup.SetActive(!m_controls.m_betGroup.activeSelf);
        }

        public void onLines()
        {
            m_controls.m_linesGroup.SetActive(!m_controls.m_linesGroup.activeSelf);
        }

        /// <summary>
        /// Closes the gamble panel and reports the result. Local example: a win of 50 taken off in
        /// gambleStart, doubled to 100 here, leaves the balance 50 higher than before the gamble.
        /// </summary>
        public static void gambleExit()
        {
            m_gamble.gameObject.SetActive(false);
            balanceShow();
            if (m_gamble.gambleWin() > 0)
            {
                m_txtMsg.text = "Gamble succeed! Double to " + points(m_gamble.gambleWin());
              
                if (m_txtWin != null)
                {
                    m_txtWin.text = m_gamble.gambleWin().ToString();
                }
                SlotSpinResult.onGambleExit(true);
                if (m_local)
                {
                    m_balance += m_gamble.gambleWin();
                }
            }
            else
            {
                m_txtMsg.text = "Gamble ended";
                if (m_txtWin != null)
                {
                    m_txtWin.text = string.Empty;
                }
                SlotSpinResult.onGambleExit(false);
            }

            // The state changes only if the gamble was entered through STATE_GAMBLE;
            // STATE_AFTER_GAMBLE_OR_BONUS keeps the gamble button off in buttonEnable.
            if (isStateGamble())
            {
                m_state = STATE_AFTER_GAMBLE_OR_BONUS;
                buttonEnable(true);
            }

            sounds().stopDoubleLoop();
        }

		public void onPayTable()
		{
            if (m_payTable)
            {
                // Toggles the panel and hides the pay lines while it is shown.
                m_isShowPayTable = !m_isShowPayTable;
                m_payTable.gameObject.SetActive(m_isShowPayTable);
                showLines(!m_isShowPayTable);
            }
		}

		public static void payTableHide()
		{
			if (m_payTable && m_isShowPayTable)
			{
				m_isShowPayTable = false;
				m_payTable.gameObject.SetActive(false);
			}
		}

        public static void animSet(int pos, AnimPlayer ap)
        {
            m_anims[pos] = ap;
        }

        public static AnimPlayer animGet(int pos)
        {
            // Any exception, such as a position that was never set, yields null, so callers only
            // need a null check.
            try
            {
                return m_anims[pos];
            }catch 
            {
                return null;
            }
        }

        public static void animStop()
        {
            // Window positions run from 1 to windowCount inclusive; positions without an
            // AnimPlayer are skipped.
            for (int windowIndex = 1; windowIndex <= m_model.windowCount(); ++windowIndex)
            {
                AnimPlayer ap = animGet(windowIndex);
                if (ap != null)
                {
                    ap.animStop();
                }
            }
        }

        public static void symbolStopSet(List<List<int>> l)
        {
            m_symbolStop = l;
        }

        public static List<List<int>> symbolStop()
        {
            return m_symbolStop;
        }

        public Toggle lineToggle(int id)
        {
            // Ids are 1-based, so id 1 maps to index 0; an id of 0 or above the array length
            // throws.
            return m_controls.m_tLines[id-1].GetComponent<Toggle>();
        }

        public Toggle betToggle(int id)
        {
            return m_controls.m_tBets[id-1].GetComponent<Toggle>();
        }

        public static SlotModel model()
        {
            return m_model;
        }
           
        public static void animHandlerSet(AnimHandler h)
        {
            m_animHandler = h;
        }

        public static void addAnim(GameObject g)
        {
            AnimList.Add(g);
        }
        public static void delAnim(GameObject g)
        {
            if(g != null)
            {
                AnimList.Remove(g);
            }
            
        }

        public static void stateSpin()
        {
            // Order matters: SlotSpinResult is notified, the SPIN transition is requested, the
            // controls are locked, previous win visuals are cleared, the local bet is charged, and
            // the turn is sent last.
            SlotSpinResult.onSpinStart();
     
            m_state = STATE_NONE;
            TRANSITION_SPIN = Transition.Init;

            buttonEnable(false);
            // During autoplay the stop button stays hidden, so reels only stop on their own.
            if (!m_isAutoplay)
            {
                m_btnStop.setActive(true);
                m_btnStop.enable(true);
            }
            m_btnSpin.setActive(false);

            StopIdList = new List<int>();

            //выключить все анимации 
            for (int a = 0; a < AnimList.Count; a++)
            {
                GameObject anim = AnimList[a];
                anim.SetActive(false);
            }
            Lines.get().clear();

            if (m_local)
            {
                m_balance -= m_model.betCurrent();
                balanceShow();
            }
            sendSpin();
        }

        /// <summary>
        /// Builds and sends the spin turn; in local mode it returns at once because the result is
        /// computed in LateUpdate.
        /// </summary>
        private static void sendSpin()
        {
            if (m_local)
            {
                return;
            }

            // Free rounds cost nothing, so only a paid bet is deducted for display. Example: 50000
            // cents is 500 points, a bet of 20 shows 48000 cents, displayed as "480".
            if (!m_model.isActionRound())
            {
                // предварительный пересчет баланса на клиенте, без учета free-spin
                balanceShow(( balancePoints() - m_model.betCurrent()) * 100);
            }
            

            Debug.Log("game::sendSpin");

            LGData data = new LGData("turn");
            data.attrAddStr("action", m_model.isActionRound() ? "round" : "bet");
            data.attrAddInt("place", 1); // but only in case of first window

            int coin = m_model.coinCurrent();
            int lines = m_model.groupCurrentList().Count;
            // Example: coin 3 with 20 active line groups gives "3,1:20".
            data.attrAddStr("coins", coin.ToString() + ",1:" + lines.ToString());

            // !important request forecast result
            // reset flag
            m_model.spinResultSet(null);
            // Delivered synchronously to onTurnSend if the dispatcher calls handlers inline, which
            // then passes the data to the adapter.
            eventSend(eTurnSend, data, 0);

            // do not forecast next result
            m_model.actionsReset();
        }

        public static void reelStop(int id)
        {
            // Chooses the stop sound for reel id from the current result and, in local mode,
            // credits the spin win.
            SlotSpinResult r = m_model.result();
            // scatter sound & anim
            int soundBonus = r.stopSoundBonus(id);
            int soundScatter = r.stopSoundScatter(id);

            // The win is credited only when reel 1 stops, so it is added once per spin.
            if(id == 1 && m_local)
            {
                m_balance += r.win();
            }

            // With fewer than two bonus symbols the priority is bonus sound, then scatter sound,
            // then free-spin stop, then the plain stop.
            if (m_model.bonusSymbolCount() < 2) //играем звуки в остановках
            {
                if (soundBonus > 0)
                {
                    sounds().playReelBonusStop(soundBonus);
                }
                else if (soundScatter > 0)
                {
                    sounds().playReelScatterStop(soundScatter);
                }
                else if (m_model.freeround() > 0)
                {
                    sounds().playFreespinStop();
                }
                else
                {
                    sounds().playReelStop();
                }
            }
            else if (m_model.bonusSymbolCount() == 2 && m_model.scatterSymbolCount() == 2) // специальная игра звуки скаттера на всех остановок
            {
                int scatter1 = r.stopSoundBonus(id, m_model.symbolBonus(1));
                int scatter2 = r.stopSoundBonus(id, m_model.symbolBonus(2));

                if (scatter1 > 0)
                {
                    sounds().playReelScatterStop(scatter1);
                }
                else if (scatter2 > 0)
                {
                    sounds().playReelBonusStop(scatter2);
                }
                else if(m_model.freeround() > 0)
                {
                   sounds().playFreespinStop();
                }
                else
                {
                    sounds().playReelStop();
                }
            }
            else if (m_model.freeround() > 0)
            {
                sounds().playFreespinStop();
            }
            else
            {
                sounds().playReelStop();
            }

        }
        public static bool isStoppingId(int id)
        {
            return StopIdList.Contains(id);
        }
        public static void stateActive()
        {
            m_btnStop.setActive(false);
            if (!m_isAutoplay)
            {
                m_btnSpin.setActive(true);
            }
            m_state = STATE_NONE;
            TRANSITION_ACTIVE = Transition.Init;

            // Controls stay locked during autoplay, free rounds or a pending bonus, because
            // statePassive goes on with a spin or a bonus without player input.
            if (isAutoplay())
            {
                return;
            }
            if(m_model.freeround() > 0)
            {
                return;
            }
            if(m_model.isActionBonus(0))
            {
                return;
            }
            buttonEnable(true);
        }

        private static void stopShowWin()
        {
            m_animHandler.clear();
            Lines.get().clear();
            animStop();
        }

        /// <summary>
        /// Clears win visuals and requests the BONUS transition; bonusStart runs two LateUpdates
        /// later.
        /// </summary>
        private static void stateBonus()
        {
            m_state = STATE_NONE;

            Lines.get().clear();
            animStop();
            TRANSITION_BONUS = Transition.Init;
        }

        public static void buttonEnable(bool b)
		{
			m_btnSpin.enable(b);
			// The paytable button is enabled only in STATE_PASSIVE or STATE_AFTER_GAMBLE_OR_BONUS.
			m_btnPaytable.enable(b && (isStatePassive() || isStateNoAnim()));
			m_btnMaxbet.enable(b);
            m_btnBet.enable(b);
            m_btnLines.enable(b);

            // Disabling also closes the bet and line selection panels so no choice can be made
            // mid-round.
            if (!b)
            {
                m_controls.m_linesGroup.SetActive(false);
                m_controls.m_betGroup.SetActive(false);
            }

			// Gamble needs a spin result or replace data and a gamble action in the model, and is
			// refused after a gamble or bonus has finished.
			m_btnGamble.enable(b && (m_model.result() != null || m_replaceData != null) && m_model.isActionGamble() && !isStateNoAnim());

            // Coin and group ids are 1-based, matching betToggle and lineToggle.
            for (int i = 1; i <= m_model.coinCount(); ++i)
            {
                m_game.betToggle(i).GetComponent<GameToggle>().enable(b);
            }

            for (int i = 1; i <= m_model.groupCount(); ++i)
            {
                m_game.lineToggle(i).GetComponent<GameToggle>().enable(b);
            }
            // The paytable panel is hidden whenever the game is not in STATE_PASSIVE.
            if (m_payTable && !isStatePassive())
            {
                m_payTable.gameObject.SetActive(false);
            }
		}

        public static void statePassive()
        {
            // Checked in order: a pending bonus wins over free rounds, and free rounds win over
            // autoplay; only when none applies is the passive state entered.
            if(m_model.isActionBonus(0))
            {
                stateBonus();
            }else if(m_model.freeround() > 0)
            {
                TRANSITION_PASSIVE = Transition.None;
                spin();
            }else if(m_isAutoplay)
            {
                TRANSITION_PASSIVE = Transition.None;
                spin();
            }
            else
            {
                m_state = STATE_NONE;
                TRANSITION_PASSIVE = Transition.Init;
            }
        }
        public static void spin()
        {
            if(m_isBot)
            {
                m_bot.spin();
                return;
            }            
            
            //проверить денег
            if(!m_model.isActionRound() && m_model.betCurrent() > balancePoints())
            {
                // show popup
                m_controls.popupShow(LGApplication.app().localizable("errors.error9001005","Error"));

                // update state of game
                m_state = STATE_NONE;
                TRANSITION_PASSIVE = Transition.Init;
                buttonEnable(true);
                return;
            }

            // Starts the reel motion, then stateSpin locks the UI and sends the turn.
            SlotMovement2D.spin();
            stateSpin();
        }

        public static void spinStop()
        {
            // The stop button is disabled at once so a second press cannot call stop again.
            m_btnStop.enable(false);
            sounds().fadeReelSpin();
            SlotMovement2D.stop();
        }

        private static void animListActive(int id)
        {
            for (int a = 0; a < AnimList.Count; a++)
            {
                GameObject anim = AnimList[a];
                // Each animation's grandparent must carry a SlotMovement; objects on the reel with
                // the given id are reactivated.
                if (anim.transform.parent.parent.GetComponent<SlotMovement>().id == id)
                {
                    AnimList[a].SetActive(true);
                }
            }
        }

        public static void lineSelect()
        {
            // LateUpdate hides the paytable on the next frame and updates the lines label on the
            // one after.
            TRANSITION_LINESELECT = Transition.Init;
        }

        public static void betSelect()
        {
            TRANSITION_BETSELECT = Transition.Init;
        }

        /// <summary>
        /// Line changes pass false to keep the caps; the default also removes them.
        /// </summary>
        public static void delLines(bool caps = true)
        {
            Lines.get().clear();
            if (caps)
            {
                m_caps.delCaps();
            }
        }

        public static void showLines(bool b)
        {
            Lines.get().setActiveLines(b);
        }

        /// <summary>
        /// Each isTransition check is true only for the frame between a transition's Init phase and
        /// the phase that finishes it.
        /// </summary>
        public static bool isTransitionBetSelect()
        {
            return TRANSITION_BETSELECT == Transition.Run;
        }

        public static bool isTransitionLineSelect()
        {
            return TRANSITION_LINESELECT == Transition.Run;
        }

        public static bool isTransitionSpin()
        {
            return TRANSITION_SPIN == Transition.Run;
        }

        public static bool isTransitionActive()
        {
            return TRANSITION_ACTIVE == Transition.Run;
        }

        public static bool isTransitionPassive()
        {
            return TRANSITION_PASSIVE == Transition.Run;
        }

        public static bool isTransitionGamble()
        {
            return TRANSITION_GAMBLE == Transition.Run;
        }

        public static bool isStateActive()
        {
            return m_state == STATE_ACTIVE;
        }

        public static bool isStatePassive()
        {
            return m_state == STATE_PASSIVE;
        }

        public static bool isStateGamble()
        {
            return m_state == STATE_GAMBLE;
        }

        public static bool isStateNoAnim()
        {
            return m_state == STATE_AFTER_GAMBLE_OR_BONUS;
        }

        public static bool isAutoplay()
		{
            return m_isAutoplay;
        }

        public static void autoplaySet(bool b)
        {
            m_isAutoplay = b;
            controls().m_btnSpin.SetActive(!m_isAutoplay);
            controls().m_btnAutoActive.SetActive(m_isAutoplay);
            // Turning autoplay on while the spin button is enabled starts a spin right away; later
            // spins come from statePassive.
            if(m_isAutoplay && m_btnSpin.isEnable())
            {
                spin();
            }
        }

        public static void bonusStart()
        {
            //выключаем автоматы
            autoplaySet(false);
            
            //some bonus for zmei
            if(m_model.isActionBonus(BONUS_ZMEI))
            {
                bonusZmeiStart();
            }
        }

        public static void bonusZmeiStart()
        {
            if(m_controls.m_bonusZmei != null)
            {
                m_controls.m_bonusZmei.bonusStart();
            }
        }

        /*
        * start bonus load
        */
        public void bonusLoad()
        {
            Debug.Log("game::bonusLoad");

            bool isBonus = false;
            // Each BONUS_ZMEI entry activates the dragon bonus object; afterBonusLoad is then
            // reached through afterBonusZmeiLoad instead of from here.
            for (int i = 0; i < m_model.bonuses().Count; ++i)
            {
                int g = m_model.bonuses()[i];
                if(g == BONUS_ZMEI) //zmei
                {
                    isBonus = true;
                    bonusZmeiLoad();
                }
            }

            if(!isBonus)
            {
                afterBonusLoad();
            }
        }

        public void bonusZmeiLoad()
        {
            Debug.Log("game::bonusZmeiLoad");
            if (m_controls.m_bonusZmei != null)
            {
                m_controls.m_bonusZmei.gameObject.SetActive(true);
            }
        }

        public static void afterBonusZmeiLoad()
        {
            Debug.Log("game::afterBonusZmeiLoad");
            // A non-numeric action such as "bet" fails TryParse and leaves 0, which never matches
            // BONUS_ZMEI.
            int replaceAction = 0;
            if(m_replaceData != null)
            {
                string action = m_replaceData.attrStr("action");
                int.TryParse(action, out replaceAction);
            }

            // A reconnect inside the dragon bonus replays it from the stored bonus data; otherwise
            // the preloaded bonus object is hidden again.
            if (replaceAction == BONUS_ZMEI)
            {
                //replace
                if (m_controls.m_bonusZmei != null)
                {
                    m_controls.m_bonusZmei.bonusReplace(m_bonusData);
                }
            }else
            {
                //skip it
                if (m_controls.m_bonusZmei != null)
                {
                    m_controls.m_bonusZmei.gameObject.SetActive(false);
                }
            }

            m_game.afterBonusLoad();
        }

        public void afterBonusLoad()
        {
            Debug.Log("game::afterBonusLoad");
            // The preloader shown since Start is removed, and the game either resumes the turn
            // held in the replace data or starts fresh with the current line group selected and a
            // welcome message.
            m_controls.m_preloader.SetActive(false);
            m_state = STATE_NONE;

            if (m_replaceData != null)
            {
                onReplace();
            }else
            {
                lineToggle(m_model.groupCurrent()).isOn = true;
                m_txtMsg.text = BaseResource.resource("welcome") + " " + BaseResource.resource("game_name") + "!";
                buttonEnable(true);
            }
        }

        /*
        * on replace
        */
        protected void onReplace()
        {
            int replaceAction = 0;
            string action = m_replaceData.attrStr("action");
            int.TryParse(action, out replaceAction);

            // The string is compared with "bet" first; numeric actions such as GAMBLE_COLOR go
            // through the parsed value.
            if (action == "bet")
            {
                //decode offer
                LGData window = m_replaceData.node("window");

                // get serialized symbol stop array
                string[] ss = window.attrStr("cells").Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                List<int> symbolStopList = new List<int>(ss.Length);
                for (int i = 0; i < ss.Length; ++i)
                {
                    int offset = int.Parse(ss[i].Split(':')[0]);
                    int symbolId = int.Parse(ss[i].Split(':')[1]);

                    // Insert at offset - 1 needs each offset to be at most one more than the
                    // current count. For example, "1:5;2:7;3:2" gives [5,7,2], but an offset of 3
                    // on an empty list throws.
                    symbolStopList.Insert(offset - 1, symbolId);
                }

                //スロットマシーン上に配置
                SlotMovement2D.windowSet(symbolStopList);

                lineToggle(m_model.groupCurrent()).isOn = true;

                m_state = STATE_NONE;
                TRANSITION_PASSIVE = Transition.Init;
            }
            else if (replaceAction == GAMBLE_COLOR)
            {
                // In local mode the last win is taken off the balance before the GAMBLE transition
                // leads to gambleStart.
                m_gamble.gameObject.SetActive(true);

                if (m_local)
                {
                    m_balance -= m_model.resultWin();
                }
                balanceShow();

                m_state = STATE_NONE;
                TRANSITION_GAMBLE = Transition.Init;
            }
        }

        /*
        * finish all bonus game
        * show popup w/ result, save result
        */
        public static void bonusEnd()
        {
            // The points formatter would render 0 as an empty string, so the count is only shown
            // for a positive win.
            if (m_model.bonusWin() > 0)
            {
        		m_txtMsg.text = "Bonus ended. " + points(m_model.bonusWin()) + " points won.";
            }else
            {
                m_txtMsg.text = "Bonus ended.";
            }
            
            if (m_txtWin != null)
            {
                m_txtWin.text = m_model.bonusWin().ToString();
            }
            SlotSpinResult.onBonusEnd(m_model.bonusWin());
            // In local mode the bonus win is added here, separately from the spin win added in
            // reelStop.
            if (m_local)
            {
                m_balance += m_model.bonusWin();
            }
            balanceShow();

            // Entering STATE_AFTER_GAMBLE_OR_BONUS keeps the gamble button off and lets the
            // paytable be opened again.
            m_state = STATE_AFTER_GAMBLE_OR_BONUS;
            buttonEnable(true);
        }

        public void exit()
        {
            // leave
            m_viewSlot.gameDrop();
        }

        public static void onEnterAsPlayer(LGData data)
        {
            Debug.Log("game::onEnterAsPlayer");
            // The slot node of the entered game is kept as replace data; LateUpdate picks up
            // m_isEnterAsPlayer while in STATE_START and starts bonus loading.
            LGData game = data.node("data.game.slot");
            m_replaceData = game;

            m_isEnterAsPlayer = true;
        }

        /* turn api call */
        public static void turnOffer(LGData data)
        {
            if(m_isBot)
            {
                m_bot.turnOffer(data);
                return;
            }
            LGData u = data.node("users.user");
            Debug.Log("game::onTurnOffers user=" + u.toString());

            // Free-round counters and the accumulated win are updated whenever the offer carries a
            // "place.game" node.
            LGData place_game = u.node("place.game");
            if (place_game != null)
            {
                int freeround = place_game.attrInt("freeround");
                int allround = place_game.attrInt("allround");
                int winround = place_game.attrInt("winround");
                int mult = place_game.attrInt("mult");
                m_model.freeroundSet(freeround, allround, winround, mult);

                int win = place_game.attrInt("win");
                m_model.winSet(win);
            }

            LGData place_turn = u.node("place.turn");
            // An offer without a turn node clears the actions and may carry an unfinished bonus,
            // which is stored and broadcast instead of eTurnOffer.
            if (place_turn == null)
            {
                //caps
                m_model.actionsReset();

                //bonus
                m_bonusData = u.node("place.bonus");
                if(m_bonusData != null)
                {
                    eventSend(eBonusTurnOfferData, m_bonusData, 0);
                }
                
                return;
            }

            //reset old bonus
            m_bonusData = null;

            string actions = place_turn.attrStr("actions");
            // Actions arrive as one comma-separated attribute and are handed to the model as an
            // array of strings.
            m_model.actionsSet(actions.Split(new char[] { ',' }));

            eventSend(eTurnOffer, data, 0);
        }

        /* turn api call */
        public static void turnMake(LGData user)
        {
            if(m_isBot)
            {
                m_bot.turnMake(user);
                return;
            }

            Debug.Log("game::turnMake");

            // A new turn result supersedes any resumed state, so the replace data is dropped.
            m_replaceData = null;

            LGData place_game = user.node("place.game");

            int win = place_game.attrInt("win");
            m_model.winSet(win);
            LGData place_turn = user.node("place.turn");
            if(place_turn == null)
            {
                return;
            }
            // A "window" node is a reel result, parsed from the whole user node into a fresh
            // SlotSpinResult; a "bonus" node is only forwarded to bonus listeners.
            if(place_turn.isNode("window") )
            {
                SlotSpinResult sr = new SlotSpinResult(m_model);
                
                sr.parseData(user);
                m_model.spinResultSet(sr);

                eventSend(eTurnMake, place_turn, 0);
            }else if(place_turn.isNode("bonus"))
            {
                LGData bonus = place_turn.node("bonus");
                eventSend(eBonusTurnMakeData, bonus, 0);
            }
        }

        protected void onTurnSend(LGEvent e)
        {
            LGData data = e.m_data as LGData;
            // The payload is cast with "as", so non-LGData data reaches the adapter as null.
            m_adapter.gameTurnMake(data);
        }

        /// <summary>
        /// Integer division floors the value: 1500 gives "1K", 2500000 gives "2M", and 999 stays
        /// "999".
        /// </summary>
        public static string moneyShort(int num)
        {
            if(num >= 1000000)
            {
                return (num / 1000000).ToString() + "M";
            }
            if(num >= 1000)
            {
                return (num /1000).ToString() + "K";
            }
            return num.ToString();
        }

        public static string moneyFromCents(long cents)
        {
            // cents / 100 is integer division, so 123456 cents becomes 1234 and is formatted
            // "1,234".
            float f = Mathf.Floor(cents/100);
            // The "#,#" format turns zero into an empty string, so zero is returned as "0"
            // explicitly.
            if(f == 0)
            {
                return "0";
            }
            return string.Format("{0:#,#}", f);
        }

        public static string points(object points)
        {
            // With "#,#" a zero value gives an empty string; the callers in this class only pass
            // positive wins.
            return string.Format("{0:#,#}", points);
        }

        public static bool isSound()
        {
            return LGApplication.app().sound();
        }

        /*
        * dispatcher event block
        */
        public static bool eventSign(string n, Action<LGEvent> action)
        {
            // All four dispatcher helpers do nothing and return false or null when there is no
            // live instance, that is before Awake or after OnDestroy.
            if (m_game != null && m_game.m_dispatcher != null)
            {
                return m_game.m_dispatcher.eventSign(n, action);
            }

            return false;
        }

        public static bool eventUnsign(string n, Action<LGEvent> action)
        {
            if (m_game != null && m_game.m_dispatcher != null)
            {
                return m_game.m_dispatcher.eventUnsign(n, action);
            }

            return false;
        }

        public static bool eventUnsignAll()
        {
            if (m_game != null && m_game.m_dispatcher != null)
            {
                // True only if at least one subscription was removed.
                return m_game.m_dispatcher.eventUnsignAll() > 0;
            }

            return false;
        }

        public static LGEvent eventSend(string name, object data, long error = 0)
        {
            if (m_game != null && m_game.m_dispatcher != null)
            {
                return m_game.m_dispatcher.eventSend(name, data, error);
            }


            return null;
        }

    }
}
