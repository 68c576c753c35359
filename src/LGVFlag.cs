/*
 * Shows a flag sprite chosen by number from the shared sprite storage.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Modules.Prefab;

public class LGVFlag : LGVObject {

	[SerializeField]
	protected Image m_mainFlag;

	protected LGVFlag() {
	}

	public void setFlag(int num) {

		if(m_mainFlag!=null) {

			// The key is "c" plus the number, e.g. 7 gives "c7". An unknown key clears
			// overrideSprite, so the Image's own sprite shows.
			string path="c"+num;

			if (LGVSpriteStorage.current.m_flags.ContainsKey(path)) {
                m_mainFlag.overrideSprite = LGVSpriteStorage.current.m_flags[path].getSprite();
            } else {
                m_mainFlag.overrideSprite = null;
            }
        }
    }
}
