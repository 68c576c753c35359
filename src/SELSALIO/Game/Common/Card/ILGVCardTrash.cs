namespace SELSALIO.Game.Common.Card {
    /// <summary>
    /// View of the trash (filled by LGVCardTrash).
    /// </summary>
    public interface ILGVCardTrash : ILGVCardCollection {
    }
}
