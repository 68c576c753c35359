/*
 * Sets out what a card view offers: its model card, moves between collection views, destruction,
 * and being set yellow or white.
 */
namespace SELSALIO.Game.Common.Card {
    /// <summary>
    /// View of a card (filled by LGVCard).
    /// </summary>
    public interface ILGVCard {
        LGMCard m_model { get; set; }
        string tag { get; set; }
        /// <summary>
        /// LGMCard.move passes the card's new slot in the target collection as position, and a null
        /// fromCollection when the card was in no collection.
        /// </summary>
        void move(ILGVCardCollection fromCollection, ILGVCardCollection toCollection, int position);
        void move(ILGVCardCollection fromCollection, ILGVCardCollection toCollection, int position, float delay);
        void destroy();
        void setYellow();
        void setWhite();
    }
}
