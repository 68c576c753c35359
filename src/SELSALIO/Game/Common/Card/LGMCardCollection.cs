using System.Collections.Generic;

namespace SELSALIO.Game.Common.Card {
    /// <summary>
    /// Ordered cards of a deck, hand, field, trash or trick; the index is the slot, and a field
    /// may hold gap cards in its empty slots.
    /// </summary>
    public class LGMCardCollection {
        public ILGVCardCollection m_view;

        protected List<LGMCard> m_cards = new List<LGMCard>();

        public List<LGMCard> cards() {
            return m_cards;
        }

        public int cardCount() {
            return m_cards.Count;
        }

        public int cardCountNoGap() {
            return m_cards.FindAll(c => !c.m_gap).Count;
        }

        /// <summary>
        /// The card at slot i, or null past the end.
        /// </summary>
        public LGMCard cardAt(int i) {
            return (i >= 0 && i < m_cards.Count) ? m_cards[i] : null;
        }

        public LGMCard cardFind(int id) {
            return m_cards.Find(c => !c.m_gap && c.m_id == id);
        }

        public int position(LGMCard card) {
            return m_cards.IndexOf(card);
        }

        /// <summary>
        /// Puts a card at slot pos (the end when pos is past it); used by LGMCard.move.
        /// </summary>
        public virtual void put(LGMCard card, int pos) {
            m_cards.Insert(pos < m_cards.Count ? (pos < 0 ? 0 : pos) : m_cards.Count, card);
            card.m_location = this;
        }

        public void remove(LGMCard card) {
            m_cards.Remove(card);
            card.m_location = null;
        }

        /// <summary>
        /// Empties the collection; its view lets the cards fade away.
        /// </summary>
        public void clean() {
            drop();
            if (m_view != null) m_view.clean();
        }

        public void cleanImmediate() {
            drop();
            if (m_view != null) m_view.cleanImmediate();
        }

        private void drop() {
            foreach (LGMCard c in m_cards) c.m_location = null;
            m_cards.Clear();
        }
    }
}
