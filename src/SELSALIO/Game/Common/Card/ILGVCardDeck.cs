namespace SELSALIO.Game.Common.Card {
    /// <summary>
    /// View of a deck (filled by LGVCardDeck): it makes the view of a drawn card and redraws its
    /// stack when the deck is refilled.
    /// </summary>
    public interface ILGVCardDeck : ILGVCardCollection {
        void onDrawCard(LGMCard card);
        void onShuffle();
    }
}
