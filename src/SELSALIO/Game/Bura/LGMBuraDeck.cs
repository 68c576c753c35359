/*
 * Supplies a 36-card deck and a shuffle check. The check deals three cards to each of four hands
 * from a candidate order and rejects the shuffle if the model finds a combo in any hand.
 */
using System;
using SELSALIO.Common;
using SELSALIO.Game.Common.Card;

namespace SELSALIO.Game.Bura
{
	public class LGMBuraDeck : LGMCardDeck
	{
		public LGMBura m_model;
		
		public LGMBuraDeck() : base()
		{
		}
		
		public static LGMBuraDeck deck()
		{
			LGMBuraDeck deck = new LGMBuraDeck();
			deck.setDeck36();
			return deck;
		}
		
		public override bool shuffleCheck(LGData data)
		{
			int i=0,j=0;
			LGMCard card = null;
			LGMCardDeck tempDeck = LGMCardDeck.deck(this.m_deck.Count);
			tempDeck.fillFromNode(data);
			
			LGMCardHand[] hands = new LGMCardHand[4];
			for (j = 0; j < 4; j++)
			{
				hands[j] = new LGMCardHand();
				for (i = 0; i < 3; i++)
				{
					// Cards are taken from the end of the temporary deck, so the last twelve cards
					// of the candidate order form the four hands.
					card = tempDeck.cardAt(tempDeck.cardCount() - 1);
					card.move(hands[j]);
				}
			}
			
			for (i = 0; i < 4; i++)
			{
				if (m_model.isInCombo(hands[i].cards()) != null)
				{
					return false;
				}
			}
			
			return true;
		}
	}
}
