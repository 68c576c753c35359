/*
 * Runs the opening dice roll that decides which of two places moves first, shown as a modal with
 * one die per place. Offer, turn and set calls record flags in the newest entry of m_states. Roll
 * start and stop events and the scheduled onTimer2 read and advance the oldest entry, so further
 * rounds can queue up behind a tie. Each round's die values sit at the head of m_dice1Values and
 * m_dice2Values. onTimer2 animates die 1, then die 2, then shows a retry or the winner's nick, and
 * hides the modal three time units after a win.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Nardi.Place;
using SELSALIO.Modules.Prefab;

namespace SELSALIO.Game.Nardi
{
	public class LGVNardiFirstDice : LGVGameModal
	{
		/// <summary>
		/// Prefab passed to LGVBoardDice.dice for both dice built in onCreate.
		/// </summary>
		[SerializeField] protected DeviceSpecificPrefabBase dicePrefab;

		#region [ State ]

		/// <summary>
		/// Its m_animate counter is raised in onShow and lowered in onHide, so this must be
		/// assigned before the modal is shown.
		/// </summary>
		public LGMNardi m_nardi;
		/// <summary>
		/// Each value is a separate bit, so one round can carry several flags at once; None is
		/// zero, so a fresh round has no flags.
		/// </summary>
		private enum LGNardiFirstDiceState
		{
			LGNardiFirstDiceStateNone	= 0x00,
			LGNardiFirstDiceStateHighPriorityOffer	= 0x02,
			LGNardiFirstDiceStateLowPriorityOffer	= 0x04,
			LGNardiFirstDiceStateHighPriorityTurn	= 0x08,
			LGNardiFirstDiceStateDice1Started	= 0x010,
			LGNardiFirstDiceStateDice1Stopped = 0x020,
			LGNardiFirstDiceStateLowPriorityTurn = 0x040,
			LGNardiFirstDiceStateDice2Started = 0x080,
			LGNardiFirstDiceStateDice2Stopped = 0x0100,
			LGNardiFirstDiceStateRetry = 0x0200,
			LGNardiFirstDiceStateWin = 0x0400,
		}
		/// <summary>
		/// One entry per round. Index 0 is the round being displayed, which the roll events and the
		/// timer advance; the last entry receives incoming offers and turns. The helpers read
		/// First() or Last(), so the list must not be empty while they run.
		/// </summary>
		private List<LGNardiFirstDiceState> m_states;
		#endregion

		#region LGVGameFirstDice
		[SerializeField] protected Text m_title;
		[SerializeField] protected Text m_message;

		private LGVBoardDice m_dice1;
		private LGVBoardDice m_dice2;
		
		/// <summary>
		/// Per-round die values in round order. onTimer2 reads the head and a retry removes it, so
		/// each list needs a value for the current round before the retry step runs.
		/// </summary>
		private List<int> m_dice1Values;
		private List<int> m_dice2Values;

		/// <summary>
		/// Places whose user nick is shown as winner: m_place1 when die 1 is higher, m_place2 when
		/// die 2 is.
		/// </summary>
		private LGMGamePlace m_place1;
		private LGMGamePlace m_place2;

		/// <summary>
		/// Timer value (t in onTimer2) at which a tie or a win was decided; clean resets both to
		/// zero.
		/// </summary>
		private float m_retryTime;
		private float m_winTime;

		protected override void onCreate()
		{
			logMsg("<color=brown><b>onCreate " + GetType ().ToString () + "</b></color>");

			m_states = new List<LGNardiFirstDiceState>();

			m_states.Add(LGNardiFirstDiceState.LGNardiFirstDiceStateNone);
			
			
			// Each die is anchored to its named child rect and numbered 1 or 2, the same number
			// the roll events carry in m_data.
			m_dice1 = LGVBoardDice.dice(dicePrefab, this, find<RectTransform>("Dice1"), 1);
			m_dice2 = LGVBoardDice.dice(dicePrefab, this, find<RectTransform>("Dice2"), 2);

			float parent_h = find<RectTransform>("Dice1").rect.height;
			float child_h = m_dice1.find<RectTransform>("dice_anim").rect.height;
			
			// Scales the die animation to fill the slot height; for example, a 100-high slot and a
			// 200-high animation give 0.5 on both axes.
			float dice_scale = parent_h / child_h; 
			
			m_dice1.scaleTo(dice_scale,dice_scale);
			m_dice2.scaleTo(dice_scale,dice_scale);
			
			m_dice1.Hide();
			m_dice2.Hide();
			
			bringSubviewToFront(m_dice1);
			bringSubviewToFront(m_dice2);
			
			m_dice1Values = new List<int>();
			m_dice2Values = new List<int>();
			

			// clean empties the message, so the waiting text is set after it.
			clean();

			m_title.text = localizable("nardi.nardi_first_dice_title", "Nardi First Dice");
			m_message.text = localizable("nardi.nardi_first_dice_message_waiting", "Waiting...");
			
			eventUnsignAll();

			eventSign( "LG_EVENT_ROLL_DICE_START", startRollingDice);
			eventSign( "LG_EVENT_ROLL_DICE_STOP", stopRollingDice);
		}

		protected override void onHide ()
		{
			// Balances the increment made in onShow.
			m_nardi.m_animate --;
			logMsg("<color=brown><b>onHide " + GetType ().ToString () + "</b></color> m_state = "+print()+" m_nardi.m_animate = " + m_nardi.m_animate + " m_nardi.m_nardi = "+ m_nardi.m_nardi);
			
			eventUnsign( "LG_EVENT_ROLL_DICE_START", startRollingDice);
			eventUnsign( "LG_EVENT_ROLL_DICE_STOP", stopRollingDice);
			
			// This leaves m_states empty. The helpers and onTimer2 read First() or Last(), which
			// throw on an empty list, so a None entry like the one onCreate adds is needed before
			// the modal is used again.
			m_states.Clear();
		
			m_dice1.destroy();
			m_dice2.destroy();
			
			m_dice1Values.Clear();
			m_dice2Values.Clear();
			
			clean();
		}
		
		protected override void onShow ()
		{
			m_nardi.m_animate ++;
			logMsg("<color=brown><b>onShow " + GetType ().ToString () + "</b></color> m_nardi.m_animate = " + m_nardi.m_animate );
			// The event name includes the object name, so each instance signs and schedules its
			// own timer event; onTimer2 performs all the time-based progress.
			eventSign("LGVNardiFirstDice" + gameObject.name, onTimer2);
			eventSchedule ("LGVNardiFirstDice" + gameObject.name, 0L, 1000L, 1000L, this);
			
		}

		private void clean()
		{
			logMsg("<color=brown><b>clean " + GetType ().ToString () + "</b></color>");

			m_message.text = string.Empty;
			
			m_retryTime = 0;
			m_winTime = 0;
		}

		/// <summary>
		/// ORs the flag into the newest round; because the enum is a value type, the changed copy
		/// has to be written back.
		/// </summary>
		private void addToLastState(LGNardiFirstDiceState state)
		{
			LGNardiFirstDiceState last = m_states.Last();
			
			last |= state;
			
			m_states[m_states.Count - 1] = last;

		}

		/// <summary>
		/// XOR toggles the bit, so it clears the flag only when the flag is already set; call it
		/// only after the matching add.
		/// </summary>
		private void delFromLastState(LGNardiFirstDiceState state)
		{
			LGNardiFirstDiceState last = m_states.Last();
			
			last ^= state;
			
			m_states[m_states.Count - 1] = last;

		}

		/// <summary>
		/// Replaces every flag of the newest round with the given one.
		/// </summary>
		private void setLastState(LGNardiFirstDiceState state)
		{			
			m_states[m_states.Count - 1] = state;
		}

		/// <summary>
		/// Same as addToLastState, but it changes round 0, the round being displayed.
		/// </summary>
		private void addToFirstState(LGNardiFirstDiceState state)
		{
			LGNardiFirstDiceState first = m_states.First();

			first |= state;

			m_states[0] = first;

		}
		
		/// <summary>
		/// Same XOR rule as delFromLastState, applied to round 0.
		/// </summary>
		private void delFromFirstState(LGNardiFirstDiceState state)
		{
			LGNardiFirstDiceState first = m_states.First();

			first ^= state;

			m_states[0] = first;

		}

		private void setFirstState(LGNardiFirstDiceState state)
		{			
			m_states[0] = state;
		}

		/// <summary>
		/// Records that the die-1 side is offered a roll in the newest round and keeps its place
		/// for the win message.
		/// </summary>
		public void highPriorityOffer(LGMGamePlace place)
		{
			addToLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityOffer);
			
			logMsg ("<color=brown><b>highPriorityOffer " + GetType ().ToString () + "</b></color> m_state = "+print()+" m_nardi.m_animate = " + m_nardi.m_animate );

			m_place1 = place;

			
			// This is an exact type comparison, so a subclass of LGMNardiPlaceMy would not get
			// turnFirstDice.
			if (place.GetType () == typeof (LGMNardiPlaceMy)) {
				(place as LGMNardiPlaceMy).turnFirstDice ();
			}


			if ( !isShow() )
			{
				show();
			}

		}

		public void lowPriorityOffer(LGMGamePlace place)
		{
			addToLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityOffer);

			logMsg ("<color=brown><b>lowPriorityOffer " + GetType ().ToString () + "</b></color> m_state = "+print()+" m_nardi.m_animate = " + m_nardi.m_animate );
			
			m_place2 = place;
			


			if ( !isShow() )
			{
				show();
			}
		}

		/// <summary>
		/// Trades the offer flag for the turn flag in the newest round, so onTimer2 animates die 1
		/// once this round reaches index 0. With retry set, a fresh None round is appended, so
		/// later offers land in the next round while this value still belongs to the current one.
		/// </summary>
		public void highPriorityTurnWithValue(int value, bool retry, LGMGamePlace place)
		{
			delFromLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityOffer);
			
			addToLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityTurn);
			
			if (retry)
			{
				m_states.Add( LGNardiFirstDiceState.LGNardiFirstDiceStateNone );
			}
			
			m_dice1Values.Add(value);
			
			logMsg ("<color=brown><b>highPriorityTurnWithValue " + GetType ().ToString () + "</b></color> m_state = "+print()+" m_nardi.m_animate = " + m_nardi.m_animate + " value = " + value + " retry = " + retry);

		}
		
		/// <summary>
		/// Mirror of the high-priority call for die 2; onTimer2 animates die 2 only after die 1 has
		/// stopped.
		/// </summary>
		public void lowPriorityTurnWithValue(int value, bool retry, LGMGamePlace place)
		{
			delFromLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityOffer);
			
			addToLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityTurn);
			
			if (retry)
			{
				m_states.Add( LGNardiFirstDiceState.LGNardiFirstDiceStateNone );
			}
			
			m_dice2Values.Add(value);
			
			logMsg ("<color=brown><b>lowPriorityTurnWithValue " + GetType ().ToString () + "</b></color> m_state = "+print()+" m_nardi.m_animate = " + m_nardi.m_animate + " value = " + value + " retry = " + retry);

		}


		
		/// <summary>
		/// m_data must hold a boxed int die number, and numbers other than 1 or 2 change nothing.
		/// Clearing the turn flag on round 0 stops onTimer2 from repeating the animation call for
		/// that die.
		/// </summary>
		private void startRollingDice(LGEvent e)
		{
			int diceNumber = (int)e.m_data;

			if ( diceNumber == 1)
			{
				delFromFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityTurn);
				addToFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Started);
			}
			else if(diceNumber == 2)
			{
				delFromFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityTurn);
				addToFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice2Started);
			}

			logMsg ("<color=brown><b>startRollingDice " + GetType ().ToString () + "</b></color> m_state = "+print()+" m_nardi.m_animate = " + m_nardi.m_animate + " dice = " + diceNumber);


		}
		
		/// <summary>
		/// Swaps Started for Stopped on round 0. Dice1Stopped lets onTimer2 move on to die 2, and
		/// Dice2Stopped lets it compare the values. The stopped die is also raised above the other.
		/// </summary>
		private void stopRollingDice(LGEvent e)
		{
			int diceNumber = (int)e.m_data;
			
			if ( diceNumber == 1)
			{
				delFromFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Started);
				addToFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Stopped);
				
				bringSubviewToFront(m_dice1);
			}
			else if(diceNumber == 2)
			{
				delFromFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice2Started);
				addToFirstState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice2Stopped);
				
				bringSubviewToFront(m_dice2);
			}

			logMsg ("<color=brown><b>stopRollingDice " + GetType ().ToString () + "</b></color> m_state = "+print()+" m_nardi.m_animate = " + m_nardi.m_animate + " dice = " + diceNumber);

		}

		/// <summary>
		/// Replaces the newest round with Dice1Stopped alone and shows the value at once with
		/// rollTo, not the timer's animationRollTo, so die 1 appears already rolled.
		/// </summary>
		public void setHighPriorityDiceWithValue(int value, LGMGamePlace place)
		{
			setLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Stopped);
			
			logMsg ("<color=brown><b>setHighPriorityDiceWithValue " + GetType ().ToString () + "</b></color> m_nardi.m_animate = " + m_nardi.m_animate + " value = " + value );
			
			m_place1 = place;
			
			m_dice1Values.Add(value);
			
			if (m_dice1 != null)
			{
				m_dice1.rollTo(value);
			}
			
			if (!isShow())
			{
				show();
			}

		}
		
		public void setLowPriorityDiceWithValue(int value, LGMGamePlace place)
		{
			// Only the LowPriorityTurn flag is added, so the timer then animates die 2 if die 1 has
			// already stopped.
			addToLastState(LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityTurn);
			
			logMsg ("<color=brown><b>setLowPriorityDiceWithValue " + GetType ().ToString () + "</b></color> m_nardi.m_animate = " + m_nardi.m_animate + " value = " + value );

			
			m_place2 = place;
			
			m_dice2Values.Add(value);
			
			if ( !isShow() )
			{
				show();
			}
		}


		private void onTimer2(LGEvent e)
		{
			// Elapsed time since m_openTime divided by 1000; m_retryTime and m_winTime are stored
			// on this same scale.
			float t = (LGCommon.now() - m_openTime)/1000.0f;
			
			// Read once before any branch, so a Retry or Win set during this tick is acted on only
			// at the next tick.
			LGNardiFirstDiceState last = m_states.First();
			
			int dice1value = 0;
			
			// The head of each queue is this round's value, or 0 while none has arrived.
			if (m_dice1Values.Count > 0)
				dice1value = m_dice1Values.First();
			
			int dice2value = 0;
			
			if (m_dice2Values.Count > 0)
				dice2value = m_dice2Values.First();
			
			logMsg ("<color=brown><b>onTimer2 " + GetType ().ToString() + "</b></color> m_state = "+print()+" m_nardi.m_animate = " + m_nardi.m_animate + " m_retryTime = " + m_retryTime + " m_winTime = " + m_winTime + " time = " + t);
			

			// The branches run in order: die 1 animates while its turn flag remains, die 2 once
			// die 1 has stopped and its turn is flagged, and the result is decided once die 2 has
			// stopped.
			if ((last & LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityTurn) != 0)
			{
				logMsg ("<color=brown><b>onTimer2 " + GetType ().ToString() + "</b></color> m_state = "+print()+", animationRollTo 1 m_nardi.m_animate = " + m_nardi.m_animate + " m_retryTime = " + m_retryTime + " m_winTime = " + m_winTime + " time = " + t);

				if (m_dice1 != null)
					m_dice1.animationRollTo(dice1value);
				
				
			}
			else if ((last & LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Stopped) != 0 &&
			         (last & LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityTurn) != 0)
			{
				logMsg ("<color=brown><b>onTimer2 " + GetType ().ToString() + "</b></color> m_state = "+print()+", animationRollTo 2 m_nardi.m_animate = " + m_nardi.m_animate + " m_retryTime = " + m_retryTime + " m_winTime = " + m_winTime + " time = " + t);
				

				
				if (m_dice2 != null)
					m_dice2.animationRollTo(dice2value);
			}
			else if ((last & LGNardiFirstDiceState.LGNardiFirstDiceStateDice2Stopped) != 0)
			{
				// On a tie, round 0 becomes Retry alone and the time is recorded for the delay
				// below.
				if (dice1value == dice2value)
				{
					m_message.text = localizable("nardi.nardi_first_dice_message_retry", "Retry");
					
					m_retryTime = t;
					
					setFirstState ( LGNardiFirstDiceState.LGNardiFirstDiceStateRetry);
					logMsg ("<color=brown><b>onTimer2 " + GetType ().ToString() + "</b></color> m_state = "+print()+", ready to retry m_nardi.m_animate = " + m_nardi.m_animate + " m_retryTime = " + m_retryTime + " m_winTime = " + m_winTime + " time = " + t);

				}
				else if (dice1value > dice2value)
				{
					// If die 1 is higher, all rounds and values are dropped and a single Win entry
					// remains; for example, 5 against 3 names m_place1's nick.
					m_message.text = localizable("nardi.nardi_first_dice_message_win", string.Empty) + m_place1.m_user.m_user.m_nick + "!";
					
					m_winTime = t;
					
					m_states.Clear();
					m_states.Add( LGNardiFirstDiceState.LGNardiFirstDiceStateWin);
					
					m_dice1Values.Clear();
					m_dice2Values.Clear();
					logMsg ("<color=brown><b>onTimer2 " + GetType ().ToString() + "</b></color> m_state = "+print()+", 1 win m_nardi.m_animate = " + m_nardi.m_animate + " m_retryTime = " + m_retryTime + " m_winTime = " + m_winTime + " time = " + t);

				}
				else
				{
					// If die 2 is higher, the same reset happens, naming m_place2's nick.
					m_message.text = localizable("nardi.nardi_first_dice_message_win", string.Empty) + m_place2.m_user.m_user.m_nick + "!";

					m_winTime = t;
					
					m_states.Clear();
					m_states.Add( LGNardiFirstDiceState.LGNardiFirstDiceStateWin);
					
					m_dice1Values.Clear();
					m_dice2Values.Clear();
					logMsg ("<color=brown><b>onTimer2 " + GetType ().ToString() + "</b></color> m_state = "+print()+", 2 win m_nardi.m_animate = " + m_nardi.m_animate + " m_retryTime = " + m_retryTime + " m_winTime = " + m_winTime + " time = " + t);

				}
			}

			// Tested against the state read at the start of the tick, so this runs from the tick
			// after the tie.
			if ((last & LGNardiFirstDiceState.LGNardiFirstDiceStateRetry) != 0)
			{
				logMsg ("<color=brown><b>onTimer2 " + GetType ().ToString() + "</b></color> m_state = "+print()+", retry? m_nardi.m_animate = " + m_nardi.m_animate + " m_retryTime = " + m_retryTime + " m_winTime = " + m_winTime + " time = " + t);

				// Waits 2 units after the tie; a tie at 5.0 proceeds at the first tick where t is
				// at least 7.0. Round 0 and its values are then removed. The next round, appended
				// by a turn call with retry set, must already exist, because First() is read at
				// the next tick.
				if (m_retryTime + 2 <= t)
				{
					// Resets both times and the message before the waiting text is set again.
					clean();
					
					m_states.RemoveAt(0);
					
					m_dice1Values.RemoveAt(0);
					m_dice2Values.RemoveAt(0);
					
					m_dice1.Hide();
					m_dice2.Hide();
					
					m_message.text = localizable("nardi.nardi_first_dice_message_waiting", "Waiting...");
					logMsg ("<color=brown><b>onTimer2 " + GetType ().ToString() + "</b></color> m_state = "+print()+", retry m_nardi.m_animate = " + m_nardi.m_animate + " m_retryTime = " + m_retryTime + " m_winTime = " + m_winTime + " time = " + t);

				}
			}
			else if (last == LGNardiFirstDiceState.LGNardiFirstDiceStateWin)
			{
				
				logMsg ("<color=brown><b>onTimer2 " + GetType ().ToString() + "</b></color> m_state = "+print()+", hide? m_nardi.m_animate = " + m_nardi.m_animate + " m_retryTime = " + m_retryTime + " m_winTime = " + m_winTime + " time = " + t);

				// Hides the modal 3 units after the win; a win at 4.2 hides at the first tick
				// where t is at least 7.2.
				if (m_winTime + 3 <= t)
				{
					hide();
				}
			}

		}

		#endregion

		/// <summary>
		/// Joins every round's flags, oldest first, each followed by " | ", for the log lines.
		/// </summary>
		private string print()
		{
			string result = string.Empty;

			foreach (LGNardiFirstDiceState state in m_states)
			{
				result += print(state) + " | ";
			}

			return result;
		}

		/// <summary>
		/// Lists the name of each set flag followed by ";"; None yields an empty string.
		/// </summary>
		private string print(LGNardiFirstDiceState state)
		{
			string print = string.Empty;
			
			if ((state & LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityOffer) != 0)
			{
				print += "LGNardiFirstDiceStateHighPriorityOffer;";
			}

			if ((state & LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityOffer) != 0)
			{
				print += "LGNardiFirstDiceStateLowPriorityOffer;";
			}
			
			if ((state & LGNardiFirstDiceState.LGNardiFirstDiceStateHighPriorityTurn) != 0)
			{
				print += "LGNardiFirstDiceStateHighPriorityTurn;";
			}
			
			if ((state & LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Started) != 0)
			{
				print += "LGNardiFirstDiceStateDice1Started;";
			}
			
			if ((state & LGNardiFirstDiceState.LGNardiFirstDiceStateDice1Stopped) != 0)
			{
				print += "LGNardiFirstDiceStateDice1Stopped;";
			}
			
			if ((state & LGNardiFirstDiceState.LGNardiFirstDiceStateLowPriorityTurn) != 0)
			{
				print += "LGNardiFirstDiceStateLowPriorityTurn;";
			}
			
			if ((state & LGNardiFirstDiceState.LGNardiFirstDiceStateDice2Started) != 0)
			{
				print += "LGNardiFirstDiceStateDice2Started;";
			}
			
			if ((state & LGNardiFirstDiceState.LGNardiFirstDiceStateDice2Stopped) != 0)
			{
				print += "LGNardiFirstDiceStateDice2Stopped;";
			}
			
			if ((state & LGNardiFirstDiceState.LGNardiFirstDiceStateRetry) != 0)
			{
				print += "LGNardiFirstDiceStateRetry;";
			}
			
			if ((state & LGNardiFirstDiceState.LGNardiFirstDiceStateWin) != 0)
			{
				print += "LGNardiFirstDiceStateWin;";
			}


			return print;
		}
	}
}
