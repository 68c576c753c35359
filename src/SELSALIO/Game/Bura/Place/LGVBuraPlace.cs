/*
 * Shows another player's seat at a Bura table; on Start it builds a fanned card hand and a trick
 * pile from the LGMBuraPlace model. Leaving as a waiter, player or watcher tears the seat down
 * through onDestroy, and received data brings the seat to the front. Game end empties the hand and
 * trick, and both game end and round end refresh the round score.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Game;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Bura.Place {
	public class LGVBuraPlace : LGVGamePlace {
		// ui components
		public LGVCardHandFan m_hand;
		public LGVCardTrick m_trick;
		// member states
		public LGMBuraPlace m_bura;
		
		// Use this for initialization
		void Start () {
			m_bura = m_model as LGMBuraPlace;
			// data init
			m_hand = LGVCardHandFan.hand(m_bura.m_hand, m_game as LGVGame, this);
			// Moving the hand to the first sibling makes Unity's UI draw it beneath the seat's
			// other children.
			m_hand.transform.SetAsFirstSibling();
			m_trick = LGVCardTrick.trick(m_bura.m_trick, m_game as LGVGame, this, "Trash");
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
			base.onDestroy();
		} 

		protected sealed override void onReceive(LGData data)
		{
			bringToFront();
		}

		protected sealed override void onLoadRecoverData(LGData data, bool immediate)
		{
			if (m_hand != null) {
				// The immediate flag applies only to this restore and is cleared afterwards, so
				// later hand updates run with it off again.
				m_hand.m_immediate = immediate;
				m_hand.restore();
				m_hand.m_immediate = false;
			}
		}

		// updating ui by player won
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
