/*
 * Supplies device-dependent sprites: the base component returns its default sprite, and the tablet
 * variant returns tabSprite when LGVRoot.current reports a pad. LGVSpriteStorage keeps these
 * components in flag, project, stat-icon and category arrays, plus fallback entries for unknown
 * flags and projects, and awake turns each array into a dictionary keyed by lower-cased object
 * name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Modules.Prefab
{
    using Common;

    [System.Serializable]
    public class DeviceSpecificSpriteBase : MonoBehaviour {
        public Sprite defaultSprite;
        /// <summary>
        /// Virtual so that callers holding a base reference get the variant the subclass chooses.
        /// </summary>
        public virtual Sprite getSprite() {
            return defaultSprite;
        }
    }

    [System.Serializable]
    public class DeviceSpecificSpritePT : DeviceSpecificSpriteBase
    {
        public Sprite tabSprite;
        public override Sprite getSprite() {
            if (LGVRoot.current.isPad()) {
                return tabSprite;
            } else {
                return defaultSprite;
            }
        }
    }

    public class LGVSpriteStorage : MonoBehaviour
    {
        ////-- The default sprite for unknown flag
        public DeviceSpecificSpriteBase flagUnknown;

        public DeviceSpecificSpriteBase[] flags;

        ////-- The default sprite for unknown project
        public  DeviceSpecificSpriteBase projectUnknown;

        public DeviceSpecificSpriteBase[] projects;

        public DeviceSpecificSpriteBase[] statIcons;

        public DeviceSpecificSpriteBase[] categories;

        /// <summary>
        /// Filled only by awake, and null until it runs.
        /// </summary>
        public  Dictionary <string, DeviceSpecificSpriteBase>     m_flags;
        public  Dictionary <string, DeviceSpecificSpriteBase>     m_projects;
        public Dictionary<string, DeviceSpecificSpriteBase> m_statIcons;
        public Dictionary<string, DeviceSpecificSpriteBase> m_categories;

        public static LGVSpriteStorage current;

        public void awake()
        {
            // Each dictionary is rebuilt from scratch, so a second awake call replaces it rather
            // than adding duplicates; a name repeated within one array, ignoring case, makes Add
            // throw.
            m_flags      = new Dictionary <string , DeviceSpecificSpriteBase>();
            foreach(DeviceSpecificSpriteBase sprite in flags)
                m_flags.Add(sprite.name.ToLower(), sprite);

            m_projects   = new Dictionary <string , DeviceSpecificSpriteBase>();
            foreach(DeviceSpecificSpriteBase sprite in projects)
                m_projects.Add(sprite.name.ToLower(), sprite);

            m_statIcons = new Dictionary<string, DeviceSpecificSpriteBase>();
            foreach (DeviceSpecificSpriteBase sprite in statIcons)
                m_statIcons.Add(sprite.name.ToLower(), sprite);

            m_categories = new Dictionary<string, DeviceSpecificSpriteBase>();
            foreach (DeviceSpecificSpriteBase sprite in categories)
                m_categories.Add(sprite.name.ToLower(), sprite);
        }
    }
}
