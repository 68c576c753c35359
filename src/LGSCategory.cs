/*
 * Lays out one menu level as a grid of cells, one for each room or subcategory in the shown
 * category's order list, and routes presses to other scenes or modals. Creating the scene sizes
 * the grid, stores the category in a static field, subscribes to the contact and lobby update
 * events and builds the cells. Lobby updates carry per-room user counts. These are written into
 * the room models and then shown on each cell's counter, summed for category cells. m_menuElems
 * maps a room path or category path to its cell so counters can be found later.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Models;

public class LGSCategory : LGVSceneBase {

	/// <summary>
	/// Keyed by room.path(".") or by category m_path; Dictionary.Add throws on a repeated key.
	/// </summary>
	protected Dictionary<string, LGVCategoryCell> m_menuElems;
	[SerializeField]
	protected LGVObject categoryCellPrefab;
	[SerializeField]
	protected LGVObject roomCellPrefab;
	[SerializeField] protected GridLayoutGroup GridLayOutGroup;
	[SerializeField] protected Vector2 grid;
	/// <summary>
	/// Static, so every instance of this scene shares the category of the most recent scene
	/// creation.
	/// </summary>
	public static LGMCategory m_category;

	/// <summary>
	/// Each cell gets its own child object under the grid, and the prefab instance is placed inside
	/// it.
	/// </summary>
	protected LGVCategoryCell CreateCell(LGVObject prefab)
	{
		RectTransform rectTransform = LGVObject.CreateChildrenGameObject(GridLayOutGroup.GetComponent<RectTransform>());
		GameObject obj = prefab.instantiate();
		obj.transform.SetParent(rectTransform, false);
		return obj.GetComponent<LGVCategoryCell>();
	}

	protected override void OnLGSceneCreate() {
		// Divides the scene rect by the grid counts; for example, a width of 1080 with grid.x 3
		// gives cells 360 wide.
		GridLayOutGroup.cellSize = new Vector2(this.gameObject.GetComponent<RectTransform>().rect.width / grid.x,
			this.gameObject.GetComponent<RectTransform>().rect.height / grid.y);
		m_category = content as LGMCategory;
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("lobby." + m_category.m_name, "Main menu")));

		m_menuElems = new Dictionary<string, LGVCategoryCell>();

        eventSign(LGApplication.app().contact().eventName(), this.onContactEvent);
		eventSign("/lobby/lobby_update", this.onGameListUpdate);

		this.updateCells();
	}

	protected virtual void updateCells() {

		if (m_menuElems.Count > 0) {
			m_menuElems.Clear();
		}

		for (int i = 0; i < m_category.m_order.Count; i++) {

			string id = m_category.m_order[i];

			// An id can match both a room and a subcategory, and each match gets its own cell.
			if (m_category.m_rooms.ContainsKey(id)) {
				LGMRoom room = m_category.m_rooms[id];
				LGVCategoryCollectionRoomCell cell = CreateCell(roomCellPrefab).GetComponent<LGVCategoryCollectionRoomCell>();
				m_menuElems.Add(room.path("."), cell);
				cell.m_room = room;
				cell.OnButtonPress = onCellPress;
				cell.showCounter();
				cell.update();
			}

			if (m_category.m_subcategories.ContainsKey(id)) {
				LGMCategory category = m_category.m_subcategories[id];
				LGVCategoryCollectionCategoryCell cell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryCollectionCategoryCell>();
				m_menuElems.Add(category.m_path, cell);
				cell.m_category = category;
				cell.OnButtonPress = onCellPress;

				// The bank category shows no counter.
				if (category.m_path == "bank")
				{
					cell.hideCounter();
				} else
				{
					cell.showCounter();
				}
				cell.update();
			}

		}
	}

	/// <summary>
	/// Each entry reads as "path:count,...". For example, "a.b:12,40" sets the room whose path is
	/// a.b to 12 users. Entries whose path matches no room are skipped.
	/// </summary>
	protected virtual void updateInfo(string[] rooms) {

		foreach (string str in rooms) {
			string path = str.Substring(0, str.IndexOf(':'));
			foreach (LGMRoom room1 in m_category.allRooms()) {
				if (room1.path(".") == path) {
					room1.m_userCount = LGCommon.stringToInt(str.Substring(str.IndexOf(':') + 1).Split(',')[0]);
					break;
				}
			}
		}

		// A category cell shows the sum of users over all its rooms, so rooms with 3 and 5 users
		// give "8"; a room cell shows its own count.
		foreach (LGVCategoryCell cell in m_menuElems.Values) {
			if (cell.type() == LGVCategoryCell.LGVCategoryCellType.LGVCategoryCategoryCellType) {
				LGVCategoryCollectionCategoryCell ccell = cell as LGVCategoryCollectionCategoryCell;
				LGMCategory category = ccell.m_category;

                // These categories keep whatever counter they already have and get no room sum.
                if (category.m_name == "chat")
                    continue;

                if (category.m_name == "contact")
                    continue;

                if (category.m_name == "userfind")
                    continue;

                if (category.m_name == "bank")
                    continue;

                if (category.m_name == "pointsget")
                    continue;


				int count = 0;
				foreach (LGMRoom room2 in category.allRooms()) {
					count += room2.m_userCount;
				}
				cell.setCounter(count.ToString());

			} else {
				LGVCategoryCollectionRoomCell rcell = cell as LGVCategoryCollectionRoomCell;
				LGMRoom room = rcell.m_room;
				cell.setCounter(room.m_userCount.ToString());
			}
		}
	}

	public void onGameListUpdate(LGEvent e) {
		LGSessionRequest request = (LGSessionRequest)e.m_data;
		if (request.isError()) {
			return;
		}
		string str = request.cmd().attrStr("handle_set.point.info");
		// Nothing changes when the attribute is missing; otherwise the entries are split on ';'.
		if (str != null) {
			string[] rooms = str.Split(new char[] { ';' });
			LGApplication.app().modalmanager().modalWaitHide(false);
			this.updateInfo(rooms);
		}
	}

	public void onContactEvent(LGEvent e) {
        // Only the cell registered under the path contact.1 shows the size of the contact list.
        if (m_menuElems.ContainsKey("contact.1")) {
            m_menuElems["contact.1"].setCounter(LGApplication.app().contact().m_usersContact.Count.ToString());
        }
    }

	public override void onHardBackButtonPress() {
		LGApplication.app().modalmanager().modalShow("LGVModalExit", true);
	}

    protected override void onWakeTry()
    {
        LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
    }
	protected virtual void onCellPress(LGVCategoryCell cell)
	{

		if (cell.type() == LGVCategoryCell.LGVCategoryCellType.LGVCategoryCategoryCellType)
		{
			LGVCategoryCollectionCategoryCell ccell = cell as LGVCategoryCollectionCategoryCell;
			LGMCategory category = ccell.m_category;

			// chat and contact match by substring, with chat checked first; every other name must
			// match exactly.
			if (category.m_name.Contains("chat")) {
				m_navigator.gotoScene("LGSChat");
			}
			else if (category.m_name.Contains("contact")) {
				m_navigator.gotoScene("LGSContacts");
			}
			else if (category.m_name == "userfind") {
				m_navigator.gotoScene("LGSUserFind");
			}
			else if (category.m_name == "bank") {
				// Guests get the enter modal instead of the bank scene.
				if (LGApplication.app().session().isGuest()) {
					LGApplication.app().modalmanager().modalShow("LGVModalEnter", true);
				} else {
					m_navigator.gotoScene("LGSBank");
				}
			}
			else if (category.m_name == "pointsget") {
				if (LGApplication.app().session().isGuest())
				{
					LGApplication.app().modalmanager().modalShow("LGVModalEnter", true);
				}
				else
				{
					LGApplication.app().modalmanager().modalShow("LGVModalPointsget", true);
				}
			}
			else {
				// Any other category opens another instance of this scene with the subcategory as
				// its content.
				m_navigator.gotoScene("LGSCategory", category);
			}
		}
		else
		{
			LGVCategoryCollectionRoomCell rcell = cell as LGVCategoryCollectionRoomCell;
			LGMRoom room = rcell.m_room;
			m_navigator.gotoScene("LGSRoom", room);
		}
	}

}
