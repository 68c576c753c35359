/*
 * Moves every card of a card set model from one view collection to another and refreshes both.
 * Each card view is removed from the source when there is one and placed in the target at the
 * position the model gives it. displayCards then runs on the source and the target with the chosen
 * delay.
 */
using SELSALIO.Common;
using SELSALIO.Game.Core;

namespace SELSALIO.Game.Common.Card {
	public class LGVCardSet : LGObject {
		public float m_delay;
		public LGMCardSet m_model;

		public LGVCardSet () : base ( ) {
		}
		
		public static LGVCardSet set ( ){
			return new LGVCardSet ( );
		}
		
		public static LGVCardSet set ( LGMCardSet h ){
			return new LGVCardSet ( ) { m_model = h };
		}
		
		/// <summary>
		/// Does nothing while m_delay is non-zero; otherwise it moves with zero delay.
		/// fromCollection may be null, in which case cards are only placed in the target.
		/// </summary>
		public void move ( ILGVCardCollection fromCollection, ILGVCardCollection toCollection ){
			if ( m_delay != 0 ){
				return;
			}
			toCollection.setDelay ( 0 );
			
			for ( int i = 0; i < m_model.cards().Count; ++ i ){
				if ( fromCollection != null ){
					fromCollection.setDelay ( 0 );
				}
				LGMCard c = m_model.cards() [ i ];
				if ( fromCollection != null ){
					fromCollection.removeCard ( c.m_view );
				}

				toCollection.placeCard ( c.m_view, m_model.position ( c ) );
			}
			if ( fromCollection != null ){
				fromCollection.displayCards ( 0 );
			}
			toCollection.displayCards ( 0 );
		}
		
		/// <summary>
		/// The same move with an explicit delay, applied whatever m_delay holds.
		/// </summary>
		public void move ( ILGVCardCollection fromCollection, ILGVCardCollection toCollection, float delay ){
			toCollection.setDelay ( delay );
			
			for ( int i = 0; i < m_model.cards().Count; ++ i ){
				if ( fromCollection != null ){
					fromCollection.setDelay ( delay );
				}
				LGMCard c = m_model.cards() [ i ];
				if ( fromCollection != null ){
					fromCollection.removeCard ( c.m_view );
				}
				toCollection.placeCard ( c.m_view, m_model.position ( c ) );
			}
			if ( fromCollection != null ){
				fromCollection.displayCards ( delay );
			}
			toCollection.displayCards ( delay );
		}
		
	}
}
