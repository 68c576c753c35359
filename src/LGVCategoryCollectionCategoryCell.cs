/*
 * Category cell that shows the localized category name and, in WebGL players only, an icon from
 * the sprite storage.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;
using SELSALIO.Modules.Prefab;

public class LGVCategoryCollectionCategoryCell : LGVCategoryCell {

	public LGMCategory m_category;

	public override int type() {
		return 1;
	}

	public override void update() {

        CaptionText.text = localizable("lobby." + m_category.m_name,m_category.m_name);

        // The storage key is the second-to-last dot segment of m_icon, e.g. "cat.chess.png" gives
        // "chess".
        if (m_category.m_icon.Length > 0 && Application.platform == RuntimePlatform.WebGLPlayer) {
            setImages(LGVSpriteStorage.current.m_categories[m_category.m_icon.Split('.')[m_category.m_icon.Split('.').Length - 2]].getSprite());
        }

    }
}
