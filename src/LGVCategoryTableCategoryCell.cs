/*
 * Category cell that only shows the category name, localized under the key "lobby." plus the name.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;

public class LGVCategoryTableCategoryCell : LGVCategoryCell {

	public LGMCategory m_category;

	public override int type() {
		return 1;
	}

	public override void update() {

		CaptionText.text=localizable("lobby."+m_category.m_name,m_category.m_name);

	}
}
