namespace SELSALIO.Game.Common.Card {
    /// <summary>
    /// View of the trump (filled by LGVCardTrump): the card while the deck lasts, then its suit.
    /// </summary>
    public interface ILGVCardTrump : ILGVCard {
        bool m_showCard { get; set; }
        bool m_showSuit { get; set; }
        void update();
    }
}
