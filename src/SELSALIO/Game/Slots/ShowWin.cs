/*
 * Drives the display at the end of a spin. Update watches the game's transitions: bet or line
 * selection refreshes the bet text, a spin or a gamble clears animations and lines, and entering
 * the active state reads the model's result and calls showWin. showWin draws nothing itself; it
 * queues timed steps on m_animHandler. These are one showWinLine per winning combination, then
 * bonus, freespin or endShowWin, an optional free-round popup, and finally passive.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots {
	public class ShowWin : MonoBehaviour {

		public AnimHandler m_animHandler;

		protected SlotSpinResult m_result;

		protected SlotModel m_model;

		protected List<int> m_listWin;

		protected Lines m_lines;

		protected Text m_txtBet;

		protected Text m_txtWin;

		protected Text m_txtBalance;

		protected Text m_txtMsg;

		protected GameObject m_popup;

		// Use this for initialization
		void Start () {
			Debug.Log("ShowWin::Start");
			m_model = game.model();
			m_lines = Lines.get();

			m_txtBet = game.controls().m_textBet.GetComponent<Text>();
			m_txtBalance = game.controls().m_textBalance.GetComponent<Text>();
			if (game.controls().m_textWin != null) m_txtWin = game.controls().m_textWin.GetComponent<Text>();
			m_txtMsg = game.controls().m_message.GetComponent<Text>();
			
			m_txtBet.text = game.points(m_model.betCurrent());
			if (m_txtWin != null) m_txtWin.text = String.Empty;

			m_popup = game.controls().m_popup;

			game.animHandlerSet(m_animHandler);
		}

		// Update is called once per frame
		void Update () {
			if (game.isTransitionLineSelect() || game.isTransitionBetSelect()) {
				m_txtBet.text = game.points(m_model.betCurrent());
			}

			if (game.isTransitionSpin()) {
				if (m_txtWin != null) m_txtWin.text = String.Empty;
				m_animHandler.clear();
				m_lines.clear();
			}

			if (game.isTransitionActive()) {
				m_result = m_model.result();
				showWin();
			}

			if (game.isTransitionGamble()) {
				m_animHandler.clear();
				m_lines.clear();
				game.animStop();
			}
		}

		protected void showWin() {
			int i, total = 0;

			m_listWin = new List<int>();

			// Sets a lead-in of 650 ms when there are wins and 800 ms when there are none.
			m_animHandler.pause(m_result.combinationCount() > 0 ? 650 : 800); 
			for (i = 0; i < m_result.combinationCount(); i++) {
				SlotSpinResultComb comb = m_result.combination(i);

				total += comb.win() * m_result.multiplicator();
				// Stores running totals: wins of 10 and 5 with multiplicator 2 give 20, then 30.
				m_listWin.Add(total);

				// These method-name strings must stay in step with the methods of this class and
				// of Lines.
				m_animHandler.add(this, "showWinLine", i);
				m_animHandler.pause(500); 
			}
			m_animHandler.add(m_lines, "deleteLinesActive");

			if (m_model.isActionBonus(0)) {
				m_animHandler.add(this, "bonus");
				// The cast truncates the sum before it is multiplied: a 3.4 s sound gives (int)5.4
				// = 5, so 5000 ms.
				m_animHandler.pause((int)(game.sounds().bonusInLength()+2.0F)*1000);
			} else
			if (m_result.addRound() > 0) {
				m_animHandler.add(this, "freespin");
				m_animHandler.pause((int)(game.sounds().freespinInLength()+1.0F)*1000);
			} else {
				m_animHandler.add(this, "endShowWin");
			}

			// The popup step is queued only when a popup exists, so popupFreeRound uses m_popup
			// without a null check.
			if (m_model.isLastFreeRound() && m_popup != null) {
				if (m_result.win() > 0) m_animHandler.pause(1000);
				m_animHandler.add(this, "popupFreeRound");
				m_animHandler.pause(4000);
			}

			// Holds longer in autoplay, by win size against the bet: with a bet of 10, a win of 10
			// waits 1000 ms, 25 waits 1500 ms and 30 waits 2500 ms.
			if (game.isAutoplay() && (m_result.win() > 0)) {
				if ((m_result.win() > 0) && (m_result.win() <= m_model.betCurrent())) {
					m_animHandler.pause(1000);					
				} else 
				if (m_result.win() < (m_model.betCurrent()*3)) {
					m_animHandler.pause(1500);					
				} else {
					m_animHandler.pause(2500);					
				}
			}

			m_animHandler.add(this, "passive");
		}

		protected void endShowWin() {
			game.balanceShow();

			if (m_result.win() > 0) {
				if ((m_result.win() > 0) && (m_result.win() <= m_model.betCurrent())) {
					// Picks the win sound by the same three tiers; the flag is true in autoplay or
					// while freeround() is above zero.
					game.sounds().playWin(1, game.isAutoplay() || (m_model.freeround() > 0) );
				} else 
				if (m_result.win() < (m_model.betCurrent()*3)) {
					game.sounds().playWin(2,game.isAutoplay() || (m_model.freeround() > 0));
				} else {
					game.sounds().playWin(3, game.isAutoplay() || (m_model.freeround() > 0));
				}
			}
		}

		protected void bonus() {
			Debug.Log("!!!!!!!!!!!!!!!!!!!!!");
			Debug.Log("bonus");
			Debug.Log("bonus");
			game.balanceShow();
			game.sounds().playBonusIn();
		}

		protected void freespin() {
			game.balanceShow();
			game.sounds().playFreespinIn();
		}

		protected void popupFreeRound() {
			game.balanceShow();
			m_popup.SetActive(true);
			Text text = m_popup.GetComponentInChildren<Text>();
			text.text = "FEATURE WIN " + "\n" + m_model.freeroundWin() + " POINTS";

			game.showLines(false);
		}

		protected void passive() {
			if (m_popup != null) m_popup.SetActive(false);
			game.showLines(true);
			game.statePassive();
		}

		protected void showWinLine(int index) {
			int win = m_listWin[index];
			SlotSpinResultComb comb = m_result.combination(index);
			SlotCombination scomb = m_model.comb(comb.id());
			SlotPosition pos = m_model.position(comb.position());
			
			if (win > 0) m_txtMsg.text = game.points(win) + " points won.";
			
			// The passive container keeps every line shown so far; the active one is emptied
			// first, so only the current line is highlighted.
			m_lines.showLinePassive(pos.id());
			
			m_lines.deleteLinesActive();
			m_lines.showLineActive(pos.id());
			
			if (m_txtWin != null) {
				m_txtWin.text = win.ToString();
			}
			
			for (int i = 0; i < comb.cellCount(); i++) {
				int id = comb.cell(i);
				AnimPlayer anim = game.animGet(id);
				
				// Cells start one after another, 0.1 s apart, and a cell with no player is
				// skipped.
				if (anim) anim.animStartDelay(i*0.1F);
			}
			
			if (scomb.isBonus()) {
				game.sounds().playLineBonus();
			} else {
				game.sounds().playLineWin();
			}
		}
	}
}
