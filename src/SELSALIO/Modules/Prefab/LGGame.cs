/*
 * Builds game and AI adapters by resolving the stored type names through reflection, creating a
 * fresh instance on every call and overwriting the shared static g_type.
 */
using System;

namespace SELSALIO.Modules.Prefab
{
    using SELSALIO.Game;

    public class LGGame : LGGameDescription
    {
        public string m_gameAdapterName;
        public string m_aiAdapterName;

        public static Type g_type;

        public override LGGameBase getNewAiAdapter()
        {
            g_type = Type.GetType(m_aiAdapterName);

            // Yields null when the created object is not an LGGameBase.
            return Activator.CreateInstance(g_type) as LGGameBase;
        }

        public override LGGameBase getNewGameAdapter()
        {
            g_type = Type.GetType(m_gameAdapterName);

            return Activator.CreateInstance(g_type) as LGGameBase;
        }
    }
}
