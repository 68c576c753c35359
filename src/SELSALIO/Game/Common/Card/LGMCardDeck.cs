using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Card {
    /// <summary>
    /// A deck. Cards are dealt from its end (the top); the first card lies at the bottom.
    /// </summary>
    public class LGMCardDeck : LGMCardCollection {
        /// <summary>
        /// The deck's cards (the same list as cards()).
        /// </summary>
        public List<LGMCard> m_deck;

        public LGMCardDeck() {
            m_deck = m_cards;
        }

        /// <summary>
        /// An unshuffled deck of size cards (24, 32, 36 or 52): the highest size/4 ranks of each
        /// suit, in id order. Every client builds the same one.
        /// </summary>
        public static LGMCardDeck deck(int size) {
            LGMCardDeck d = new LGMCardDeck();
            d.fill(size);
            return d;
        }

        public void setDeck36() {
            fill(36);
        }

        private void fill(int size) {
            cleanImmediate();
            for (int suit = 1; suit <= 4; suit++)
                for (int rank = 15 - size / 4; rank <= 14; rank++)
                    LGMCard.card((suit - 1) * LGMCard.piecesInSuit + rank - 1).move(this);
        }

        /// <summary>
        /// Replaces the cards by those a deal or saved node lists: attributes c0, c1, ... hold card
        /// ids from the bottom up.
        /// </summary>
        public void fillFromNode(LGData data) {
            cleanImmediate();
            for (int i = 0; data != null && data.isAttr("c" + i); i++)
                LGMCard.card(data.attrInt("c" + i)).move(this);
        }

        /// <summary>
        /// Whether a proposed deal (a node as for fillFromNode) may be played; a game's deck
        /// refuses unfair deals.
        /// </summary>
        public virtual bool shuffleCheck(LGData data) {
            return true;
        }
    }
}
