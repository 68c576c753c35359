using System.Collections.Generic;

namespace SELSALIO.Game.Common.Card {
    /// <summary>
    /// View of a card collection (filled by LGVCardCollection and its subclasses).
    /// </summary>
    public interface ILGVCardCollection {
        void placeCard(ILGVCard card, int pos);
        void removeCard(ILGVCard card);
        void displayCards(float delay);
        void setDelay(float delay);
        List<ILGVCard> cards();
        void clean();
        void cleanImmediate();
    }
}
