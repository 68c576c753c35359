namespace SELSALIO.Game.Common.Card {
    /// <summary>
    /// Swipe directions as a card collection passes them to its game's onSwipe (the same numbers
    /// the active hand passes).
    /// </summary>
    public static class LGSwipeInterface {
        public const int LGSW_DOWN = 1;
        public const int LGSW_UP = 2;
        public const int LGSW_LEFT = 3;
        public const int LGSW_RIGHT = 4;
    }
}
