/*
 * Groups prefab, game and sprite storages together with child modules. On Awake, the default
 * module makes its own storages the shared current ones and runs awake. Other modules merge their
 * storages into those shared ones, either from that call or after a bundle download. awake skips
 * modules marked for phones or tablets when the screen size does not match.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Modules.Prefab
{
    public class LGModule : MonoBehaviour
    {  
        public LGVPrefabStorage   m_prefabStorage;
        public LGVGameStorage m_gameStorage;
        public LGVSpriteStorage m_spriteStorage;
        /// <summary>
        /// Child modules set in the inspector; load turns them into m_modules, keyed by lowercased
        /// GameObject name.
        /// </summary>
        public LGModule[] modules;
        public Dictionary<string, LGModule> m_modules;

        [SerializeField]
        public string m_specific;

        /// <summary>
        /// Initialises the three storages, then runs each child's awake. Only a non-default module
        /// clones its children into m_modules, so a default module leaves it empty.
        /// </summary>
        public void load()
        {
            m_gameStorage.awake();
            m_prefabStorage.awake();
            m_spriteStorage.awake();

            m_modules = new Dictionary<string, LGModule>();
            if (modules != null)
                foreach (LGModule lg in modules)
                {
                    lg.awake();
                    if (!m_defaultModule)
                    {
                        GameObject clone = Instantiate(lg.gameObject);
                        m_modules.Add(lg.gameObject.name.ToLower(), clone.GetComponent<LGModule>());
                    }
                }
        }

        /// <summary>
        /// Marks the module whose storages become the shared current ones.
        /// </summary>
        public bool m_defaultModule = false;

        /// <summary>
        /// The diagonal in inches is sqrt(width² + height²) / dpi. For 1080x1920 at 440 dpi that is
        /// about 5.0, so "phone" modules load and "tab" modules are skipped; tablets count only
        /// above 7. When dpi is 0, neither check applies and the module loads.
        /// </summary>
        public virtual void awake()
        {
            if (m_specific.Contains("phone") && Screen.dpi > 0 && (Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi > 7))
            {
                Debug.Log("skip phone");
                Debug.Log("DPI " + Screen.dpi);
                Debug.Log("Size " + (Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi));
                return;
            }
            else
            if (m_specific.Contains("tab") && Screen.dpi > 0 && (Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi <= 7))
            {
                Debug.Log("skip tab");
                Debug.Log("DPI " + Screen.dpi);
                Debug.Log("Size " + (Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi));
                return;
            }
            load();
            // The default module's storages already are the shared ones, so merging would copy
            // them onto themselves.
            if (m_defaultModule) return;

            if (m_prefabStorage.sceneAppLoad != null)
                LGVPrefabStorage.current.sceneAppLoad = m_prefabStorage.sceneAppLoad;
            if (m_prefabStorage.sceneNotFound != null)
                LGVPrefabStorage.current.sceneNotFound = m_prefabStorage.sceneNotFound;
            if (m_prefabStorage.sceneDownloading != null)
                LGVPrefabStorage.current.sceneDownloading = m_prefabStorage.sceneDownloading;

            if (m_spriteStorage.flagUnknown != null)
                LGVSpriteStorage.current.flagUnknown = m_spriteStorage.flagUnknown;
            if (m_spriteStorage.projectUnknown != null)
                LGVSpriteStorage.current.projectUnknown = m_spriteStorage.projectUnknown;

            // Scenes and games use the indexer and overwrite entries with the same name; modals
            // and sprites use Add, which throws on a name already present.
            foreach (DeviceSpecificPrefabBase p in m_prefabStorage.m_scenes.Values)
                LGVPrefabStorage.current.m_scenes[p.name.ToLower()] = p;

            foreach (DeviceSpecificPrefabBase p in m_prefabStorage.m_modals.Values)
                LGVPrefabStorage.current.m_modals.Add(p.name.ToLower(), p);

            foreach (LGGameDescription gd in m_gameStorage.m_games.Values)
                LGVGameStorage.current.m_games[gd.gameName.ToLower()] = gd;

            foreach (DeviceSpecificSpriteBase sp in m_spriteStorage.m_flags.Values)
                LGVSpriteStorage.current.m_flags.Add(sp.name.ToLower(), sp);

            foreach (DeviceSpecificSpriteBase sp in m_spriteStorage.m_projects.Values)
                LGVSpriteStorage.current.m_projects.Add(sp.name.ToLower(), sp);

            foreach (DeviceSpecificSpriteBase sp in m_spriteStorage.m_statIcons.Values)
                LGVSpriteStorage.current.m_statIcons.Add(sp.name.ToLower(), sp);

            foreach (DeviceSpecificSpriteBase sp in m_spriteStorage.m_categories.Values)
                LGVSpriteStorage.current.m_categories.Add(sp.name.ToLower(), sp);

        }

        /// <summary>
        /// Unity calls this once per instance, and only the default module acts. It must run before
        /// any other module merges into the current storages.
        /// </summary>
        private void Awake()
        {
            if (m_defaultModule)
            {
                LGVPrefabStorage.current = m_prefabStorage;
                LGVSpriteStorage.current = m_spriteStorage;
                LGVGameStorage.current = m_gameStorage;
                awake();
            }
        }
    }
}
