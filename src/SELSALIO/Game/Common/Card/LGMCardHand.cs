namespace SELSALIO.Game.Common.Card {
    /// <summary>
    /// A player's hand, kept sorted by suit and rank with the trump suit last.
    /// </summary>
    public class LGMCardHand : LGMCardCollection {
        /// <summary>
        /// The trump suit (an LGCardSuit value), 0 for none.
        /// </summary>
        public int m_trump;

        public LGMCardHand() {
        }

        public static LGMCardHand hand() {
            return new LGMCardHand();
        }

        public override void put(LGMCard card, int pos) {
            int i = 0;
            while (i < m_cards.Count && order(m_cards[i]) <= order(card)) i++;
            base.put(card, i);
        }

        private int order(LGMCard c) {
            return ((int)c.m_suit == m_trump ? 5 : (int)c.m_suit) * 100 + (int)c.m_value;
        }
    }
}
