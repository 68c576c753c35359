/*
 * Shows a table's details and keeps them current from room updates: a large table view plus
 * sections for its convention values and its watchers. On show, the navigation content gives the
 * table model, and a table with id 0 is shown as deleted without any request. Otherwise the scene
 * either enters the room first (room_enter, then table_info2) or, when the user's location is
 * showTableInfo, asks for table_info2 directly; either way it subscribes to the room's room_update
 * event. The table_info2 reply fills the model, sets m_isInTableInfo and calls reload(). The
 * updateLocation methods only set the user location that picks between these two paths.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using SELSALIO.Game;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Models;

/* LGSTableInfo - сцена информации о столе
 * 
 * 		Navigation
 * 				Navigation param = LGMTable или путь стола (string)
 * 
 * 		Base classes
 * 				LGVSceneBase
 * 
 * 		Location
 * 			updateLocationCreate(), updateLocationPlay(), updateLocationWatch() ->
 * 				m_location = "createTableInfo"
 * 
 * 			updateLocationPlayPass(), updateLocationWatchPass() ->
 * 				m_location = "showTableInfo"
 * 
 * 		Events
 * 			/<handle>/<room>/room_update ->
 * 				onRoomUpdate()
 * 
 * 		Methods
 * 			OnLGSceneShowEnd()->
 * 				sendRoomEnter() или sendTableInfo()
 * 
 * 			OnLGSceneHideBegin()->
 * 				eventUnsignAll()
 * 
 * 			open()->
 * 				LGSGame или LGSTablePassword
 */

public class LGSTableInfo : LGVSceneBase, ILGNavbarSegue
{
	/// <summary>
	/// Table being shown. It is taken from the navigation content on show, or built from a path
	/// string when the content is not an LGMTable.
	/// </summary>
	public LGMTable m_table = null;
	[HideInInspector]
	public bool m_isDeletedTable = false;
	[HideInInspector]
	public bool m_isInTableInfo = false;

	/// <summary>
	/// Pairs of caption key and value from the table's convention, rebuilt after each table_info2
	/// reply and table_set update; null leaves the convention section without rows.
	/// </summary>
	Dictionary<string, string> m_convention = null;

	[SerializeField]
	protected RectTransform bigTablePlace = null;
	[SerializeField]
	protected LGVObject bigTablePrefab = null; 
	LGVBigTable m_bigTable = null;

	[SerializeField]
	protected RectTransform tableInfoPlace = null;
	[SerializeField]
	protected LGVObject tableInfoSectionCellPrefab = null;
	[SerializeField]
	protected LGVObject tableInfoCellPrefab = null;
	[SerializeField]
	protected LGVObject tableInfoUserCellPrefab = null;
	/// <summary>
	/// Section cells are created on the first reload and reused afterwards; only their row children
	/// are replaced.
	/// </summary>
	protected LGVTableInfoSectionCell m_conventionCell = null;
	protected LGVTableInfoSectionCell m_watcherCell = null;

	/// <summary>
	/// Resets the table state and instantiates the big table view once; the view gets this scene as
	/// m_scene.
	/// </summary>
	protected override void OnLGSceneCreate()
	{
		base.OnLGSceneCreate();

		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, ""));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));

		m_table = null;
		m_isDeletedTable = false;
		m_convention = null;
		m_isInTableInfo = false;

		//поле к стилу игрового стола
		GameObject go1 = bigTablePrefab.instantiate() as GameObject;
		go1.transform.SetParent(bigTablePlace, false);
		m_bigTable = go1.GetComponent<LGVBigTable>();
		m_bigTable.m_scene = this;
	}

	protected override void OnLGSceneDestroy()
	{
		base.OnLGSceneDestroy();

		// Hides any wait overlay left by a pending request so it does not outlive the scene.
		LGApplication.app().modalmanager().modalWaitHide(true);
	}

	protected override void OnLGSceneShowEnd()
	{
		base.OnLGSceneShowEnd();

		// State is reset on every show because the same scene instance can be shown again for
		// another table.
		m_isInTableInfo = false;
		m_isDeletedTable = false;
		m_convention = null;

		if (content.GetType() == typeof(LGMTable))
		{
			m_table = content as LGMTable;
		}

		if (m_table == null)
		{
			m_table = new LGMTable();
			m_table.m_path = content as string;
		}

		// Event path for the table's room; for example, handle "h" and room 5 give
		// "/h/5/room_update". The same string is rebuilt wherever the subscription is removed.
		string path = "/" + m_table.m_handle + "/" + m_table.m_room + "/room_update";
		// Id 0 means there is no table to load: mark it deleted, drop the subscription and show
		// the empty view without any server call.
		if (m_table.m_id == 0)
		{
			m_isDeletedTable = true;
			eventUnsign(path, onRoomUpdate);

			reload();
			return;
		}

		// The wait overlay is hidden again in onRoomEnter or onTableInfo when the reply arrives.
		LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("tableinfo.title") + " " + m_table.m_id));

		LGMUser me = LGMUser.lgMe();

		// A showTableInfo location skips entering the room and asks for the table info directly.
		if (me.m_location == "showTableInfo")
		{
			sendTableInfo();
		}
		else
		{
			//влетаем в комнату
			sendRoomEnter();
		}

		//подписываемся на обновления комнаты
		eventSign(path, onRoomUpdate);
	}

	protected override void OnLGSceneHideBegin()
	{
		base.OnLGSceneHideBegin();

		// Drops all event subscriptions on leaving, so room updates stop reaching a hidden scene.
		eventUnsignAll();
	}

	protected override void onSleepTry()
	{
		// While the session sleeps, subscriptions are dropped; onWakeTry adds the room
		// subscription back.
		eventUnsignAll();
	}

	protected override void onWakeTry()
	{
		// Shows a wait overlay while the session reopens and resubscribes to the current table's
		// room updates; onWake hides the overlay.
		LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
		//Room
		string path = "/" + m_table.m_handle + "/" + m_table.m_room + "/room_update";
		eventSign(path, onRoomUpdate);
	}

	protected override void onWake()
	{
		LGApplication.app().modalmanager().modalWaitHide(true);
	}

	public void open(LGMTable table)
	{
		// A null table is ignored. Public tables open the game directly, and private ones go to
		// the password scene first.
		if (table != null)
		{
			if (table.m_private == false)
			{
				m_navigator.gotoScene("LGSGame", table);
			}
			else
			{
				m_navigator.gotoScene("LGSTablePassword", table);
			}
		}
	}

	//таблица создана пользователем
	public void updateLocationCreate()
	{
		LGMUser me = LGMUser.lgMe();
		me.m_location = "createTableInfo";
	}

	/// <summary>
	/// Playing or watching without a password uses the same location as creating, so the next show
	/// enters the room before asking for table info.
	/// </summary>
	public void updateLocationPlay()
	{
		LGMUser me = LGMUser.lgMe();
		me.m_location = "createTableInfo";
	}

	/// <summary>
	/// With a password the location is showTableInfo, so the next show skips room_enter and asks
	/// for table_info2 directly.
	/// </summary>
	public void updateLocationPlayPass()
	{
		LGMUser me = LGMUser.lgMe();
		me.m_location = "showTableInfo";
	}

	public void updateLocationWatch()
	{
		LGMUser me = LGMUser.lgMe();
		me.m_location = "createTableInfo";
	}

	public void updateLocationWatchPass()
	{
		LGMUser me = LGMUser.lgMe();
		me.m_location = "showTableInfo";
	}
	
	public void updateLocationInfo()
	{
	}

	/// <summary>
	/// Asks the lobby to enter the table's room with updates on, sending the server version for the
	/// table's game. The reply goes to onRoomEnter.
	/// </summary>
	void sendRoomEnter()
	{
		//полетели смотреть стол - надо сначала слинковаться в комнату
		LGData req = new SELSALIO.Common.LGData("data");
		req.nodeAdd("room");
		req.attrAddInt("room.id", m_table.m_room);
		req.attrAdd("room.handle", m_table.m_handle);
		req.attrAdd("room.update", "on");

		string version = ObriVio.serverVersionForGameWithName(m_table.m_handle);
		req.attrAdd("room.version", version);

		LGApplication.app().session().sendServer("/lobby/room_enter", req, this, onRoomEnter);
	}

	void onRoomEnter(object o)
	{
		LGEvent e = (LGEvent)o;
		LGSessionRequest req = (LGSessionRequest)e.m_data;

		LGApplication.app().modalmanager().modalWaitHide(true);

		// An error here is only logged. Table info is still requested, and a failure there marks
		// the table as deleted.
		if (req.isError() == true || req.msg().isNode("error") == true)
		{
			//просто отмечаемся
			int errcode = req.msg().attrInt("error.code");
			logMsg("<color=red><b>onRoomEnter</b></color> errorHasOccured - " + errcode);
		}

		sendTableInfo();
	}

	/// <summary>
	/// Requests the table's details by id, room and handle; the reply goes to onTableInfo.
	/// </summary>
	void sendTableInfo()
	{
		LGData req = new SELSALIO.Common.LGData("data");
		req.nodeAdd("table");
		req.attrAddInt("table.id", m_table.m_id);
		req.attrAddInt("table.room", m_table.m_room);
		req.attrAdd("table.handle", m_table.m_handle);
		LGApplication.app().session().sendServer("/lobby/table_info2", req, this, onTableInfo);
	}

	void onTableInfo(object o)
	{
		LGEvent e = (LGEvent)o;
		LGSessionRequest req = (LGSessionRequest)e.m_data;

		LGApplication.app().modalmanager().modalWaitHide(true);

		// Any error, whether from the request or as an error node in the reply, is treated as the
		// table no longer existing.
		if (req.isError() == true || req.msg().isNode("error") == true)
		{
			m_isDeletedTable = true;

			//это мы узнали, что вышли из стола из за того, что его не существует
			m_table.clean();

			string path = "/" + m_table.m_handle + "/" + m_table.m_room + "/room_update";
			eventUnsign(path, onRoomUpdate);

			reload();
			return;
		}

		LGData t = req.msg().node("table");
		m_table.updateTableModelByXmlData(t);

		//сообщаем, что мы точно в table_info и апдейтим стол
		m_isInTableInfo = true;

		// The convention is rebuilt from the freshly updated model before reload() redraws the
		// sections.
		m_convention = m_table.m_convention.toDictionaryFromHandle(m_table.m_handle);
		reload();
	}

	/// <summary>
	/// The command's first node names the operation and its first child holds the record. table_add
	/// is ignored, and records whose id differs from this table are skipped.
	/// </summary>
	void onRoomUpdate(object o)
	{
		if (!m_isInTableInfo)
		{
			return;
		}

		LGEvent e = (LGEvent)o;
		LGSessionRequest req = (LGSessionRequest)e.m_data;

		LGData msg = req.cmd();

		LGApplication.app().modalmanager().modalWaitHide(true);

		msg = msg.node(0);
		string s = msg.name();
		if (s == "table_add")
		{
			return;
		}

		LGData rec = msg.node(0);
		int id = rec.attrInt("id");
		if (m_table.m_id != id)
		{
			//не наш стол
			return;
		}

		// table_set carries the new description as desc2 or as desc; desc2 wins when present.
		if (s == "table_set")
		{
			if (rec.isAttr("desc2"))
			{
				m_table.updateTableModelByStringData2(rec.attr("desc2"));
			}
			else
			{
				m_table.updateTableModelByStringData(rec.attr("desc"));
			}
			m_convention = m_table.m_convention.toDictionaryFromHandle(m_table.m_handle);
			reload();
			return;
		}

		// table_del puts the scene into the deleted state and stops further room updates.
		if (s == "table_del")
		{
			//Доска была удалена пользователем
			m_isDeletedTable = true;

			//это мы узнали, что вышли из стола из за того, что его не существует
			m_table.clean();

			string path = "/" + m_table.m_handle + "/" + m_table.m_room + "/room_update";
			eventUnsign(path, onRoomUpdate);

			reload();
		}
	}

	/// <summary>
	/// A deleted table clears the big table and destroys all info rows. Otherwise the model goes to
	/// the big table and both sections are rebuilt.
	/// </summary>
	void reload()
	{
		if (m_isDeletedTable)
		{
			m_bigTable.setTableModel(null);

			clearTableInfo();
			return;
		}

		m_bigTable.setTableModel(m_table);
		reloadConvention();
		reloadWatchers();
	}

	void clearTableInfo()
	{
		// Walks the children backwards so indices stay valid while they are removed; Destroy takes
		// effect at the end of the frame.
		for (int i = tableInfoPlace.childCount - 1; i >= 0; i--)
		{
			Destroy(tableInfoPlace.GetChild(i).gameObject);
		}
	}

	void reloadConvention()
	{
		// The convention section is created once per scene instance and refilled on each reload.
		if (m_conventionCell != null)
		{
			// Removes only LGVTableInfoCell rows and keeps the section's other children.
			// DestroyImmediate removes them before the new rows are added.
			for (int i = m_conventionCell.CellPlace.childCount - 1; i >= 0; i--)
			{
				Transform childT = m_conventionCell.CellPlace.GetChild(i);
				if (childT.GetComponent<LGVTableInfoCell>() != null)
				{
					DestroyImmediate(childT.gameObject);
				}
			}
		}
		else
		{
			GameObject go = tableInfoSectionCellPrefab.instantiate() as GameObject;
			go.transform.SetParent(tableInfoPlace, false);

			m_conventionCell = go.GetComponent<LGVTableInfoSectionCell>();
			m_conventionCell.setCaption(localizable("tableinfo.convention"));
		}

		if (m_convention != null)
		{
			// One row per pair: the key is localized as the caption and the value is shown as is.
			foreach (KeyValuePair<string, string> value in m_convention)
			{
				GameObject go1 = tableInfoCellPrefab.instantiate() as GameObject;
				go1.transform.SetParent(m_conventionCell.CellPlace, false);

				LGVTableInfoCell cell = go1.GetComponent<LGVTableInfoCell>();

				cell.setCaption(localizable(value.Key));
				cell.setValue(value.Value);
			}
		}
	}

	void reloadWatchers()
	{
		if (m_watcherCell == null)
		{
			GameObject go = tableInfoSectionCellPrefab.instantiate() as GameObject;
			go.transform.SetParent(tableInfoPlace, false);

			m_watcherCell = go.GetComponent<LGVTableInfoSectionCell>();
			m_watcherCell.setCaption(localizable("tableinfo.watchers"));
		}

		//удалим старых
		LGVUser user = null;
		// The backwards walk removes only LGVUser children, at once, so old watcher rows are gone
		// before new ones are appended.
		for (int i = m_watcherCell.CellPlace.childCount - 1; i >= 0; i--)
		{
			Transform childT = m_watcherCell.CellPlace.GetChild(i);
			user = childT.GetComponent<LGVUser>();
			if (user != null)
			{
				DestroyImmediate(childT.gameObject);
			}
		}

		//и создадим заново
		for (int i = 0; i < m_table.m_watchers.Count; i++)
		{
			// One user cell per watcher, in the model's order; for example, three watchers give
			// three cells.
			GameObject go1 = tableInfoUserCellPrefab.instantiate() as GameObject;
			go1.transform.SetParent(m_watcherCell.CellPlace, false);

			LGVUser info = go1.GetComponent<LGVUser>();
			info.setUser(m_table.watcher(i), false);
		}
	}
}
