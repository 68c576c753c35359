namespace SELSALIO.Game.Common.Card {
    /// <summary>
    /// Rank of a card, equal to its number: 2 to 10, then jack 11, queen 12, king 13, ace 14.
    /// </summary>
    public enum LGCardValue {
        LGCardValueNone = 0,
        LGCardValue2 = 2,
        LGCardValue3,
        LGCardValue4,
        LGCardValue5,
        LGCardValue6,
        LGCardValue7,
        LGCardValue8,
        LGCardValue9,
        LGCardValue10,
        LGCardValueJack,
        LGCardValueQueen,
        LGCardValueKing,
        LGCardValueAce,
    }
}
