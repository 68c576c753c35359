/*
 * Rewrites the status text every frame from the game's transition state. During a spin it shows
 * either a plain spin text or the free-game counter. On the active transition it clears the text
 * and captures the spin result. On the passive transition it picks one outcome message. The three
 * checks are independent, so a later match overwrites an earlier one within the same frame.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Slots {
	public class SlotMessage: MonoBehaviour {
		public Text m_txt;
		protected SlotModel m_model;
		protected SlotSpinResult m_result;
		// Use this for initialization
		void Start () {
			m_model = game.model ();
		}//Start
		
		// Update is called once per frame
		void Update () {
			if (game.isTransitionSpin ()) {
				if (m_model.freeround () == 0) {
					m_txt.text = "spin...";
				} else {
					// r counts the free game being played: with 10 in all and 10 left it is 1, and
					// with 1 left it is 10; a multiplier above 2 ends the line with "!".
					int r = m_model.freeroundAll () - m_model.freeround () + 1;
					//feature spin
					if (m_model.multiplicator () > 1) {
						m_txt.text = "Free game " + r + " of " + m_model.freeroundAll () + ". Wins multiplied by " +
						m_model.multiplicator () + (m_model.multiplicator () > 2 ? "!" : ".");
					} else {
						m_txt.text = "FREE GAME " + r + " OF " + m_model.freeroundAll ();
					}
				}
			}

			if (game.isTransitionActive ()) {
				m_txt.text = string.Empty;
				// The result is captured here so the passive branch and win() can report it after
				// the spin ends.
				m_result = m_model.result ();
			}

			if (game.isTransitionPassive ()) {
				//ВНИМАНИЕ. Сообщение о выигрыше выводится в SlotSpin, т.к. этот класс 
				//перегружался
				if (m_model.isLastFreeRound ()) {
					m_txt.text = "FEATURE WIN " + m_model.freeroundWin () + " POINTS";
				} else if (m_model.isActionGamble ()) {
					m_txt.text = game.points (win ()) + " points won. GAMBLE?";
				} else	if(m_model.isActionBonus(0)){
					m_txt.text = "YOU HAVE WON BONUS"; 
				} else if (m_result != null && m_result.win () > 0) {
					m_txt.text = game.points (m_result.win ()) + " points won.";
				} else {
					m_txt.text = "spin... game over";
				}
			}
		}//Update
		
		protected int win ()
		{
			// Prefers the win of the captured result and falls back to the model's win only while
			// no result has been captured.
			if (m_result != null) {
				return m_result.win ();
			} 
			return m_model.win ();
		}//win
	}
}
