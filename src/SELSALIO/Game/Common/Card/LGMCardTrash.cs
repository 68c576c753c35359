namespace SELSALIO.Game.Common.Card {
    /// <summary>
    /// Cards out of play.
    /// </summary>
    public class LGMCardTrash : LGMCardCollection {
    }
}
