/*
 * Drives a lobby room screen. It asks the server to enter a room or re-read its tables, shows
 * those tables in a grid through a collection view, and lets the user filter, inspect, play, watch
 * or create a table. Scene lifecycle hooks send requests to the lobby; the response handlers fill
 * the shared room model and rebuild the grid, and room_update events then patch single tables
 * while the scene counts as in the room. An integer flag set just before leaving for the password
 * or table-info scene decides whether hiding leaves the room and whether the next show re-enters
 * it or only refreshes it. The filter classes below hold a value list whose index 0 means no
 * filtering, and each one names its current choice and tests tables against it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Game;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Session;
using SELSALIO.Modules.Navigator;
using SELSALIO.Models;

/// <summary>
/// Room scene that owns a table collection view and at most one enlarged table view, and keeps them
/// in step with the lobby server for one LGMRoom.
/// </summary>
public class LGSRoomWeb : LGVSceneBase, ILGNavbarSegue
{
    //-----------------------------------------------------------------
        [SerializeField] protected LGVObject             BigTablePrefab;
        /// <summary>
        /// Parent for the single enlarged table view built by setBigTable.
        /// </summary>
        [SerializeField] protected RectTransform         BigTablePlace;
        /// <summary>
        /// Instantiated once in OnLGSceneCreate and destroyed in OnLGSceneDestroy; the grid size of
        /// its place is recalculated from the table count after each rebuild.
        /// </summary>
        [SerializeField] protected LGVObject             CellCollectionPrefab;
        [SerializeField] protected RectTransform         CellCollectionPlace;

        [SerializeField] protected Button                CreateLeftButton;
        /// <summary>
        /// Prev and Next are enabled and interactable only while an enlarged table view exists, as
        /// set by updateScrollIndicators.
        /// </summary>
        [SerializeField] protected Button                PrevButton;
        [SerializeField] protected Button                NextButton;

        [SerializeField] protected Button                TableInfoButton;

        [SerializeField] protected Button                Filter1Button;
        [SerializeField] protected Button                Filter2Button;
        [SerializeField] protected Button                Filter3Button;

        /// <summary>
        /// These three labels start hidden in OnLGSceneCreate and are shown again only by
        /// updateTextInvintations, depending on how many tables pass the filters.
        /// </summary>
        [SerializeField] protected Text                  TableInvitationLabel;
        [SerializeField] protected Text                  CollectionInvitationLabel;
        [SerializeField] protected Text                  CollectionInvitationCreateButtonLabel;

        [SerializeField] protected Text                  Filter1ButtonLabel;
        [SerializeField] protected Text                  Filter2ButtonLabel;
        [SerializeField] protected Text                  Filter3ButtonLabel;

        /// <summary>
        /// Null until the first setBigTable call, and its m_table can still be null after that, so
        /// callers check both before using it.
        /// </summary>
        protected LGVTableInfo          m_bigTable;
        protected LGVTableCollection    m_collection;

        private long                    m_wasInRoom;
        /// <summary>
        /// True only after a room_enter or room_info2 reply succeeds, and cleared on hide, sleep
        /// and wake; onRoomUpdate ignores all events while it is false.
        /// </summary>
        private bool                    m_isInRoom;
        /// <summary>
        /// Set as soon as room_enter is sent and cleared once room_leave is sent, so sendRoomLeave
        /// sends at most one leave for each enter.
        /// </summary>
        private bool                    m_isInRoomYet;
        /// <summary>
        /// Shared room model: the response handlers write its tables, and the collection reads it
        /// after setRoom.
        /// </summary>
        private LGMRoom                 m_room;

        /// <summary>
        /// OnLGSceneCreate and OnLGSceneShowEnd set this to 1. The updateLocation*Pass and
        /// updateLocationInfo methods set it to -1 just before navigating, so the room is not left
        /// on hide and is only refreshed on the next show.
        /// </summary>
        private int                     m_segueWithServerNotification; // 0 - not initialized, 1 - yes, -1 - pass dialog table
        //-----------------------------------------------------------------
    public LGSRoomWeb() : base()
    {
    }

    //-----------------------------------------------------------------
    public void onAnyPlacesTouch()
    {
        // The three filter buttons map to slots 0, 1 and 2 of the collection's filter list, the
        // same slots updateFiltersNames reads.
        onFilterButtonTouch(0);
    }
    //-----------------------------------------------------------------
    public void onSuitableTouch()
    {
        onFilterButtonTouch(1);
    }
    //-----------------------------------------------------------------
    public void onBlindsTouch()
    {
        onFilterButtonTouch(2);
    }
    //-----------------------------------------------------------------
    protected override void onNavbarOption1ButtonPress()
    {
        // The navbar's first option acts like the create button, with the same balance check.
        base.onNavbarOption1ButtonPress();
        
        this.onCreateTouch();
    }
    //-----------------------------------------------------------------
    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();

        // The profile and option1 buttons in the navbar are hidden while this scene is shown.
        sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));
        sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));

        // The collection is given a back-reference to this scene so it can call back into it.
        GameObject spo = CellCollectionPrefab.instantiate();
        spo.transform.SetParent(CellCollectionPlace, false);
        m_collection = spo.GetComponent<LGVTableCollection>();
        m_collection.m_scene = this;

        // Default label texts stay visible until updateFiltersNames replaces them with the names
        // of the active filters; the third label is optional in the layout.
        Filter1ButtonLabel.text = localizable("filters.FilterPlacesAll", "any places");
        Filter2ButtonLabel.text = localizable("filters.FilterNardidMarsAll", "all types");
        if(Filter3ButtonLabel != null)
            Filter3ButtonLabel.text = localizable("filters.FilterBetsAll", "any bet");
        
        TableInvitationLabel.text               = localizable("quick.TableTextInvitation", "Please select table to view it");
        CollectionInvitationLabel.text          = localizable("quick.CollectionTextInvitation", "There are no suitable tables here, please cteate your own");
        CollectionInvitationCreateButtonLabel.text = localizable("quick.CollectionTableCreateButton", "Create table");
        
        // No invitation is shown until table data arrives from the server.
        TableInvitationLabel.gameObject.SetActive(false);
        CollectionInvitationLabel.gameObject.SetActive(false);
        CollectionInvitationCreateButtonLabel.gameObject.SetActive(false);

        // Table info stays disabled until setBigTable shows a table.
        TableInfoButton.interactable = false;

        // A room model must exist before OnLGSceneShowEnd runs, though it is replaced there by the
        // scene content.
        if(m_room == null)
            m_room = new LGMRoom();
        // A freshly created scene always enters the room on its first show.
        if(m_segueWithServerNotification == 0)
            m_segueWithServerNotification = 1;

        m_isInRoom = false;
        m_isInRoomYet = false;
    }
    //-----------------------------------------------------------------
    protected override void OnLGSceneDestroy()
    {
        base.OnLGSceneDestroy();

        // Hides a wait dialog that may still be waiting for a room reply.
        LGApplication.app().modalmanager().modalWaitHide(true);

        // Sends room_leave only if room_enter was sent and not yet matched by a leave.
        sendRoomLeave();
        m_room.clean();

        // The collection is destroyed here, so no collection method may run after the scene is
        // destroyed.
        m_collection.destroy();
        m_collection = null;

        m_isInRoom = false;
        m_isInRoomYet = false;
        // Resets to 0 so the next OnLGSceneCreate sets it back to 1.
        m_segueWithServerNotification = 0;
    }
    //-----------------------------------------------------------------
    protected override void OnLGSceneShowEnd()
    {
        base.OnLGSceneShowEnd();

        // The scene content is either a room model or a path string. For a string, a new room is
        // built whose only field set from the content is its path.
        m_room = content as LGMRoom;
        if(m_room == null)
        {
            m_room = new LGMRoom();
            m_room.m_path = content as string;
        }

        // The collection reads its tables from this room, so setRoom must come before any update
        // call.
        m_collection.setRoom(m_room);
        m_isInRoom = false;

        if(m_segueWithServerNotification == 1) // the segue by server notification. we need to clean the information
            m_room.clean();

        setTitle(m_room.m_handle);
        // This wait dialog is hidden by onRoomEnter or onRoomInfo when the reply arrives.
        LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");

        // Rebuilds the now empty grid and hides the invitations and scroll buttons until the
        // server answers.
        if(m_segueWithServerNotification == 1) // the segue by server notification. we need to clean the information
            update(false);

        TableInfoButton.interactable = false;

        // A normal arrival enters the room and subscribes to its updates. Returning from the
        // password or info scene (flag -1) only re-reads the table list, because the room was
        // never left.
        if(m_segueWithServerNotification == 1) // the segue by server notification. we need to clean the information
            sendRoomEnter();
        else
            sendRoomInfo();
        // Any later show counts as a normal arrival unless an updateLocation method sets -1 again.
        m_segueWithServerNotification = 1;
        // Updates are keyed by room path, for example a path ending in "/lobby1" listens to
        // "/lobby1/room_update"; onRoomUpdate still ignores them until a reply sets m_isInRoom.
        eventSign(m_room.m_path + "/room_update", onRoomUpdate);
        updateScrollIndicators();
    }
    //-----------------------------------------------------------------
    protected override void OnLGSceneHideBegin()
    {
        base.OnLGSceneHideBegin();

        m_isInRoom = false;
        // With the flag at -1 the server membership is kept while the password or info scene is
        // open.
        if(m_segueWithServerNotification == 1) // the segue by server notification. we need to clean the information
            sendRoomLeave();

        // Drops the room_update subscription; OnLGSceneShowEnd and onWake subscribe again.
        eventUnsignAll();
    }
    //-----------------------------------------------------------------
    public void setBigTable(LGMTable table)
    {
        // Any previous enlarged view is destroyed first, so only one exists at a time.
        if(m_bigTable != null)
        {
            Destroy(m_bigTable.gameObject);
            m_bigTable = null;
        }

        GameObject spo = BigTablePrefab.instantiate();
        spo.transform.SetParent(BigTablePlace, false);
        m_bigTable = spo.GetComponent<LGVTableInfo>();
        // The inner view gets a reference back to this scene, just as the collection does.
        m_bigTable.m_bigTable.m_scene = this;

        m_bigTable.create(table);

        TableInvitationLabel.gameObject.SetActive(false);
        // With a table now shown, the select-a-table prompt is hidden and table info becomes
        // available.
        TableInfoButton.interactable = true;
    }
    //-----------------------------------------------------------------
    protected override void onSleepTry()
    {
        // While the session sleeps, room updates are dropped and the subscription is removed.
        m_isInRoom = false;
        eventUnsignAll();
    }
    //-----------------------------------------------------------------
    protected override void onWakeTry()
    {
        // The wait dialog stays up until onWake hides it and shows its own.
        LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
    }
    //-----------------------------------------------------------------
    protected override void onWake()
    {
        // The earlier wait dialog is closed and a new one opened; onRoomInfo closes this one when
        // the refreshed table list arrives.
        LGApplication.app().modalmanager().modalWaitHide(true);
        m_isInRoom = false;

        LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
        // Subscribes again because onSleepTry removed all subscriptions; only room_info2 is sent,
        // not room_enter.
        eventSign(m_room.m_path + "/room_update", onRoomUpdate);
        sendRoomInfo();
    }
    //-----------------------------------------------------------------
    protected void setTitle(string title)
    {
        // The caption is looked up under "games." plus the room handle, with an empty fallback.
        sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("games." + title, string.Empty)));
    }
    //-----------------------------------------------------------------
    public void onTableInfoTouch()
    {
        // Needs both an enlarged view and a table in it, otherwise nothing happens.
        if(m_bigTable != null)
            if(m_bigTable.m_table != null)
            {
                // Marks the room as kept before leaving for the info scene, so hiding does not
                // send room_leave.
                updateLocationInfo();
                m_navigator.gotoScene("LGSTableInfo", m_bigTable.m_table);
            }
    }
    //-----------------------------------------------------------------
    public void onCreateTouch()
	{
        long balance = LGApplication.app().session().balance();
        // Below a balance of 2500 the user is sent to the balance scene instead of a new game; the
        // same threshold picks the invitation texts in updateTextInvintations.
        if(balance < 2500)
            {
            m_navigator.gotoScene("LGSBalance");
            return;
            }


        updateLocationCreate();
        // A new table model is built from the room handle and id, with 0 as its third argument,
        // and handed to the game scene.
        m_navigator.gotoScene("LGSGame", new LGMTable(m_room.m_handle, m_room.m_id, 0));
    }
    //-----------------------------------------------------------------
    public void onCreateTouch2()
    {
        // Same as onCreateTouch except that a low balance leads to the LGSBank scene.
        long balance = LGApplication.app().session().balance();
        if(balance < 2500)
        {
            m_navigator.gotoScene("LGSBank");
            return;
        }


        updateLocationCreate();
        m_navigator.gotoScene("LGSGame", new LGMTable(m_room.m_handle, m_room.m_id, 0));
    }
    //-----------------------------------------------------------------
    public void onPlayTouch()
    {
        // Does nothing until a table is shown in the enlarged view.
        if(m_bigTable.m_table == null)
            return;
        // A guest is shown the LGVModalEnter modal instead of joining a table.
        if(LGApplication.app().session().isGuest())
            {
            LGApplication.app().modalmanager().modalShow("LGVModalEnter", true);
            return;
            }

        LGMTable table = m_bigTable.m_table;
        // For a private table the flag becomes -1, so the room is kept while the password scene is
        // open; for a public table updateLocationPlay changes nothing and hiding leaves the room.
        if(table.m_private)
            updateLocationPlayPass();
        else
            updateLocationPlay();

        // Clearing the watch flag tells the next scene this is a play request; onWatchTouch sets
        // it to true on the same path.
        table.m_wantToWatch = false;
        open(table);
    }
    //-----------------------------------------------------------------
    public void onWatchTouch()
    {
        if(m_bigTable.m_table == null)
            return;

        LGMTable table = m_bigTable.m_table;
        if(table.m_private)
            updateLocationWatchPass();
        else
            updateLocationWatch();

        table.m_wantToWatch = true;
        open(table);
    }
    //-----------------------------------------------------------------
    public void onFilterButtonTouch(int filterIndex)
    {
        // The order matters: the filter changes first, its new name is shown, and then the grid is
        // rebuilt, so the invitation and scroll states read the rebuilt collection. Saving comes
        // last and stores the final filter state.
        LGVFilter f = m_collection.m_filters[filterIndex];
        m_collection.changeFilter(f);
        updateFiltersNames();
        m_collection.update();
        updateTextInvintations();
        updateScrollIndicators();
        m_collection.saveFilter();
    }
    //-----------------------------------------------------------------
    public void updateTextInvintations()
    {
        // All three invitations are hidden first, so at most the one chosen below is shown.
        TableInvitationLabel.               gameObject.SetActive(false);
        CollectionInvitationLabel.          gameObject.SetActive(false);
        CollectionInvitationCreateButtonLabel.gameObject.SetActive(false);

        // Empty means no tables pass the filters in the current page or in the pages before and
        // after it; any presented cells are then cleared.
        if(m_collection.m_tables.Count + m_collection.m_tablesAfter.Count + m_collection.m_tablesBefore.Count == 0)
        {
            m_collection.removePresentedTables();
            CollectionInvitationLabel.gameObject.SetActive(true);
            // Text depends on balance: below 2500, below 10000, or higher. For example a balance
            // of 5000 gives CollectionTextInvitationBalance2, and the button below keeps its
            // normal label.
            CollectionInvitationLabel.text = LGApplication.app().session().balance() < 2500 ?  localizable("quick.CollectionTextInvitationBalance", string.Empty) :
                                                LGApplication.app().session().balance() < 10000 ?   localizable("quick.CollectionTextInvitationBalance2", string.Empty) :
                                                                                                    localizable("quick.CollectionTextInvitation", string.Empty);
            CollectionInvitationCreateButtonLabel.gameObject.SetActive(true);
            // Only the balance below 2500 changes the create button text, matching the threshold
            // in onCreateTouch.
            CollectionInvitationCreateButtonLabel.text = LGApplication.app().session().balance() < 2500 ?  localizable("quick.CollectionTableCreateButtonBalance", "Create table"):
                                                                                                            localizable("quick.CollectionTableCreateButton", "Create table");
        }
        else if(m_collection.m_idSelectedTableForRoom.Count > 0)
        {
            // With some table selected for the room, the prompt appears only while the enlarged
            // view has no table.
            if(m_bigTable.m_table == null)
            {
                TableInvitationLabel.gameObject.SetActive(true);
                TableInvitationLabel.text = localizable("quick.TableTextInvitation", string.Empty);
            }
        }
        else
        {
            // Tables exist but none is selected, so the user is asked to pick one.
            TableInvitationLabel.gameObject.SetActive(true);
            TableInvitationLabel.text = localizable("quick.TableTextInvitation", string.Empty);
        }
    }
    //-----------------------------------------------------------------
    public void updateScrollIndicators()
    {
        // Both enabled and interactable follow the same condition, so the buttons are active only
        // once setBigTable has run.
        PrevButton.enabled = m_bigTable != null;
        NextButton.enabled = m_bigTable != null;

        PrevButton.interactable = m_bigTable != null;
        NextButton.interactable = m_bigTable != null;
    }
    //-----------------------------------------------------------------
    public void resetFilters()
    {
        m_collection.resetFilters();
    }
    //-----------------------------------------------------------------
    public void updateFiltersNames()
    {
        // Filter slots 0, 1 and 2 are assumed to exist; the third label is optional in the layout.
        string t = m_collection.m_filters[0].getName();
        Filter1ButtonLabel.text = t;

        t = m_collection.m_filters[1].getName();
        Filter2ButtonLabel.text = t;

        t = m_collection.m_filters[2].getName();
        if(Filter3ButtonLabel != null)
            Filter3ButtonLabel.text = t;
    }
    //-----------------------------------------------------------------
    public void open(LGMTable table)
    {
        // A null table is ignored. A private table goes to the password scene first, any other
        // straight to the game scene.
        if(table != null)
        {
            if(!table.m_private)
                m_navigator.gotoScene("LGSGame", table);
            else
                m_navigator.gotoScene("LGSTablePassword", table);
        }
    }
    //-----------------------------------------------------------------
    public void updateLocationCreate()
    {
    }
    //-----------------------------------------------------------------
    public void updateLocationPlay()
    {
    }
    //-----------------------------------------------------------------
    public void updateLocationPlayPass()
    {
        // -1 keeps the room entered while the password scene is open; OnLGSceneShowEnd then only
        // refreshes.
        m_segueWithServerNotification = -1;
    }
    //-----------------------------------------------------------------
    public void updateLocationWatch()
    {
    }
    //-----------------------------------------------------------------
    public void updateLocationWatchPass()
    {
        m_segueWithServerNotification = -1;
    }
    //-----------------------------------------------------------------
    public void updateLocationInfo()
    {
        // Like the password cases, this keeps room membership while the info scene is shown.
        m_segueWithServerNotification = -1;

        LGMUser me = LGMUser.lgMe();
        // The current user's location is set to "showTableInfo" before the navigation in
        // onTableInfoTouch.
        me.m_location = "showTableInfo";
    }
    //-----------------------------------------------------------------
    //                              send
    //-----------------------------------------------------------------
    private void sendRoomEnter()
    {
        // Marked before sending so that a hide or destroy before the reply still sends room_leave.
        m_isInRoomYet = true;
        LGData request = new LGData("data");
        request.nodeAdd("room");
        // Builds a "data" document with a room node holding its id, handle, an update switch and
        // the game version.
        request.attrAddInt      ("room.id",             m_room.m_id);
        request.attrAdd         ("room.handle",         m_room.m_handle);
        // Asks the server to push room_update events, which onRoomUpdate consumes.
        request.attrAdd         ("room.update",         "on");
        // The version is resolved from the room handle through ObriVio.
        string version = ObriVio.serverVersionForGameWithName(m_room.m_handle);
        request.attrAdd         ("room.version", version);
        // The reply is handled by onRoomEnter.
        LGApplication.app().session().sendServer("/lobby/room_enter", request, this, onRoomEnter);
    }
    //-----------------------------------------------------------------
    private void sendRoomInfo()
    {
        // Only the room id and handle are sent: this re-reads the tables without entering the room
        // again.
        LGData request = new LGData("data");
        request.nodeAdd("room");
        request.attrAddInt      ("room.id",             m_room.m_id);
        request.attrAdd         ("room.handle",         m_room.m_handle);
        // The reply is handled by onRoomInfo, which reads tables under "room.tables" rather than
        // "tables".
        LGApplication.app().session().sendServer("/lobby/room_info2", request, this, onRoomInfo);
    }
    //-----------------------------------------------------------------
    private void sendRoomLeave()
    {
        // Leave is sent only after an enter, so repeated hides or a destroy after a hide send it
        // once.
        if(!m_isInRoomYet)
            return;

        LGData request = new LGData("data");
        request.nodeAdd("room");
        request.attrAddInt      ("room.id",         m_room.m_id);
        request.attrAdd         ("room.handle",     m_room.m_handle);
        // "room.return" is sent as "1" with every leave.
        request.attrAdd         ("room.return",     "1");
        // Fire-and-forget: no callback is registered, so the leave's reply is not handled.
        LGApplication.app().session().sendServer("/lobby/room_leave", request, null, null);
        m_isInRoomYet = false;
    }
    //-----------------------------------------------------------------
    //                              receive
    //-----------------------------------------------------------------
    private void onRoomEnter(object o)
    {
        // The wait dialog is hidden before checking for errors, so an error does not leave it on
        // screen.
        LGApplication.app().modalmanager().modalWaitHide(true);
        LGEvent ev = (LGEvent)o;
        LGSessionRequest req = (LGSessionRequest)ev.m_data;

        // A failed request or a reply carrying an "error" node logs the error code and returns
        // with m_isInRoom still false, so no room updates are applied.
        if(req.isError() || req.msg().isNode("error"))
            {
            int error = req.msg().attrInt("error.code");
            logMsg("<color=red><b>onRoomEnter</b></color> errorHasOccured - " + error);
            return;
            }
        
        // Table data sits under the "tables" node of the room_enter reply.
        LGData tables = req.msg().node("tables");
        m_room.updateTableModelsByData(tables);

        // From here on onRoomUpdate applies incremental changes.
        m_isInRoom = true; 
        m_isInRoomYet = true;
        // A forced update also resets the filters, rebuilds the grid and picks the invitation.
        update(true);

        updateScrollIndicators();
    }
    //-----------------------------------------------------------------
    private void onRoomInfo(object o)
    {
        LGApplication.app().modalmanager().modalWaitHide(true);
        LGEvent ev = (LGEvent)o;
        LGSessionRequest req = (LGSessionRequest)ev.m_data;
        // Unlike onRoomEnter, only a transport error is checked here, not an "error" node in the
        // reply.
        if(req.isError())
        {
            logMsg("<color=red><b>onRoomInfo</b></color> errorHasOccured - " + req.error());
            // On error the grid is rebuilt from whatever the room already holds, with invitations
            // and scroll buttons hidden.
            update(false);
            return;
        }

        // Table data sits under "room.tables" in the room_info2 reply.
        LGData tables = req.msg().node("room.tables");
        m_room.updateTableModelsByData(tables);

        // Enables room_update handling once the table list is loaded.
        m_isInRoom = true;
        update(true);

        updateScrollIndicators();
    }
    //-----------------------------------------------------------------
    private void onRoomUpdate(object o)
    {
        // Events arriving before a room reply, or after hide, sleep or wake, are dropped.
        if(!m_isInRoom)
            return;

        LGEvent ev = (LGEvent)o;
        LGSessionRequest req = (LGSessionRequest)ev.m_data;
        // Only the first command of an event is read, and its node name selects the action.
        LGData cmds = req.cmd();
        cmds = cmds.node(0);
        string command = cmds.name();

        if(command == "table_add"){ // no need in this
            return;
        }

        LGData msg =cmds.node(0);
        // The table is found by the id attribute of the command's first child; an unknown id
        // counts as an addition.
        int id = msg.attrInt("id");
        LGMTable t = null;
        m_room.m_tables.TryGetValue(id, out t);
        bool isAdd = t == null;
        bool isDel = false;

        // Only "table_del" deletes; any other command except table_add updates the table or
        // creates it.
        if(command == "table_del")
            isDel = true;

        if(isAdd && isDel) // can't be - host already received about removing the table by some other reason
            return;

        // For a delete, t keeps the removed model so the collection can remove its cell. For an
        // update, t is the model returned by the room after applying the data.
        if(isDel)
            m_room.m_tables.Remove(id);
        else    // update table
            t = m_room.updateTableModelByData(msg);

        // The collection patches its cells from the add and delete flags and the table, without a
        // full rebuild.
        m_collection.update(isAdd,isDel,t);

         // The height rounds the row count up: 7 tables give (7 + 2) / 3 = 3 rows, times the cell
         // height.
         CellCollectionPlace.sizeDelta = new Vector2(CellCollectionPlace.sizeDelta.x,(m_collection.m_tables.Count + 2) / 3 * m_collection.GetComponent<GridLayoutGroup>().cellSize.y); //3 is the number of columns
        updateTextInvintations();
        updateScrollIndicators();
    }
    //-----------------------------------------------------------------
    private void update(bool force)
    {
        // Table info is disabled until setBigTable shows a table again.
        TableInfoButton.interactable = false;
        // Filters are reset on every full refresh, so a refresh after entering or re-reading the
        // room shows all tables.
        resetFilters();
        updateFiltersNames();
        m_collection.update();
        CellCollectionPlace.sizeDelta = new Vector2(CellCollectionPlace.sizeDelta.x,(m_collection.m_tables.Count + 2) / 3 * m_collection.GetComponent<GridLayoutGroup>().cellSize.y); //3 is the number of columns
        // force is true once server data has arrived. When it is false, the invitations and scroll
        // buttons are hidden because the list may be incomplete.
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

//=====================================================================
//                      LGVFilter
//=====================================================================
public class LGVFilter : LGObject
{
    //-----------------------------------------------------------------
        protected string                            m_name;
        /// <summary>
        /// Index 0 always holds 0, meaning all tables; the chosen values follow from index 1 on.
        /// </summary>
        public      ArrayList                       m_content;
        /// <summary>
        /// Index into m_content; 0 means no filtering, and the subclasses read m_content at this
        /// index as the value to match.
        /// </summary>
        public      int                             m_currentStateOfTheContent;
    //-----------------------------------------------------------------
    public LGVFilter(int[] content)
    {
        m_name = string.Empty;
        m_content = new ArrayList();
        // For content {2, 3, 4} the list becomes [0, 2, 3, 4], so state 2 selects the value 3.
        m_content.Add(0);
        for(int i = 0; i < content.Length; i++)
            m_content.Add(content[i]);
        
        m_currentStateOfTheContent = 0;
    }
    //-----------------------------------------------------------------
    public LGVFilter()
    {
        m_name = string.Empty;
        m_content = new ArrayList();
        // Without values the list is [0, 1], which allows one filtering state.
        m_content.Add(0);
        m_content.Add(1);
        m_currentStateOfTheContent = 0;
    }
    //-----------------------------------------------------------------
    public virtual string getName()
    {
        return m_name;
    }
    //-----------------------------------------------------------------
    public virtual bool isSatisfy(LGMTable table)
    {
        // Base filter lets every table through; subclasses narrow this when their state is above
        // 0.
        return true;
    }
    //-----------------------------------------------------------------
    public virtual bool isFilter()
    {
        // The filter is active for any state above 0.
        return m_currentStateOfTheContent > 0;
    }
    //-----------------------------------------------------------------    
}
//=====================================================================
//                      LGVFilterPlaces
//=====================================================================
public class LGVFilterPlaces : LGVFilter
{
    public LGVFilterPlaces(int[] content)
        : base(content)
    {
    }
    //-----------------------------------------------------------------
    public LGVFilterPlaces()
        : base()
    {
    }
    //-----------------------------------------------------------------
    public override string getName()
    {
        if(m_currentStateOfTheContent == 0)
            m_name = localizable("filters.FilterPlacesAll", string.Empty);
        else
        {
            // The value at the current index is both the place count to match and the suffix of
            // the localized name key, e.g. 4 gives "filters.FilterPlaces4".
            int place = (int)m_content[m_currentStateOfTheContent];
            m_name = localizable("filters.FilterPlaces" + place, string.Empty);
        }
        return m_name;
    }
    //-----------------------------------------------------------------
    public override bool isSatisfy(LGMTable table)
    {
        // Matches tables whose number of places equals the chosen value.
        if(m_currentStateOfTheContent == 0)
            return true;
        int place = (int)m_content[m_currentStateOfTheContent];
        return table.m_places.Count == place;
    }
    //-----------------------------------------------------------------    
}
//=====================================================================
//                      LGVFilterBets
//=====================================================================
public class LGVFilterBets : LGVFilter
{
    public LGVFilterBets(int[] content)
        : base(content)
    {
    }
    //-----------------------------------------------------------------
    public LGVFilterBets()
        : base()
    {
    }
    //-----------------------------------------------------------------
    public override string getName()
    {
        if(m_currentStateOfTheContent == 0)
            m_name = localizable("filters.FilterBetsAll", string.Empty);
        else
        {
            // The name shows the stored bet divided by 100, e.g. a stored 5000 is shown as
            // moneyFormatted(50), while isSatisfy compares the undivided value.
            int bet = (int)(m_content[m_currentStateOfTheContent]) / 100;
            m_name = localizable("filters.FilterBets", string.Empty) + LGCommon.moneyFormatted(bet);
        }
        return m_name;
    }
    //-----------------------------------------------------------------
    public override bool isSatisfy(LGMTable table)
    {
        if(m_currentStateOfTheContent == 0)
            return true;
        // A table matches only if its bet equals the stored value exactly.
        int bet = (int)m_content[m_currentStateOfTheContent];
        return table.m_bet == bet;
    }
    //-----------------------------------------------------------------
}
//=====================================================================
//                      LGVFilterSuitable
//=====================================================================
public class LGVFilterSuitable : LGVFilter
{
    public LGVFilterSuitable(int[] content)
        : base(content)
    {
    }
    //-----------------------------------------------------------------
    public LGVFilterSuitable()
        :base()
    {
    }
    //-----------------------------------------------------------------
    public override string getName()
    {
        if(m_currentStateOfTheContent == 0)
            m_name = localizable("filters.FilterSuitableAll", string.Empty);
        else
            m_name = localizable("filters.FilterSuitableSuitable", string.Empty);

        return m_name;
    }
    //-----------------------------------------------------------------
    public override bool isSatisfy(LGMTable table)
    {
        if(m_currentStateOfTheContent == 0)
            return true;
        // The content values are not used: any active state keeps tables with a free place and a
        // bet no higher than the current balance.
        long balance = LGApplication.app().session().balance();
        return table.m_placeFree > 0 && table.m_bet <= balance;
    }
    //-----------------------------------------------------------------
}
//=====================================================================
//                      LGVFilterNardidMars
//=====================================================================
public class LGVFilterNardidMars : LGVFilter
{
    public LGVFilterNardidMars(int[] content)
        : base(content)
    {
    }
    //-----------------------------------------------------------------
    public LGVFilterNardidMars()
        : base()
    {
    }
    //-----------------------------------------------------------------
    public override string getName()
    {
        if(m_currentStateOfTheContent == 0)
            m_name = localizable("filters.FilterNardidMarsAll", string.Empty);
        else if(m_currentStateOfTheContent == 1)
            m_name = localizable("filters.FilterNardidWithMars", string.Empty);
        else if(m_currentStateOfTheContent == 2)
            m_name = localizable("filters.FilterNardidWithoutMars", string.Empty);

        return m_name;
    }
    //-----------------------------------------------------------------
    public override bool isSatisfy(LGMTable table)
    {
        if(m_currentStateOfTheContent == 0)
            return true;
        // State 1 keeps tables whose m_expandCustom is "M", state 2 those with "-"; any other
        // state lets every table through.
        if(m_currentStateOfTheContent == 1)
            return table.m_expandCustom == "M";
        if(m_currentStateOfTheContent == 2)
            return table.m_expandCustom == "-";
        return true;
    }
    //-----------------------------------------------------------------
}
//=====================================================================
//                      LGVFilterNardidBets
//=====================================================================
public class LGVFilterNardidBets : LGVFilterBets
{
    //-----------------------------------------------------------------
        private ArrayList                       m_contentWithoutMars;
        /// <summary>
        /// Three bet lists built from one base list: the base bets, the doubled bets at the same
        /// indexes, and the union of both without duplicates.
        /// </summary>
        private ArrayList                       m_contentWithMars;
        private ArrayList                       m_contentAll;
    //-----------------------------------------------------------------
    public LGVFilterNardidBets(int[] content)
        : base(content)
    {
        m_contentWithoutMars = new ArrayList();
        m_contentWithMars = new ArrayList();
        m_contentAll = new ArrayList();
        // m_content already starts with 0, so each list starts with 0. For base [0, 100, 200] this
        // gives without [0, 100, 200], with [0, 200, 400] and all [0, 100, 200, 400].
        for(int i = 0; i < m_content.Count; i++)
        {
            int bet = (int)m_content[i];
            m_contentWithoutMars.Add(bet);
            if(!m_contentAll.Contains(bet))
                m_contentAll.Add(bet);
            // Doubling keeps the two lists aligned, so the same index gives bet b without Mars and
            // 2b with it.
            bet *= 2;
            m_contentWithMars.Add(bet);
            if(!m_contentAll.Contains(bet))
                m_contentAll.Add(bet);
        }
    }
    //-----------------------------------------------------------------
    public void changeBetContent(int state)
    {
        // States 0, 1 and 2 swap which list m_content refers to; any other value keeps the current
        // list, and the current index is not adjusted here.
        if(state == 0)
            m_content = m_contentAll;
        else if(state == 1)
            m_content = m_contentWithMars;
        else if(state == 2)
            m_content = m_contentWithoutMars;
    }
    //-----------------------------------------------------------------
    public void changeBetStateWhenMoveFromPreviousStateToCurrentState(int pstate,int cstate)
    {
        // Moving between states 1 and 2 keeps the index, because the two lists are aligned and the
        // same index maps b to 2b.
        if(pstate == 1 || pstate == 2)
            if(cstate == 1 || cstate == 2)
                return;

        // The current bet is read through m_content, so this must run while m_content still holds
        // the previous state's list, that is, before changeBetContent.
        int i = (int)m_content[m_currentStateOfTheContent];
        int imars;
        int withoutmars;
        int newState = 0;
        if(cstate == 0)
        {
            newState = m_contentAll.IndexOf(i);
            if(newState < 0)
                newState = 0;
        }
        else if(cstate == 1)
        {
            // The bet is looked up as it is first, then doubled, and index 0 is the fallback: 100
            // from the all list is not in [0, 200, 400], but 200 is, at index 1.
            imars = i * 2;
            newState = m_contentWithMars.IndexOf(i);
            if(newState < 0)
            {
                newState = m_contentWithMars.IndexOf(imars);
                if(newState < 0)
                    newState = 0;
            }
        }
        else if(cstate == 2)
        {
            // The bet is looked up as it is first, then halved with integer division: 400 from the
            // all list is not in [0, 100, 200], but 200 is, at index 2.
            withoutmars = i / 2;
            newState = m_contentWithoutMars.IndexOf(i);
            if(newState < 0)
            {
                newState = m_contentWithoutMars.IndexOf(withoutmars);
                if(newState < 0)
                    newState = 0;
            }
        }
        // The new index always points into the list of the target state, and 0 when no match is
        // found.
        m_currentStateOfTheContent = newState;
    }
}
//=====================================================================
//                      LGPMFilterNardikMaxScore
//=====================================================================
public class LGPMFilterNardikMaxScore : LGVFilter
{
    public LGPMFilterNardikMaxScore(int[] content)
        : base(content)
    {
    }
    //-----------------------------------------------------------------
    public LGPMFilterNardikMaxScore()
        : base()
    {
    }
    //-----------------------------------------------------------------
    public override string getName()
    {
        if(m_currentStateOfTheContent == 0)
            m_name = localizable("filters.FilterNardikMaxScoreAll", string.Empty);
        else
            m_name = localizable("filters.FilterNardikMaxScore", string.Empty) + m_content[m_currentStateOfTheContent];
        return m_name;
    }
    //-----------------------------------------------------------------
    public override bool isSatisfy(LGMTable table)
    {
        if(m_currentStateOfTheContent == 0)
            return true;
        // Compares the first custom field of the table with the chosen value as a string, e.g. a
        // value of 3 must equal "3".
        return table.m_customs2[0] == (m_content[m_currentStateOfTheContent]).ToString();
    }
}
//=====================================================================
//                      LGPMFilterPrefGameType
//=====================================================================
public class LGPMFilterPrefGameType : LGVFilter
{
    public LGPMFilterPrefGameType(int[] content)
        : base(content)
    {
    }
    //-----------------------------------------------------------------
    public LGPMFilterPrefGameType()
        : base()
    {
    }
    //-----------------------------------------------------------------
    public override string getName()
    {
        if(m_currentStateOfTheContent == 0)
            m_name = localizable("filters.FilterPrefGameTypeAll", string.Empty);
        else if(m_currentStateOfTheContent == 1)
            m_name = localizable("filters.FilterPrefGameTypeSochi", string.Empty);
        else if(m_currentStateOfTheContent == 2)
            m_name = localizable("filters.FilterPrefGameTypePiter", string.Empty);
        else if(m_currentStateOfTheContent == 3)
            m_name = localizable("filters.FilterPrefGameTypeRostov", string.Empty);
        return m_name;
    }
    //-----------------------------------------------------------------
    public override bool isSatisfy(LGMTable table)
    {
        if(m_currentStateOfTheContent == 0)
            return true;
        // Same match as the max score filter: the first custom field must equal the chosen value
        // as text.
        return table.m_customs2[0] == (m_content[m_currentStateOfTheContent]).ToString();
    }
}
//=====================================================================
//                      LGPMFilterThousandGameType
//=====================================================================
public class LGPMFilterThousandGameType : LGVFilter
{
    public LGPMFilterThousandGameType(int[] content)
        : base(content)
    {
    }
    //-----------------------------------------------------------------
    public LGPMFilterThousandGameType()
        : base()
    {
    }
    //-----------------------------------------------------------------
    public override string getName()
    {
        if(m_currentStateOfTheContent == 0)
            m_name = localizable("filters.FilterThousandGameTypeAll", string.Empty);
        else if(m_currentStateOfTheContent == 1)
            m_name = localizable("filters.FilterThousandGameTypeShtraf", string.Empty);
        else if(m_currentStateOfTheContent == 2)
            m_name = localizable("filters.FilterThousandGameTypeZolotoy", string.Empty);

        return m_name;
    }
    //-----------------------------------------------------------------
    public override bool isSatisfy(LGMTable table)
    {
        if(m_currentStateOfTheContent == 0)
            return true;
        // The content values are not used: state 1 tests the first custom flag and state 2 the
        // second, each against "1".
        if(m_currentStateOfTheContent == 1)
            return table.m_customs2[0] == "1";
        if(m_currentStateOfTheContent == 2)
            return table.m_customs2[1] == "1";
        return true;
    }
}
//=====================================================================
//                      LGPMFilterShashkiTimes
//=====================================================================
public class LGPMFilterShashkiTimes : LGVFilter
{
    public LGPMFilterShashkiTimes(int[] content)
        : base(content)
    {
    }
    //-----------------------------------------------------------------
    public LGPMFilterShashkiTimes()
        : base()
    {
    }
    //-----------------------------------------------------------------
    public override string getName()
    {
        // A chosen value is shown through LGCommon.timeFormatted, and isSatisfy compares the same
        // integer with the table's game time.
        if(m_currentStateOfTheContent == 0)
            m_name = localizable("filters.FilterShashkiTimesAll", string.Empty);
        else
            m_name = LGCommon.timeFormatted((int)(m_content[m_currentStateOfTheContent]));
        return m_name;
    }
    //-----------------------------------------------------------------
    public override bool isSatisfy(LGMTable table)
    {
        if(m_currentStateOfTheContent == 0)
            return true;
        return table.m_gameTime == (int)m_content[m_currentStateOfTheContent];
    }
}
//=====================================================================
//                      LGPMFilterUgolkiGameType
//=====================================================================
public class LGPMFilterUgolkiGameType : LGVFilter
{
    public LGPMFilterUgolkiGameType(int[] content)
        : base(content)
    {
    }
    //-----------------------------------------------------------------
    public LGPMFilterUgolkiGameType()
        : base()
    {
    }
    //-----------------------------------------------------------------
    public override string getName()
    {
        if(m_currentStateOfTheContent == 0)
            m_name = localizable("filters.FilterUgolkiLayoutTypeAll", string.Empty);
        else if(m_currentStateOfTheContent == 1)
            m_name = localizable("filters.FilterUgolkiLayoutType9", string.Empty);
        else if(m_currentStateOfTheContent == 2)
            m_name = localizable("filters.FilterUgolkiLayoutType12", string.Empty);
        else if(m_currentStateOfTheContent == 3)
            m_name = localizable("filters.FilterUgolkiLayoutType10", string.Empty);
        return m_name;
    }
    //-----------------------------------------------------------------
    public override bool isSatisfy(LGMTable table)
    {
        if(m_currentStateOfTheContent == 0)
            return true;
        // The first custom field of the table is compared with the chosen value as text, as in the
        // other game-type filters.
        return table.m_customs2[0] == (m_content[m_currentStateOfTheContent]).ToString();
    }
}
