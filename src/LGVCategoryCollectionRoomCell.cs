/*
 * Room cell that shows the localized room caption, a WebGL-only icon found the same way as for
 * categories, and the room's user count.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;
using SELSALIO.Modules.Prefab;

public class LGVCategoryCollectionRoomCell : LGVCategoryCell {

	public LGMRoom m_room;

	public override int type() {
		return 2;
	}

	public override void update() {

		// The key is built from m_handle, and the room name is passed as the second argument.
		CaptionText.text=localizable("games."+m_room.m_handle,m_room.m_name);
        

        if (m_room.m_icon.Length > 0 && Application.platform == RuntimePlatform.WebGLPlayer) {
            setImages(LGVSpriteStorage.current.m_categories[m_room.m_icon.Split('.')[m_room.m_icon.Split('.').Length - 2]].getSprite());                        
        }

        setCounter("" + m_room.m_userCount);
    }
}
