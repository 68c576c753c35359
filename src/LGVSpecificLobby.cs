/*
 * Picks the prefab whose name contains the current project name, ignoring case, falling back to
 * defaultPrefab.
 */
using SELSALIO.Common;
using SELSALIO.Modules.Prefab;
using UnityEngine;

public class LGVSpecificLobby : DeviceSpecificPrefabBase
{
	public GameObject[] prefabs;

	protected override GameObject getPrefab()
	{
		string project = LGVRoot.current.ProjectName;

		foreach(var g in prefabs)
		{
			if (g.name.ToLower().Contains(project.ToLower()))
				return g;
		}

		return defaultPrefab;
	}
}
