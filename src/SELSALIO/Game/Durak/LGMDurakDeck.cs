/*
 * Rejects a shuffled deck when a test deal gives any of four hands more than four cards of one
 * suit.
 */
using System;
using System.Linq;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Durak;
using SELSALIO.Game.Durak.Convention;
using SELSALIO.Game.Durak.Place;

namespace SELSALIO.Game.Durak {
  public class LGMDurakDeck : LGMCardDeck {

    public LGMDurakDeck() {
    }

    /// <summary>
    /// Deals from a fresh deck of the same size filled from data, so m_deck itself is not dealt
    /// from. Each of the 4 hands takes 6 cards, always read from the last position, for 24 in all,
    /// so the data must hold at least that many cards.
    /// </summary>
    public override bool shuffleCheck( LGData data ) {

      var deck = LGMCardDeck.deck(m_deck.Count);
      deck.fillFromNode(data);

      var hand = new LGMCardHand[4] { new LGMCardHand(), new LGMCardHand(), new LGMCardHand(), new LGMCardHand() };
      for ( int i = 0; i < 4; ++i ) {
        for ( int j = 0; j < 6; ++j ) {
          var card = deck.cardAt(deck.cardCount() - 1);
          card.move(hand[i]);
        }
      }

      for ( int i = 0; i < 4; ++i ) {
        var stat = new int[4];
        foreach ( var card in hand[i].cards() ) {
          // Suit values are used as 1-based indexes. For example, a hand with five cards of suit 3
          // makes stat[2] = 5, and the check returns false.
          ++stat[(int)card.m_suit - 1];
        }
        for ( int j = 0; j < 4; ++j ) {
          if ( stat[j] > 4 ) {
            return false;
          }
        }
      }

      return true;
    }
  }
}
