/*
 * Abstract Unity component that carries a game's inspector-set settings and window prefab, while
 * subclasses supply the factories producing game and AI adapters.
 */
using UnityEngine;

namespace SELSALIO.Modules.Prefab
{
    using SELSALIO.Game;

    public abstract class LGGameDescription : MonoBehaviour
    {
        /// <summary>
        /// Lower-cased to form the LGVGameStorage key, so names differing only by case collide.
        /// </summary>
        public string gameName;

        public bool isOffline = false;
        public bool isCasinoGame = false;

        public string serverVersion;
        public string clientVersion;

        public DeviceSpecificPrefabBase GameWindow;

        /// <summary>
        /// Всегда возращает новый объект нужного типа
        /// </summary>
        /// <returns></returns>
        public abstract LGGameBase getNewGameAdapter();
        public abstract LGGameBase getNewAiAdapter();
    }
}
