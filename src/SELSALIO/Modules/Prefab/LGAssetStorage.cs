/*
 * Keeps one scene-wide registry of downloadable asset bundles and the objects loaded from them. At
 * startup it reads an asset catalogue from resources and indexes each bundle node's attributes by
 * type (Game, Scene, Modal, Sprite, Module), so callers can ask whether a name is available. The
 * download methods resolve a name to a catalogue node and build parallel name and type lists from
 * its attributes. They then start a coroutine that fetches the bundle through Unity's cache under
 * a version number. The module coroutine loads the bundle's module prefab and copies its scenes,
 * modals, games, sub-modules and sprites into the shared storages. Games whose dependency modules
 * are missing are queued until those modules arrive, and completion is announced through the load
 * event.
 */
using BestHTTP;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Prefab;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Modules.Prefab
{
    public class LGAssetStorage : LGVObject
    {
        /// <summary>
        /// Assigned in Start, so storage() returns null until this component has started.
        /// </summary>
        private static LGAssetStorage s_storage;

        //--
        //-- Prefab to store prefabs and other assets
        //--

        public static string m_progress;
        /// <summary>
        /// Holds the request only while a module download is in flight; Update polls it for
        /// progress and skips work whenever it is null.
        /// </summary>
        public WWW m_www;

        /// <summary>
        /// Loaded objects keyed by name: plain assets from DownloadAndCacheAsset, and LGModule
        /// components stored under their module GameObject's name, which downloadGame checks for
        /// dependencies.
        /// </summary>
        private Dictionary<string, object> m_assets;

        public static string              eventLoad        = "event/assetstorage/load";
        public static string              eventProgress    = "event/assetstorage/progress";

        private LGData m_assetDictionary;

        /// <summary>
        /// Each index maps an attribute key to the name of the catalogue node (bundle) that lists
        /// it; game keys are stored lowercased.
        /// </summary>
        private Dictionary<string, string> m_availableGames;
        private Dictionary<string, string> m_availableScenes;
        private Dictionary<string, string> m_availableModals;
        private Dictionary<string, string> m_availableSprites;
        private Dictionary<string, string> m_availableModules;

        /// <summary>
        /// Names of games waiting on a dependency module; each finished module download takes the
        /// first one and requests it again.
        /// </summary>
        private List<string> m_downloadQueue;

        /// <summary>
        /// Cache version passed to LoadFromCacheOrDownload; a cached bundle stored under a
        /// different version is downloaded again.
        /// </summary>
        public int m_version;

        public static LGAssetStorage storage()
        {
            return s_storage;
        }

        void Start()
        {
            s_storage = this;

            m_assets = new Dictionary<string, object>();

            m_availableGames = new Dictionary<string, string>();
            m_availableScenes = new Dictionary<string, string>();
            m_availableModals = new Dictionary<string, string>();
            m_availableSprites = new Dictionary<string, string>();
            m_availableModules = new Dictionary<string, string>();

            m_downloadQueue = new List<string>();

            m_assetDictionary = LGData.lgDataFromResource("xml/assets");

            // Passing null keeps the catalogue just loaded from resources instead of reading one
            // from an event.
            onLoadConfig(null);
        }

        /// <summary>
        /// A node named "packA" with attribute Menu="Scene" yields m_availableScenes["Menu"] =
        /// "packA". Dictionary.Add throws on a key already present, so a key may appear only once
        /// per type across the catalogue, and re-indexing into the same dictionaries repeats keys.
        /// </summary>
        private void onLoadConfig(LGEvent e)
        {
            if(e != null)
                m_assetDictionary = e.m_data as LGData;
            for (int i = 0; i < m_assetDictionary.nodeCount(); i++)
            {
                LGData data = m_assetDictionary.node(i);

                for (int j = 0; j < data.attrCount(); j++)
                {
                    string key = data.attr(j);
                    string value = data.attrStr(data.attr(j));

                    if (value == "Sprite")
                        m_availableSprites.Add(key, data.name());

                    if (value == "Game")
                        m_availableGames.Add(key.ToLower(), data.name());

                    if (value == "Scene")
                        m_availableScenes.Add(key, data.name());

                    if (value == "Modal")
                        m_availableModals.Add(key, data.name());

                    if (value == "Module")
                        m_availableModules.Add(key, data.name());
                }
            }
        }

        public bool hasAvailableScene(string name)
        {
            return m_availableScenes.ContainsKey(name);
        }

        public bool hasAvailableGame(string name)
        {
            // Names are normalised the same way downloadGame does it: "Space_Race" becomes
            // "lgspaceracedescription".
            return m_availableGames.ContainsKey("lg" + name.ToLower().Replace("_", string.Empty) + "description");
        }

        public bool hasAvailableModal(string name)
        {
            return m_availableModals.ContainsKey(name);
        }

        public bool hasAvailableModule(string name)
        {
            return m_availableModules.ContainsKey(name);
        }

        public bool hasAvailableSprite(string name)
        {
            return m_availableSprites.ContainsKey(name);
        }

        public object getAsset(string name)
        {
            // Returns null for names not loaded yet, so the typed getters below also yield null.
            if (m_assets.ContainsKey(name))
                return m_assets[name];

            return null;
        }

        public Texture2D getImage(string name)
        {
            return getAsset(name) as Texture2D;
        }

        public GameObject getPrefab(string name)
        {
            // Module entries hold LGModule components, not GameObjects, so the cast gives null for
            // them.
            return getAsset(name) as GameObject;
        }

        public GameObject getGameObject(string name)
        {
            GameObject goClone = Instantiate(getPrefab(name));
            
            return goClone;
        }

        public void downloadScene(string scene)
        {
            // The indexer throws KeyNotFoundException for an unknown scene; the isNode check only
            // covers a catalogue entry pointing at a missing node.
            string bundleName = m_availableScenes[scene];
            if (!m_assetDictionary.isNode(bundleName)) return;

            LGData bundle = m_assetDictionary.node(bundleName);

            List<string> assetName = new List<string>();   
            List<string> assetType = new List<string>();   

            // Names and types are added at the same index, and the coroutine pairs them by that
            // index.
            for (int j = 0; j < bundle.attrCount(); j++)
            {
                assetName.Add(bundle.attr(j));
                string type = bundle.attrStr(bundle.attr(j));
                assetType.Add(type);
            }

            StartCoroutine(DownloadAndCacheModule(bundleName, assetName, assetType, m_version));
        }

        public void downloadModule(string scene)
        {
            string bundleName = m_availableModules[scene];
            if (!m_assetDictionary.isNode(bundleName)) return;

            LGData bundle = m_assetDictionary.node(bundleName);

            List<string> assetName = new List<string>();
            List<string> assetType = new List<string>();

            for (int j = 0; j < bundle.attrCount(); j++)
            {
                assetName.Add(bundle.attr(j));
                string type = bundle.attrStr(bundle.attr(j));
                assetType.Add(type);
            }

            StartCoroutine(DownloadAndCacheModule(bundleName, assetName, assetType, m_version));
        }

        /// <summary>
        /// No catalogue lookup: the bundle name itself becomes the single asset, typed Sprite, so
        /// the coroutine merges that bundle's sprite storage.
        /// </summary>
        public void downloadSpritePack(string bundle)
        {
            List<string> assetName = new List<string>();
            List<string> assetType = new List<string>();

            assetName.Add(bundle);
            assetType.Add("Sprite");

            StartCoroutine(DownloadAndCacheModule(bundle, assetName, assetType, m_version));
        }

        public void downloadGame(string name)
        {
            string gameName = "lg" + name.ToLower().Replace("_", string.Empty) + "description";
            string bundleName = m_availableGames[gameName];
            if (!m_assetDictionary.isNode(bundleName)) return;

            LGData bundle = m_assetDictionary.node(bundleName);

            //Check dependencies
            if (bundle.isNode("dependencies"))
                for (int j = 0; j < bundle.node("dependencies").attrCount(); j++)
                {
                    string dependigcie = bundle.node("dependencies").attr(j);

                    if (!m_assets.ContainsKey(m_availableModules[dependigcie] + "Module"))
                    {
                        m_downloadQueue.Add(name);

                        downloadModule(dependigcie);
                        return;
                    }
                }

            List<string> assetName = new List<string>();
            List<string> assetType = new List<string>();

            for (int j = 0; j < bundle.attrCount(); j++)
            {
                assetName.Add(bundle.attr(j));
                string type = bundle.attrStr(bundle.attr(j));
                assetType.Add(type);
            }

            StartCoroutine(DownloadAndCacheModule(bundleName, assetName, assetType, m_version));
        }

        public void downloadAssetBundle(string bundle, int version)
        {
            // Uses the caller's version and the plain asset path, which stores every listed asset
            // by name instead of going through a module prefab.
            if (!m_assetDictionary.isNode(bundle)) return;

            LGData node = m_assetDictionary.node(bundle);

            List<string> assetName = new List<string>();
            List<string> assetType = new List<string>();

            for (int j = 0; j < node.attrCount(); j++)
            {
                assetName.Add(node.attr(j));
                string type = node.attrStr(node.attr(j));
                assetType.Add(type);
            }

            StartCoroutine(DownloadAndCacheAsset(bundle, assetName, assetType, version));
        }

        IEnumerator DownloadAndCacheAsset(string BundleURL, List<string> AssetName, List<string> AssetType, int version)
        {
            m_progress = "0";

            // Unity's cache must be ready before LoadFromCacheOrDownload is used.
            while (!Caching.ready)
                yield return null;

            string path = "https://html5.bundle-host.example/Resources/bundle/Android/" + BundleURL;

            // The using block disposes the request once the assets have been copied out.
            using (WWW www = WWW.LoadFromCacheOrDownload (path, version))
            {
                yield return www;

                if (www.error != null)
                {
                    eventSend("event/assetstorage/load", www.error, 1);
                    yield break;
                }

                AssetBundle bundle = www.assetBundle;

                foreach (string asset in AssetName)
                {
                    var o = bundle.LoadAsset(asset);
                    // Add throws if an asset name is already stored, for example when the same
                    // bundle is loaded twice.
                    m_assets.Add(asset, o);
                }

                // Unloading with false frees the bundle's data but keeps the objects already
                // loaded and stored above alive.
                bundle.Unload(false); 

                eventSend(eventLoad, BundleURL, 0);
            }

        }

        IEnumerator DownloadAndCacheModule(string BundleURL, List<string> AssetName, List<string> AssetType, int version)
        {
            m_progress = "0";

            while (!Caching.ready)
                yield return null;

            string path = "https://html5.bundle-host.example/Resources/bundle/Android/" + BundleURL;

            // Kept in a field, not a local, so Update can read its progress each frame.
            m_www = WWW.LoadFromCacheOrDownload (path, version);
            yield return m_www;

            if (m_www.error != null)
            {
                eventSend("event/assetstorage/load", m_www.error, 1);
                m_www = null;
                yield break;
            }

            AssetBundle bundle = m_www.assetBundle;
            m_www = null;
            
            // The bundle must contain a GameObject named after the bundle plus "Module" that
            // carries an LGModule. load() runs before the module's storages are read below.
            GameObject g = bundle.LoadAsset(BundleURL + "Module") as GameObject;
            LGModule module = g.GetComponent<LGModule>();
            module.load();

            m_assets.Add(g.name, module);

            for (int i = 0; i < AssetName.Count; i++)
            {
                string name = AssetName[i];
                string type = AssetType[i];

                if (type == "Scene")
                {
                    // Scenes and modals are looked up by lowercased asset name and re-added to the
                    // shared storage under the lowercased object name.
                    var scene = module.m_prefabStorage.m_scenes[name.ToLower()];
                    Debug.Log(scene);
                    LGVPrefabStorage.current.m_scenes.Add(scene.name.ToLower(),scene);
                }

                if (type == "Modal")
                {
                    var scene = module.m_prefabStorage.m_modals[name.ToLower()];
                    Debug.Log(scene);
                    LGVPrefabStorage.current.m_modals.Add(scene.name.ToLower(), scene);
                }

                if (type == "Game")
                {
                    // Games are matched by their GameObject name but registered under their
                    // lowercased gameName.
                    foreach (LGGameDescription game in module.m_gameStorage.m_games.Values)
                        if (game.gameObject.name == name)
                        {
                            Debug.Log(game);
                            LGVGameStorage.current.m_games.Add(game.gameName.ToLower(), game);
                        }
                }

                if (type == "Module")
                {
                    LGModule mod = module.m_modules[name.ToLower()];
                    Debug.Log(mod);

                    // Sub-modules are moved under the scene object named "Modules", which must
                    // exist.
                    GameObject modules = GameObject.Find("Modules");
                    mod.transform.SetParent(modules.transform);
                }

                if (type == "Sprite")
                {
                    LGVSpriteStorage cur = LGVSpriteStorage.current;
                    // Placeholder sprites from the module replace the shared ones only when the
                    // module supplies them.
                    if(module.m_spriteStorage.flagUnknown != null )
                        cur.flagUnknown = module.m_spriteStorage.flagUnknown;
                    if(module.m_spriteStorage.projectUnknown != null)
                        cur.projectUnknown = module.m_spriteStorage.projectUnknown;

                    foreach (DeviceSpecificSpriteBase spr in module.m_spriteStorage.m_flags.Values)
                    {
                        // ContainsValue skips a sprite object already registered. A different
                        // sprite with the same lowercased name would still make Add throw.
                        if (!cur.m_flags.ContainsValue(spr))
                        {
                            Debug.Log(spr);
                            cur.m_flags.Add(spr.name.ToLower(), spr);
                        }
                    }

                    foreach (DeviceSpecificSpriteBase spr in module.m_spriteStorage.m_projects.Values)
                    {
                        if (!cur.m_projects.ContainsValue(spr))
                        {
                            Debug.Log(spr);
                            cur.m_projects.Add(spr.name.ToLower(), spr);
                        }
                    }

                    foreach (DeviceSpecificSpriteBase spr in module.m_spriteStorage.m_statIcons.Values)
                    {
                        if (!cur.m_statIcons.ContainsValue(spr))
                        {
                            Debug.Log(spr);
                            cur.m_statIcons.Add(spr.name.ToLower(), spr);
                        }
                    }

                    foreach (DeviceSpecificSpriteBase spr in module.m_spriteStorage.m_categories.Values)
                    {
                        if (!cur.m_categories.ContainsValue(spr))
                        {
                            Debug.Log(spr);
                            cur.m_categories.Add(spr.name.ToLower(), spr);
                        }
                    }
                }

            }

            // The load event fires only when no game is waiting. Otherwise the first waiting game
            // is retried, and its own download ends the chain.
            if(m_downloadQueue.Count == 0)
                eventDelay(eventLoad, BundleURL, 0);
            else
            {
                string game = m_downloadQueue[0];
                m_downloadQueue.Remove(game);
                downloadGame(game);
            }
        }

        void Update()
        {
            if (m_www == null) return;
            if (LGEventManager.manager() == null) return;

            // Progress runs from 0 to 1 and is truncated to a whole percent, so 0.375 gives "37".
            m_progress = ((int)(m_www.progress * 100)).ToString();
            Debug.Log("!!!!!!!!!!!!"+m_progress);
        }
    }
}
