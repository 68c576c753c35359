namespace SELSALIO.Game.Common.Card {
    /// <summary>
    /// Suit of a card; the four real suits are 1 to 4, in the order a card id runs through them
    /// (ids 1-13 spades, 14-26 clubs, 27-39 diamonds, 40-52 hearts).
    /// </summary>
    public enum LGCardSuit {
        LGCardSuitNone = 0,
        LGCardSuitSpades = 1,
        LGCardSuitClubs = 2,
        LGCardSuitDiamonds = 3,
        LGCardSuitHearts = 4,
        LGCardSuitAce = 5,
        LGCardSuitJoker = 6,
    }
}
