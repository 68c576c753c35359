/*
 * Runs a discard pile view. trash builds it from TrashPrefab in LGVCardSpriteStorage.current,
 * hangs it under a named template and links model and view both ways. placeCard animates a card at
 * once when no delay is set; otherwise it schedules a uniquely named event that later calls
 * Animate2 with the card as its data. Either path fades the card out, optionally moving and
 * scaling it onto the template's "card" child. The fade's end calls onDestroyCard, which detaches
 * the card and breaks its model link.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using NetSizeT = System.UInt32;

using UnityEngine.UI;

namespace SELSALIO.Game.Common.Card
{
	public class LGVCardTrash : LGVCardCollection, ILGVCardTrash {

		private float m_delay				= 0;
		/// <summary>
		/// Shared by every trash view and pre-incremented, so each delayed placement gets its own
		/// event name, starting at "placeCardTrash_1".
		/// </summary>
		private static int g_trashCtr = 0;
		public bool m_dissolve				= false;
		public static LGVCardTrash trash( LGMCardTrash d, LGVGame parent, string templateName, bool dissolve ) {

			GameObject cgo = LGVCardSpriteStorage.current.TrashPrefab.instantiate ();
			LGVCardTrash c = cgo.GetComponent<LGVCardTrash> ();

			c.m_owner = parent;

			RectTransform t			= parent.find<RectTransform>( templateName );
			
			cgo.transform.SetParent( t,false );
			// The template must have a child named "card"; FindChild returns null otherwise and
			// GetComponent then throws.
			c.m_cardTemplate			= t.transform.FindChild( "card" ).GetComponent<RectTransform>();



			c.m_model				= d;
			d.m_view				= c;
			c.m_dissolve		= dissolve;
			c.setImage();
			
			return c;
		}
		
		public override void onStart() {
			m_name					= "trash";
			setImage();
		}
		
		protected void setImage() {
			if ( m_model == null )
				return;
		}
		
		public override void setDelay( float delay ) {
			m_delay			= delay;
		}

		public override void placeCard( ILGVCard icard, int pos ) {
			
			LGVCard card				= icard as LGVCard;
			
			if ( m_delay == 0 ) {
				
				// SetParent keeps the world position by default, so the card starts its animation
				// from where it was on screen.
				card.transform.SetParent( transform );

				if( m_dissolve )
				{
					card.highlighted		= false;
					card.onAlphaEnd			= onDestroyCard;
					card.alphaTo			( 0, card.m_animationDuration, 0.0f );
				}
				else
				{
					card.highlighted		= false;
					card.onAlphaEnd			= onDestroyCard;
					// This path targets the template's local position, the same as Animate2, so
					// both paths land cards in the same place.
					card.moveTo				( m_cardTemplate.transform.localPosition.x, m_cardTemplate.transform.localPosition.y, card.m_animationDuration, 0.0f );
					// Scale is a template-to-card size ratio, e.g. a 100-wide template and a
					// 200-wide card give 0.5.
					card.scaleTo			( m_cardTemplate.rect.width / card.GetComponent<RectTransform>().rect.width, m_cardTemplate.rect.height / card.GetComponent<RectTransform>().rect.height, card.m_animationDuration, 0.0f );
					card.alphaTo			( 0, card.m_animationDuration, 0.0f );
				}
			} else {
				string name					= "placeCardTrash_" + ( ++g_trashCtr );
				eventSign					( name, Animate2 );
				// The delay is cast to long, dropping any fraction (250.7 becomes 250).
				eventSchedule				( name, 1, 0, (long)m_delay, card );
			}
		}
		
		public void Animate2( LGEvent e ) {
			// Unsigned first so this one-shot handler does not stay registered under a name that
			// is never reused.
			eventUnsign					( e.m_name, Animate2 );
			
			LGVCard card				= e.m_data as LGVCard;
			
			card.highlighted		= false;
			card.onAlphaEnd			= onDestroyCard;

			if( m_dissolve )
			{
				card.alphaTo			( 0, card.m_animationDuration, 0.0f );
			}
			else
			{
				card.transform.SetParent( transform );
				card.moveTo				( m_cardTemplate.transform.localPosition.x, m_cardTemplate.transform.localPosition.y, card.m_animationDuration, 0.0f );
				card.scaleTo			( m_cardTemplate.rect.width / card.GetComponent<RectTransform>().rect.width, m_cardTemplate.rect.height / card.GetComponent<RectTransform>().rect.height, card.m_animationDuration, 0.0f );
				card.alphaTo			( 0, card.m_animationDuration, 0.0f );
			}

		}
		
		public override void destroy() {
			m_owner.removeChild( this );
			
			m_cardTemplate			= null;
		}

		public void onDestroyCard( LGVObject card ) {
			LGVCard cardV	= card as LGVCard;
			
			if( m_owner != null )
			{
				m_owner.removeChild( cardV );
			}
			// Clears the model's back-reference only when a model exists, then the card's own.
			if( cardV.m_model != null )
			{
				cardV.m_model.m_view = null;
			}
			cardV.m_model = null;
			setImage( );
		}

		
		public override void clean() {
			base.clean();
			setImage();
		}
	}
}
