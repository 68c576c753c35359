namespace SELSALIO.Game.Common.Card {
    /// <summary>
    /// Cards on the table, laid out in columns of m_rows slots (slot i is row i % m_rows). A card
    /// that opens a column gets gap cards in the column's other slots; a card put on a gap takes
    /// its place.
    /// </summary>
    public class LGMCardField : LGMCardCollection {
        public int m_rows = 1;

        public override void put(LGMCard card, int pos) {
            LGMCard gap = cardAt(pos);
            if (gap != null && gap.m_gap) {
                gap.m_location = null;
                m_cards[pos] = card;
                card.m_location = this;
                return;
            }
            base.put(card, pos);
            while (m_cards.Count % m_rows != 0) base.put(LGMCard.gap(), m_cards.Count);
        }
    }
}
