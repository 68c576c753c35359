/*
 * Lays out a hand as overlapping cards in rows of at most HandMaxCardsInRow across the view width,
 * with optional suit gaps, centering, a spacing cap, a direction flag and a slight random tilt.
 * The factory sets these fields from a props dictionary before the first layout, and placeCards
 * reads them on every call.
 */
using UnityEngine;
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Common.Card {
	public class LGVCardHandLine : LGVCardHand {
		
		/// <summary>
		/// Row length limit; cards beyond it start another row below.
		/// </summary>
		public static int HandMaxCardsInRow = 18;
		
		public bool m_straight;
		public bool m_groupSuits;
		
		public int m_centerOffset;
		public int m_maxOffset;
		public int m_minOffset;
		
		/// <summary>
		/// Bit flags combined in m_nextCardInRowPosition. LEFT runs the row from the right side
		/// leftward, and UNDER makes earlier cards overlap later ones.
		/// </summary>
		public static int NEXT_CARD_LEFT = 1;
		public static int NEXT_CARD_RIGHT = 2;
		public static int NEXT_CARD_ABOVE = 4;
		public static int NEXT_CARD_UNDER = 8;
		public int m_nextCardInRowPosition;
		
		public bool m_avatarTopmost;
		
		public LGVCardHandLine () : base ( ) {
		}
		
		/// <summary>
		/// Builds the hand, scales it to the named template's size and moves it to the template's
		/// position. Defaults and props handling match LGVCardHandActive.handA without the touch
		/// keys, and m_active is set to false after the first layout.
		/// </summary>
		public static LGVCardHandLine hand ( LGMCardHand f, LGVGame parent, LGVGamePlace place, string templateName, Dictionary <string, int> props ){
			GameObject handObj = LGVCardSpriteStorage.current.HandLinePrefab.instantiate ( );
			
			handObj.transform.SetParent (parent.transform, false);
			
			LGVCardHandLine h = handObj.GetComponent < LGVCardHandLine > ( );
			h.m_owner = parent;
			h.m_player = place;
			RectTransform template = parent.find < RectTransform > ( templateName );
			h.scaleTo ( template.rect.width / h.GetComponent < RectTransform > ( ).rect.width, template.rect.height / h.GetComponent < RectTransform > ( ).rect.height );
			h.transform.localPosition = template.transform.localPosition;
			h.m_cardTemplate = template.transform.FindChild ( "card" ).GetComponent < RectTransform > ( );
			h.m_cardPrefab = LGVCardSpriteStorage.current.CardPrefab;
			h.m_model = f;
			f.m_view = h;
			h.m_view = template.GetComponent < RectTransform > ( );
			
			h.m_nextCardInRowPosition = NEXT_CARD_RIGHT | NEXT_CARD_ABOVE;
			h.m_centerOffset = 0;
			
			if ( props != null ){
				foreach ( string name in props.Keys ){
					if ( name == "m_groupSuits" ){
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
			
			if ( f.cards().Count != 0 ) {
				h.restore ( );
			}
			h.m_active = false;
			
			return h; 
		}
		
		// arrange cards to your place
		public override List <LGVCard> placeCards ( List <LGVCard> pieceArray ){
			
			int count = pieceArray.Count;
			if ( count < 1 ){
				logMsg ( "no cards" );
				return pieceArray;
			}
			
			// With more than one row, the first row's cards are raised above the later rows.
			if ( count > HandMaxCardsInRow ){
				for ( int i = 0; i < HandMaxCardsInRow; ++ i ){
					LGVCard c = pieceArray [ i ];
					m_owner.bringSubviewToFront ( c );
				}
			}
			// Raising the cards from last to first leaves the first card topmost.
			if ( ( m_nextCardInRowPosition & NEXT_CARD_UNDER ) > 0 ){
				for ( int i = count - 1; i > -1; i -- ){
					LGVCard c = pieceArray [ i ];
					m_owner.bringSubviewToFront ( c );
				}
			}
			int offset_x, offset_y;
			int iter;
			int step;
			int vPacking;
			
			// mm is the template's short side and ma its long side, so cards are always laid out
			// upright as mm by ma.
			int ma = ( int ) Mathf.Max (  m_cardTemplate.rect.width, m_cardTemplate.rect.height );
			int mm = ( int ) Mathf.Min (  m_cardTemplate.rect.width, m_cardTemplate.rect.height );
			int hh = mm;
			int ww = ma;

			int width = ( int ) m_view.rect.width;
			// The start x puts half the spare width left of zero, e.g. -270 for a view 600 wide
			// and cards 60 wide; the LEFT flag moves it to +270, and the step is reversed later.
			offset_x = ( hh - width ) / 2;
			if ( ( m_nextCardInRowPosition & NEXT_CARD_LEFT ) > 0 ){
				offset_x += width - hh;
			}

			offset_y = 0;
			// Row spacing is a third of the long side plus 5, e.g. 35 for a card 90 tall.
			vPacking = ww / 3 + 5;
			
			int iterCount = count;
			if ( iterCount > HandMaxCardsInRow ){
				iter = HandMaxCardsInRow;
			} else {
				iter = iterCount;
			}
			if ( iter < 2 ){
				step = 0;
			} else { 
				// With suit grouping, each suit present beyond the first adds one step of gap, so
				// 10 cards in 3 suits share (width - hh) over 9 + 2 = 11 steps. Suits are counted
				// over all cards, not only the first row.
				if ( m_groupSuits ){
					bool hasSpade = false;
					bool hasHeart = false;
					bool hasClub = false;
					bool hasDiamond = false;
					int addon = 0;
					foreach ( LGVCard c1 in pieceArray ){
						if ( c1.m_model.m_suit == LGCardSuit.LGCardSuitClubs ){
							hasClub = true;
						}
						if ( c1.m_model.m_suit == LGCardSuit.LGCardSuitSpades ){
							hasSpade = true;
						}
						if ( c1.m_model.m_suit == LGCardSuit.LGCardSuitHearts ){
							hasHeart = true;
						}
						if ( c1.m_model.m_suit == LGCardSuit.LGCardSuitDiamonds ){
							hasDiamond = true;
						}
					}
					if ( hasSpade ){ 
						addon ++;
					}
					if ( hasHeart ){ 
						addon ++;
					}
					if ( hasDiamond ){ 
						addon ++;
					}
					if ( hasClub ){ 
						addon ++;
					}
					step = (int) (((width - hh ) / (double) ( iter - 2 + addon )));
				} else {
					// Example: a view 600 wide with cards 60 wide and 10 cards gives 540 / 9 = 60.
					step = (int) (((width - hh ) / (double) ( iter - 1 )));
				}
				// The step is capped at m_maxOffset percent of the card width when that is set (50
				// with cards 60 wide gives 30), otherwise at the card width plus 3.
				int maxStep;
				if ( m_maxOffset > 0 ){
					maxStep = (int) ( hh * m_maxOffset / (double) 100);
				} else {
					maxStep = hh + 3;
				}
				if ( step > maxStep ){
					step = maxStep;
				}
			}
			int cnt0 = count;
			int cnt1 = 0;
			int bigP = 0;
			int off = 0;
			if ( ( m_nextCardInRowPosition & NEXT_CARD_LEFT ) > 0 ){
				step *= -1;
			}
			while ( cnt0 > 0 ){
				bigP = 0;
				// A positive m_centerOffset centers the row's span on that distance from the start
				// x, clamped so the row never starts before it: center 270, step 30, 10 cards and
				// width 60 give 270 - (270 + 60) / 2 = 105.
				if ( m_centerOffset > 0 ){
					bigP = m_centerOffset - ( step*(Mathf.Min(iter,cnt0)-1) + mm)/2;
					if ( bigP < 0 ){
						bigP = 0;
					}
				}
				for ( int i = 0; i < iter; ++ i, cnt0 --, bigP += step ) {
					LGVCard card = pieceArray[cnt1];

					// A suit change adds one extra step, also across a row break.
					if ( m_groupSuits && cnt1 > 0 ){
						LGVCard card0 = pieceArray[cnt1-1];
						if ( card.m_model.m_suit != card0.m_model.m_suit ){
							bigP += step;
						}
					}
					cnt1++;
					
					// Frozen cards keep their slot but are left untouched.
					if ( card.freezed ){
						continue;
					}
					
					RectTransform cardRect = card.find < RectTransform > ( );
					// A card already at its slot is only marked placed, so its animation is not
					// restarted.
					if ( card.transform.localPosition.x == offset_x + bigP && card.transform.localPosition.y == offset_y  + off ){
						card.placed = true;
						continue;
					}
					
					if ( m_straight ){
						card.rotateTo ( 0, card.m_animationDuration, 0 );
						card.scaleTo ( mm / cardRect.rect.width, ma / cardRect.rect.height, m_immediate ? 0 :  card.m_animationDuration, 0 );
						card.moveTo ( ( offset_x + bigP ), offset_y  + off, m_immediate ? 0 : card.m_animationDuration, 0 );
						card.alphaTo ( 1, m_immediate ? 0 : card.m_animationDuration, 0 );
					} else {
						float dt = LGCommon.getRnd ( 0, 5 );
						card.rotateTo ( dt, card.m_animationDuration, 0 );
						card.scaleTo ( mm / cardRect.rect.width, ma / cardRect.rect.height, m_immediate ? 0 : card.m_animationDuration, 0 );
						card.moveTo ( ( offset_x + bigP ), offset_y  + off, m_immediate ? 0 : card.m_animationDuration, 0 );
						card.alphaTo ( 1, m_immediate ? 0 : card.m_animationDuration, 0 );
						m_owner.bringSubviewToFront ( card );
					}
					card.placed = true;
				}
				// The next row sits vPacking lower and holds at most the remaining cards.
				off -= vPacking;
				if ( iter > cnt0 ){
					iter = cnt0;
				}
			}
			if ( m_avatarTopmost ){
				m_owner.bringSubviewToFront ( m_player );
			}
			
			return pieceArray;
		}
	}
}
