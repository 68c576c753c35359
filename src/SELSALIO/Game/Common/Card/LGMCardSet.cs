using System.Collections.Generic;
using SELSALIO.Game.Common.Card;

namespace SELSALIO.Game.Core {
    /// <summary>
    /// A group of cards picked from collections (e.g. to highlight them or move them together).
    /// </summary>
    public class LGMCardSet {
        private List<LGMCard> m_cards = new List<LGMCard>();

        public static LGMCardSet set() {
            return new LGMCardSet();
        }

        public List<LGMCard> cards() {
            return m_cards;
        }

        public void cardAdd(LGMCard card) {
            m_cards.Add(card);
        }

        /// <summary>
        /// The card's slot in the collection holding it, or its place in the set when it is in none.
        /// </summary>
        public int position(LGMCard card) {
            return card.location() != null ? card.location().position(card) : m_cards.IndexOf(card);
        }
    }
}
