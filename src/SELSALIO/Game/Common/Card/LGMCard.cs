namespace SELSALIO.Game.Common.Card {
    /// <summary>
    /// A playing card. The id is 1-based and gives both suit and rank: suit (id-1)/13+1 and rank
    /// (id-1)%13+2, so 1 is the two of spades and 13 its ace. A gap card holds an empty slot of a
    /// collection (an unbeaten place of a field) and has neither suit nor rank.
    /// </summary>
    public class LGMCard {
        public static int piecesInSuit = 13;

        public int m_id;
        public bool m_gap;
        public ILGVCard m_view;

        internal LGMCardCollection m_location;

        public LGCardSuit m_suit {
            get { return (m_gap || m_id < 1) ? LGCardSuit.LGCardSuitNone : (LGCardSuit)((m_id - 1) / piecesInSuit + 1); }
        }

        public LGCardValue m_value {
            get { return (m_gap || m_id < 1) ? LGCardValue.LGCardValueNone : (LGCardValue)((m_id - 1) % piecesInSuit + 2); }
        }

        /// <summary>
        /// A new card object for the id; every game keeps its own objects, so two tables in one
        /// process never share a card.
        /// </summary>
        public static LGMCard card(int id) {
            return new LGMCard() { m_id = id };
        }

        public static LGMCard gap() {
            return new LGMCard() { m_gap = true };
        }

        public LGMCardCollection location() {
            return m_location;
        }

        public void move(LGMCardCollection to) {
            move(to, to.cardCount());
        }

        /// <summary>
        /// Takes the card out of its collection and puts it into to at pos, then moves its view the
        /// same way. A card leaving a deck has no view yet: the deck view makes one.
        /// </summary>
        public void move(LGMCardCollection to, int pos) {
            LGMCardCollection from = m_location;
            if (from != null) from.remove(this);
            to.put(this, pos);

            if (m_view == null && from != null && from.m_view is ILGVCardDeck)
                (from.m_view as ILGVCardDeck).onDrawCard(this);
            if (m_view != null)
                m_view.move(from != null ? from.m_view : null, to.m_view, to.position(this));
        }
    }
}
