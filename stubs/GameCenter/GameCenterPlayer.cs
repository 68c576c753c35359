// Plain sign-in stand-in for the platform's game center service (the device's local player): only what the project's
// LGGameCenter calls. There is no dialog: signing in always succeeds with a player id of its own making (one a run);
// the answer comes on the frame loop (main thread), as the platform calls back.
using System;
namespace GameCenter
{
    public static class GameCenterPlayer
    {
        // one player a run: "G" and ten digits
        private static readonly string s_playerId = "G" + Random.Shared.NextInt64(1000000000L, 9999999999L).ToString();

        public static bool authenticated { get; private set; }

        // the signed-in player's id, empty before
        public static string id => authenticated ? s_playerId : string.Empty;

        public static void Authenticate(Action<bool> callback)
        {
            UnityEngine.PlayerLoop.Post(() =>
            {
                authenticated = true;
                callback?.Invoke(true);
            });
        }
    }
}
