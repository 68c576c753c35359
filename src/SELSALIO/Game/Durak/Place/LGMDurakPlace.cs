/*
 * Model of one seat at a Durak table that owns the seat's card hand, created in onCreate, and
 * rebuilds it from recovery data. onGameEnd empties the hand and resets the seat state and game
 * score.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Durak;
using SELSALIO.Game.Durak.Place;

namespace SELSALIO.Game.Durak.Place {
  public class LGMDurakPlace : LGMGamePlace {

    public LGMCardHand			m_hand;


    public LGMDurakPlace() 
      : base() {
    }

    public LGMDurakPlace( int id, LGMPlace place, LGMUser user ) 
      : base(id, place, user) {
    }

    protected override sealed void onSetView() {
    }

    protected override sealed bool onCreate() {
      m_hand = LGMCardHand.hand();
      return true;
    }

    protected override sealed void onGameBegin( bool begin ) {
      m_scoreGame = 0;
    }

    protected override sealed void onGameEnd() {
      m_hand.clean();
      // An occupied seat becomes OCCUPIED. Otherwise the seat becomes EMPTY if canEnter() allows
      // it, and UNAVAILABLE if not.
      m_state = isOccupy() ? LGMGamePlaceState.OCCUPIED : canEnter() ? LGMGamePlaceState.EMPTY : LGMGamePlaceState.UNAVAILABLE;
      m_scoreGame = 0;
    }

    /// <summary>
    /// Returns without touching the hand when any node on the path to deckInfo is missing.
    /// Otherwise the hand is emptied and given the trump suit before its cards are loaded, even if
    /// this seat's own node turns out to be absent.
    /// </summary>
    protected override sealed void onLoadRecoverData( LGData data, bool immediate ) {
      if ( data == null || data.node("RecoverData") == null || data.node("RecoverData").node("gameInfo") == null || data.node("RecoverData").node("gameInfo").node("deckInfo") == null ) {
        return;
      }
      int card = data.node("RecoverData").node("gameInfo").node("deckInfo").attrInt("kozyr");
      int trump = (int)LGMCard.card(card).m_suit;

      m_hand.cleanImmediate();
      m_hand.m_trump = trump;

      // Seat ids are 1-based while node names are 0-based, so m_id 1 reads user0.
      LGData place = data.node("RecoverData").node("gameInfo").node("user" + (m_id-1));
      if ( place == null ) {
        return;
      }

      // Reads c0, c1 and onward in order and stops at the first missing index, so a gap drops
      // every later card.
      for ( int i = 0; place.isAttr("c" + i); ++i ) {
        var card2 = LGMCard.card(place.attrInt("c" + i));
        card2.move(m_hand);
      }
    }
  }
}
