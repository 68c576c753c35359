/*
 * Models one seat: it owns a hand and a trick created in onCreate, and it resets its game and
 * round scores at the matching lifecycle events. On game end it empties the hand and recomputes
 * its state from occupancy. Recover data rebuilds the seat from a RecoverData node: the trump suit
 * from the kozyr card id, the scores from the player node whose place matches the seat id, and the
 * hand from the c0, c1 and following attributes of the matching user node.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Models;

namespace SELSALIO.Game.Bura.Place
{

    public class LGMBuraPlace : LGMGamePlace
    {
        public LGMCardHand m_hand;
        public LGMCardTrick m_trick;
        public int m_winPoints;

        public LGMBuraPlace()
            : base()
        {
            
        }

        public LGMBuraPlace(int id, LGMPlace place, LGMUser user) :
                base(id, place, user)
        {
        }

        /*****************************************/
        // LGMGamePlace methods

        protected sealed override void onSetView()
        {

        }

        protected sealed override bool onCreate()
        {
            m_hand = LGMCardHand.hand();
            m_trick = new LGMCardTrick();
            return true;
        }

        protected sealed override void onGameBegin(bool begin)
        {
            m_scoreGame = 0;
        }

        protected sealed override void onRoundBegin(bool begin)
        {
            m_scoreRound = 0;
        }

        protected sealed override void onGameEnd()
        {
            m_hand.clean();
            // The state becomes Occupy if the seat is occupied, otherwise CanEnter if it can be
            // entered, otherwise None.
            m_state = isOccupy() ? LGMGamePlaceState.Occupy :
                canEnter() ? LGMGamePlaceState.CanEnter : LGMGamePlaceState.None;
            m_scoreGame = 0;
            m_scoreRound = 0;
        }

        protected sealed override void onLoadRecoverData(LGData data, bool immediate)
        {
            // A missing node anywhere along the path leaves the seat untouched; the hand is
            // cleared only once deckInfo is found.
            if (data == null)
            {
                return;
            }
            
            if (data.node("RecoverData") == null)
            {
                return;
            }
            
            if (data.node("RecoverData").node("gameInfo") == null)
            {
                return;
            }
            
            if (data.node("RecoverData").node("gameInfo").node("deckInfo") == null)
            {
                return;
            }
            
            int id = data.node("RecoverData").node("gameInfo").node("deckInfo").attrInt("kozyr");
            int suit = (int)LGMCard.card(id).m_suit;
            
            // The hand is emptied before the trump is set and the cards are re-added, so
            // recovering twice does not duplicate cards.
            m_hand.cleanImmediate();
            
            m_hand.m_trump = suit;
            
            // User nodes are zero-based, so seat id 1 reads user0.
            LGData uData = data.node("RecoverData").node("gameInfo").node("user" + (m_id-1));
            
            // Without its user node, the seat keeps an empty hand with the trump set, and its
            // scores are not reloaded.
            if (uData == null)
            {
                return;
            }
            
            // The game score comes from the "score" attribute and the round score from "points";
            // if several player nodes match, the last one wins.
            for (int i = 0; i < data.node("RecoverData").nodeCount(); i++)
            {
                if (data.node("RecoverData").node(i).name() == "player")
                {
                    if (data.node("RecoverData").node(i).attrInt("place") == m_id)
                    {
                        m_scoreGame = data.node("RecoverData").node(i).attrInt("score");
                        m_scoreRound = data.node("RecoverData").node(i).attrInt("points");
                    }
                }    
            }
            
            // Cards are read from c0 upward until the first missing index, so a gap in the
            // numbering ends the hand there.
            for (int i = 0; uData.isAttr("c" + i); i++)
            {
                LGMCard card = LGMCard.card(uData.attrInt("c" + i));
                card.move(m_hand);
            }
        }
    }
}
