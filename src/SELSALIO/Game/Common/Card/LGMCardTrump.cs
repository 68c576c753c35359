namespace SELSALIO.Game.Common.Card {
    /// <summary>
    /// The trump shown beside the deck: a copy of the trump card's id (or the first id of the
    /// trump suit).
    /// </summary>
    public class LGMCardTrump : LGMCard {
    }
}
