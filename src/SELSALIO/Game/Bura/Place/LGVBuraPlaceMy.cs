/*
 * Drives the local player's own seat at the table. Start builds a draggable, swipeable hand and a
 * trick pile from the LGMBuraPlace model, hides the action buttons and sets both scores.
 * updateBura and updateBura2 read the LGVBura game view to decide which cards are playable and
 * which of the red and green buttons to show, with captions such as all, max, bura or turn.
 * Recovery restores the hand and reruns updateBura, and game and round ends refresh the round
 * score.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Game;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Bura.Place {
	public interface ILGVBuraPlaceMy : ILGVGamePlaceMy { }
	public class LGVBuraPlaceMy : LGVGamePlaceMy, ILGVBuraPlaceMy {
		// ui components
		public LGVCardHandActive m_hand;
		// member states
		public LGMBuraPlace m_bura;
		public LGVCardTrick m_trick;
		//
		protected override void onCreate()
		{
			base.onCreate();
		}

		void Start()
		{
			m_bura = m_model as LGMBuraPlace;
			// data init
			m_hand = LGVCardHandActive.handA(m_bura.m_hand, m_game as LGVGame, this, "Player 0 Field", null);
			m_hand.m_swiping = true;
			m_hand.m_dragging = true;
			m_trick = LGVCardTrick.trick(m_bura.m_trick, m_game as LGVGame, this, "Trash");
			// The empty button gets the exit caption, and the four coloured buttons stay hidden
			// until updateBura shows the ones that apply.
			buttonTitleEmpty(localizable("game.game_exit"));
			m_buttonWhite.gameObject.SetActive(false);
			m_buttonRed.gameObject.SetActive(false);
			m_buttonYellow.gameObject.SetActive(false);
			m_buttonGreen.gameObject.SetActive(false);
			updateBura();
			setScoreGame(m_bura.m_scoreGame);
			setScoreRound(m_bura.m_scoreRound);
		}
		//=================================================================
		// overrided methods
		protected sealed override void onEnterAsCreator() {
		}
		
		protected sealed override void onLeaveAsCreator() {
		}
		
		protected sealed override void onEnterAsWaiter() {
		}
		
		protected sealed override void onLeaveAsWaiter() {
			onDestroy();
		}
		
		protected sealed override void onEnterAsPlayer() {
		}
		
		protected sealed override void onLeaveAsPlayer() {
			onDestroy();
		}
		
		protected sealed override void onEnterAsWatcher() {
		}
		
		protected sealed override void onLeaveAsWatcher() {
			onDestroy();
		}
		
		protected sealed override void onDestroy()
		{
		} 
	
		protected sealed override void onLoadRecoverData(LGData data, bool immediate)
		{
			if (m_hand != null) {
				// Restores the hand with the immediate flag set for this call only, then
				// recomputes playable cards and buttons for the recovered state.
				m_hand.m_immediate = immediate;
				m_hand.restore();
				m_hand.m_immediate = false;
			}
			updateBura();
		}
		//=================================================================
		// updating ui-data and enabling control
		public void updateBura()
		{
			// control
			if(m_model.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMiss || !m_bura.m_game.isGameRun()) {
				// A seat in the miss state, or a game that is not running, gets only the back
				// button, and the rest of the update is skipped.
				m_buttonBack.gameObject.SetActive(true);
				return;
			}
			LGVBura vbura = m_bura.m_game.m_view as LGVBura;
			// my cards
			if (m_hand != null)
			{
				foreach (LGVCard card in m_hand.cards())
				{
					// Cards are playable only when next() names this seat; a card is highlighted
					// when its negated id is in m_comboCards, so card 7 matches an entry of -7.
					card.m_active = vbura.m_bura.next() == m_bura.m_id;
					int j = card.m_model.m_id;
					if(vbura.m_comboCards != null && vbura.m_comboCards.Count > 0 && vbura.m_comboCards.Contains(-j)){
					   card.highlighted = true;
					} else {
						card.highlighted = false;
					}
				}
			}
			//
			m_buttonRed.gameObject.SetActive(false);
			m_buttonGreen.gameObject.SetActive(false);
			// Red 'all' takes precedence when it is this seat's turn and m_availCards holds
			// exactly one entry; the green buttons are considered only when current() is also this
			// seat.
			if (vbura.m_bura.next() == m_bura.m_id && vbura.m_availCards.Count == 1){
				m_buttonRed.gameObject.SetActive(true);
				buttonTitleRed(localizable("bura_game_all", "all"));				
			}else if(vbura.m_bura.current() == m_bura.m_id) {
				// Green 'bura' needs m_winByBura equal to 2, no non-gap card on the field and this
				// seat next; otherwise green 'max' needs m_maxCards to be set and no combo cards.
				if(vbura.m_bura.m_winByBura == 2 && vbura.m_bura.m_field.cardCountNoGap() == 0 && vbura.m_bura.next() == m_bura.m_id){
					m_buttonGreen.gameObject.SetActive(true);		
					buttonTitleGreen(localizable("bura", "bura"));				
				}else if (vbura.m_bura.next() == m_bura.m_id && vbura.m_maxCards != null && vbura.m_comboCards.Count == 0){
					m_buttonGreen.gameObject.SetActive(true);		
					buttonTitleGreen(localizable("bura_game_max", "max"));				
				}				
			}
		}

		public void updateBura2()
		{
			LGVBura vbura = m_bura.m_game.m_view as LGVBura;				
			// When a strong option is available, checkAuto decides between sending the move at
			// once and offering a green 'turn' button.
			if (vbura.checkStrongAvail()){
					if (vbura.checkAuto()){
						// Joins m_cards into a comma-separated list for turn, so cards 3, 17 and
						// 22 become "3,17,22"; the buttons are hidden once the move is sent.
						string cards = vbura.m_cards[0].ToString();
						for (int i = 1; i < vbura.m_cards.Count; i++){
							cards += "," + vbura.m_cards[i].ToString();
						}
						vbura.m_bura.turn(cards);
						m_buttonRed.gameObject.SetActive(false);
						m_buttonGreen.gameObject.SetActive(false);
					}else{
						m_buttonRed.gameObject.SetActive(false);
						m_buttonGreen.gameObject.SetActive(true);		
						buttonTitleGreen(localizable("bura_game_turn", "turn"));				
					}
			}else{
				// Without a strong option, this bura check uses the field's cardCount() rather
				// than the cardCountNoGap() used by updateBura.
				if (vbura.m_bura.m_winByBura == 2 && vbura.m_bura.m_field.cardCount() == 0 && vbura.m_bura.next() == m_bura.m_id){
					m_buttonRed.gameObject.SetActive(false);
					m_buttonGreen.gameObject.SetActive(true);		
					buttonTitleGreen(localizable("bura", "bura"));				
				}else{
					m_buttonRed.gameObject.SetActive(false);
					m_buttonGreen.gameObject.SetActive(false);
					if (vbura.m_bura.next() == m_bura.m_id && vbura.m_availCards.Count == 1){
						m_buttonRed.gameObject.SetActive(true);
						buttonTitleRed(localizable("bura_game_all", "all"));				
					}else if(vbura.m_bura.current() == m_bura.m_id && vbura.m_bura.m_winByBura == 2 && vbura.m_bura.m_field.cardCount() == 0 && vbura.m_bura.next() == m_bura.m_id){
						m_buttonGreen.gameObject.SetActive(true);		
						buttonTitleGreen(localizable("bura", "bura"));				
					}				
				}
			}
		}

		public void blockButton()
		{
			// Unlike updateBura's early exit, this also hides the back button.
			m_buttonRed.gameObject.SetActive(false);
			m_buttonGreen.gameObject.SetActive(false);
			m_buttonBack.gameObject.SetActive(false);
		}
		//=================================================================
		// updating ui for player won
		protected sealed override void onGameEnd()
		{
			m_hand.clean();
			m_trick.clean();
			// score
			setScoreRound(m_bura.m_scoreRound);
		}
		// updating ui at round end
		protected sealed override void onRoundEnd()
		{
			// score
			setScoreRound(m_bura.m_scoreRound);
		}
		//=================================================================
		
		public override void setScoreRound(int score)
		{
			base.setScoreRound(score);
		}
	}
}
