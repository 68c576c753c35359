/*
 * Project image that also shows its background object, but only when the project's theme sprite is
 * found.
 */
using SELSALIO.Modules.Prefab;

using UnityEngine;
using UnityEngine.UI;

public class LGVProjectBG : LGVProject {

	[SerializeField]
	protected GameObject BG;

	protected LGVProjectBG() {
	}

	public override void setProject(int p) {

		if(m_tex!=null) 
		{

			string path=SELSALIO.LGConfig.projectThemeByProject(p);

			if (LGVSpriteStorage.current.m_projects.ContainsKey(path)) 
			{
				BG.SetActive(true);
				m_tex.overrideSprite = LGVSpriteStorage.current.m_projects[path].getSprite();
			} 
			else
			if (LGVSpriteStorage.current.projectUnknown!=null) 
			{
				BG.SetActive(false);
				m_tex.overrideSprite = LGVSpriteStorage.current.projectUnknown.getSprite();
			}
		}
	}
}
