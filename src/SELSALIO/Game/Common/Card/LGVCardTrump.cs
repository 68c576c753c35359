/*
 * Shows the trump indicator as a card view, a suit icon, both, or nothing. trump builds it from
 * CardTrumpPrefab, optionally parents it under a named template, keeps templates for card and suit
 * sizing, then links model and view. Callers set m_showCard and m_showSuit and call update, which
 * picks the display mode; clear resets both flags and so shows nothing. The suit icon comes from
 * the model's m_suit, with ace and joker sharing one icon.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Place;
using NetSizeT = System.UInt32;

using UnityEngine.UI;

using SELSALIO.Game.Common.Card;

namespace SELSALIO.Game.Common.Card
{
	public class LGVCardTrump : LGVCard, ILGVCardTrump
	{
		[SerializeField]
		protected GameObject 		cardView;
		[SerializeField]
		protected GameObject 		suitView;
		
		[SerializeField]
		protected GameObject 		suit_spade;
		[SerializeField]
		protected GameObject 		suit_club;
		[SerializeField]
		protected GameObject 		suit_heart;
		[SerializeField]
		protected GameObject 		suit_diamond;
		[SerializeField]
		protected GameObject 		suit_ace;
		
		/// <summary>
		/// Stays null when its template name was empty; showCard and showSuit then return without
		/// changing what is shown.
		/// </summary>
		private RectTransform 		m_templateCard;
		private RectTransform 		m_templateSuit;

		public bool 				m_showSuit				{ get; set; }
		public bool 				m_showCard				{ get; set; }


		public static LGVCardTrump trump( LGMCardTrump d, LGVGame parent, string templateCard, string templateSuit, bool showCard = false, bool showSuit = false ) {
			GameObject cgo				= LGVCardSpriteStorage.current.CardTrumpPrefab.instantiate( );
			LGVCardTrump c				= cgo.GetComponent<LGVCardTrump>( );
			
			c.m_owner					= parent;
			
			// With an empty name the view is not reparented and no card template is kept.
			if( templateCard.Length > 0 ) {
				cgo.transform.SetParent		( parent.find<RectTransform>( templateCard ) ,false );
				c.m_templateCard			= parent.find<RectTransform>( templateCard );
			}
			
			if( templateSuit.Length > 0 ) {
				c.m_templateSuit			= parent.find<RectTransform>( templateSuit );
			}
			
			// Fixed duration for this view's animations, set before the model is linked.
			c.m_animationDuration		= 0.7f;
			
			c.m_model					= d;
			d.m_view					= c;
			
			return c;
		}
		
		public override void onStart() {
			m_name = "card";
			showEmpty( );
		}
		
		public void update( ) {
			// Both flags are tested first; otherwise a single-flag branch would hide the other
			// view.
			if( m_showCard && m_showSuit ) {
				showCardSuit( );
			}
			else if( m_showCard ) {
				showCard( );
			}
			else if( m_showSuit ) {
				showSuit( );
			}
			else {
				showEmpty( );
			}
		}

		public void setSuit( LGCardSuit suit) {
			// Sets the id to the first position of that suit's block: suit value 2 gives 2 *
			// piecesInSuit.
			m_model.m_id			= (int)suit*LGMCard.piecesInSuit;
		}
		
		/// <summary>
		/// Unlike showCard and showSuit, this mode neither rescales nor rotates, so it keeps the
		/// scale and rotation left by the previous mode.
		/// </summary>
		void showCardSuit( )
		{
			cardView.SetActive			( true );
			suitView.SetActive			( true );
			
			// Every icon is switched off before one is turned on, so at most one suit icon is
			// visible.
			suit_spade.SetActive		( false );
			suit_club.SetActive			( false );
			suit_heart.SetActive		( false );
			suit_diamond.SetActive		( false );
			suit_ace.SetActive			( false );
			
			switch( m_model.m_suit ) {
			case LGCardSuit.LGCardSuitSpades:
				suit_spade.SetActive		( true );
				break;
			case LGCardSuit.LGCardSuitClubs:
				suit_club.SetActive			( true );
				break;
			case LGCardSuit.LGCardSuitHearts:
				suit_heart.SetActive		( true );
				break;
			case LGCardSuit.LGCardSuitDiamonds:
				suit_diamond.SetActive		( true );
				break;
			case LGCardSuit.LGCardSuitAce:
				suit_ace.SetActive			( true );
				break;
			case LGCardSuit.LGCardSuitJoker:
				suit_ace.SetActive			( true );
				break;
			case LGCardSuit.LGCardSuitNone:
				// No suit hides both views even though the flags ask for them.
				cardView.SetActive			( false );
				suitView.SetActive			( false );
				break;
			}
		}
		
		void showEmpty( )
		{
			cardView.SetActive				( false );
			suitView.SetActive				( false );
		}

		private void showCard( ) {

			if( m_templateCard == null ) {
				return;
			}
			cardView.SetActive				( true );
			suitView.SetActive				( false );

			// Sizes the card view to the template, e.g. an 80x120 template over a 160x240 view
			// gives scale 0.5, 0.5.
			cardView.transform.localScale	= new Vector3( m_templateCard.rect.width / (cardView.transform as RectTransform).rect.width, m_templateCard.rect.height / (cardView.transform as RectTransform).rect.height, 1.0f );
			// Calls rotateTo(90) here, while showSuit calls rotateTo(0).
			rotateTo						( 90 );

			disclosed						= false;
		}
		private void showSuit( ) {

			if( m_templateSuit == null ) {
				return;
			}

			cardView.SetActive				( false );
			suitView.SetActive				( true );
			
			suit_spade.SetActive			( false );
			suit_club.SetActive				( false );
			suit_heart.SetActive			( false );
			suit_diamond.SetActive			( false );
			suit_ace.SetActive				( false );
			
			suitView.transform.localScale	= new Vector3( m_templateSuit.rect.width / (suitView.transform as RectTransform).rect.width, m_templateSuit.rect.height / (suitView.transform as RectTransform).rect.height, 1.0f );
			rotateTo						( 0 );

			switch( m_model.m_suit ) {
			case LGCardSuit.LGCardSuitSpades:
				suit_spade.SetActive		( true );
				break;
			case LGCardSuit.LGCardSuitClubs:
				suit_club.SetActive			( true );
				break;
			case LGCardSuit.LGCardSuitHearts:
				suit_heart.SetActive		( true );
				break;
			case LGCardSuit.LGCardSuitDiamonds:
				suit_diamond.SetActive		( true );
				break;
			case LGCardSuit.LGCardSuitAce:
				suit_ace.SetActive			( true );
				break;
			case LGCardSuit.LGCardSuitJoker:
				suit_ace.SetActive			( true );
				break;
			case LGCardSuit.LGCardSuitNone:
				cardView.SetActive			( false );
				suitView.SetActive			( false );
				break;
			}
		}
		public override void clear() {
			m_showCard			= false;
			m_showSuit			= false;

			update				( );
		}
	}
}
