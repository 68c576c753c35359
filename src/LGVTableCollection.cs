/*
 * Lays out a room's tables as a grid of cells and keeps it in step with the room model. setRoom
 * picks a filter set by room handle and loads each filter's saved state. update() rebuilds every
 * cell from the tables that pass all filters, while update(bool, bool, table) decides per table
 * whether to add, delete or refresh one cell. Cells are appended as children, and
 * m_presentedTables records each table's child index, which removals must keep aligned. Taps from
 * cells go to the room scene, and the last tapped table id is remembered per room path.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Common.File;
using SELSALIO.Modules;

public class LGVTableCollection : LGVObject
{
    [SerializeField] protected LGVObject tableCellPrefab;
    [SerializeField] protected LGVObject freePrefab;

    public LGSRoomWeb m_scene;

    protected bool isAnim;

    public Vector2 cellSize = Vector2.one;
    
    //================================================================================TablesBefore&&&After
    public List<LGMTable> m_tablesBefore;
    /// <summary>
    /// Tables that currently have a cell; m_tablesAfter holds filtered-in tables without a cell,
    /// and m_tablesBefore is only removed from or moved out of in this class.
    /// </summary>
    public List<LGMTable> m_tables;
    public List<LGMTable> m_tablesAfter;
    
    /// <summary>
    /// Maps each table with a cell to its child index under this transform; the index is passed to
    /// GetChild, so it must match sibling order.
    /// </summary>
    public  Dictionary<LGMTable,int>  m_presentedTables;

    private LGMRoom m_room;
    
    /// <summary>
    /// Room path to selected table id, stored as a boxed int; 0 means no selection.
    /// </summary>
    public Hashtable m_idSelectedTableForRoom;
    //=======================SORT
    public  string  m_sortColumn;
    public  bool    m_sortAscendingOrder;
    //========================FILTER
    public  List<LGVFilter>  m_filters;
    //================================================================================INIT
    protected LGVTableCollection()
    {
	    m_tablesBefore      = new List<LGMTable>();
        m_tables            = new List<LGMTable>();
        m_tablesAfter       = new List<LGMTable>();
        
        m_presentedTables   = new Dictionary<LGMTable, int>();
        
        m_idSelectedTableForRoom = new Hashtable();
      
        m_sortColumn = string.Empty;
        m_sortAscendingOrder = true;
        
        // Stays null until setRoom, and every filter method iterates it, so setRoom must run
        // first.
        m_filters = null;
    }

    public void  setRoom(LGMRoom room)
    {
      m_room = room;
      
      // Each branch builds three filters, and the second is always LGVFilterSuitable. List
      // position matters because saved states are stored per index. shashki, shahmati and poddavki
      // share the same time filter options.
      if(room.m_handle == "nardid")
      {
        m_filters = new List<LGVFilter>();
        m_filters.Add(new LGVFilterNardidMars(new int[] {1,2}));
        m_filters.Add(new LGVFilterSuitable());
        m_filters.Add(new LGVFilterNardidBets(m_room.m_bets));
      }else if(room.m_handle == "nardik")
      {
        m_filters = new List<LGVFilter>();
        m_filters.Add(new LGPMFilterNardikMaxScore(new int[] {1,3,5,7}));
        m_filters.Add(new LGVFilterSuitable());
        m_filters.Add(new LGVFilterBets(m_room.m_bets));
      }else if(room.m_handle == "preference")
      {
        m_filters = new List<LGVFilter>();
        m_filters.Add(new LGPMFilterPrefGameType(new int[] {1,2,3}));
        m_filters.Add(new LGVFilterSuitable());
        m_filters.Add(new LGVFilterBets(m_room.m_bets));
      }else if(room.m_handle == "thousand")
      {
        m_filters = new List<LGVFilter>();
        m_filters.Add(new LGPMFilterThousandGameType(new int[] {1,2}));
        m_filters.Add(new LGVFilterSuitable());
        m_filters.Add(new LGVFilterBets(m_room.m_bets));
      }else if(room.m_handle == "shashki")
      {
        m_filters = new List<LGVFilter>();
        m_filters.Add(new LGPMFilterShashkiTimes(new int[] {60,120,300,600,1200,1800}));
        m_filters.Add(new LGVFilterSuitable());
        m_filters.Add(new LGVFilterBets(m_room.m_bets));
      }else if(room.m_handle == "shahmati")
      {
        m_filters = new List<LGVFilter>();
        m_filters.Add(new LGPMFilterShashkiTimes(new int[] {60,120,300,600,1200,1800}));
        m_filters.Add(new LGVFilterSuitable());
        m_filters.Add(new LGVFilterBets(m_room.m_bets));
      }else if(room.m_handle == "poddavki")
      {
        m_filters = new List<LGVFilter>();
        m_filters.Add(new LGPMFilterShashkiTimes(new int[] {60,120,300,600,1200,1800}));
        m_filters.Add(new LGVFilterSuitable());
        m_filters.Add(new LGVFilterBets(m_room.m_bets));
      }else if(room.m_handle == "ugolki")
      {
        m_filters = new List<LGVFilter>();
        m_filters.Add(new LGPMFilterUgolkiGameType(new int[] {1,2,3}));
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
    //============================================================================new filter&&sort
    public  void  readFilter()
    {
      for(int j=0;j<m_filters.Count;j++)
      {
        LGVFilter filter = m_filters[j] as LGVFilter;
        
        // The name joins session user id, room handle and filter index: user 42 in room nardik,
        // filter 1, reads userData/user42/nardikfilter1. A missing or empty file leaves state 0.
        string fileName = "userData/user"+ LGApplication.app().session().id().ToString() + "/" + m_room.m_handle + "filter" + j.ToString();
        
        LGFileString fileString = new LGFileString();
        fileString.load(fileName);
        string buf = fileString.contentString();
        
        filter.m_currentStateOfTheContent = 0;
        
        if(buf != null && buf.Length > 0)
        {
          filter.m_currentStateOfTheContent = LGCommon.stringToInt(buf);
        }
      }
      
      // In nardid the bet filter's options depend on the mars filter, so after loading, the bet
      // content is rebuilt from the saved mars state.
      if(m_room.m_handle != "nardid") return;

      int mars = 0;
      foreach (LGVFilter item in m_filters)
      {
        if(item.GetType() == typeof(LGVFilterNardidMars))
        {
          mars = item.m_currentStateOfTheContent;
          break;
        }
      }
        
      foreach (LGVFilter item in m_filters)
      {
        if(item.GetType() == typeof(LGVFilterNardidBets))
        {
          (item as LGVFilterNardidBets).changeBetContent(mars);
          break;
        }
      }
    }
    
    /// <summary>
    /// Writes each state as decimal text under the same per-index names readFilter uses.
    /// </summary>
    public  void  saveFilter()
    {
      for(int j=0;j<m_filters.Count;j++)
      {
        LGVFilter filter = m_filters[j] as LGVFilter;
        
        string fileName = "userData/user"+ LGApplication.app().session().id().ToString() + "/" + m_room.m_handle + "filter" + j.ToString();
        
        LGFileString fileString = new LGFileString();
        fileString.contentStringSet(filter.m_currentStateOfTheContent.ToString());
        fileString.save(fileName);
      }
    }
    
    public bool isFilter()
    { 
      foreach (LGVFilter filter in m_filters)
      {
        // True as soon as any one filter reports itself active.
        if(filter.isFilter()) return true;
      } 
      return false; 
    }
    
    public  bool  isSatisfyFilteringCriteriaWithTable(LGMTable table)
    {
      bool res = true;
      
      foreach (LGVFilter filter in m_filters)
      {
        // && short-circuits, so once one filter rejects the table the later filters are not asked;
        // an empty list accepts every table.
        res = res && filter.isSatisfy(table);
      }
      
      return res;
    }

    public List<LGMTable> filter(Dictionary<int,LGMTable> tables)
    {
      
      List<LGMTable> tab = new List<LGMTable>();
      // Result order follows the Dictionary enumeration of the room's tables.
      foreach(var item in tables.Values)
      {
        if(isSatisfyFilteringCriteriaWithTable(item))  tab.Add(item);
      }
      return tab;
    }

    public  void  changeFilter(LGVFilter filter)
    {
      int prev = filter.m_currentStateOfTheContent;
      
      filter.m_currentStateOfTheContent++;
      // States cycle through the content: with three entries, 2 becomes 0. An empty content list
      // makes the modulo throw DivideByZeroException.
      filter.m_currentStateOfTheContent %= filter.m_content.Count;
      
      if(m_room.m_handle != "nardid") return;
      
      // Only a mars change in nardid reaches the bet filter, which first maps its bet state from
      // the old mars state to the new one and then rebuilds its options.
      if(filter.GetType() != typeof(LGVFilterNardidMars)) return;
      
      foreach (LGVFilter item in m_filters)
      {
        if(item.GetType() == typeof(LGVFilterNardidBets))
        {
          (item as LGVFilterNardidBets).changeBetStateWhenMoveFromPreviousStateToCurrentState(prev,filter.m_currentStateOfTheContent);
          (item as LGVFilterNardidBets).changeBetContent(filter.m_currentStateOfTheContent);
          break;
        }
      }
      
    }
    
    public  void  resetFilters()
    {
      long balance = LGApplication.app().session().balance();
      
      // With balance 50 and first room bet 100, the suitable filter goes back to state 0; m_bets
      // must hold at least one entry.
      if(balance < m_room.m_bets[0])
      {
        foreach (LGVFilter filter in m_filters)
        {
          if(filter.GetType() == typeof(LGVFilterSuitable))
          {
            filter.m_currentStateOfTheContent = 0;
            break;
          }
        }
      }
    }
    

    public void readSort()
    {
    }
    
    public void saveSort()
    {
    }
    
    
    public List<LGMTable> sortPresentationModel(List<LGMTable> tables)
    {
      List<LGMTable> result = tables;

      return result;
    }
    //======================================================================================update
    public void update()
    {
      List<LGMTable> actualTables = filter(m_room.m_tables);
      if(m_sortColumn.Length > 0) actualTables = sortPresentationModel(actualTables);
      
      // Rebuilds from scratch: all cells and lists are cleared, then each passing table takes the
      // next child index.
      removeAllTables();
      
      for (int i = 0; i < actualTables.Count; i++)
      {
        LGMTable tbl = actualTables[i];

        // The free position is the presented count, which equals the next child index while every
        // child is a presented cell.
        int posEmpty = findFreePositionForTable();

        if (posEmpty >=0)
        {
          m_tables.Add(tbl);
          insertTableToPositionWithOffset(tbl, posEmpty, 0);
        }
        else
        {
          m_tablesAfter.Add(tbl);
        }
      }
    }
    //=================================================================================
    public  void  destroyCell(LGVObject o)
    {
		    // Object.Destroy removes the object at the end of the frame, unlike the
		    // DestroyImmediate calls used for positional removal.
		    if(o != null && o.gameObject != null)  Object.Destroy(o.gameObject);
    }
    //=================================================================================
    public void update(bool isAddToModels, bool isDelFromModels, LGMTable modelTable)
    {
      string path = m_room.m_path;
      // cond0: this table is the remembered selection for this room.
      bool cond0 = m_idSelectedTableForRoom.ContainsKey(path) && (((int)m_idSelectedTableForRoom[path]) == modelTable.m_id);
      bool cond1 = isSatisfyFilteringCriteriaWithTable(modelTable);
      bool cond2 = m_sortColumn != null && m_sortColumn.Length > 0;

      bool update = true;

      bool add = isAddToModels;
      bool del = isDelFromModels;

      // An added table that fails the filters is ignored.
      if(isAddToModels && !cond1) return;

      bool table_was_presented =   m_tables.Contains(modelTable) 
                                || m_tablesAfter.Contains(modelTable) 
                                || m_tablesBefore.Contains(modelTable);
      if(isDelFromModels)
      {
        // A deletion clears a matching remembered selection even when the table had no cell.
        if(cond0) m_idSelectedTableForRoom[path] = 0;

        if(!table_was_presented) return;
        
        update = false;
      }

      // With an active filter, a changed table can cross the filter boundary. One without a cell
      // that now passes is added, and one with a cell that now fails is deleted, e.g. a shown
      // table whose bet moves outside the bet filter.
      if(isFilter())
      {
        if(!table_was_presented && !cond1) return;

        if(!table_was_presented && cond1)
        { 
            add = true;
        }else if(table_was_presented && !cond1)
        {
          update = false;
          del = true;
        }
      }
      
      if (del && add)
      {
        logMsg("REALLY UPDATE DEL &&& ADD FUCK!!!");
      }else
      if (add)  
      {
        logMsg("REALLY UPDATE ADD");
      }else
      if (del)  
      {
        logMsg("REALLY UPDATE DEL");
      }else
      {
        logMsg("REALLY UPDATE");
      }
      
      // Delete wins over add, and add over refresh; refreshing a table in none of the lists
      // changes nothing in updateItem.
      if (del) 
      {
        deleteItem(modelTable);
      }
      else if (add) 
      {
        addItem(modelTable);
      }
      else 
      {
        updateItem(modelTable);
      }
    }

    public void addItem(LGMTable table)
    {
      int posEmpty = findFreePositionForTable();

      if (posEmpty == -1)
      {
        m_tablesAfter.Add(table);
      }else
      {
        // Keeps a second cell from being made for the same table, e.g. on an add notice for a
        // table already shown.
        if (m_presentedTables.ContainsKey(table))
        {
          logMsg("ERROR!!!! ADD PRESENTED TABLE");
          return;
        }

        m_tables.Add(table);

        insertTableToPositionWithOffset(table, posEmpty, 0);
      }
    }

    public  void  deleteItem(LGMTable table)
    {
      // A table with a cell loses both its list entry and its cell; tables in the other lists only
      // leave their list.
      if (m_tables.Contains(table))
      {
        if (!m_presentedTables.ContainsKey(table))
        {
          logMsg("ERROR!!!! DEL NOT PRESENTED TABLE");
          return;
            
        }
              
        int posToEmpty = m_presentedTables[table];

        m_tables.Remove(table);

        removeTableFromPosition(posToEmpty);
      }
      else 
      if (m_tablesAfter.Contains(table))
      {
        m_tablesAfter.Remove(table);
      }
      else 
      if (m_tablesBefore.Contains(table))
      {
        m_tablesBefore.Remove(table);
      }
    }

    public void updateItem(LGMTable table)
    {
      if (m_tables.Contains(table))
      {
        if (!m_presentedTables.ContainsKey(table))
        {
          logMsg("ERROR!!!! UPDATE NOT PRESENTED TABLE");
          return;
        }
              
        int pos = m_presentedTables[table];
        
        // The stored index addresses the child directly, so it relies on m_presentedTables
        // matching sibling order.
        LGVTableTableCell cell = transform.GetChild(pos).GetComponentInChildren<LGVTableTableCell>();
        cell.update();
      }
      else 
      if (m_tablesBefore.Contains(table))
      {
        m_tablesBefore.Remove(table);
        m_tablesAfter.Add(table);
      }
    }

    public void  rememberSelection(LGMTable t)
    {
      string path = m_room.m_path;

      // Keyed by room path so each room keeps its own selection; the new id replaces any older
      // one.
      if(m_idSelectedTableForRoom.ContainsKey(path)) m_idSelectedTableForRoom[path] = 0;
        
      int id = t.m_id;
      if(m_idSelectedTableForRoom.ContainsKey(path))
      {
        m_idSelectedTableForRoom[path] = id;
      }else
      {
        m_idSelectedTableForRoom.Add(path,id);
      }
    }

    public bool restoreSelection(bool jumpToSelectedItem)
    {
      string path = m_room.m_path;

      // Returns false when there is no entry or the id is 0. It also returns false when the table
      // has left the room, and then resets the entry to 0. Only a live selection refreshes the
      // invitation text.
      if(!m_idSelectedTableForRoom.ContainsKey(path)) return false;

      int id = (int)m_idSelectedTableForRoom[path];      
      if(id == 0) return false;  

      if(!m_room.m_tables.ContainsKey(id))
      {
        m_idSelectedTableForRoom[path] = 0;
        return false;  
      }

      m_scene.updateTextInvintations();

      return true;
    }
    
    public  void  onCellTouch(LGMTable t)
    {
      m_scene.setBigTable(t);
      rememberSelection(t);
      m_scene.updateTextInvintations();
      
      // Fades out the highlight on every cell under this collection, the tapped one included.
      LGVTableTableCell[] cells = GetComponentsInChildren<LGVTableTableCell>();

    	foreach(LGVTableTableCell c in cells)
    	{
    		c.turnOffHighlight();
    	}
    }

    public void onCellPlayTouch(LGMTable table)
    {
    
        logMsg("LGVQuickCollection: onCellPlayTouch");
        // Each play or watch handler sets the scene location and the watch flag before open, so
        // the scene opens the table with both already set.
        m_scene.updateLocationPlay();
        table.m_wantToWatch = false;
        m_scene.open(table);
    }

    public void  onCellPlayPassTouch(LGMTable table)
    {
      logMsg("LGVQuickCollection: onCellPlayPassTouch");
      
      table.m_wantToWatch = false;
      m_scene.updateLocationPlayPass();
      m_scene.open(table);
    }

    public  void  onCellWatchTouch(LGMTable table)
    {
      logMsg("LGVTableCollection: onCellWatchTouch");

      m_scene.updateLocationWatch();
      table.m_wantToWatch = true;
      m_scene.open(table); 
    }

    public void  onCellWatchPassTouch(LGMTable table)
    {
      logMsg("LGVQuickCollection: onCellWatchPassTouch");
      
      m_scene.updateLocationWatchPass();
      table.m_wantToWatch = true;
      m_scene.open(table);
    }

    public  void  onCellLockTouch(LGMTable table)
    {
      logMsg("LGVQuickCollection: onCellLockTouch");
    }

    public int findFreePositionForTable()
    {
      return m_presentedTables.Count;
    }
    
    public void insertTableToPositionWithOffset(LGMTable tbl, int pos, int offset)
    {
      // Dictionary.Add throws ArgumentException for a table already mapped; addItem checks for
      // that first.
      m_presentedTables.Add(tbl, pos);
      
      GameObject g = tableCellPrefab.instantiate();
      // SetParent appends the cell as the last child, so pos must equal the current child count
      // for GetChild(pos) to find it later.
      g.transform.SetParent(transform,false);
      
      LGVTableTableCell cell = g.GetComponent<LGVTableTableCell>();
      cell.setTable(tbl);
      cell.setCollection(this);
      cell.state = LGVTableTableCell.TableCellState.Places;
      
      // With a nonzero offset the cell is moved by offset and then by its negation with an extra
      // 1.2f argument; update and addItem pass 0, so neither call runs.
      if(offset != 0)
      {
        cell.move(offset,0);
        cell.move(-offset,0,1.2f);
      }
    }

    public void removeTableFromPosition(int pos)
    {
      LGMTable tbl = null;
      // Scans for the table mapped to pos; if several share it, the last one found is taken.
      foreach (var item in m_presentedTables.Keys)
      {
        if (m_presentedTables[item] == pos)
        {
          tbl = item;
        }
      }

      m_presentedTables.Remove(tbl);
      // The cells after it move up one child, and so do their positions.
      foreach (var item in new List<LGMTable>(m_presentedTables.Keys)) if (m_presentedTables[item] > pos) m_presentedTables[item]--;

      LGVTableTableCell cell = transform.GetChild(pos).GetComponentInChildren<LGVTableTableCell>();
      if (cell.state != LGVTableTableCell.TableCellState.Destroyed)
      {
        // DestroyImmediate detaches the child now, so later siblings shift down at once and match
        // the decremented indexes; a deferred Destroy would leave GetChild indexes one off until
        // the frame ends.
        DestroyImmediate(cell.gameObject);
      }
      else
      {
        logMsg("ERROR!!!! TRY TO DESTROY A DESTROYED CELL");
        return;
      }
    }

    /// <summary>
    /// Destroys children only, leaving lists and the index map as they are; DestroyImmediate lets
    /// the loop end, since childCount drops only on immediate removal.
    /// </summary>
    public void removePresentedTables()
    {
		    while(transform.childCount > 0)    DestroyImmediate(transform.GetChild(0).gameObject);
    }

    /// <summary>
    /// Same child loop as removePresentedTables, plus clearing all lists and the index map, so
    /// indexes restart at 0.
    /// </summary>
    public void  removeAllTables()
    {
        while(transform.childCount > 0)    DestroyImmediate(transform.GetChild(0).gameObject);
        
        m_tablesBefore.Clear();
        m_tables.Clear();
        m_tablesAfter.Clear(); 
        
        m_presentedTables.Clear();
    }

    public  override  void  onStart()
    {
      base.onStart();
      
      // Each cell is a third of the width of the ancestor three levels up, minus 20, and a
      // thirteenth of that width tall: a width of 920 gives 300 by about 70.8.
      GetComponent<GridLayoutGroup>().cellSize = new Vector2((gameObject.transform.parent.parent.parent.GetComponent<RectTransform>().rect.width - 20) / 3.0f, gameObject.transform.parent.parent.parent.GetComponent<RectTransform>().rect.width / 13.0f);
    }

    public void destroy()
    {
      removeAllTables();

      m_tablesBefore.Clear();
      m_tables.Clear();
      m_tablesAfter.Clear();
    }
}
