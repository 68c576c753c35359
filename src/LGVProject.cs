/*
 * Shows the theme sprite for a project number. When that theme is not in storage, it falls back to
 * the storage's unknown-project sprite.
 */
using SELSALIO.Modules.Prefab;

using UnityEngine;
using UnityEngine.UI;

public class LGVProject : LGVObject {

	[SerializeField]
	protected Image m_tex;

	protected LGVProject() {
	}

	public virtual void setProject(int p) {

		if(m_tex!=null) {

			string path=SELSALIO.LGConfig.projectThemeByProject(p);

			if (LGVSpriteStorage.current.m_projects.ContainsKey(path)) {
				m_tex.overrideSprite = LGVSpriteStorage.current.m_projects[path].getSprite();
			} else {
				m_tex.overrideSprite = LGVSpriteStorage.current.projectUnknown.getSprite();
			}
		}
	}




}
