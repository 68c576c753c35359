namespace SELSALIO.Game.Common.Card {
    /// <summary>
    /// Cards a player has won.
    /// </summary>
    public class LGMCardTrick : LGMCardCollection {
    }
}
