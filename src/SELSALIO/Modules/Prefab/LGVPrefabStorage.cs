/*
 * Picks the prefab variant for the current device: the base class returns its default prefab, and
 * subclasses choose among tablet and long-screen variants by asking LGVRoot.current whether the
 * device is a pad and whether it is long. LGVPrefabStorage holds fixed scene entries plus scene
 * and modal lists, which awake indexes by name.
 */
using SELSALIO.Common.Events;
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Modules.Prefab
{
    using Common;

	[System.Serializable]
	public class DeviceSpecificPrefabBase : LGVObject
	{
		public GameObject defaultPrefab;
		/// <summary>
		/// Overrides LGVObject's prefab hook; at this level every device gets defaultPrefab.
		/// </summary>
		protected override GameObject getPrefab() {
			return defaultPrefab;
		}
	}

	[System.Serializable]
	public class DeviceSpecificPrefabPT : DeviceSpecificPrefabBase
	{
		public GameObject tabPrefab;
		protected override GameObject getPrefab() {
			if (LGVRoot.current.isPad()) {
				return tabPrefab;
			} else {
				return defaultPrefab;
			}
		}
	}

	[System.Serializable]
	public class DeviceSpecificPrefabPTwl : DeviceSpecificPrefabPT
	{
		public GameObject tabLongPrefab;
		/// <summary>
		/// Long pads use tabLongPrefab, other pads tabPrefab, and phones defaultPrefab whatever
		/// their length.
		/// </summary>
		protected override GameObject getPrefab() {
			if (LGVRoot.current.isPad()) {
				if (LGVRoot.current.isLong()) {
					return tabLongPrefab;
				} else {
					return tabPrefab;
				}
			} else {
				return defaultPrefab;
			}
		}
	}

	[System.Serializable]
	public class DeviceSpecificPrefabPwlT : DeviceSpecificPrefabPT
	{
		public GameObject phoneLongPrefab;
		/// <summary>
		/// Mirror of the PTwl case: length matters only on phones, and pads always get tabPrefab.
		/// </summary>
		protected override GameObject getPrefab() {
			if (LGVRoot.current.isPad()) {
				return tabPrefab;
			} else {
				if (LGVRoot.current.isLong()) {
					return phoneLongPrefab;
				} else {
					return defaultPrefab;
				}
			}
		}
	}

	[System.Serializable]
	public class DeviceSpecificPrefabPwlTwl : DeviceSpecificPrefabPwlT
	{
		/// <summary>
		/// Declared again here because this class derives from PwlT, not PTwl.
		/// </summary>
		public GameObject tabLongPrefab;
		/// <summary>
		/// Covers all four combinations; for example, a long phone gets phoneLongPrefab and a short
		/// pad gets tabPrefab.
		/// </summary>
		protected override GameObject getPrefab() {
			if (LGVRoot.current.isPad()) {
				if (LGVRoot.current.isLong()) {
					return tabLongPrefab;
				} else {
					return tabPrefab;
				}
			} else {
				if (LGVRoot.current.isLong()) {
					return phoneLongPrefab;
				} else {
					return defaultPrefab;
				}
			}
		}
	}

    public class LGVPrefabStorage : MonoBehaviour
    {
		public DeviceSpecificPrefabBase sceneAppLoad;
		public DeviceSpecificPrefabBase sceneNotFound;
		public DeviceSpecificPrefabBase sceneDownloading;

		[SerializeField]
		protected DeviceSpecificPrefabBase[] scenes;

		[SerializeField]
		protected DeviceSpecificPrefabBase[] modals;

		public Dictionary<string, DeviceSpecificPrefabBase> m_scenes;
		public Dictionary<string, DeviceSpecificPrefabBase> m_modals;

        public static LGVPrefabStorage current;

		/// <summary>
		/// Keys are the Unity object names lower-cased, so names differing only by case make Add
		/// throw.
		/// </summary>
		public void awake() {
			m_scenes = new Dictionary<string, DeviceSpecificPrefabBase>();
			m_modals = new Dictionary<string, DeviceSpecificPrefabBase>();
			foreach (DeviceSpecificPrefabBase script in scenes) {
				m_scenes.Add(script.name.ToLower(), script);
			}
			foreach (DeviceSpecificPrefabBase script in modals) {
				m_modals.Add(script.name.ToLower(), script);
			}
		}
    }
}
