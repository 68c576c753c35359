/*
 * Shows a room's game tables as a paged grid of cells, keeping three lists for tables on earlier
 * pages, the visible page and later pages. onStart builds the grid of places, and setRoom builds
 * the room's filter list and loads each filter's saved state, so both must run before update,
 * paging or filtering. update rebuilds everything from the room's tables, while the three-flag
 * update overload applies one table change at a time through addItem, deleteItem or updateItem.
 * m_presentedTables ties each visible table to its place index, and findFreePositionForTable and
 * the insert and remove helpers use it to decide which places are free. Paging moves the old cells
 * onto a fading overlay and slides new cells in from one screen width away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Common.File;
using SELSALIO.Modules;


public class LGVQuickCollection : LGVObject 
{	
	/// <summary>
	/// Prefab for one table cell; it is also used for the Destroyed placeholders left in emptied
	/// places.
	/// </summary>
	[SerializeField] protected LGVObject	tableCellPrefab;
	/// <summary>
	/// Prefab used for each grid place and for the full-size overlay that carries old cells away
	/// when paging.
	/// </summary>
	[SerializeField] protected LGVObject	freePrefab;

	/// <summary>
	/// Grid places in row-major order, top row first; null until onStart runs, so the place helpers
	/// need onStart to have run first.
	/// </summary>
	protected	List<RectTransform> places;
	
	public LGSRoomQuick m_scene;
	
	protected bool isAnim;
	
	/// <summary>
	/// Tables on pages before the visible one, in page order.
	/// </summary>
	public List<LGMTable> m_tablesBefore;
	public List<LGMTable> m_tables;
	/// <summary>
	/// Tables that passed filtering but did not fit on the visible page; addItem and the paging
	/// methods take from and add to it.
	/// </summary>
	public List<LGMTable> m_tablesAfter;
	/// <summary>
	/// Visible table to place index. Each index appears at most once, because
	/// insertTableToPositionWithOffset rejects an index already present.
	/// </summary>
	public Dictionary<LGMTable, int> m_presentedTables;
	
	LGMRoom m_room;
	/// <summary>
	/// Room path to selected table id; 0 means no selection for that room.
	/// </summary>
	public Hashtable m_idSelectedTableForRoom;
	
	/// <summary>
	/// Target size of one place; onStart divides the collection's rect by it to get the column and
	/// row counts.
	/// </summary>
	public	Vector2 		cellSize 			= Vector2.one;
	public	string			m_sortColumn;
	public	bool			m_sortAscendingOrder;
	
	public	List<LGVFilter>		m_filters;
	
	protected LGVQuickCollection()
	{
		m_tablesBefore = new List<LGMTable>();
		m_tables = new List<LGMTable>();
		m_tablesAfter = new List<LGMTable>();
		m_presentedTables = new Dictionary<LGMTable, int>();
		
		m_idSelectedTableForRoom = new Hashtable();

		m_sortColumn = string.Empty;
		m_sortAscendingOrder = true;
		
		// Stays null until setRoom, so every filter method throws if it is called before setRoom.
		m_filters = null;
	}
	
	/// <summary>
	/// Picks a filter set by room handle, then loads saved filter states. Filter order matters,
	/// because readFilter and saveFilter name each state file by the filter's list index.
	/// </summary>
	public void setRoom(LGMRoom room)
	{
		m_room = room;
		
		if(room.m_handle == "nardid") {
			m_filters = new List<LGVFilter>();
			m_filters.Add(new LGVFilterNardidMars(new int[]{1, 2}));
			m_filters.Add(new LGVFilterSuitable());
			m_filters.Add(new LGVFilterNardidBets(m_room.m_bets));
		}else if(room.m_handle == "nardik") {
			m_filters = new List<LGVFilter>();
			m_filters.Add(new LGVFilterSuitable());
			m_filters.Add(new LGVFilterBets(m_room.m_bets));
		}else if(room.m_handle == "preference") {
			m_filters = new List<LGVFilter>();
			m_filters.Add(new LGVFilterSuitable());
			m_filters.Add(new LGVFilterBets(m_room.m_bets));
		}else if(room.m_handle == "thousand") {
			m_filters = new List<LGVFilter>();
			m_filters.Add(new LGVFilterSuitable());
			m_filters.Add(new LGVFilterBets(m_room.m_bets));
		}else if(room.m_handle == "shashki") {
			m_filters = new List<LGVFilter>();
			m_filters.Add(new LGVFilterSuitable());
			m_filters.Add(new LGVFilterBets(m_room.m_bets));
			
		}else if(room.m_handle == "shahmati") {
			m_filters = new List<LGVFilter>();
			m_filters.Add(new LGVFilterSuitable());
			m_filters.Add(new LGVFilterBets(m_room.m_bets));
		}else if(room.m_handle == "poddavki") {
			m_filters = new List<LGVFilter>();
			m_filters.Add(new LGVFilterSuitable());
			m_filters.Add(new LGVFilterBets(m_room.m_bets));
		}else if(room.m_handle == "ugolki") {
			m_filters = new List<LGVFilter>();
			m_filters.Add(new LGVFilterSuitable());
			m_filters.Add(new LGVFilterBets(m_room.m_bets));
		}else {
			m_filters = new List<LGVFilter>();
			m_filters.Add(new LGVFilterPlaces(m_room.m_places));
			m_filters.Add(new LGVFilterSuitable());
			m_filters.Add(new LGVFilterBets(m_room.m_bets));
		}
		
		readFilter();
	}
	
	/// <summary>
	/// Loads each filter's saved state from a per-user, per-room file whose name ends with the
	/// filter's index; a missing or empty file gives state 0.
	/// </summary>
	public void readFilter()
	{
		for(int ii = 0; ii < m_filters.Count; ii++) {
			LGVFilter filter = m_filters[ii];
			string filename = "userData/user" + LGApplication.app().session().id() + "/" + m_room.m_handle + "filter" + ii;
			LGFileString fs = new LGFileString();
			fs.load(filename);
			string content = fs.contentString();
			
			filter.m_currentStateOfTheContent = 0;
			if(content != null && content.Length > 0) {
				filter.m_currentStateOfTheContent = LGCommon.stringToInt(content);
			}
		}
		
		

		// Only the nardid set has the linked mars and bet filters, so the other rooms stop here.
		if(m_room.m_handle != "nardid") {
			return;
		}
		// Starts at 0 so that, with no mars filter, the bet filter is given state 0.
		int marsFilterCurrentStateOfTheContent = 0;
		foreach(LGVFilter filter in m_filters) {
			if(filter.GetType() == typeof(LGVFilterNardidMars)) {
				marsFilterCurrentStateOfTheContent = filter.m_currentStateOfTheContent;
				break;
			}
		}
		
		// Refreshes the bet filter's content from the loaded mars state, so the bet choices agree
		// with the mars choice restored from disk.
		foreach(LGVFilter filter in m_filters) {
			if(filter.GetType() == typeof(LGVFilterNardidBets)) {
				(filter as LGVFilterNardidBets).changeBetContent(marsFilterCurrentStateOfTheContent);
				break;
			}
		}
	}
	
	/// <summary>
	/// Writes each filter's state as a decimal string to the same file readFilter reads, so a later
	/// readFilter restores it.
	/// </summary>
	public void saveFilter()
	{
		for(int ii = 0; ii < m_filters.Count; ii++) {
			LGVFilter filter = m_filters[ii];
			string filename = "userData/user" + LGApplication.app().session().id() + "/" + m_room.m_handle + "filter" + ii;
			LGFileString fs = new LGFileString();
			fs.contentStringSet(filter.m_currentStateOfTheContent.ToString());
			fs.save(filename);
		}
	}
	
	/// <summary>
	/// True when at least one filter reports itself active; update(bool, bool, LGMTable) uses this
	/// to decide whether an existing table must be checked against the filters again.
	/// </summary>
	public bool isFilter()
	{
		foreach(LGVFilter filter in m_filters) {
			if(filter.isFilter())
				return true;
		}
		
		return false;
	}
	
	
	/// <summary>
	/// ANDs every filter's verdict; once one fails, &amp;&amp; stops calling the later filters. An
	/// empty filter list passes every table.
	/// </summary>
	public bool isSatisfyFilteringCriteriaWithTable(LGMTable table)
	{
		bool result = true;
		foreach(LGVFilter filter in m_filters) {
			result = result && filter.isSatisfy(table);
		}
		return result;
	}
	
	/// <summary>
	/// Keeps the room tables that pass every filter, in the dictionary's enumeration order, which
	/// is the order update places them in.
	/// </summary>
	public List<LGMTable> filter(Dictionary<int, LGMTable> tables)
	{
		List<LGMTable> res = new List<LGMTable>();
			
		foreach(LGMTable table in tables.Values)
		{
			if(isSatisfyFilteringCriteriaWithTable(table)) {
				res.Add(table);
			}
		}
		
		return res;
	}
	
	/// <summary>
	/// Steps the filter to its next content state and wraps around: with 3 entries, state 2 becomes
	/// (2 + 1) % 3 = 0.
	/// </summary>
	public void changeFilter(LGVFilter filter)
	{
		int prevState = filter.m_currentStateOfTheContent;

		filter.m_currentStateOfTheContent++;
		filter.m_currentStateOfTheContent %= filter.m_content.Count;

		
		if(m_room.m_handle != "nardid") {
			return;
		}
		// Only a change of the mars filter affects the bet filter; other filters need nothing
		// more.
		if (filter.GetType() != typeof(LGVFilterNardidMars)) {
			return;
		}
		// Tells the bet filter the old and new mars states before swapping its content, so its own
		// state can be carried across.
		foreach(LGVFilter f in m_filters) {
			if(f.GetType() == typeof(LGVFilterNardidBets)) {
				(f as LGVFilterNardidBets).changeBetStateWhenMoveFromPreviousStateToCurrentState(prevState, filter.m_currentStateOfTheContent);
				(f as LGVFilterNardidBets).changeBetContent(filter.m_currentStateOfTheContent);
				break;
			}
		}
	}
	
	/// <summary>
	/// If the balance covers the room's first bet nothing changes; otherwise the suitable filter
	/// goes back to state 0, and only the first such filter is reset.
	/// </summary>
	public void resetFilters()
	{
		long balance = LGApplication.app().session().balance();
		
		if(balance >= m_room.m_bets[0]) {
			return;
		}
		
		foreach(LGVFilter f in m_filters) {
			if(f.GetType() == typeof(LGVFilterSuitable)) {
				f.m_currentStateOfTheContent = 0;
				return;
			}
		}
	}
	
	public void readSort() {
	}
	
	public void saveSort() {
	}
	
	public List<LGMTable> sortPresentationModel(List<LGMTable> tables)
	{
		
		
		return tables;
	}
	
	/// <summary>
	/// Rebuilds the grid from scratch: filter the room's tables, sort if a column is set, clear
	/// everything, then fill free places in order. Tables beyond the last place go to
	/// m_tablesAfter.
	/// </summary>
	public void update()
	{
		List<LGMTable> filteredTables = filter(m_room.m_tables);
		
		if(m_sortColumn.Length > 0) {
			filteredTables = sortPresentationModel(filteredTables);
		}
		
		// removeAllTables uses DestroyImmediate, so the places have no children when the inserts
		// below check childCount.
		removeAllTables();
				
		for(int i = 0; i < filteredTables.Count; i++)
		{
			LGMTable tbl = filteredTables[i];
			int pos = findFreePositionForTable();
			if(pos >= 0) {
				m_tables.Add(tbl);
				insertTableToPositionWithOffset(tbl, pos, 0);
			}
			else {
				m_tablesAfter.Add(tbl);
			}
		}
	}
	
	/// <summary>
	/// Moves the visible page onto m_tablesBefore and frees its positions, so
	/// findFreePositionForTable sees every place as free.
	/// </summary>
	public void nextPage()
	{
		while(m_tables.Count > 0) {
			m_tablesBefore.Add(m_tables[0]);
			m_presentedTables.Remove(m_tables[0]);
			m_tables.RemoveAt(0);
		}
		
		// Overlay the size of the whole collection; the old cells are put on it so they fade and
		// shrink together, and the fade removes it when it finishes.
		GameObject poffscreen = freePrefab.instantiate();
		poffscreen.transform.SetParent(this.transform, false);
		RectTransform rectTransffrom = poffscreen.GetComponent<RectTransform>();
		rectTransffrom.sizeDelta = (this.transform as RectTransform).rect.size;
		rectTransffrom.anchoredPosition = Vector2.zero;
		
			
		LGVAlphaTween fade = LGVAlphaTween.Begin(poffscreen, 0.7f, 0f);
		fade.delay = 0f;
		fade.steeperCurves = true;
		fade.method = LGVTweenBase.Method.EaseIn;
		fade.destroyOnFinished = true;
		
		LGVScaleTween scale = LGVScaleTween.Begin(poffscreen, 0.65f, new Vector3(0.8f, 0.8f, 0.8f));
		scale.delay = 0f;
		scale.steeperCurves = true;
		scale.method = LGVTweenBase.Method.EaseIn;


		
		
		// Only the first cell under each place is moved to the overlay, which empties places that
		// hold one cell.
		for(int i = 0; i < places.Count; i++)
		{
			if(places[i].transform.childCount > 0)
			{
				LGVQuickTableCell cell = places[i].GetComponentInChildren<LGVQuickTableCell>();
				cell.transform.SetParent(rectTransffrom);
			}
		}
		
		
		
		
		
		// Fills the freed places from the front of m_tablesAfter. The width offset starts each new
		// cell one screen width to the right before moving it back.
		while(m_tablesAfter.Count > 0)
		{
			LGMTable tbl = m_tablesAfter[0];
			int newPos = findFreePositionForTable();
			if(newPos >= 0)
			{			
				insertTableToPositionWithOffset(tbl, newPos, LGApplication.app().width());
				m_tables.Add(tbl);
				
				m_tablesAfter.Remove(tbl);
			}
			else {
				break;
			}
		}
	}
	
	/// <summary>
	/// Destroys the cell's GameObject; a null cell is ignored.
	/// </summary>
	public void destroyCell(LGVObject o)
	{
		if(o != null && o.gameObject != null) {
			UnityEngine.Object.Destroy(o.gameObject);
		}
	}
	
	/// <summary>
	/// Puts the visible tables back at the front of m_tablesAfter, last one first, so their order
	/// stays as it was.
	/// </summary>
	public void prevPage()
	{
		while(m_tables.Count > 0) {
			m_tablesAfter.Insert(0, m_tables[m_tables.Count - 1]);
			m_presentedTables.Remove(m_tables[m_tables.Count - 1]);
			m_tables.RemoveAt(m_tables.Count - 1);
		}
		
		GameObject poffscreen = freePrefab.instantiate();
		poffscreen.transform.SetParent(this.transform, false);
		RectTransform rectTransffrom = poffscreen.GetComponent<RectTransform>();
		rectTransffrom.sizeDelta = (this.transform as RectTransform).rect.size;
		rectTransffrom.anchoredPosition = Vector2.zero;
		
			
		LGVAlphaTween fade = LGVAlphaTween.Begin(poffscreen, 0.7f, 0f);
		fade.delay = 0f;
		fade.steeperCurves = true;
		fade.method = LGVTweenBase.Method.EaseIn;
		fade.destroyOnFinished = true;
		
		LGVScaleTween scale = LGVScaleTween.Begin(poffscreen, 0.65f, new Vector3(0.8f, 0.8f, 0.8f));
		scale.delay = 0f;
		scale.steeperCurves = true;
		scale.method = LGVTweenBase.Method.EaseIn;


		
		
		
		for(int i = 0; i < places.Count; i++)
		{
			if(places[i].transform.childCount > 0)
			{
				LGVQuickTableCell cell = places[i].GetComponentInChildren<LGVQuickTableCell>();
				cell.transform.SetParent(rectTransffrom);
			}
		}
		
		
		
		
				
		// With fewer earlier tables than places, earlier tables are used first, then later ones
		// fill the rest of the page. Cells enter from one screen width to the left.
		if(m_tablesBefore.Count < places.Count) {
			
			while(findFreePositionForTable() >= 0)
			{
				int newPos = findFreePositionForTable();
				if(m_tablesBefore.Count > 0)
				{
					LGMTable tbl = m_tablesBefore[0];
					insertTableToPositionWithOffset(tbl, newPos, -LGApplication.app().width());
					m_tables.Add(tbl);
					
					m_tablesBefore.Remove(tbl);
					
				}
				else
				if(m_tablesAfter.Count > 0)
				{
					LGMTable tbl = m_tablesAfter[0];
					insertTableToPositionWithOffset(tbl, newPos, -LGApplication.app().width());
					m_tables.Add(tbl);
					
					m_tablesAfter.Remove(tbl);
					
				}
				else {
					break;
				}
			}
		}
		else
		{
			// Otherwise the last places.Count earlier tables form the page. Each Remove shifts the
			// next table down to index, so with 10 earlier tables and 4 places, tables 6, 7, 8 and
			// 9 are taken in order.
			int index = m_tablesBefore.Count - places.Count;
			while(findFreePositionForTable() >= 0)
			{
				int newPos = findFreePositionForTable();
				LGMTable tbl = m_tablesBefore[index];
				insertTableToPositionWithOffset(tbl, newPos, -LGApplication.app().width());
				m_tables.Add(tbl);
				
				m_tablesBefore.Remove(tbl);
			}
		}
	}
	
	/// <summary>
	/// Applies one change to one table and chooses delete, add or update. Example: with a filter
	/// active, a visible table that no longer passes it gets br_p_del and is deleted, even though
	/// neither flag was passed.
	/// </summary>
	public	void	update(bool isAddToModels, bool isDelFromModels, LGMTable modelTable)
	{
		string	path = m_room.m_path;

		// True when this table is the one remembered as selected for the current room.
		bool br_isSelectedTable = m_idSelectedTableForRoom.ContainsKey(path) && (int)m_idSelectedTableForRoom[path] == modelTable.m_id;
		
		bool br_isSatisfySearchFilter = isSatisfyFilteringCriteriaWithTable(modelTable);
		
		bool br_isSort = m_sortColumn != null && m_sortColumn.Length > 0;
		

		
		bool br_p 		= true;
		bool br_p_add 	= isAddToModels;
		bool br_p_del 	= isDelFromModels;

		
		// A new table that fails the filters is never shown, so there is nothing to do.
		if(isAddToModels && !br_isSatisfySearchFilter) {
			// nothing	
			return;
		}
		
		bool isExist = m_tables.Contains(modelTable) || m_tablesAfter.Contains(modelTable) || m_tablesBefore.Contains(modelTable);
		// Deleting the selected table clears the room's selection to 0 before anything else is
		// checked.
		if(isDelFromModels) {
			if (br_isSelectedTable)
			{
				m_idSelectedTableForRoom[path] = 0;
			}
			
			if(!isExist) {
				// nothing
				return;
			}
			
			br_p = false;
		}
		
		
		// fucking filters
		if(isFilter())
		{
			// With filters active, whether the table is already held and whether it passes decide
			// the action. A table that is held and still passes keeps the flags it came with.
			if(!isExist && !br_isSatisfySearchFilter) {
				// nothing
				return;
			}
			// not changed
			
			if(!isExist && br_isSatisfySearchFilter) {
				br_p_add = true;
			}
			else if(isExist && !br_isSatisfySearchFilter) {
				br_p = false;
				br_p_del = true;
			}           
			
		}
		
		if(br_p_add && br_p_del) {
			logMsg("REALLY UPDATE DEL &&& ADD FUCK!!!");
		}
		else if(br_p_add) {
			logMsg("REALLY UPDATE ADD");			
		}
		else if(br_p_del) {
			logMsg("REALLY UPDATE DEL");
		}
		else {
			logMsg("REALLY UPDATE");
		}

		
		// Delete wins over add when both flags are set.
		if(br_p_del) {
			deleteItem(modelTable);
		}
		else if(br_p_add) {
			addItem(modelTable);
		}
		else {
			updateItem(modelTable);
		}
	}
		
		

	/// <summary>
	/// Shows the table in the first free place, or queues it on m_tablesAfter when the page is
	/// full.
	/// </summary>
	public void addItem(LGMTable table)
	{
		int pos = findFreePositionForTable();
		if(pos == -1) {
			m_tablesAfter.Add(table);
		}
		else
		{
			if(m_presentedTables.ContainsKey(table)) {
				logMsg("ERROR!!!! ADD PRESENTED TABLE");
				return;
			}
			m_tables.Add(table);
			insertTableToPositionWithOffset(table, pos, 0);
		}
	}
	
	/// <summary>
	/// A visible table is removed from its place, which then holds a Destroyed placeholder; the
	/// place is not refilled here. A table on another page is simply dropped from its list.
	/// </summary>
	public void deleteItem(LGMTable table)
	{
		if(m_tables.Contains(table)) {
			if(!m_presentedTables.ContainsKey(table)) {
				logMsg("ERROR!!!! DEL NOT PRESENTED TABLE");
				return;
			}
			
			int pos = m_presentedTables[table];
			// List.Remove drops only the first occurrence of the table.
			m_tables.Remove(table); // warn - here is dependent on occurance 
			
			removeTableFromPosition(pos);
			
		}
		else
		if(m_tablesAfter.Contains(table))
		{
			m_tablesAfter.Remove(table);
		}
		else
		if(m_tablesBefore.Contains(table))
		{
			m_tablesBefore.Remove(table);
		}
	}
	
	/// <summary>
	/// A visible table has its cell refreshed in place. A table from an earlier page is moved to
	/// the end of m_tablesAfter.
	/// </summary>
	public void updateItem(LGMTable table) 
	{
		if(m_tables.Contains(table)) 
		{
			if(!m_presentedTables.ContainsKey(table)) {
				logMsg("ERROR!!!! UPDATE NOT PRESENTED TABLE");
				return;
			}

			int pos = m_presentedTables[table];
			LGVQuickTableCell cell = places[pos].GetComponentInChildren<LGVQuickTableCell>();
			cell.update();
		}
		else
		if(m_tablesBefore.Contains(table))
		{
			m_tablesBefore.Remove(table);
			m_tablesAfter.Add(table);
		}
	}
	
	/// <summary>
	/// Stores the table's id as the current room's selection, adding the key if the room has none
	/// yet.
	/// </summary>
	public void rememberSelection(LGMTable t)
    {
        string pt = m_room.m_path;
        if (m_idSelectedTableForRoom.ContainsKey(pt))
        {
            m_idSelectedTableForRoom[pt] = 0;
        }

        int tableId = t.m_id;
        if (m_idSelectedTableForRoom.ContainsKey(pt))
        {
            m_idSelectedTableForRoom[pt] = tableId;
        }
        else
        {
            m_idSelectedTableForRoom.Add(pt, tableId);
        }
    }
	
	/// <summary>
	/// Returns whether a selection is still valid. If the remembered table is no longer in the
	/// room, the selection is reset to 0 and false is returned.
	/// </summary>
	public bool restoreSelection(bool jumpToSelectedItem)
	{
		string path = m_room.m_path;	
		// A room with nothing remembered is treated as 0; 0 means no selection.
		int id = m_idSelectedTableForRoom[path] != null ? (int)m_idSelectedTableForRoom[path] : 0;

		if(id == 0) {
			return false;
		}
		
		
		if(!m_room.m_tables.ContainsKey(id)) {
			m_idSelectedTableForRoom[path] = 0;
			return false;
		}
		
		m_scene.updateTextInvintations();
		
		return true;
	}
	
	/// <summary>
	/// Shows the touched table as the big table, remembers it and clears the highlight on every
	/// cell under this object, the overlay included.
	/// </summary>
	public void onCellTouch(LGMTable t)
	{
		m_scene.setBigTable(t);
		
		rememberSelection(t);
		m_scene.updateTextInvintations();
		
		LGVQuickTableCell[] cells = base.GetComponentsInChildren<LGVQuickTableCell>();
		foreach(LGVQuickTableCell cell in cells) {
			cell.turnOffHighlight();
		}
	}
	
	/// <summary>
	/// The play and watch handlers differ in the scene location update they call and in
	/// m_wantToWatch, which is set before the scene opens the table.
	/// </summary>
	public void onCellPlayTouch(LGMTable table)
	{
		logMsg("LGVQuickCollection: onCellPlayTouch");
		
		m_scene.updateLocationPlay();
		
		table.m_wantToWatch = false;
		m_scene.open(table);
	}
	
	public void onCellPlayPassTouch(LGMTable table)
	{
		logMsg("LGVQuickCollection: onCellPlayPassTouch");
		
		
		
		table.m_wantToWatch = false;
		m_scene.updateLocationPlayPass();
		m_scene.open(table);
	}
	
	public void onCellWatchTouch(LGMTable table)
	{
		logMsg("LGVQuickCollection: onCellWatchTouch");
		
		m_scene.updateLocationWatch();
		
		
		table.m_wantToWatch = true;
		m_scene.open(table);
	}
	
	public void onCellWatchPassTouch(LGMTable table)
	{
		logMsg("LGVQuickCollection: onCellWatchPassTouch");
		
		m_scene.updateLocationWatchPass();
		
		table.m_wantToWatch = true;
		m_scene.open(table);
	}
	
	public void onCellLockTouch(LGMTable table)
	{
		logMsg("LGVQuickCollection: onCellLockTouch");
	}
	

	// position managment
	public int placeCount
	{
		// Returns 0 before onStart has built the places.
		get 
		{
			if(places != null) {
				return places.Count;
			}
			
			return 0;
		}
	}
	
	/// <summary>
	/// Returns the lowest place index not held in m_presentedTables, or -1 if every place is taken;
	/// each check scans the dictionary's values.
	/// </summary>
	public int findFreePositionForTable()
	{
		for(int i = 0; i < places.Count; i++)
		{
			if(!m_presentedTables.ContainsValue(i)) {	// free
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Records the table at pos, then builds its cell under that place. A nonzero offset shifts the
	/// cell by offset and then moves it back by -offset with 1.2f as the third argument.
	/// </summary>
	public void insertTableToPositionWithOffset(LGMTable tbl, int pos, int offset)
	{
		if(m_presentedTables.ContainsValue(pos)) {
			logMsg("ERROR!!!! TRY TO ADD TO OCCUPIED POSITION");
			return;
		}
		
		m_presentedTables.Add(tbl, pos);
				
		
		if(places[pos].transform.childCount != 0) {
			LGVQuickTableCell oldcell = places[pos].transform.GetChild(places[pos].transform.childCount - 1).GetComponent<LGVQuickTableCell>();
			// Only a Destroyed placeholder may be replaced; a live cell aborts the insert. The last
			// child is checked, since a cell destroyed this frame may still sit before it.
			if(oldcell.state == LGVQuickTableCell.QuickTableCellState.Destroyed) {
				UnityEngine.Object.Destroy(oldcell.gameObject);
			}
			else {
				logMsg("ERROR!!!! TRY TO ADD TO OCCUPIED CELL");
				return;
			}		
		}
		
		
		
		GameObject go = tableCellPrefab.instantiate();
		go.transform.SetParent(places[pos], false);
		
		LGVQuickTableCell cell = go.GetComponent<LGVQuickTableCell>();
		cell.setTable(tbl);
		cell.setCollection(this);
		cell.state = LGVQuickTableCell.QuickTableCellState.Places;
		
		
		if(offset != 0) {
			cell.move(offset, 0);
			cell.move(-offset, 0, 1.2f);
		}
	}
	
	/// <summary>
	/// Finds the table at pos by a reverse lookup, unregisters it and swaps its live cell for a
	/// Destroyed placeholder with a null table, so insertTableToPositionWithOffset can later take
	/// the place.
	/// </summary>
	public void removeTableFromPosition(int pos)
	{
		if(!m_presentedTables.ContainsValue(pos)) {
			logMsg("ERROR!!!! TRY TO REMOVE FROM NON-OCCUPIED POSITION");
			return;
		}
		
		LGMTable tbl = null;
		foreach(LGMTable t in m_presentedTables.Keys){
			if(m_presentedTables[t] == pos) {
				tbl = t;
			}
		}
		
		m_presentedTables.Remove(tbl);
		
		if(places[pos].transform.childCount == 0) {
			logMsg("ERROR!!!! TRY TO REMOVE FROM NON-OCCUPIED CELL");
			return;
		}
		else {
			LGVQuickTableCell cell = places[pos].GetComponentInChildren<LGVQuickTableCell>();
			if(cell.state != LGVQuickTableCell.QuickTableCellState.Destroyed) {
				UnityEngine.Object.Destroy(cell.gameObject);
			}
			else {
				logMsg("ERROR!!!! TRY TO DESTROY A DESTROYED CELL");
				return;
			}
		}
		
		GameObject go = tableCellPrefab.instantiate();
		go.transform.SetParent(places[pos], false);
		
		LGVQuickTableCell c = go.GetComponent<LGVQuickTableCell>();
		c.setTable(null);
		c.setCollection(this);
		c.state = LGVQuickTableCell.QuickTableCellState.Destroyed;
		
	}
	
	/// <summary>
	/// Picks the first place that has no child or whose cell is a Destroyed placeholder. It goes by
	/// the cells alone and never writes to m_presentedTables, unlike
	/// insertTableToPositionWithOffset.
	/// </summary>
	public int insertTable(LGMTable tbl, int offset)
	{
		for(int i = 0; i < places.Count; i++)
		{
			if(places[i].transform.childCount == 0) {
				GameObject go = tableCellPrefab.instantiate();
				go.transform.SetParent(places[i], false);
				
				LGVQuickTableCell cell = go.GetComponent<LGVQuickTableCell>();
				cell.setTable(tbl);
				cell.setCollection(this);
				cell.state = LGVQuickTableCell.QuickTableCellState.Places;
				
				if(offset != 0) {
					cell.move(offset, 0);
					cell.move(-offset, 0, 1.2f);
				}

				return i;
			}
			else {
				LGVQuickTableCell cell = places[i].GetComponentInChildren<LGVQuickTableCell>();
				
				if(cell.state == LGVQuickTableCell.QuickTableCellState.Destroyed) {
					UnityEngine.Object.Destroy(cell.gameObject);
					
					GameObject go = tableCellPrefab.instantiate();
					go.transform.SetParent(places[i], false);

					cell = go.GetComponent<LGVQuickTableCell>();
					cell.setTable(tbl);
					cell.setCollection(this);
					cell.state = LGVQuickTableCell.QuickTableCellState.Places;
					
					if(offset != 0) {
						cell.move(offset, 0);
						cell.move(-offset, 0, 1.2f);
					}
					return i;
				}
			}
		}

		return -1;
	}
	
	/// <summary>
	/// Marks the first child of each place for destruction at the end of the frame and leaves the
	/// table lists and m_presentedTables as they are.
	/// </summary>
	public void removePresentedTables()
	{
		for(int i = 0; i < places.Count; i++)
		{
			if(places[i].transform.childCount > 0) {
				UnityEngine.Object.Destroy(places[i].transform.GetChild(0).gameObject);
			}
		}
	}
	
	/// <summary>
	/// Destroys the first cell of each place at once and clears all lists and the position map,
	/// leaving the places empty for a rebuild.
	/// </summary>
	public void removeAllTables()
	{
		if(places != null) {
			for(int i = 0; i < places.Count; i++)
			{
				if(places[i].transform.childCount > 0) {
					UnityEngine.Object.DestroyImmediate(places[i].transform.GetChild(0).gameObject);
				}
			}
		}
		
		m_tablesBefore.Clear();
		m_tables.Clear();
		m_tablesAfter.Clear();
		
		m_presentedTables.Clear();
	}
	
	public override void onStart()
	{
		base.onStart();
		
		RectTransform rectTransform = base.GetComponent<RectTransform>();
		
		// Column and row counts are the whole number of cells that fit, but at least 1. Example: a
		// 600x400 rect with 200x150 cells gives 3 columns and 2 rows.
		int width = Mathf.Max(Mathf.FloorToInt(rectTransform.rect.width / cellSize.x), 1);
		int height = Mathf.Max(Mathf.FloorToInt(rectTransform.rect.height / cellSize.y), 1);
		
		// Splits the rect evenly among those counts, so places may be larger than cellSize; the
		// example gives 200x200 places.
		Vector2 placeSize = new Vector2(rectTransform.rect.width/ width, rectTransform.rect.height / height);
		
		places = new List<RectTransform>();
		for(int i = 0; i < height; i++)
		{
			for(int j = 0; j < width; j++)
			{
				GameObject go = freePrefab.instantiate();
				go.transform.SetParent(base.transform, false);
				RectTransform rtransform = go.GetComponent<RectTransform>();				
				rtransform.sizeDelta = placeSize;
				// Positions are measured from the rect's centre, with rows going down from the
				// top. In the example the first place sits at (-200, 100).
				rtransform.anchoredPosition = new Vector2(j * placeSize.x + placeSize.x / 2 - rectTransform.rect.width / 2, - i * placeSize.y - placeSize.y / 2  + rectTransform.rect.height / 2);
				
				places.Add(rtransform);
			}
		}
	}

	/// <summary>
	/// Clears the cells and all table lists through removeAllTables.
	/// </summary>
	public void destroy()
	{
		removeAllTables();
		
		m_tablesBefore.Clear();
		m_tables.Clear();
		m_tablesAfter.Clear();
	}
}
