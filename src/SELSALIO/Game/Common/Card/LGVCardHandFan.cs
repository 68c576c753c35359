/*
 * Lays out a hand as a small fan around a seat's avatar. Each card gets a rotation made from a
 * base angle chosen by the seat's alignment code plus a per-card spread, and is moved a few units
 * out from the hand origin along that angle.
 */
using UnityEngine;
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Common.Card {
	public class LGVCardHandFan : LGVCardHand {
		public LGVCardHandFan () : base ( ) {
		}
		
		/// <summary>
		/// Builds the fan under the seat at the position of the seat's "View - avatar" child, takes
		/// its card template from the template named after the seat's GameObject, and lays out any
		/// cards the model already holds.
		/// </summary>
		public static LGVCardHandFan hand ( LGMCardHand f, LGVGame parent, LGVGamePlace place ){
			GameObject handObj = LGVCardSpriteStorage.current.HandFanPrefab.instantiate ( );
			
			handObj.transform.SetParent (place.transform, false);
			
			LGVCardHandFan h = handObj.GetComponent < LGVCardHandFan > ( );
			h.m_owner = parent;
			h.m_player = place;
			LGVTemplate template = parent.find < LGVTemplate > ( place.gameObject.name );
			
			h.transform.localPosition = place.find < RectTransform > ( "View - avatar" ).transform.localPosition;
			
			h.m_cardTemplate = template.transform.FindChild ( "card" ).GetComponent < RectTransform > ( );
			h.m_cardPrefab = LGVCardSpriteStorage.current.CardPrefab;
			h.m_model = f;
			f.m_view = h;
			h.m_view = h.m_player.GetComponent < RectTransform > ( );
			
			if ( f.cards().Count != 0 ) {
				h.restore ( );
			}
			return h; 
		}

		// arrange cards to your place
		public override List <LGVCard> placeCards ( List <LGVCard> pieceArray ){
			
			int count = pieceArray.Count;
			if ( count < 1 ){
				logMsg ( "no cards" );
				return pieceArray;
			}

			int offset_x;
			int wdt, hgt;

			// wdt holds the template height and hgt its width; a card counts as placed when it
			// already sits at the hand position with the template height, and only unplaced cards
			// are rescaled.
			wdt = ( int ) m_cardTemplate.rect.height;
			hgt = ( int ) m_cardTemplate.rect.width;

			offset_x = ( int ) x ( );
			int offset_y = ( int ) y ( );

			int cnt0 = count;
			int index = 0;
			for ( ; cnt0 > 0; cnt0 -- ){
				LGVCard card = pieceArray [ index ];
				index ++;

				RectTransform cardRect = card.find < RectTransform > ( );
				card.placed = card.x ( ) == offset_x && card.y ( ) == offset_y && cardRect.rect.height == wdt;
				if ( ! card.placed ){
					card.scaleTo ( hgt / cardRect.rect.width, wdt / cardRect.rect.height, card.m_animationDuration, 0 );
				}
				// Base angle from m_align; any code not listed keeps 31 degrees.
				int rot = 31;
				if ( ( m_player as LGVGamePlace ).m_align == "UC" ){
					rot = 180; 
				}
				if ( ( m_player as LGVGamePlace ).m_align == "UR" ){
					rot = 155; 
				}
				if ( ( m_player as LGVGamePlace ).m_align == "UL" ){
					rot = 205; 
				}
				if ( ( m_player as LGVGamePlace ).m_align == "DL" ){
					rot = -25; 
				}
				if ( ( m_player as LGVGamePlace ).m_align == "DC" ){
					rot = 0; 
				}
				if ( ( m_player as LGVGamePlace ).m_align == "DR" ){
					rot = -25; 
				}
				
				// The spread per card is 15 degrees for up to 5 cards, else 180 / (2.2 * count).
				// cnt0 runs from count down to 1 and count/2 is integer division, so 4 cards at
				// base 0 get 30, 15, 0 and -15 degrees.
				float alpha = count > 5 ? 180 / ( 2.2f * count ) : 15;
				float dtt = ( ( cnt0 - count/2 ) * ( alpha ) + rot );
				int mul = LGVRoot.current.isPhone ( ) ? 1 : 2;
				card.rotateTo ( ( dtt ), m_immediate ? 0 : card.m_animationDuration, 0 );
				offset_x = 0;
				offset_y = 0;
				// Each card moves 10 units (20 when not on a phone) from the hand origin in the
				// direction of its angle, which spreads the cards into a fan.
				card.moveTo ( ( offset_x-10*mul*Mathf.Sin(dtt*Mathf.PI/180) ), ( offset_y+10*mul*Mathf.Cos(dtt*Mathf.PI/180) ), m_immediate ? 0 : card.m_animationDuration, 0 );
			}
			// The seat is raised above the cards afterwards.
			m_owner.bringSubviewToFront ( m_player );
			
			return pieceArray;
		}
		
	}
}
