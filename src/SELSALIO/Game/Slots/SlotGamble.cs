/*
 * Runs a double-or-nothing card gamble in which the server decides each card. gambleStart opens a
 * new round and gambleReplace restores one in progress. Both reset the small history cards,
 * subscribe to the two bonus-turn events and show the current stake with twice that amount as the
 * possible win. The red, black and take handlers send a turn and lock the buttons. The offer event
 * then supplies the allowed actions and the card history, and the make event reveals the drawn
 * card. After a reveal, a win schedules a redraw and a return to choosing, while zero schedules
 * the exit. gambleExit cancels pending timers and unsubscribes, which closes every path.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Slots
{
	// Slot gamble
	public class SlotGamble: MonoBehaviour
	{

		public enum Suit { None = 0, Piki, Kresti, Bubi, Chervi };
		public enum Color { Black = 0, Red};
		/// <summary>
		/// Bounds both the small card slots, named small_card1 to small_card8, and the history,
		/// which is cut to its last eight entries.
		/// </summary>
		private const int ATTEMPTS = 8; // количество ходов в гамбл game 
		protected int m_suit, m_suitColor, m_color;
		public GameObject m_bigCard; // большая карта
		public GameButton m_btnRed;
		public GameButton m_btnBlack;
		public GameButton m_btnTake;
		public Text m_txtBet; // выигрыш в гэмбол игре
		public Text m_txtWin; // possible win
		public Text m_msg;
		protected AnimatorGambleCard m_bigCardAnimator;
		protected int m_win;
		protected List<string> m_history; // история ходов
		protected string[] m_actions;

		/// <summary>
		/// m_win is still 0 here, so both labels start at zero points until gambleStart or
		/// gambleReplace sets the stake.
		/// </summary>
		void Awake() {
			Debug.Log ("SlotGamble::Awake");
			m_bigCardAnimator = m_bigCard.GetComponent<AnimatorGambleCard> ();
			m_txtBet.text = game.points (m_win);
			m_txtWin.text = game.points (m_win * 2);
			m_msg.text = string.Empty;		
		}//Awake
		

		/// <summary>
		/// Searches only direct children of this object by exact name and returns null when none
		/// matches, so callers skip missing slots.
		/// </summary>
		protected AnimatorGambleCard findCard (string name)
		{
			for (int i = 0; i < transform.childCount; i++) {
				if (name == transform.GetChild (i).gameObject.name) {
					return transform.GetChild (i).gameObject.GetComponent<AnimatorGambleCard> ();
				}
			}
			
			return null;
		}//findCard
		
		protected AnimatorGambleCard findSmallCard (int i)
		{
			return findCard ("small_card" + i);
		}//findSmallCard
		
		/// <summary>
		/// Старт специальной игры гэмбол
		/// </summary>
		public void gambleStart(int win) {
			for (int i = 0; i < ATTEMPTS; i++) {
				AnimatorGambleCard card = findSmallCard (i + 1);
				if (card == null) {
					continue;
				}
				card.faceDownBlack();
			}
			m_win = win;
			m_txtBet.text = game.points (win);
			m_txtWin.text = game.points (win * 2);
			game.sounds ().playDoubleLoop (0.2f);
			m_history = new List<string> ();
			
			// These subscriptions are removed again only in gambleExit; each start therefore needs
			// a matching exit so that the handlers are not attached twice.
			game.eventSign (game.eBonusTurnMakeData, onBonusTurnMakeData);
			game.eventSign (game.eBonusTurnOfferData, onBonusTurnOfferData);
			buttonEnable (false);
			m_bigCardAnimator.animFaceDown ();
			m_msg.text = "Guess the color of ace. RED or BLACK?";
			LGData data = new LGData ("turn");
			// Action 2 with place 1 asks the server to open the gamble; its answer arrives through
			// the two subscribed events.
			data.attrAddInt ("action", 2); //gamble
			data.attrAddInt ("place", 1);// little game
			game.eventSend (game.eTurnSend, data);
		}//gambleStart
		
		protected void onBonusTurnMakeData (LGEvent e)
		{
			LGData data = e.m_data as LGData;
			string action = data.attrStr ("turn.action");
			if (action == "exit") {
				gambleExit ();
			} else {
				string card = data.attrStr ("turn.card");
				m_history.Add (card);
				// Card numbers map to suits by ceil(n / 13): 1 to 13 give 1, 14 to 26 give 2, 27
				// to 39 give 3 and 40 to 52 give 4. Anything above 52 falls back to Piki, and 53
				// or 54 are then set from the player's chosen color: Piki after red, Bubi after
				// black.
				float f = float.Parse (card);
				int state = (int)Mathf.Ceil (f / 13);
				if (state > 4) {
					state = (int)Suit.Piki;
				}
				if (f == 53 || f == 54) {
					if (m_color == (int)Color.Red) {
						state = (int)Suit.Piki;
					} else {
						state = (int)Suit.Bubi;
					}
				}
				m_bigCardAnimator.stateSet (state);
				m_win = data.attrInt ("turn.win");
				Debug.Log ("card::suit: " + f + " :: " + state);
				// A zero win plays the lose sound and exits after 2.5 s; otherwise the history
				// redraw at 1.5 s runs before continueGame re-enables the buttons at 2.0 s.
				if (m_win == 0) {
					//exit from gamble
					game.sounds ().stopDoubleLoop ();
					game.sounds ().playDoubleLose ();
					m_txtWin.text = string.Empty;
					Invoke ("gambleExit", 2.5f);
				} else {
					m_txtBet.text = game.points (m_win);
					m_txtWin.text = game.points (m_win * 2);
					Invoke ("historyDraw", 1.5f);
					Invoke ("continueGame", 2.0f);
					// The length returned by the win sound is passed on so the loop resumes after
					// it.
					float t = game.sounds ().playDoubleWin ();
					game.sounds ().continueDoubleLoop (t);
				}
			}
		}//onBonusTurnMakeData
		
		/// <summary>
		/// Событие от сервера на вывод внутренних действий
		/// в гэмбл
		/// </summary>
		/// <param name="e">E.</param>
		protected void onBonusTurnOfferData (LGEvent e)
		{
			LGData data = e.m_data as LGData;
			int place = data.attrInt ("id");
			// Offers whose id is not 2 are ignored entirely, so they change neither the actions
			// nor the history.
			if (place != 2) {
				return;
			}
			m_actions = data.attrStr ("turn.actions").Split (',');
			//проверяем на то, что в окне новые карты - перезаписываем их из массива
			if (!data.isAttr ("turn.history") || data.attrStr ("turn.history") == string.Empty) {
				m_history = new List<string> ();
			} else {
				string[] s = data.attrStr ("turn.history").Split (',');
				if (s.Length > ATTEMPTS) {
					s = new List<string> (s).GetRange (s.Length - ATTEMPTS, ATTEMPTS).ToArray ();
				}
				m_history = new List<string> (s);
			}
			// Red and black are re-enabled only when deal is offered without exit; the take button
			// is left as it is.
			if (!isAction ("exit") && isAction ("deal")) {
				m_btnBlack.enable (true);
				m_btnRed.enable (true);
			}
		}//onBonusTurnOfferData
		
		/// <summary>
		/// Восстановление игры с сервера
		/// </summary>
		public void gambleReplace (LGData bonus)
		{
			Debug.Log ("SlotGamble::gambleReplace bonus=" + bonus.toString ());
			// Restores state from the server's bonus data in the same way as an offer, and also
			// sets the take button, the prompt and the stake from turn.bet. It then draws the
			// history at once and subscribes only at the end.
			m_actions = bonus.attrStr ("turn.actions").Split (',');
			//проверяем на то, что в окне новые карты - перезаписываем их из массива
			if (!bonus.isAttr ("turn.history") || bonus.attrStr ("turn.history") == string.Empty) {
				m_history = new List<string> ();
			} else {
				string[] s = bonus.attrStr ("turn.history").Split (',');
				if (s.Length > ATTEMPTS) {
					s = new List<string> (s).GetRange (s.Length - ATTEMPTS, ATTEMPTS).ToArray ();
				}
				m_history = new List<string> (s);
			}
			m_bigCardAnimator.animFaceDown ();
			if (isAction ("deal")) {
				m_btnBlack.enable (true);
				m_btnRed.enable (true);
			}
			m_btnTake.enable (isAction ("exit"));
			if (isAction ("exit")) {
				m_msg.text = "Choose RED or BLACK or TAKE WIN";
			} else {
				m_msg.text = "Guess the color of ace. RED or BLACK?";
			}
			m_win = bonus.attrInt ("turn.bet");
			m_txtBet.text = game.points (m_win);
			m_txtWin.text = game.points (m_win * 2);
			historyDraw ();
			game.eventSign (game.eBonusTurnMakeData, onBonusTurnMakeData);
			game.eventSign (game.eBonusTurnOfferData, onBonusTurnOfferData);
		}//gambleReplace
		
		/// <summary>
		/// Отрисываем карты - выбор хронтолитер из массива с сервера
		/// Метод будет вызыватся каждый раз после обновления данных
		/// из сервера - спринг комбинации и пр
		/// </summary>
		protected void historyDraw ()
		{
			// Slot i + 1 shows history entry i using the same ceil(n / 13) suit mapping, without
			// the 53/54 override; slots beyond the history are turned face down.
			for (int i = 0; i < ATTEMPTS; i++) {
				AnimatorGambleCard card = findSmallCard (i + 1);
				if (card == null) {
					continue;
				}
				if (m_history.Count > i) {
					float s = float.Parse (m_history [i]);
					int state = (int)Mathf.Ceil (s / 13);
					if (state > 4) {
						state = (int)Suit.Piki;
					}
					card.stateSet (state);
				} else {
					card.faceDownBlack();
				}
			}
		}//historyDraw
		
		/// <summary>
		/// Проверка на соответствие действия
		/// которые было прислано с сервера внутри 
		/// сообщения
		/// </summary>
		/// <returns><c>true</c>, if action was ised, <c>false</c> otherwise.</returns>
		/// <param name="action">Action.</param>
		protected bool isAction (string action)
		{
			// Exact string match against the last offered actions. m_actions has no null check, so
			// an offer or gambleReplace must have filled it first.
			for (int i = 0; i < m_actions.Length; i++) {
				if (m_actions [i] == action) {
					return true;
				}
			}
			return false;
		}//isAction
		
		public int gambleWin ()
		{
			return m_win;
		}//gambleWin
		
		public void onRed ()
		{
			// The chosen color is kept because a joker reply (53 or 54) is drawn from it; Bubi is
			// sent as the red choice.
			m_color = (int)Color.Red;
			LGData data = new LGData ("turn");
			data.attrAddInt ("place", 1);
			data.attrAddStr ("action", "deal");
			data.attrAddStr ("type", "color");
			data.attrAddStr ("suit", ((int)Suit.Bubi).ToString ());
			
			game.eventSend (game.eTurnSend, data, 0);
			buttonEnable (false);
			m_msg.text = string.Empty;
		}
		
		public void onBlack ()
		{
			m_color = (int)Color.Black;
			LGData data = new LGData ("turn");
			data.attrAddInt ("place", 1);
			data.attrAddStr ("action", "deal");
			data.attrAddStr ("type", "color");
			// Black is sent as Piki.
			data.attrAddStr ("suit", ((int)Suit.Piki).ToString ());
			buttonEnable (false);
			game.eventSend (game.eTurnSend, data, 0);
			m_msg.text = string.Empty;
		}
		
		public void onTake ()
		{
			LGData data = new LGData ("turn");
			data.attrAddInt ("place", 1);
			// Asks the server to end the gamble; its exit reply reaches gambleExit through
			// onBonusTurnMakeData.
			data.attrAddStr ("action", "exit");
			m_msg.text = string.Empty;
			buttonEnable (false);
			game.eventSend (game.eTurnSend, data, 0);
		}
		
		protected void suitSet ()
		{
			// Random.Range with ints excludes the upper bound, so the suit is 0 to 3: 0 and 1
			// count as black, 2 and 3 as red.
			m_suit = Random.Range (0, 4);
			if (m_suit < 2) {
				m_suitColor = (int)Color.Black;
			} else {
				m_suitColor = (int)Color.Red;
			}
			Debug.Log ("suit=" + m_suit);
		}//suitSet
		
		protected void continueGame ()
		{		
			// Called by Invoke after a winning reveal; buttons follow the last offered actions.
			m_bigCardAnimator.animFaceDown ();
			if (isAction ("deal")) {
				m_btnBlack.enable (true);
				m_btnRed.enable (true);
			}
			m_btnTake.enable (isAction ("exit"));
			m_msg.text = "Choose RED or BLACK or TAKE WIN";
		}//continueGame
		
		protected void buttonEnable (bool b)
		{
			m_btnRed.enable (b);
			m_btnBlack.enable (b);
			m_btnTake.enable (b);
		}//buttonEnable
		

		protected void gambleExit ()
		{
			// CancelInvoke drops any pending historyDraw, continueGame or exit timers on this
			// component before unsubscribing and handing control back to the game.
			CancelInvoke ();
			game.eventUnsign (game.eBonusTurnMakeData, onBonusTurnMakeData);
			game.eventUnsign (game.eBonusTurnOfferData, onBonusTurnOfferData);
			game.gambleExit ();
		}//gambleExit
		
		protected void onSelect ()
		{
			m_btnRed.enable (false);
			m_btnBlack.enable (false);
			m_btnTake.enable (false);
			m_bigCardAnimator.stateSet (m_suit);
			m_msg.text = string.Empty;
			// This path decides the round locally: a color match doubles the stake, so 50 becomes
			// 100 with 200 shown as possible, and a miss zeroes it and exits after 2 s.
			if (m_color == m_suitColor) {
				m_win *= 2;
				m_txtBet.text = game.points (m_win);
				m_txtWin.text = game.points (m_win * 2);
				Invoke ("prevCards", 1.5f);
				Invoke ("continueGame", 2.0f);
				float t = game.sounds ().playDoubleWin ();
				game.sounds ().continueDoubleLoop (t);
			} else {
				m_win = 0;
				m_txtWin.text = string.Empty;
				Invoke ("prevCards", 1.5f);
				Invoke ("gambleExit", 2.0f);
				game.sounds ().stopDoubleLoop ();
				game.sounds ().playDoubleLose ();
			} 
		}//onSelect

		protected void prevCards ()
		{
			// Shifts the small cards one slot along: slot 1 gets the new suit, each later slot
			// takes its neighbour's old state, and the last state is dropped. small_card1 must
			// exist, since it is used without a null check, and the loop stops at the first
			// missing index.
			AnimatorGambleCard card = findSmallCard (1);
			int state = card.state ();
			card.stateSet (m_suit);
			int index = 2;
			while (true) {
				card = findSmallCard (index);
				if (card == null) {
					break;
				}
				int t = card.state ();
				card.stateSet (state);
				state = t;
				index++;
			}
		}
		
	}
}
