/*
 * Drives the local player's interactive hand, where cards are laid out in a line by the base
 * class, split into two rows, and can be pressed, slid across, swiped or dragged onto drop
 * targets. Raw screen touches arrive through the Vector2 overloads, which feed a swipe recognizer
 * and forward each touch to the pressed card. The overloads taking an LGVActiveObject run a small
 * state machine held in m_interfaceState, m_currentCard and the saved start positions. Swipe
 * callbacks hand the pressed card to the owner's onSwipe with a direction code, and a finished
 * drag over a target calls the owner's onDrag. The hand must be built with handA, since it creates
 * the row lists, the target list and the recognizer that the other methods use without null
 * checks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Common.Card {
	public class LGVCardHandActive : LGVCardHandLine {
		public bool m_swiping;
		/// <summary>
		/// When true, and the owner reports no swipe for the pressed card, lifting the card makes
		/// it follow the finger and snap onto targets; when false, every lift is left to the
		/// recognizer as a swipe.
		/// </summary>
		public bool m_dragging;
		
		/// <summary>
		/// Receives every raw touch in the Vector2 overloads; it is created in handA and released
		/// in destroy.
		/// </summary>
		private LGVSvipeGestureRecognizer m_recognizer;
		
		/// <summary>
		/// Drop targets hit-tested while a lifted card is dragged; null entries are skipped, and
		/// the list is emptied whenever a touch ends or is cancelled.
		/// </summary>
		public List <LGVCard> m_availCards;
		
		/// <summary>
		/// Card under the finger, or null when idle; cleared by placeCards, by a swipe that moved
		/// the card to another collection, and at the end or cancel of a press.
		/// </summary>
		protected LGVCard m_currentCard;
		/// <summary>
		/// Card position and touch position at the moment of the press; while dragging, the card is
		/// placed at m_currentOld plus the touch's offset from m_targetOld.
		/// </summary>
		protected Vector2 m_currentOld;
		protected Vector2 m_targetOld;
		
		/// <summary>
		/// True while the dragged card is snapped onto a target; that target's m_index is kept in
		/// m_correctPlace and passed to onDrag on release.
		/// </summary>
		protected bool m_correct = false;
		protected int m_correctPlace;
		/// <summary>
		/// Set when a press starts; the card-level touchesMoved ignores input until it is set.
		/// </summary>
		protected bool m_currentIsSelected = false;
		/// <summary>
		/// Result of the owner's setAvailablePlacesForCard for the pressed card; when true, a lift
		/// starts a swipe instead of a drag.
		/// </summary>
		protected bool m_willSwipe;
		/// <summary>
		/// 0 idle, 1 pressed, 2 lifted more than a quarter of a card height above the press point.
		/// </summary>
		protected int m_interfaceState;
		
		/// <summary>
		/// Raised only while touchesMoved re-sends end and begin to a card, so the scale animations
		/// in the touch handlers are skipped for that round trip.
		/// </summary>
		protected bool m_scale = false;
		
		/// <summary>
		/// First HandMaxCardsInRow cards of the last layout, then the rest; used to find a card's
		/// neighbours and the ends of its row.
		/// </summary>
		protected List <LGVCard> m_row1;
		protected List <LGVCard> m_row2;
		
		public LGVCardHandActive () : base ( ) {
		}
		
		/// <summary>
		/// Builds the hand from the prefab and links it both ways with the model f. The defaults
		/// are next card to the right and above with no center offset; each known key in props
		/// overrides one field, values above zero mean true for the flags, and unknown keys are
		/// ignored. The hand is registered in the owner's active objects, and any cards the model
		/// already holds are laid out at once.
		/// </summary>
		public static LGVCardHandActive handA ( LGMCardHand f
			, LGVGame parent
			, LGVGamePlace place
			, string templateName
			, Dictionary <string, int> props = null
		){
			GameObject handObj = LGVCardSpriteStorage.current.HandActivePrefab.instantiate ( );
			
			handObj.transform.SetParent (parent.transform, false);
			
			LGVCardHandActive h = handObj.GetComponent < LGVCardHandActive > ( );
			h.m_owner = parent;
			h.m_player = place;
			RectTransform template = parent.find < RectTransform > ( templateName );
			// Moved under the named template after first being parented to the game; both calls
			// keep local values because worldPositionStays is false.
			handObj.transform.SetParent (template, false);
			h.m_cardTemplate = template.transform.FindChild ( "card" ).GetComponent < RectTransform > ( );
			h.m_cardPrefab = LGVCardSpriteStorage.current.CardPrefab;
			h.m_model = f;
			f.m_view = h;
			h.m_view = template.GetComponent < RectTransform > ( );
			
			h.m_nextCardInRowPosition = NEXT_CARD_RIGHT | NEXT_CARD_ABOVE;
			h.m_centerOffset = 0;
			
			if ( props != null ){
				foreach ( string name in props.Keys ){
					if ( name == "m_swiping" ){
						h.m_swiping = props [ name ] > 0;
					} else if ( name == "m_dragging" ){
						h.m_dragging = props [ name ] > 0;
					} else if ( name == "m_groupSuits" ){
						h.m_groupSuits = props [ name ] > 0;
					} else if ( name == "m_straight" ){
						h.m_straight = props [ name ] > 0;
					} else if ( name == "m_centerOffset" ){
						h.m_centerOffset = props [ name ];
					} else if ( name == "m_minOffset" ){
						h.m_minOffset = props [ name ];
					} else if ( name == "m_maxOffset" ){
						h.m_maxOffset = props [ name ];
					} else if ( name == "m_nextCardInRowPosition" ){
						h.m_nextCardInRowPosition = props [ name ];
					} else if ( name == "m_avatarTopmost" ){
						h.m_avatarTopmost = props [ name ] > 0;
					}
				}
			}
			
			// These lists must exist before restore and before any touch, since placeCards and the
			// touch handlers use them directly.
			h.m_row1 = new List <LGVCard> ( );
			h.m_row2 = new List <LGVCard> ( );
			h.m_availCards = new List <LGVCard> ( );
			
			h.m_owner.m_activeObjects.Add ( h );
			
			if ( f.cards().Count != 0 ) {
				h.restore ( );
			}
			
			h.m_recognizer = new LGVSvipeGestureRecognizer ( );
			h.m_recognizer.m_isRound = true;
			h.m_recognizer.m_owner = h.m_owner;
			h.m_recognizer.m_target = h;
			
			return h;
		}
		
		
		/// <summary>
		/// Splits the cards into rows for touch navigation, sets disclosed to false on every card,
		/// then lets the line layout position them. With 20 cards, indices 0 to 17 go to m_row1 and
		/// 18 and 19 go to m_row2. Any pressed card is dropped first, since its row position may
		/// change.
		/// </summary>
		public override List <LGVCard> placeCards ( List <LGVCard> pieceArray ) {
			if ( m_currentCard != null ){
				m_currentCard = null;
			}
			m_row1.Clear ( );
			m_row2.Clear ( );
			for ( int i = 0; i < pieceArray.Count; ++ i ){
				LGVCard c = pieceArray [ i ];
				c.disclosed = false;
				if ( i < LGVCardHandLine.HandMaxCardsInRow ){
					m_row1.Add ( c );
				} else {
					m_row2.Add ( c );
				}
			}
			
			return base.placeCards ( pieceArray );
		}
		
		/// <summary>
		/// Offers the pressed card to the owner with direction code 2 (down is 1, left 3, right 4).
		/// If the card's model now sits in another collection, the swipe was accepted and the hand
		/// lets go of it; otherwise the card view is restored. m_currentCard is read again after
		/// onSwipe, so a null set during that call ends the method.
		/// </summary>
		public override void swipeUp ( ) {
			if ( m_currentCard == null ){
				return;
			}
			LGMCardCollection before = m_currentCard.m_model.location ( );
			m_owner.onSwipe ( m_currentCard, 2 );
			if ( m_currentCard == null ){
				return;
			}
			if ( m_currentCard.m_model.location ( ) != before ){
				m_currentCard = null;
			} else {
				m_currentCard.restore ( );
			}
		}
		
		/// <summary>
		/// Same as swipeUp with direction code 1.
		/// </summary>
		public override void swipeDown ( ) {
			if ( m_currentCard == null ){
				return;
			}
			LGMCardCollection before = m_currentCard.m_model.location ( );
			m_owner.onSwipe ( m_currentCard, 1 );
			if ( m_currentCard == null ){
				return;
			}
			if ( m_currentCard.m_model.location ( ) != before ){
				m_currentCard = null;
			} else {
				m_currentCard.restore ( );
			}
		}
		
		/// <summary>
		/// Same as swipeUp with direction code 3.
		/// </summary>
		public override void swipeLeft ( ) {
			if ( m_currentCard == null ){
				return;
			}
			
			LGMCardCollection before = m_currentCard.m_model.location ( );
			m_owner.onSwipe ( m_currentCard, 3 );
			if ( m_currentCard == null ){
				return;
			}
			if ( m_currentCard.m_model.location ( ) != before ){
				m_currentCard = null;
			} else {
				m_currentCard.restore ( );
			}
		}
		
		/// <summary>
		/// Same as swipeUp with direction code 4.
		/// </summary>
		public override void swipeRight ( ) {
			if ( m_currentCard == null ){
				return;
			}
			LGMCardCollection before = m_currentCard.m_model.location ( );
			m_owner.onSwipe ( m_currentCard, 4 );
			if ( m_currentCard == null ){
				return;
			}
			if ( m_currentCard.m_model.location ( ) != before ){
				m_currentCard = null;
			} else {
				m_currentCard.restore ( );
			}
		}
		
		/// <summary>
		/// Starts a press on one of this hand's cards; cards not in m_cards are ignored. It enters
		/// state 1, has the owner prepare targets, saves touch and card positions as the drag
		/// origin, and enlarges the card to 1.46 by 1.47 over 0.35 s. When the owner reports no
		/// swipe for the card, the recognizer's current touch is ended at once with z set to -1.
		/// </summary>
		public override void touchesBegan ( LGVActiveObject obj, Vector2 coords ){
			LGVCard card = obj as LGVCard;
			if ( ! m_cards.Contains ( card ) ){
				return;
			}
			
			m_currentCard = card;
			
			m_interfaceState = 1;
			m_willSwipe = m_owner.setAvailablePlacesForCard ( m_currentCard.m_model.m_id );
			if ( ! m_willSwipe ){
				m_recognizer.touchesEnded ( new Vector3 ( coords.x, coords.y, -1 ) );
			}
			
			m_correct = false;
			m_targetOld = coords;
			m_currentIsSelected = true;
			// Skipped during the end-and-begin round trip in touchesMoved, so the card is not
			// enlarged again.
			if ( ! m_scale ){
				m_currentCard.scaleTo ( 1.46f, 1.47f, 0.35f, 0 );
			}
			m_currentOld = new Vector2 ( m_currentCard.x ( ), m_currentCard.y ( ) );
		}
		
		/// <summary>
		/// In state 1 this decides between lifting the card and sliding to a neighbour; in state 2
		/// it either leaves the gesture to the recognizer or drags the card and snaps it onto a hit
		/// target.
		/// </summary>
		public override void touchesMoved ( LGVActiveObject obj, Vector2 coords ){
			LGVCard movedCard = obj as LGVCard;
			
			if ( ! m_currentIsSelected ){
				return;
			}
			
			if ( m_interfaceState == 0 ){
				return;
			}
			
			if ( m_interfaceState == 1 ){
				// The horizontal slide threshold is the first row's card spacing, capped at half a
				// card width. Example: a view 800 wide with cards 100 wide and 10 cards gives (800
				// - 50) / 9 = 83, which is capped to 50. With fewer than two cards, any sideways
				// move counts.
				int cnt = m_row1.Count;
				int offset;
				int wdt = ( int ) m_view.rect.width;
				int step = ( int ) ( movedCard.GetComponent < RectTransform > ( ).rect.width / 2 );
				
				if ( cnt < 2 ){
					offset = 0;
				} else {
					offset = ( wdt - step ) / ( cnt - 1 );
					if ( offset > step ){
						offset = step;
					}
				}
				// A rise of more than a quarter card height lifts the card into state 2. Without
				// dragging, or when the owner reports a swipe, the recognizer is told a new swipe
				// began; otherwise the card starts following the finger.
				if ( coords.y - m_targetOld.y > movedCard.GetComponent < RectTransform > ( ).rect.height / 4 ){
					m_interfaceState = 2;
					if ( ! m_dragging || m_willSwipe ){
						m_recognizer.m_newSwipe = true;
					} else {
						m_currentCard.moveTo ( m_currentOld.x - ( m_targetOld.x - coords.x )
							, m_currentOld.y - ( m_targetOld.y - coords.y )
							);
					}
				} else if ( Mathf.Abs ( m_targetOld.x - coords.x ) > offset ){
					// Sliding outward keeps the card: for the last card of a row, a touch right of
					// its right edge returns here; for the first card, any touch left of its right
					// edge does.
					if ( ( m_row1.IndexOf ( m_currentCard ) == m_row1.Count - 1 && m_row1.Count > 0 ) || ( m_row2.IndexOf ( m_currentCard ) == m_row2.Count - 1 && m_row2.Count > 0 )){
						if ( m_currentCard.x ( ) + m_currentCard.GetComponent < RectTransform > ( ).rect.width / 2 < coords.x ){
							return;
						}
					}
					if ( m_row1.IndexOf ( m_currentCard ) == 0 || m_row2.IndexOf ( m_currentCard ) == 0 ){
						if ( m_currentCard.x ( ) + m_currentCard.GetComponent < RectTransform > ( ).rect.width / 2 > coords.x ){
							return;
						}
					}
					
					// Releasing the card here lets the Vector2 touchesMoved, which re-checks
					// m_currentCard after forwarding a move, press the neighbour toward the touch
					// if the card is now null.
					m_currentCard.touchesEnded ( coords );
				}			
			} else {
				//check if scale
				if ( coords.y - m_targetOld.y < 0 ){
					if ( Mathf.Abs ( m_targetOld.x - coords.x ) < movedCard.GetComponent < RectTransform > ( ).rect.width / 2 ){
						m_scale = true;
						movedCard.touchesEnded ( coords );
						movedCard.touchesBegan ( coords );
						m_scale = false;
					}
				}
				// In swipe mode the recognizer handles the gesture and the card is not moved here.
				if ( ! m_dragging || m_willSwipe ){
					return;
				}
				//find nearest available place
				for ( int i = 0; i < m_availCards.Count; ++ i ){
					LGVCard trg = m_availCards [ i ];
					if ( trg == null ){
						continue;
					}
					// The touch is shifted by half the owner's width and height so it can be
					// compared with bounds measured relative to the owner's transform.
					Vector2 correctedTouch = new Vector2 ( coords.x - ( m_owner.transform as RectTransform ).rect.width /2, coords.y - ( m_owner.transform as RectTransform ).rect.height /2 );
					Bounds b = RectTransformUtility.CalculateRelativeRectTransformBounds ( m_owner.transform, trg.transform );
					// A hit means the touch lies within half the target's width and half its
					// height of the target's center.
					if ( Mathf.Abs ( correctedTouch.x - b.center.x ) < trg.GetComponent < RectTransform > ( ).rect.width * 0.5f ){
						if ( Mathf.Abs ( correctedTouch.y - b.center.y ) < trg.GetComponent < RectTransform > ( ).rect.height * 0.5f ){
							m_correctPlace = trg.m_index;
							//move and rotate card
							if ( ! m_correct ){
								m_currentCard.rotateTo ( trg.rotation ( ), 0.35f, 0 );
								m_currentCard.scaleTo ( m_cardTemplate.rect.width / m_currentCard.GetComponent < RectTransform > ( ).rect.width, m_cardTemplate.rect.height / m_currentCard.GetComponent < RectTransform > ( ).rect.height, 0.35f, 0 );
								Bounds b1 = RectTransformUtility.CalculateRelativeRectTransformBounds ( this.transform, trg.transform );
								m_currentCard.moveTo ( b1.center.x, b1.center.y, 0.35f, 0 );
							}
							m_correct = true;
							
							return;
						}
					}
				}
				//move and rotate card
				if ( m_correct ){
					m_currentCard.rotateTo ( 0, 0.35f, 0 );
					m_currentCard.scaleTo ( 1.46f, 1.47f );
				}
				m_correct = false;
				m_currentCard.moveTo ( m_currentOld.x - ( m_targetOld.x - coords.x )
					, m_currentOld.y - ( m_targetOld.y - coords.y )
				);
			}
		}

		/// <summary>
		/// Finishes a press. Without dragging, or with no press in progress, the card and the field
		/// are restored; with no press, the card is also forgotten and the method stops. A card not
		/// snapped onto a target shrinks to template size and returns to its press position over
		/// 0.5 s. A snapped drag is reported through onDrag with the target index, any other ending
		/// reorders the cards with arrange, and all press state is reset.
		/// </summary>
		public override void touchesEnded ( LGVActiveObject obj, Vector2 coords ){
			m_availCards.Clear ( );
			if ( ! m_dragging || ! m_currentIsSelected ){
				if ( m_currentCard != null ){
					m_currentCard.restore ( );
					m_owner.restoreField ( );
				}
				if ( ! m_currentIsSelected ){
					m_currentCard = null;
					return;
				}
			}
			
			if ( ! m_scale ){
				if ( ! m_correct ){
					m_currentCard.scaleTo ( m_cardTemplate.rect.width / m_currentCard.GetComponent < RectTransform > ( ).rect.width, m_cardTemplate.rect.height / m_currentCard.GetComponent < RectTransform > ( ).rect.height, 0.5f, 0 );
					m_currentCard.moveTo ( m_currentOld.x, m_currentOld.y, 0.5f, 0 );
				}
			}
			if ( m_correct && m_dragging ){
				m_owner.restoreField ( );
				m_owner.onDrag ( m_currentCard, m_correctPlace, null );				
			} else {
				arrange ( );
				m_owner.restoreField ( );
			}
			m_currentIsSelected = false;
			m_currentCard = null;
			m_interfaceState = 0;
		}
		
		/// <summary>
		/// Like touchesEnded, but it reports nothing to the owner and does not move the card back;
		/// it only shrinks an unsnapped card and resets the press state.
		/// </summary>
		public override void touchesCancelled ( LGVActiveObject obj, Vector2 coords ){
			m_availCards.Clear ( );
			if ( ! m_scale ){
				if ( ! m_correct && m_currentCard != null ){
					m_currentCard.scaleTo ( m_cardTemplate.rect.width / m_currentCard.GetComponent < RectTransform > ( ).rect.width, m_cardTemplate.rect.height / m_currentCard.GetComponent < RectTransform > ( ).rect.height, 0.5f, 0 );
				}
			}
			m_interfaceState = 0;
			m_currentIsSelected = false;
			m_currentCard = null;
		}

		/// <summary>
		/// Every raw touch goes to the recognizer first. A new press starts only when no card is
		/// pressed, the owner allows touches, and the hit card belongs to this hand.
		/// </summary>
		public override void touchesBegan ( Vector2 touch ){
			Vector3 touch3 = new Vector3 ( touch.x, touch.y, 0 );
			m_recognizer.touchesBegan ( touch3 );
			if ( m_currentCard != null ){
				return;
			}
			if ( ! m_owner.isTouchesAvailable ( ) ){
				return;
			}
			logMsg ( "LGVCardHandActive Touches began" + touch );
			LGVCard target = m_owner.hitTest ( touch ) as LGVCard;
			if ( target != null && m_cards.Contains ( target ) ){
				target.touchesBegan ( touch );
			}
		}
		
		/// <summary>
		/// Before forwarding the move to the pressed card, this computes its neighbour toward the
		/// touch. It takes the card's index in m_row1, or in m_row2 when absent, minus one if the
		/// card lies right of the touch, else plus one. Example: a card at m_row1 index 4 with the
		/// touch to its right gives index 5 in row 1.
		/// </summary>
		public override void touchesMoved ( Vector2 touch ){
			Vector3 touch3 = new Vector3 ( touch.x, touch.y, 0 );
			m_recognizer.touchesMoved ( touch3 );
			int currentMid = -1;
			int midRow = 1;
			if ( m_currentCard != null ){
				currentMid = m_row1.IndexOf ( m_currentCard );
				if ( currentMid < 0 ){
					midRow = 2;
					currentMid = m_row2.IndexOf ( m_currentCard );
				}
				if ( m_currentCard.x ( ) > touch3.x ){
					currentMid --;
				} else {
					currentMid ++;
				}
				m_currentCard.touchesMoved ( touch );
			}
			// Checked after forwarding, so a card released during the move hands over to that
			// neighbour, which is pressed if it exists and the touch is within two card widths of
			// it. With no card pressed at the start, currentMid stays -1 and nothing is pressed.
			if ( m_currentCard == null ){
				LGVCard card = null;
				if ( midRow == 1){
					if ( currentMid > -1 && currentMid < m_row1.Count ){
						card = m_row1 [ currentMid ];
					}
				} else {
					if ( currentMid > -1 && currentMid < m_row2.Count ){
						card = m_row2 [ currentMid ];
					}
				}
				if ( card != null ){
					if ( Mathf.Abs ( card.x ( ) - touch3.x ) < card.GetComponent < RectTransform > ( ).rect.width * 2 ){
						logMsg ( "New card in sequence began" );
						card.touchesBegan ( touch );
					}
				}
			}
		}
		
		public override void touchesEnded ( Vector2 touch ){
			Vector3 touch3 = new Vector3 ( touch.x, touch.y, 0 );
			m_recognizer.touchesEnded ( touch3 );
			if ( m_currentCard != null ){
				m_currentCard.touchesEnded ( touch );
			}
		}
		
		/// <summary>
		/// Cancellation is treated as a normal release for both the recognizer and the card.
		/// </summary>
		public override void touchesCancelled ( Vector2 touch ){
			Vector3 touch3 = new Vector3 ( touch.x, touch.y, 0 );
			m_recognizer.touchesEnded ( touch3 );
			if ( m_currentCard != null ){
				m_currentCard.touchesEnded ( touch );
			}
		}
		
		/// <summary>
		/// Undoes the registration made in handA before the base teardown.
		/// </summary>
		public override void destroy () {
			m_owner.m_activeObjects.Remove ( this );
			m_recognizer = null;
			base.destroy ();
		}
		
		/// <summary>
		/// Brings every card to the front in m_cards order, so the last card ends topmost and the
		/// hand's stacking is rebuilt; entries that are not LGVCard are skipped.
		/// </summary>
		public void arrange ( ){
			for ( int i = 0; i < m_cards.Count; ++ i ){
				LGVCard card = m_cards [ i ] as LGVCard;
				if ( card != null ){
					m_owner.bringSubviewToFront ( card );
				}
			}
		}
	}
}
