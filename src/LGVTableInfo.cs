/*
 * Shows table details as a reusable view object rather than a scene: a big table view plus
 * convention and watcher sections, kept in sync with room updates. create() takes a table model or
 * a path string and shows the deleted view for id 0. Otherwise it shows a wait overlay, requests
 * table_info2 and subscribes to the room's room_update event. The reply fills the model and calls
 * reload(), which redraws the sections, or clears them for a deleted table. No room_enter request
 * and no navigation messages are sent here.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Models;

public class LGVTableInfo : LGVObject
{
	/// <summary>
	/// Table shown, set by create() from its content.
	/// </summary>
	public LGMTable m_table = null;
	/// <summary>
	/// True when the table has id 0, the info request failed or a table_del update arrived;
	/// reload() then clears the view.
	/// </summary>
	[HideInInspector]
	public bool m_isDeletedTable = false;
	/// <summary>
	/// Gate for onRoomUpdate: events are ignored until a table_info2 reply has filled the model.
	/// </summary>
	[HideInInspector]
	public bool m_isInTableInfo = false;

	Dictionary<string, string> m_convention = null;

	[SerializeField]
	protected RectTransform bigTablePlace = null;
	[SerializeField]
	protected LGVObject bigTablePrefab = null; 
	/// <summary>
	/// Big table view built in Awake and reused for every table.
	/// </summary>
	public LGVBigTable m_bigTable = null;

	[SerializeField]
	protected RectTransform tableInfoPlace = null;
	[SerializeField]
	protected LGVObject tableInfoSectionCellPrefab = null;
	[SerializeField]
	protected LGVObject tableInfoCellPrefab = null;
	[SerializeField]
	protected LGVObject tableInfoUserCellPrefab = null;
	protected LGVTableInfoSectionCell m_conventionCell = null;
	protected LGVTableInfoSectionCell m_watcherCell = null;

	/// <summary>
	/// Resets the state and creates the big table view once per object, so create() can later be
	/// called for each table.
	/// </summary>
	void Awake()
	{
		m_table = null;
		m_isDeletedTable = false;
		m_convention = null;
		m_isInTableInfo = false;

		//поле к стилу игрового стола
		GameObject go1 = bigTablePrefab.instantiate() as GameObject;
		go1.transform.SetParent(bigTablePlace, false);
		m_bigTable = go1.GetComponent<LGVBigTable>();
	}

	/// <summary>
	/// Relies on Awake having built m_bigTable, since reload() uses it. Per-table state is reset so
	/// the object can be reused.
	/// </summary>
	public void create(System.Object content)
	{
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

		// Room event path; for example, handle "h" and room 3 give "/h/3/room_update".
		string path = "/" + m_table.m_handle + "/" + m_table.m_room + "/room_update";
		// Id 0 means there is no table to load: show the deleted view and drop the subscription.
		if (m_table.m_id == 0)
		{
			m_isDeletedTable = true;
			eventUnsign(path, onRoomUpdate);
			reload();
			return;
		}

		// The overlay is hidden by onTableInfo or by the first room update handled after loading.
		LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
		//Table
		sendTableInfo();
		//Room
		eventSign(path, onRoomUpdate);
	}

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

		// Request errors and error nodes in the reply both mean the table no longer exists.
		if (req.isError() || req.msg().isNode("error") == true)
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

		m_convention = m_table.m_convention.toDictionaryFromHandle(m_table.m_handle);
		reload();
	}

	/// <summary>
	/// The operation name comes from the command's first node and the table record from that node's
	/// first child. table_add and records of other tables are ignored.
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

		// desc2 is used instead of desc when the update carries it.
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

		// table_del switches to the deleted view and stops room updates for this table.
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

	/// <summary>
	/// Removes every child of the info area, section cells included; Destroy completes at the end
	/// of the frame.
	/// </summary>
	void clearTableInfo()
	{
		for (int i = tableInfoPlace.childCount - 1; i >= 0; i--)
		{
			Destroy(tableInfoPlace.GetChild(i).gameObject);
		}
	}

	void reloadConvention()
	{
		// The convention section is built once; its rows are rebuilt on every reload.
		if (m_conventionCell == null)
		{
			GameObject go = tableInfoSectionCellPrefab.instantiate() as GameObject;
			go.transform.SetParent(tableInfoPlace, false);

			m_conventionCell = go.GetComponent<LGVTableInfoSectionCell>();
			m_conventionCell.setCaption(localizable("tableinfo.convention"));
		}

		// DestroyImmediate removes only LGVTableInfoCell rows, so rebuilt rows never sit beside
		// old ones.
		for (int i = m_conventionCell.CellPlace.childCount - 1; i >= 0; i--)
		{
			Transform childT = m_conventionCell.CellPlace.GetChild(i);
			if (childT.GetComponent<LGVTableInfoCell>() != null)
			{
				DestroyImmediate(childT.gameObject);
			}
		}

		if (m_convention != null)
		{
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

	/// <summary>
	/// Keeps the section cell, immediately removes its LGVUser rows and adds one cell per watcher
	/// in the model's order.
	/// </summary>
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
			GameObject go1 = tableInfoUserCellPrefab.instantiate() as GameObject;
			go1.transform.SetParent(m_watcherCell.CellPlace, false);

			LGVUser info = go1.GetComponent<LGVUser>();
			info.setUser(m_table.watcher(i), false);
		}
	}
}
