/*
 * Room cell whose caption key is "games." plus the first dot segment of m_path, e.g. "cards.poker"
 * gives "games.cards".
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;

public class LGVCategoryTableRoomCell : LGVCategoryCell {

	public LGMRoom m_room;

	public override int type() {
		return 2;
	}

	public override void update() {

		CaptionText.text=localizable("games."+m_room.m_path.Split('.')[0],m_room.m_name);

	}
}
