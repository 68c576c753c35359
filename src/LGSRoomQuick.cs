/*
 * Runs a room screen that lists game tables in a paged, filtered collection next to a large
 * preview of the selected table. On show it either enters the room on the server (room_enter) or
 * only asks for its tables (room_info2), depending on m_segueWithServerNotification. It then
 * subscribes to the room's room_update events to change or delete tables live. Server replies fill
 * the shared LGMRoom model, and update then rebuilds the filters, the collection, the invitation
 * labels and the paging buttons. The room_leave message is sent from hide or destroy, and only
 * while m_isInRoomYet records an earlier enter that has not been left.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SELSALIO.Common;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Session;
using SELSALIO.Models;
using System.Collections.Generic;
using SELSALIO.Game;

using Hashtable = System.Collections.Hashtable;

public class LGSRoomQuick : LGVSceneBase, ILGNavbarSegue
{
	[SerializeField]
	protected LGVObject		BigTablePrefab;
	[SerializeField]
	protected RectTransform	BigTablePlace;

	[SerializeField]
	protected LGVObject		CellCollectionPrefab;
	[SerializeField]
	protected RectTransform	CellCollectionPlace;

	[SerializeField]
	protected Button		CreateLeftButton;
	[SerializeField]
	protected Button		CreateRightButton;
	[SerializeField]
	protected Button 		PrevButton;
	[SerializeField]
	protected Button 		NextButton;
	[SerializeField]
	protected Button		TableInfoButton;
	[SerializeField]
	protected Button		Filter1Button;
	[SerializeField]
	protected Button		Filter2Button;
	[SerializeField]
	protected Button		Filter3Button;

	[SerializeField]
	protected Text			TableInvitationLabel;
	[SerializeField]
	protected Text			CollectionInvitationLabel;
	[SerializeField]
	protected Text			CollectionInvitationCreateButtonLabel;
	[SerializeField]
	protected Text			Filter1ButtonLabel;
	[SerializeField]
	protected Text			Filter2ButtonLabel;
	[SerializeField]
	protected Text			Filter3ButtonLabel;

	protected LGVBigTable			m_bigTable		= null;
	protected LGVQuickCollection	m_collection	= null;
	/// <summary>
	/// Copied from the launch count on create. The low-balance redirect uses it to choose LGSHello
	/// (below 2) or LGSBalance, then increments it.
	/// </summary>
	private int						m_launch		= 0;
	/// <summary>
	/// Time of the last low-balance redirect; the next one waits until LGCommon.now() has moved
	/// more than 600000 past it.
	/// </summary>
	private long					m_wasInRoom		= 0;
	/// <summary>
	/// Gate for onRoomUpdate. It becomes true only after a successful enter or info reply, or for
	/// an unsupported game, and is cleared on show, hide, sleep and wake.
	/// </summary>
	private bool					m_isInRoom		= false;
	/// <summary>
	/// True once room_enter has been sent; sendRoomLeave checks and clears it, so a hide followed
	/// by a destroy sends the leave only once.
	/// </summary>
	private bool					m_isInRoomYet	= false;
	private LGMRoom					m_room			= null;
	/// <summary>
	/// 0 after destroy, 1 for normal navigation (enter on show, leave on hide), and -1 when set by
	/// updateLocation* before opening table info or a pass scene. With -1 the hide skips room_leave
	/// and the next show sends room_info2 instead of entering again.
	/// </summary>
	private int						m_segueWithServerNotification = 0;

	public void onAnyPlacesTouch()
	{
		onFilterButtonTouch(0);
	}

	public void onSuitableTouch()
	{
		onFilterButtonTouch(1);
	}

	public void onBlindsTouch()
	{
		onFilterButtonTouch(2);
	}

	/// <summary>
	/// The left button pages backwards, because onScrollRight calls prevPage; this matches a
	/// rightward swipe in onDragEnd.
	/// </summary>
	public void onLeftScrollButtonTouch()
	{
		onScrollRight(null);
	}

	public void onRightScrollButtonTouch()
	{
		onScrollLeft(null);
	}

	/// <summary>
	/// Navbar option 1 works as a create-table button.
	/// </summary>
	protected override void onNavbarOption1ButtonPress()
	{
		base.onNavbarOption1ButtonPress();
		onCreateTouch();
	}

	protected override void OnLGSceneCreate()
	{
		base.OnLGSceneCreate();

		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, string.Empty));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));

		GameObject cellCollection = CellCollectionPrefab.instantiate();
		cellCollection.transform.SetParent(CellCollectionPlace, false);
		m_collection = cellCollection.GetComponent<LGVQuickCollection>();
		m_collection.m_scene = this;

		GameObject bigTable = BigTablePrefab.instantiate();
		bigTable.transform.SetParent(BigTablePlace, false);
		m_bigTable = bigTable.GetComponent<LGVBigTable>();
		m_bigTable.m_scene = this;

		Filter1ButtonLabel.text = localizable("filters.FilterPlacesAll", "any places");
		Filter2ButtonLabel.text = localizable("filters.FilterNardidMarsAll", "all types");
		Filter3ButtonLabel.text = localizable("filters.FilterBetsAll", "any bet");
		TableInvitationLabel.text = localizable("quick.TableTextInvitation", "Please select table to view it");
		CollectionInvitationLabel.text = localizable("quick.CollectionTextInvitation", "There are no suitable tables here, please cteate your own");
		CollectionInvitationCreateButtonLabel.text = localizable("quick.CollectionTableCreateButton", "Create table");
		TableInvitationLabel.gameObject.SetActive(false);
		CollectionInvitationLabel.gameObject.SetActive(false);
		CollectionInvitationCreateButtonLabel.gameObject.SetActive(false);
		TableInfoButton.interactable = false;

		// These keep their values across hide and show and are only defaulted here; the 0 left by
		// OnLGSceneDestroy becomes 1, so a re-created scene enters the room on its next show.
		if(m_room == null)
			m_room = new LGMRoom();
		if(m_segueWithServerNotification == 0)
			m_segueWithServerNotification = 1;
		m_isInRoom = false;
		m_isInRoomYet = false;
		m_launch = LGApplication.app().launchCount();
	}

	protected override void OnLGSceneDestroy()
	{
		base.OnLGSceneDestroy();
		
		LGApplication.app().modalmanager().modalWaitHide(true);
		
		// sendRoomLeave reads the room id and handle, so it must run before m_room.clean().
		sendRoomLeave();
		
		m_room.clean();

		m_collection.destroy();
		m_collection = null;
		
		m_isInRoom = false;
		m_isInRoomYet = false;
		
		m_segueWithServerNotification = 0;
	}

	protected override void OnLGSceneShowEnd()
	{
		base.OnLGSceneShowEnd();

		// Low-balance redirect: with a balance of 2000 and the last redirect over 600000 ago, it
		// goes to LGSHello on early launches and to LGSBalance otherwise. It returns before any
		// server call or event subscription.
		if (LGApplication.app().session().balance() < 2500 && LGCommon.now()-m_wasInRoom > 600000)
		{
			m_wasInRoom = LGCommon.now();
			if(m_launch < 2)
				m_navigator.gotoScene("LGSHello");
			else
				m_navigator.gotoScene("LGSBalance");
			m_launch ++;
			return;
		}

		setTitle("Комната");

		// content may be an LGMRoom or a path string; with a string, a fresh room gets only
		// m_path.
		m_room = content as LGMRoom;
		if(m_room == null)
		{
			m_room = new LGMRoom();
			m_room.m_path = content as string;
		}
		
		m_collection.setRoom(m_room);
		
		// An unsupported game gets no server request or subscription, but both flags are set true,
		// so a later hide with segue 1 or a destroy sends room_leave for it.
		if(ObriVio.isSupportedGame(m_room.m_handle) == false)
		{
			logMsg("<color=red><b>OnLGSceneShowEnd Game is not supported!</b></color>");
			m_isInRoomYet = true;
			m_isInRoom = true;
			return;
		}

		m_isInRoom = false;
		
		if(m_segueWithServerNotification == 1) // was created from navigation
		{
			// A normal navigation drops the old tables, and update(false) then draws empty lists
			// with the invitations and paging disabled while the wait modal shows.
			m_room.clean();
		}
		
		setTitle(m_room.m_handle);

		LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
		
		if(m_segueWithServerNotification == 1)
			update(false);
		
		// Any earlier selection may be stale, so the preview is cleared until the user picks
		// again.
		m_bigTable.setTableModel(null);
		TableInfoButton.interactable = false;

		if(m_segueWithServerNotification == 1) // was created from navigation
		{
			sendRoomEnter();
		}
		else
			sendRoomInfo();

		// Resets to the default so the next hide and show use enter and leave unless another
		// updateLocation* sets -1.
		m_segueWithServerNotification = 1;

		// m_isInRoom stays false until a reply arrives, so updates that come in before it are
		// dropped by onRoomUpdate.
		eventSign(m_room.m_path + "/room_update", onRoomUpdate);
	}

	protected override void OnLGSceneHideBegin()
	{
		base.OnLGSceneHideBegin();

		m_isInRoom = false;
		if(m_segueWithServerNotification == 1) // was created from navigation
		sendRoomLeave();

		// Drops the room_update subscription; it is signed again on the next show or in onWake.
		eventUnsignAll();
	}

	public void setBigTable(LGMTable table)
	{
		m_bigTable.setTableModel(table);
		TableInvitationLabel.gameObject.SetActive(false);
		TableInfoButton.interactable = true;
	}

	protected override void onSleepTry()
	{
		m_isInRoom = false;
		eventUnsignAll();
	}

	protected override void onWakeTry()
	{
		// onWake hides this modal and shows it again; onRoomInfo hides it when the reply arrives.
		LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
	}

	protected override void onWake()
	{
		LGApplication.app().modalmanager().modalWaitHide(true);
		m_isInRoom = false;
		LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
		// A wake only refreshes the tables with room_info2 and does not send room_enter again.
		eventSign(m_room.m_path + "/room_update", onRoomUpdate);
		sendRoomInfo();
	}

	protected void setTitle(string title)
	{
		// The title becomes part of the localization key "game." + title with an empty fallback,
		// so a missing key leaves the caption empty.
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("game." + title, string.Empty)));
	}

	public void onTableInfoTouch()
	{
		if(m_bigTable != null && m_bigTable.m_table != null)
		{
			// Sets the segue to -1 so that leaving for the info scene does not send room_leave,
			// and returning sends room_info2.
			updateLocationInfo();
			m_navigator.gotoScene("LGSTableInfo", m_bigTable.m_table);
		}
	}

	public void onCreateTouch()
	{
		long balance = LGApplication.app().session().balance();
		if (balance < 2500)
		{
			m_navigator.gotoScene("LGSBalance");
			return;
		}
		updateLocationCreate();
		// A new LGMTable for this room's handle and id is handed to the game scene.
		m_navigator.gotoScene("LGSGame", new LGMTable(m_room.m_handle, m_room.m_id, 0));
	}

	/// <summary>
	/// Same as onCreateTouch except that a low balance leads to LGSBank.
	/// </summary>
	public void onCreateTouch2()
	{
		long balance = LGApplication.app().session().balance();
		if (balance < 2500)
		{
			m_navigator.gotoScene("LGSBank");
			return;
		}
		updateLocationCreate();
		m_navigator.gotoScene("LGSGame", new LGMTable(m_room.m_handle, m_room.m_id, 0));
	}

	public void onDragBegin(BaseEventData bed)
	{
	}
	
	public void onDragEnd(BaseEventData bed)
	{
		PointerEventData ped = bed as PointerEventData;
		// Swipe of more than 10 units: pressing at x=300 and releasing at 250 gives 50, so the
		// next page shows; pressing at 250 and releasing at 300 gives -50, so the previous page
		// shows.
		if (ped.pressPosition.x - ped.position.x > 10)
		{
			onScrollLeft(null);
		}
		else if (ped.pressPosition.x - ped.position.x < -10)
		{
			onScrollRight(null);
		}
	}

	protected void onScrollLeft(LGEvent e)
	{
		// Pages only when more tables exist, then clears the preview if its table is not on the
		// now visible page.
		if(m_collection.m_tablesAfter.Count > 0)
			m_collection.nextPage();
		if(m_collection.m_tables.Contains(m_bigTable.m_table) == false)
			m_bigTable.setTableModel(null);
		updateTextInvintations();
		updateScrollIndicators();
	}
	
	protected void onScrollRight(LGEvent e)
	{
		if(m_collection.m_tablesBefore.Count > 0)
			m_collection.prevPage();
		if(m_collection.m_tables.Contains(m_bigTable.m_table) == false)
			m_bigTable.setTableModel(null);
		updateTextInvintations();
		updateScrollIndicators();
	}

	public void onFilterButtonTouch(int filterIndex)
	{
		// Some rooms have only two filters (LGVQuickCollection.setRoom); their third button does nothing.
		if(filterIndex >= m_collection.m_filters.Count) return;
		LGVFilter activeFilter = m_collection.m_filters[filterIndex];
		
		// Applies the filter, relabels the buttons, rebuilds the list, refreshes the labels and
		// paging, and then persists the filter choice.
		m_collection.changeFilter(activeFilter);
		updateFiltersNames();

		m_collection.update();
		updateTextInvintations();
		updateScrollIndicators();
		m_collection.saveFilter();
	}

	public void updateTextInvintations()
	{
		TableInvitationLabel.gameObject.SetActive(false);
		CollectionInvitationLabel.gameObject.SetActive(false);
		CollectionInvitationCreateButtonLabel.gameObject.SetActive(false);

		// Three cases. When no table exists on any page, the create invitation shows with a
		// balance-dependent text: below 2500 one key, below 10000 another (for example 5000),
		// otherwise the default. Otherwise the table invitation shows while nothing is previewed,
		// or always when m_idSelectedTableForRoom is empty.
		if (m_collection.m_tables.Count+m_collection.m_tablesAfter.Count+m_collection.m_tablesBefore.Count == 0)
		{
			m_collection.removePresentedTables();
			CollectionInvitationLabel.gameObject.SetActive(true);
			CollectionInvitationLabel.text = LGApplication.app().session().balance() < 2500 ? localizable("quick.CollectionTextInvitationBalance", string.Empty) : 
				LGApplication.app().session().balance() < 10000 ? localizable("quick.CollectionTextInvitationBalance2", string.Empty) :
				localizable("quick.CollectionTextInvitation", string.Empty);
			CollectionInvitationCreateButtonLabel.gameObject.SetActive(true);
			CollectionInvitationCreateButtonLabel.text = LGApplication.app().session().balance() < 2500 ? localizable("quick.CollectionTableCreateButtonBalance", "Create table"):
				localizable("quick.CollectionTableCreateButton", "Create table");
		}
		else if (m_collection.m_idSelectedTableForRoom.Count > 0)
		{
			if(m_bigTable.m_table == null)
			{
				TableInvitationLabel.gameObject.SetActive(true);
				TableInvitationLabel.text = localizable("quick.TableTextInvitation", string.Empty);
			}
		}
		else
		{
			TableInvitationLabel.gameObject.SetActive(true);
			TableInvitationLabel.text = localizable("quick.TableTextInvitation", string.Empty);
		}
	}

	public void updateScrollIndicators()
	{
		// Paging buttons follow whether pages exist before or after the current one.
		if (m_collection.m_tables.Count+m_collection.m_tablesAfter.Count+m_collection.m_tablesBefore.Count == 0)
		{
			PrevButton.interactable = false;
			NextButton.interactable = false;
		}
		else
		{
			PrevButton.interactable = m_collection.m_tablesBefore.Count > 0;
			NextButton.interactable = m_collection.m_tablesAfter.Count > 0;
		}
	}

	public void resetFilters()
	{
		m_collection.resetFilters();
	}

	public void updateFiltersNames()
	{
		// Expects at least two filters; the third label is set only when a third filter exists.
		string fName1 = m_collection.m_filters[0].getName();
		Filter1ButtonLabel.text = fName1;
		string fName2 = m_collection.m_filters[1].getName();
		Filter2ButtonLabel.text = fName2;
		if(m_collection.m_filters.Count < 3) return;
		string fName3 = m_collection.m_filters[2].getName();
		Filter3ButtonLabel.text = fName3;
	}

	public void open(LGMTable table)
	{
		// Public tables open in the game scene and private ones in the password scene; null is
		// ignored.
		if(table != null)
		{
			if(table.m_private == false)
				m_navigator.gotoScene("LGSGame", table);
			else
				m_navigator.gotoScene("LGSTablePassword", table);
		}
	}
	
	public void updateLocationCreate()
	{
	}
	
	public void updateLocationPlay()
	{
	}
	
	public void updateLocationPlayPass()
	{
		// A pass scene is entered without leaving the room, and the return refreshes with
		// room_info2.
		m_segueWithServerNotification = -1;
	}
	
	public void updateLocationWatch()
	{
	}

	public void updateLocationWatchPass()
	{
		m_segueWithServerNotification = -1;
	}

	public void updateLocationInfo()
	{
		m_segueWithServerNotification = -1;
		LGMUser lguser = LGMUser.lgMe();
		// Marks the shared current user as viewing table info.
		lguser.m_location = "showTableInfo";
	}
	
	private void sendRoomEnter()
	{
		// Set before the reply, so a leave is sent even if the enter reply never arrives.
		m_isInRoomYet = true;
		LGData msg = new LGData("data");
		msg.nodeAdd("room");
		msg.attrAddInt("room.id", m_room.m_id);
		msg.attrAdd("room.handle", m_room.m_handle);
		msg.attrAdd("room.update", "on");
		// The version sent with the enter comes from ObriVio for this game handle.
		string version = ObriVio.serverVersionForGameWithName(m_room.m_handle);
		msg.attrAdd("room.version", version);
		LGApplication.app().session().sendServer("/lobby/room_enter", msg, this, onRoomEnter);
	}
	
	private void sendRoomInfo()
	{
		LGData msg = new LGData("data");
		msg.nodeAdd("room");
		msg.attrAddInt("room.id", m_room.m_id);
		msg.attrAdd("room.handle", m_room.m_handle);
		// Requests the table list without entering; m_isInRoomYet is left unchanged.
		LGApplication.app().session().sendServer("/lobby/room_info2", msg, this, onRoomInfo);
	}
	
	private void sendRoomLeave()
	{
		if(!m_isInRoomYet) return;
		
		LGData msg = new LGData("data");
		msg.nodeAdd("room");
		msg.attrAddInt("room.id", m_room.m_id);
		msg.attrAdd("room.handle", m_room.m_handle);
		
		msg.attrAdd("room.return", "1");
		// No reply handler, so the leave is sent and forgotten.
		LGApplication.app().session().sendServer("/lobby/room_leave", msg, null, null);
		
		m_isInRoomYet = false;
	}
	
	private void onRoomEnter(object o)
	{
		LGEvent e = (LGEvent)o;
		LGSessionRequest req = (LGSessionRequest)e.m_data;
		LGApplication.app().modalmanager().modalWaitHide(true);
		// A failure is either a request error or an "error" node in the reply. m_isInRoom then
		// stays false and room updates are ignored.
		if(req.isError() || req.msg().isNode("error"))
		{
			int error = req.msg().attrInt("error.code");
			logMsg("<color=red><b>onRoomEnter</b></color> errorHasOccured - "+error);
		}
		else
		{
			// Tables come under "tables" here, but under "room.tables" in onRoomInfo.
			LGData msg = req.msg().node("tables");
			m_room.updateTableModelsByData(msg);
			m_isInRoom = true;
			m_isInRoomYet = true;
			update(true);
			updateScrollIndicators();
		}
	}

	private void onRoomInfo(object o)
	{
		LGEvent e = (LGEvent)o;
		LGSessionRequest req = (LGSessionRequest)e.m_data;
		LGApplication.app().modalmanager().modalWaitHide(true);

		if(req.isError())
		{
			logMsg("<color=red><b>onRoomInfo</b></color> errorHasOccured - "+req.error());
			// On error the lists are blanked as while waiting, and m_isInRoom stays false.
			update(false);
		}
		else
		{
			LGData msg = req.msg().node("room.tables");
			m_room.updateTableModelsByData(msg);
			m_isInRoom = true;
			update(true);
			updateScrollIndicators();
		}
	}
	
	private void onRoomUpdate(object o)
	{
		if(m_isInRoom == false) return;
		
		LGEvent e = (LGEvent)o;
		LGSessionRequest req = (LGSessionRequest)e.m_data;
		
		LGData msgCmd = req.cmd();
		
		// The command's first child names the operation, and that child's first child carries the
		// table data with its "id".
		msgCmd = msgCmd.node(0);
		string op = msgCmd.name();
		
		// table_add is not handled in this method.
		if(op == "table_add") return;
		
		LGData msg = msgCmd.node(0);
		int idt = msg.attrInt("id");
		
		LGMTable table = null;
		m_room.m_tables.TryGetValue(idt, out table);
		bool isNew = (table == null);
		
		bool isDestroyed = false;
		if(op == "table_del")
			isDestroyed = true;
		
		// Deleting a table the model does not hold changes nothing.
		if(isNew && isDestroyed)
		{
			return;
		}
		
		if(isDestroyed)
		{
			m_room.m_tables.Remove(idt);
		}
		else	
			table = m_room.updateTableModelByData(msg);
		
		m_collection.update(isNew, isDestroyed, table);
		
		// When the preview shows this table, it is refreshed if the table is still on the current
		// page and cleared otherwise. A deleted table is the old instance just removed from the
		// model.
		if(m_bigTable.m_table == table)
		{
			if(m_collection.m_tables.Contains(table))
				m_bigTable.setTableModel(table);
			else
			{
				m_bigTable.setTableModel(null);
				TableInfoButton.interactable = false;
			}
		}
		updateTextInvintations();
		updateScrollIndicators();
	}
	
	private void update(bool force)
	{
		TableInfoButton.interactable = false;
		// Every rebuild calls resetFilters first and then relabels the filter buttons from the
		// result.
		resetFilters();
		updateFiltersNames();
		m_collection.update();
		// Without force, the invitations and paging are hidden instead of being computed, for the
		// states while waiting or after an error.
		if(force)
		{
			updateTextInvintations();
			updateScrollIndicators();
		}
		else
		{
			TableInvitationLabel.gameObject.SetActive(false);
			CollectionInvitationLabel.gameObject.SetActive(false);
			CollectionInvitationCreateButtonLabel.gameObject.SetActive(false);
			NextButton.interactable = false;
			PrevButton.interactable = false;
		}
	}
}
