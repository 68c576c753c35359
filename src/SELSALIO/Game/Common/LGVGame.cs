/*
 * Drives the on-screen game table: builds the table window and its seat views from prefabs, places
 * each server seat relative to the local player, shows the table's modal dialogs and passes
 * pointer input on to active objects. Setup runs in a fixed order: onAwake indexes the prefabs,
 * onStart creates the object lists, and each enterAs* method instantiates a window and then calls
 * create, chatCreate and updateView. Server events arrive as public methods that update shared
 * state such as m_canPerformActions, m_offerer and m_endFlag, adjust modals, then call a protected
 * virtual hook. Subclasses override those hooks for game-specific behaviour.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SELSALIO.Modules;
using SELSALIO.Modules.Chat;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Modal;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Place;
using SELSALIO.Modules.Modal;

namespace SELSALIO.Game.Common {

public class LGVGame : LGVActiveObject, ILGVGame
{
  /////////////////////////////////////////////////////////////////////////////
  /// VIEW ////////////////////////////////////////////////////////////////////
  /////////////////////////////////////////////////////////////////////////////
  [SerializeField] protected LGVObject[] placeWPrefabs;
  /// <summary>
  /// Window prefabs for players; the neighbouring W array serves waiters and watchers. onAwake keys
  /// both by the integer in the second underscore-separated part of the prefab name, so "Table_4"
  /// gets key 4. The enterAs* methods look up placeCount() there, or 22 for team conventions.
  /// </summary>
  [SerializeField] protected LGVObject[] placePPrefabs;
  /// <summary>
  /// Seat view prefabs, keyed by the last underscore-separated part of the name in upper case.
  /// create matches this key against each PlaceN template's upper-cased context.
  /// </summary>
  [SerializeField] protected LGVObject[] placeViewPrefabs;
  [SerializeField] protected LGVObject modalGameMenuPrefab;
  [SerializeField] protected LGVObject modalGameVoteBeginPrefab;
  /// <summary>
  /// Besides being passed to modalCreate, this prefab's name is what modalGameBegin hands to
  /// modalFind to detect a result dialog that is still up.
  /// </summary>
  [SerializeField] protected LGVObject modalGameResultPrefab;
  [SerializeField] protected LGVObject modalGameVoteRoundPrefab;
  [SerializeField] protected LGVObject modalGameRoundResultPrefab;
  [SerializeField] protected LGVObject modalGameVoteSurrenderPrefab;
  [SerializeField] protected LGVObject modalGameVoteDrawPrefab;
  [SerializeField] protected LGVObject modalGameVoteDrawAcceptPrefab;
  [SerializeField] protected LGVObject modalGameVoteExitPrefab;
  [SerializeField] protected LGVObject gameChatButtonPrefab;
  [SerializeField] protected LGVObject gameChatModalPrefab;

  /// <summary>
  /// Filled in onAwake with Dictionary.Add. Two prefabs that map to the same key throw
  /// ArgumentException there.
  /// </summary>
  protected Dictionary<int, LGVObject> m_placeWPrefabs;
  protected Dictionary<int, LGVObject> m_placePPrefabs;
  protected Dictionary<string, LGVObject> m_placeViewPrefabs;
  protected LGChat m_chat;
  /// <summary>
  /// Root of the instantiated table window. Most methods that touch the view return early while it
  /// is null.
  /// </summary>
  public GameObject m_window;
  /// <summary>
  /// Parent for subviews added through addSubview and insertSubview, and the root searched by
  /// hitTest.
  /// </summary>
  public RectTransform m_gameLayer;
  public int m_voting;

  /// <summary>
  /// Maps user id to nickname. onAdd creates it on first use, so it is null until a user has been
  /// added. The result modals receive it to show names.
  /// </summary>
  protected Dictionary<int, string> m_users;
  /// <summary>
  /// Server seat id mapped to the seat view, filled by playerAdd. gameEnd compares its size with
  /// the seat count.
  /// </summary>
  public Dictionary<int, LGVGamePlace> m_players = new Dictionary<int, LGVGamePlace>();
  /// <summary>
  /// Server seat id mapped to the seat view bound in create. place(pid) and placeMy read from it.
  /// </summary>
  protected Dictionary<int, LGVGamePlace> m_places = new Dictionary<int, LGVGamePlace>();
  protected bool m_drawAvaiable = true;

  public ArrayList m_fieldObjects;
  /// <summary>
  /// Every touch method forwards to each entry of this list. ArrayList enumeration throws if the
  /// list changes during forwarding.
  /// </summary>
  public ArrayList m_activeObjects;

  /// <summary>
  /// True while the primary pointer is down. onPointerMove uses it so that moves of touch 0 are
  /// forwarded only between down and up.
  /// </summary>
  private bool m_isPressed;
  /// <summary>
  /// Set by gameEnd and cleared by gameAccept. modalGameBegin consumes it to update a player's
  /// still-visible result dialog instead of opening a begin vote.
  /// </summary>
  protected bool m_endFlag;
  protected bool m_newFlag;

  private bool m_isCreate;
  /// <summary>
  /// True when this client proposed the draw through gameVotingDraw. The draw events use it to
  /// choose between hiding the wait indicator and closing the accept dialog.
  /// </summary>
  private bool m_offerer;
  private bool m_needReorder = true;

  protected LGVSlidingSubView m_slidingSubView;
  /// <summary>
  /// Read by setCanPerformActions: a player whose actions are disabled sees the lobby toolbar only
  /// while this is set.
  /// </summary>
  public bool m_doesShowToolbar;
  /// <summary>
  /// Gates the surrender, draw and draw-accept dialogs, and decides whether exit asks for a vote or
  /// drops at once.
  /// </summary>
  private bool m_canPerformActions;

  public LGGameBase m_adapterHelper { get; set; }
  public LGMGame m_model { get; set; }

  public override void onStart()
  {
    // The touch forwarders iterate m_activeObjects, so input must not arrive before this runs.
    m_fieldObjects = new ArrayList();
    m_activeObjects = new ArrayList();
  }

  protected void chatCreate()
  {
    // The chat is set up only when a window exists.
    if (m_window == null) {
      return;
    }
    m_chat = LGChat.lgChat();
    // Opens the chat for this table, then enters it and requests its info before the sliding panel
    // wraps it.
    m_chat.open(m_adapterHelper.gameTable());
    m_chat.enter();
    m_chat.info();

    m_slidingSubView = new LGVSlidingSubView(m_chat, gameChatModalPrefab);

    // The chat button is optional. Without a ChatButtonPlace the panel still exists and still gets
    // chat events.
    RectTransform rekt = find<RectTransform>("ChatButtonPlace");
    if (rekt) {
      var button = gameChatButtonPrefab.instantiate();
      button.transform.SetParent(rekt, false);

      Button btn = button.GetComponent<Button>();
      m_slidingSubView.startButton(btn, 1, true);
    }

    // The subscription is removed by eventUnsignAll in destroy.
    eventSign(m_chat.eventName(), onChat);
  }

  protected void chatHide(bool hide)
	{
    if (m_window == null) {
      return;
    }
	}

  protected void chatDestroy()
  {
    m_slidingSubView.stop();
  }

  protected void onChat(LGEvent e)
  {
    LGChatMessage msg = e.m_data as LGChatMessage;

    // Only room messages highlight the chat picker. Other message types are ignored here.
    if (msg.m_type == LGChatMessage.typeRoomMessage) {
      m_slidingSubView.lightenPicker();
    }
  }

  private void onEventNavbarHeaderTouch(LGEvent e)
  {
    // Tapping the header opens the game menu, subject to the no-other-modal check in
    // modalGameMenu.
    modalGameMenu();
  }

  private void onEventNavbarBackTouch(LGEvent e)
  {
    // Back goes through exit, so during a running game it asks for an exit vote instead of leaving
    // at once.
    exit();
  }

  private void onEventNavbarBankTouch(LGEvent e)
  {
    m_adapterHelper.window.goToBank();
  }

  private void onEventNavbarOptionsTouch(LGEvent e)
  {
  }

  public void create()
  {
    // Sets the nav bar caption to the localized "games.<handle>" text plus the bet string, e.g.
    // "<name> 100". The caption is set before the window check, so it changes even when no window
    // was loaded.
    m_adapterHelper.finishReplace();
    if (m_adapterHelper.m_joinType == SELSALIO.Game.Common.Gof.LGMGofTable.Player) {
      string s = m_model.m_convention.betToString();
      string t = localizable("games." + m_adapterHelper.gameHandle(), string.Empty) + " " + s;
      m_adapterHelper.window.setNavBarCaption(t);
    } else {
      string s = m_model.m_convention.betToString();
      string t = localizable("games." + m_adapterHelper.gameHandle(), string.Empty) + " " + s;
      m_adapterHelper.window.setNavBarCaption(t);
    }

    if (m_window == null) {
      logMsg("TEMPLATE VIEW WAS NOT LOADED!!!!!!! UNABLE TO DISPLAY GAME VIEW!");
      return;
    }

    // Templates are named Place0 to Place(n-1). A missing template or an unknown context key
    // throws, so every template's context must match a seat view prefab.
    for (int i = 0; i < m_model.placeCount(); ++i) {
      LGVTemplate place = find<LGVTemplate>("Place" + i);
      // The new seat view takes the template's name, so the lookups by "Place" + index find it.
      LGVGamePlace obj = LGVGamePlace.place(m_placeViewPrefabs[place.context.ToUpper()], this, place.context.ToUpper());
      obj.m_game = this;
      obj.gameObject.name = "Place" + i;
      obj.transform.SetParent(place.transform, false);
      // Moving the template to the first sibling makes it draw beneath the other children of its
      // parent.
      place.transform.SetAsFirstSibling();
    }

    // Each model seat gets the view at its screen position relative to the local player, as
    // computed by relativePlayerPlacer.
    foreach (LGMGamePlace place in m_model.m_places) {
      LGVGamePlace o = relativePlayerPlacer(place.m_id);
      o.m_model = place;
      o.create();
      // A seat left by a role the view's leave did not clear (player to watcher) is replaced.
      m_places[o.m_model.m_id] = o;
    }
    onCreate();
  }

  protected virtual void onCreate() {}

  public void destroy()
  {
    // Events are unsubscribed even without a window. Everything after this only runs when a window
    // exists.
    eventUnsignAll();

    if (m_window == null) {
      return;
    }

    foreach (LGVGamePlace obj in m_places.Values) {
      if (obj != null) {
        obj.destroy();
      }
    }
    m_places.Clear();

    // Also destroys seat components attached directly to the window root, which m_places does not
    // hold.
    LGVGamePlace[] places = m_window.GetComponents<LGVGamePlace>();
    foreach (LGVGamePlace obj in places) {
      if (obj != null) {
        obj.destroy();
      }
    }
    // DestroyImmediate removes the window now rather than at frame end, so its PlaceN objects are
    // gone before any later lookup.
    DestroyImmediate(m_window);
    m_window = null;
    m_players.Clear();

    onDestroy();
  }

  private void OnDestroy()
  {
  }

  protected virtual void onDestroy() {}

  public override void clear()
  {
    // gameEnd and roundEnd call this before showing their results.
    onClear();
  }

  protected virtual void onClear() {}

  public void context(LGMGameContext context)
  {
    onContext(context);
  }

  protected virtual void onContext(LGMGameContext context) {}

  public void enterAsCreator()
  {
    onEnterAsCreator();
  }

  protected virtual void onEnterAsCreator() {}

  public void leaveAsCreator()
  {
    onLeaveAsCreator();
  }

  protected virtual void onLeaveAsCreator() {}

  public void enterAsWaiter()
  {
    // Picks the window variant: team conventions use key 22, others the seat count, e.g. 4 seats
    // use key 4. If no prefab has that key, no window is created and the method logs and stops.
    int pid = m_model.m_convention.team()? 22 : m_model.placeCount();
    if (m_placeWPrefabs.ContainsKey(pid)) {
      var game = m_placeWPrefabs[pid].instantiate();
      game.transform.SetParent(transform, false);
      m_window = game;
    }

    if (m_window == null) {
      logMsg("Could not load game scene " + pid);
      return;
    }

    // create must run before updateView, because updateView looks up the PlaceN seat views that
    // create builds.
    create();
    chatCreate();
    updateView();

    onEnterAsWaiter();

    // Raises the reorder flag once the new window is in place.
    setNeedReorder();
  }

  protected virtual void onEnterAsWaiter() {}

  public void leaveAsWaiter()
  {
    onLeaveAsWaiter();
  }

  protected virtual void onLeaveAsWaiter() {}

  public void enterAsPlayer()
  {
    // Same sequence as enterAsWaiter, but the window comes from the player prefabs.
    int pid = m_model.m_convention.team()? 22 : m_model.placeCount();
    if (m_placePPrefabs.ContainsKey(pid)) {
      var game = m_placePPrefabs[pid].instantiate();
      game.transform.SetParent(transform, false);
      m_window = game;
    }

    if (m_window == null) {
      logMsg("Could not load game scene " + pid);
      return;
    }

    create();
    chatCreate();
    updateView();

    onEnterAsPlayer();

    setNeedReorder();
  }

  protected virtual void onEnterAsPlayer() {}

  public void leaveAsPlayer()
  {
    onLeaveAsPlayer();
  }

  protected virtual void onLeaveAsPlayer() {}

  public void enterAsWatcher()
  {
    // Watchers use the same window prefabs as waiters.
    int pid = m_model.m_convention.team()? 22 : m_model.placeCount();
    if (m_placeWPrefabs.ContainsKey(pid)) {
      var game = m_placeWPrefabs[pid].instantiate();
      game.transform.SetParent(transform, false);
      m_window = game;
    }

    if (m_window == null) {
      logMsg("Could not load game scene " + pid);
      return;
    }

    create();
    chatCreate();
    updateView();

    onEnterAsWatcher();

    setNeedReorder();
  }

  protected virtual void onEnterAsWatcher() {}

  public void leaveAsWatcher()
  {
    onLeaveAsWatcher();
  }

  protected virtual void onLeaveAsWatcher() {}

  public void waiterEnter(LGMGameUser user)
  {
    onWaiterEnter(user);
  }

  protected virtual void onWaiterEnter(LGMGameUser user) {}

  public void waiterLeave(LGMGameUser user)
  {
    onWaiterLeave(user);
  }

  protected virtual void onWaiterLeave(LGMGameUser user) {}

  public void playerEnter(LGMGameUser user, LGMGamePlace place)
  {
    onPlayerEnter(user, place);
  }

  protected virtual void onPlayerEnter(LGMGameUser user, LGMGamePlace place) {}

  public void playerLeave(LGMGameUser user, LGMGamePlace place)
  {
    onPlayerLeave(user, place);
  }

  protected virtual void onPlayerLeave(LGMGameUser user, LGMGamePlace place) {}

  public void watcherEnter(LGMGameUser user)
  {
    onWatcherEnter(user);
  }

  protected virtual void onWatcherEnter(LGMGameUser user) {}

  public void watcherLeave(LGMGameUser user)
  {
    onWatcherLeave(user);
  }

  protected virtual void onWatcherLeave(LGMGameUser user) {}

  public virtual ILGVGamePlace place(int pid)
  {
    // The dictionary indexer throws KeyNotFoundException for a seat id that create did not bind.
    ILGVGamePlace place = m_places[pid];
    return place;
  }

  public virtual ILGVGamePlaceMy placeMy()
  {
    // Returns the first seat reporting isMyPlace. It is null if no seat does, or if that seat does
    // not implement ILGVGamePlaceMy.
    foreach (ILGVGamePlace obj in m_places.Values) {
      if (obj.isMyPlace()) {
        return obj as ILGVGamePlaceMy;
      }
    }
    return null;
  }

  public void placeOrder(Dictionary<int, int> order)
  {
    // Rebuilds every seat view: the old ones are destroyed, the maps emptied and create runs
    // again. That also resets the caption and binds views from the current seat data. The players
    // map stays empty until playerAdd runs again.
    foreach (LGVGamePlace obj in m_places.Values) {
      obj.destroy();
    }
    m_places.Clear();
    m_players.Clear();
    create();

    updateView();

    // The order map itself is only handed to subclasses.
    onPlaceOrder(order);
  }

  protected virtual void onPlaceOrder(Dictionary<int, int> order) {}

  public void gameBeginOffer()
  {
    // The begin dialog is opened before subclasses react to the offer.
    modalGameBegin();
    onGameBeginOffer();
  }

  protected virtual void onGameBeginOffer() {}

  public void gameBeginVote(LGMGamePlace place, bool vote)
  {
    onGameBeginVote(place, vote);
  }

  protected virtual void onGameBeginVote(LGMGamePlace place, bool vote) {}

  public void gameBegin(bool begin)
  {
    // Any dialog still open is closed once the game starts or fails to start.
    modalHideAll();

    // A failed start disables actions. A start enables them only for players, so watchers and
    // waiters keep the value they had.
    if (!begin) {
      setCanPerformActions(false);
    } else if (m_adapterHelper.m_joinType == SELSALIO.Game.Common.Gof.LGMGofTable.Player) {
      setCanPerformActions(true);
    }

    onGameBegin(begin);
  }

  protected virtual void onGameBegin(bool begin) {}

  public void gameEnd(LGMGameResult result)
  {  
    // The flag is raised before the result dialog opens, so modalGameBegin can see it when a new
    // game is offered.
    m_endFlag = true;
    clear();

    modalGameEnd(result);

    // With fewer players than seats, e.g. 3 of 4, the flag is dropped again and the next begin
    // offer treats the result dialog like any other.
    if (m_players.Count < m_model.placeCount()) {
      m_endFlag = false;
    }

    restorePlaces();

    onGameEnd(result);
  }

  protected virtual void onGameEnd(LGMGameResult result) {}

  public void gameEndIntermediate(LGMGameResult result)
  {
    // An intermediate result skips the game-running check in modalGameEnd and leaves m_endFlag
    // alone. It always replaces the open dialogs with the result view.
    result.m_isIntermediate = true;
    modalHideAll();

    var modal = modalCreate(modalGameResultPrefab, true) as LGVGameResult;
    if (modal == null) {
      return;
    }
    modal.start(result, m_users);
    modal.show(10);

    onGameEndIntermediate(result);
  }

  protected virtual void onGameEndIntermediate(LGMGameResult result) {}

  public void roundBeginOffer()
  {
    // Whether a vote dialog opens is decided in modalRoundBegin.
    modalRoundBegin();

    onRoundBeginOffer();
  }

  protected virtual void onRoundBeginOffer() {}

  public void roundBeginVote(LGMGamePlace place, bool vote)
  {
    onRoundBeginVote(place, vote);
  }

  protected virtual void onRoundBeginVote(LGMGamePlace place, bool vote) {}

  public void roundBegin(bool begin)
  {
    // Watchers keep a round result dialog open across the round start. The match works because a
    // dialog object is expected to carry its type's name.
    if (m_adapterHelper.m_joinType == SELSALIO.Game.Common.Gof.LGMGofTable.Watcher) {
      modalHideAllExcept(typeof(LGVGameRoundResult).Name);
    } else {
      modalHideAll();
    }

    // Same rule as gameBegin: only players get actions enabled when a round starts.
    if (!begin) {
      setCanPerformActions(false);
    } else if (m_adapterHelper.m_joinType == SELSALIO.Game.Common.Gof.LGMGofTable.Player) {
      setCanPerformActions(true);
    }

    onRoundBegin(begin);
  }

  protected virtual void onRoundBegin(bool begin) {}

  public void roundEnd(LGMGameRoundResult result)
  {
    clear();

    // A pending draw proposed by this client ends with the round, so its wait indicator is removed
    // before the round result opens.
    if (m_offerer) {
      m_offerer = false;
      LGApplication.app().modalmanager().modalWaitHide(true);
    }
    modalRoundEnd(result);

    onRoundEnd(result);
  }

  protected virtual void onRoundEnd(LGMGameRoundResult result) {}

  public void surrenderOffer()
  {
    onSurrenderOffer();
  }

  protected virtual void onSurrenderOffer() {}

  public void surrenderVote(LGMGamePlace place, bool vote)
  {
    onSurrenderVote(place, vote);
  }

  protected virtual void onSurrenderVote(LGMGamePlace place, bool vote) {}

  public void surrender(bool surrender)
  {
    onSurrender(surrender);
  }

  protected virtual void onSurrender(bool surrender) {}
  
  public void drawOffer(bool offer)
  {
    // Handles three cases. A withdrawn offer only resets m_offerer and leaves the UI unchanged.
    // The proposer sees a wait indicator. Everyone else gets the accept dialog, if actions are
    // allowed.
    if (!offer) {
      m_offerer = false;
    } else if (m_offerer) {
      LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
    } else {
      modalVotingDrawAccept();
    }

    onDrawOffer();
  }

  protected virtual void onDrawOffer() {}

  public void drawVote(LGMGamePlace place, bool vote)
  {
    // A rejected draw closes whichever draw UI this client shows: the wait indicator for the
    // proposer, the accept dialog for others. An accepting vote only reaches the hook.
    if (!vote) {
      if (m_offerer) {
        m_offerer = false;
        LGApplication.app().modalmanager().modalWaitHide(true);
      } else {
        modalDestroy(typeof(LGVGameVoteDrawAccept).Name);
      }
    }
    onDrawVote(place, vote);
  }

  protected virtual void onDrawVote(LGMGamePlace place, bool vote) {}

  public void draw(bool draw)
  {
    // The draw UI closes the same way whether the draw happened or not.
    if (m_offerer) {
      m_offerer = false;
      LGApplication.app().modalmanager().modalWaitHide(true);
    } else {
      modalDestroy(typeof(LGVGameVoteDrawAccept).Name);
    }
    onDraw(draw);
  }

  protected virtual void onDraw(bool draw) {}

  public void turnOffers(ArrayList places)
  {
    onTurnOffers(places);
  }

  protected virtual void onTurnOffers(ArrayList places) {}

  public void turnOffer(LGMGamePlace place)
  {
    onTurnOffer(place);
  }

  protected virtual void onTurnOffer(LGMGamePlace place) {}

  public void turnMake(bool make)
  {
    onTurnMake(make);
  }

  protected virtual void onTurnMake(bool make) {}

  public void turnMake(bool make, LGMGamePlace place)
  {
    onTurnMake(make, place);
  }

  protected virtual void onTurnMake(bool make, LGMGamePlace place) {}

  /////////////////////////////////////////////////////////////////////////////
  /// MODALS //////////////////////////////////////////////////////////////////
  /////////////////////////////////////////////////////////////////////////////
  public virtual LGVGameModal modalCreate(LGVObject prefab, bool unique) {
    // The game chat panel is hidden first so the new dialog is not covered. The manager returns
    // null when it does not show the prefab, and then no game modal is set up. Otherwise the
    // component gets this game as owner and is created.
    LGVGameModal modal = null;
    LGApplication.app().modalmanager().modalHide(typeof(LGVGameChat), true);
    LGVModal lgvmodal = LGApplication.app().modalmanager().modalShow(prefab, null, unique);
    if (lgvmodal == null) {
      return null;
    }
    modal = lgvmodal.GetComponent<LGVGameModal>();

    modal.m_owner = this;
    modal.create();
    return modal;
  }

  public virtual void modalDestroy(string name)
  {
    // The dialog is hidden rather than destroyed.
    LGApplication.app().modalmanager().getModal(name).
      GetComponent<LGVGameModal>().hide();
  }

  public LGVGameModal modalFind(string name)
  {
    // Returns a dialog only while the manager reports it as shown, otherwise null.
    if (LGApplication.app().modalmanager().isModalShow(name)) {
      return LGApplication.app().modalmanager().getModal(name).
        GetComponent<LGVGameModal>();
    }
    return null;
  }

  public void openGameMenu()
  {
    modalGameMenu();
  }

  protected virtual LGVGameModal modalGameMenu()
  {
    // The menu opens only when no other dialog is present.
    if (LGApplication.app().modalmanager().modalCount() > 0) {
      return null;
    }
    var modal = modalCreate(modalGameMenuPrefab, true) as LGVGameMenu;
    if (modal == null) {
      return null;
    }
    if (modal.isShow()) {
      modal.hide();
      return modal;
    }
    // Draw, options and surrender stay disabled here. Watch is enabled only when the model has a
    // seat for this user.
    modal.setInteractableDrawButton(false);
    modal.setInteractableOptionsButton(false);
    modal.setInteractableSurrenderButton(false);
    modal.setInteractableWatchButton(m_model.placeMy() != null);
    modal.show();
    return modal;
  }

  protected virtual LGVGameModal modalGameBegin()
  {
    // A running game needs no begin vote. When a result dialog is still due, it takes the place of
    // the vote.
    if (m_model.isGameRun()) {
      return null;
    }
    var modalResult = modalFind(modalGameResultPrefab.name) as LGVGameResult;
    if (modalResult != null) {
      if (m_adapterHelper.m_joinType == SELSALIO.Game.Common.Gof.LGMGofTable.Player) {
        // For a player after a finished game, the end flag turns into m_newFlag. The result dialog
        // is refreshed with update(true) and returned instead of opening a vote.
        if (m_endFlag) {
          m_endFlag = false;
          m_newFlag = true;
          if (modalResult.isWillShow()) {
            modalResult.update(true);
            return modalResult;
          }
        } else if (modalResult.isWillShow()) {
          modalResult.update(true);
          return modalResult;
        }
      } else if (modalResult.isWillShow()) {
        return modalResult;
      }
    }

    // Watchers do not vote on the start, so they get no begin dialog.
    if (m_adapterHelper.m_joinType == SELSALIO.Game.Common.Gof.LGMGofTable.Watcher) {
      return null;
    }

    modalHideAll();

    var modal = modalCreate(modalGameVoteBeginPrefab, true) as LGVGameVoteBegin;
    if (modal == null) {
      return null;
    }
    modal.show(10);

    return modal;
  }

  protected virtual LGVGameModal modalGameEnd(LGMGameResult result)
  {
    // The result is shown only once the model reports the game as stopped.
    if (m_model.isGameRun()) {
      return null;
    }

    modalHideAll();

    var modal = modalCreate(modalGameResultPrefab, true) as LGVGameResult;
    if (modal == null) {
      return null;
    }
    modal.start(result, m_users);
    modal.show(10);

    return modal;
  }

  protected virtual LGVGameModal modalRoundBegin()
  {
    // A round vote applies only between rounds of a running game. A round result still due to show
    // takes priority, and watchers get nothing.
    if (!m_model.isGameRun() || m_model.isRoundRun()) {
      return null;
    }

    var modalResult = modalFind(modalGameRoundResultPrefab.gameObject.name) as LGVGameRoundResult;
    if (modalResult != null && modalResult.isWillShow()) {
      return modalResult;
    }

    if (m_adapterHelper.m_joinType == SELSALIO.Game.Common.Gof.LGMGofTable.Watcher) {
      return null;
    }

    modalHideAll();

    var modal = modalCreate(modalGameVoteRoundPrefab, true) as LGVGameVoteRound;
    if (modal == null) {
      return null;
    }
    modal.show(10);

    return modal;
  }

  protected virtual LGVGameModal modalRoundEnd(LGMGameRoundResult result)
  {
    // Same between-rounds guard as modalRoundBegin. Unlike it, other dialogs are not hidden first.
    if (!m_model.isGameRun() || m_model.isRoundRun()) {
      return null;
    }

    var modal = modalCreate(modalGameRoundResultPrefab, true) as LGVGameRoundResult;
    if (modal == null) {
      return null;
    }
    modal.start(result, m_users);
    modal.show(10);

    return modal;
  }

  public virtual LGVGameModal modalVotingSurrender()
  {
    // Surrender, draw and draw-accept dialogs open only while actions are enabled, e.g. not for
    // watchers.
    if (!m_canPerformActions) {
      return null;
    }

    var modal = modalCreate(modalGameVoteSurrenderPrefab, true) as LGVGameVoteSurrender;
    if (modal == null) {
      return null;
    }
    modal.show(10);

    return modal;
  }

  public virtual LGVGameModal modalVotingDraw()
  {
    if (!m_canPerformActions) {
      return null;
    }

    var modal = modalCreate(modalGameVoteDrawPrefab, true) as LGVGameVoteDraw;
    if (modal == null) {
      return null;
    }
    modal.show(10);

    return modal;
  }

  public virtual LGVGameModal modalVotingDrawAccept()
  {
    if (!m_canPerformActions) {
      return null;
    }

    var modal = modalCreate(modalGameVoteDrawAcceptPrefab, true) as LGVGameVoteDrawAccept;
    if (modal == null) {
      return null;
    }
    modal.show(10);

    return modal;
  }

  protected virtual LGVGameModal modalVotingExit()
  {
    // There is no action check here. exit decides when to call it.
    var modal = modalCreate(modalGameVoteExitPrefab, true) as LGVGameVoteExit;
    if (modal == null) {
      return null;
    }
    modal.show(10);

    return modal;
  }

  protected virtual void modalHideAll()
  {
    // A null name hides every game dialog.
    modalHideAllExcept(null);
  }

  protected virtual void modalHideAllExcept(string name)
  {
    // Runs from the last modal down, since hiding one removes it from the manager's list.
    for (int i = LGApplication.app().modalmanager().modalCount() - 1; i >= 0; --i) {
      // Manager entries without an LGVGameModal component are skipped.
      LGVGameModal obj = LGApplication.app().modalmanager().modal(i).
        GetComponent<LGVGameModal>();
      if (obj != null) {
        if (obj.gameObject.name != name) {
          obj.hide();
        }
      }
    }
  }

  /////////////////////////////////////////////////////////////////////////////
  /// GAME INTERFACES /////////////////////////////////////////////////////////
  /////////////////////////////////////////////////////////////////////////////
  public bool canPerformActions()
  {
    // Set through setCanPerformActions by gameBegin, roundBegin and updateView.
    return m_canPerformActions;
  }

  protected void setCanPerformActions(bool _canPerformActions)
  {
    m_canPerformActions = _canPerformActions;
    // While actions are disabled, a player sees the lobby toolbar only if m_doesShowToolbar is
    // set, and others have it hidden. Enabling actions hides it.
    if (!_canPerformActions) {
      if (m_adapterHelper.m_joinType == SELSALIO.Game.Common.Gof.LGMGofTable.Player) {
        if (m_doesShowToolbar) {
          showToolbar();
        } else {
          hideToolbar();
        }
      } else {
        hideToolbar();
      }
    } else {
      if (m_adapterHelper.m_joinType == SELSALIO.Game.Common.Gof.LGMGofTable.Player) {
        hideToolbar();
      } else {
        hideToolbar();
      }
    }
  }

  public void showToolbar()
  {
    m_adapterHelper.window.SetActiveToolbarLobby(true);
  }

  public void hideToolbar()
  {
    m_adapterHelper.window.SetActiveToolbarLobby(false);
  }

  public GameObject addSubview(GameObject v)
  {
    // Passing false keeps the view's local layout instead of its world position when it is
    // reparented.
    v.transform.SetParent(m_gameLayer, false);
    return v;
  }

  public void insertSubview(LGVGameObject v, int index)
  {
    v.transform.SetParent(m_gameLayer, false);
    // The sibling index sets draw order: later siblings draw on top.
    v.transform.SetSiblingIndex(index);
  }

  public void bringSubviewToFront(LGVGameObject v)
  {
    m_gameLayer.GetComponent<LGVGameObject>().bringSubviewToFront(v);
    // Bringing a view forward changes draw order, so the reorder flag is raised.
    m_needReorder = true;
  }

  public int indexOfSubview(LGVObject v)
  {
    return 0;
  }

  public LGVGameObject hitTest(Vector2 pos)
  {
    // Collects every game object under the layer. Among those that report a hit, the one with the
    // highest sibling index wins, e.g. hits at indices 2 and 5 return the one at 5. On equal
    // indices the one met first, counting from the end, is kept. The result is null when nothing
    // is hit.
    LGVGameObject[] objs = m_gameLayer.GetComponentsInChildren<LGVGameObject>();
    Vector3 v = new Vector3(pos.x, pos.y);
    LGVGameObject o = null;
    for (int i = objs.Length - 1; i > -1; --i) {
      if (objs[i].hitTest(v)) {
        if ((o == null) || (o.GetComponent<RectTransform>().GetSiblingIndex() <
              objs[i].GetComponent<RectTransform>().GetSiblingIndex())) {
          o = objs[i];
        }
      }
    }
    return o;
  }

  public LGVGameObject hitTestAux(Vector2 pos)
  {
    // Same selection as hitTest, using each object's auxiliary hit test.
    LGVGameObject[] objs = m_gameLayer.GetComponentsInChildren<LGVGameObject>();
    Vector3 v = new Vector3(pos.x, pos.y);
    LGVGameObject o = null;
    for (int i = objs.Length - 1; i > -1; --i) {
      if (objs[i].hitTestAux(v)) {
        if ((o == null) || (o.GetComponent<RectTransform>().GetSiblingIndex() <
              objs[i].GetComponent<RectTransform>().GetSiblingIndex())) {
          o = objs[i];
        }
      }
    }
    return o;
  }

  public virtual bool setAvailablePlacesForCard(int card)
  {
    // By default every card may be placed anywhere. Subclasses narrow this.
    return true;
  }

  public virtual void restoreField()
  {
  }

  public virtual bool onSwipe(LGVGameObject obj, int direction)
  {
    return false;
  }

  public virtual bool onDrag(LGVGameObject obj, int place, LGVGameObject dst)
  {
    return false;
  }

  public override void touchesBegan(Vector2 touch)
  {
    // Each active object receives the touch, whether or not it is under the point.
    foreach (LGVGameObject obj in m_activeObjects) {
      obj.touchesBegan(touch);
    }
  }

  public override void touchesMoved(Vector2 touch)
  {
    foreach (LGVGameObject obj in m_activeObjects) {
      obj.touchesMoved(touch);
    }
  }

  public override void touchesEnded(Vector2 touch)
  {
    foreach (LGVGameObject obj in m_activeObjects) {
      obj.touchesEnded(touch);
    }
  }

  public override void touchesCancelled(Vector2 touch)
  {
    foreach (LGVGameObject obj in m_activeObjects) {
      obj.touchesCancelled(touch);
    }
  }

  public override void touchesBegan(LGVActiveObject obj, Vector2 coords)
  {
    // These overloads pass along which active object produced the touch.
    foreach (LGVGameObject o in m_activeObjects) {
      o.touchesBegan(obj, coords);
    }
  }

  public override void touchesMoved(LGVActiveObject obj, Vector2 coords)
  {
    foreach (LGVGameObject o in m_activeObjects) {
      o.touchesMoved(obj, coords);
    }
  }

  public override void touchesEnded(LGVActiveObject obj, Vector2 coords)
  {
    foreach (LGVGameObject o in m_activeObjects) {
      o.touchesEnded(obj, coords);
    }
  }

  public override void touchesCancelled(LGVActiveObject obj, Vector2 coords)
  {
    foreach (LGVGameObject o in m_activeObjects) {
      o.touchesCancelled(obj, coords);
    }
  }

  public bool isTouchesAvailable()
  {
    // Touch input is allowed only while the adapter reports a running game.
    return m_adapterHelper.isGameRun();
  }

  public void setNeedReorder()
  {
    m_needReorder = true;
  }

  public void onPointerUp(BaseEventData bed)
  {
    PointerEventData ped = bed as PointerEventData;
    // Pointer id -1 is the left mouse button and 0 is the first touch. Other buttons and fingers
    // are ignored. Dividing by the root scale turns screen pixels into the root's unscaled
    // coordinates.
    if (ped.pointerId == -1 || ped.pointerId == 0) {
      m_isPressed = false;
      touchesEnded(ped.position / (LGVRoot.current.scale));
    }
  }

  public void onPointerDown(BaseEventData bed)
  {
    PointerEventData ped = bed as PointerEventData;
    if (ped.pointerId == -1 || ped.pointerId == 0) {
      m_isPressed = true;
      touchesBegan(ped.position / (LGVRoot.current.scale));
    }
  }

  public void onPointerCancel(BaseEventData bed)
  {
    PointerEventData ped = bed as PointerEventData;
    if (ped.pointerId == -1 || ped.pointerId == 0) {
      m_isPressed = false;
      touchesCancelled(ped.position / (LGVRoot.current.scale));
    }
  }

  public void onPointerMove(BaseEventData bed)
  {
    PointerEventData ped = bed as PointerEventData;
    // Mouse moves are forwarded even without a press. A touch move is forwarded only while that
    // touch is down.
    if (ped.pointerId == -1 || (ped.pointerId == 0 && m_isPressed)) {
      touchesMoved(ped.position / (LGVRoot.current.scale));
    }
  }
  
  private void Update()
  {
    if (!m_isCreate) {
      m_isCreate = true;
    }
    if (m_needReorder) {
      m_needReorder = false;
    }
  }
  
  public void updateView()
  {
    // Watchers can never act. Everyone else can act exactly while the game runs.
    if (m_adapterHelper.m_joinType == SELSALIO.Game.Common.Gof.LGMGofTable.Watcher) {
      setCanPerformActions(false);
    } else {
      setCanPerformActions(m_model.isGameRun());
    }

    // Seats switch to spectator mode only for a non-waiter watcher of a stopped game whose
    // convention balance check passes. Otherwise every seat leaves spectator mode.
    if (!m_adapterHelper.m_waiter && !m_model.isGameRun() &&
        m_adapterHelper.m_joinType == SELSALIO.Game.Common.Gof.LGMGofTable.Watcher &&
        m_model.m_convention.checkBalance()) {
      spectateBegin();
    } else {
      spectateEnd();
    }
  }

  public void playerAdd(LGMGamePlace place)
  {
    // Maps a server seat id to the view at its position relative to the local player.
    LGVGamePlace o = relativePlayerPlacer(place.m_id);
    m_players[place.m_id] = o;
  }

  public void playerDel(int id)
  {
    m_players.Remove(id);
  }

  public LGVGamePlace relativePlayerPlacer(int pid)
  {
    // Seat ids are 1-based. With n seats and local seat m, where 0 counts as 1, the result is (id
    // - m + n) % n, so the local seat is Place0. Example: n=4, m=3 puts id 3 at Place0, id 4 at
    // Place1 and id 1 at Place2. Adding n keeps the value non-negative for ids 1..n.
    pid--;
    int place = (pid - (m_adapterHelper.m_myPlace == 0? 1 :
        m_adapterHelper.m_myPlace) + 1 + m_model.placeCount()) % m_model.placeCount();
    return find<LGVGamePlace>("Place" + place);
  }

  public void restorePlaces()
  {
  }

  public void spectateBegin()
  {
    // Goes by template index, so this needs the PlaceN views built by create.
    for (int i = 0; i < m_model.placeCount(); ++i) {
      LGVGamePlace rst = find<LGVGamePlace>("Place" + i);
      rst.spectator = true;
      rst.update();
    }
  }

  public void spectateEnd()
  {
    for (int i = 0; i < m_model.placeCount(); ++i) {
      LGVGamePlace rst = find<LGVGamePlace>("Place" + i);
      rst.spectator = false;
      rst.update();
    }
  }

  /////////////////////////////////////////////////////////////////////////////
  /// SELECTORS ///////////////////////////////////////////////////////////////
  /////////////////////////////////////////////////////////////////////////////
  public void gamePlayerEnterToPlace(int pid)
  {
    // Taking a seat is dropped without notice when the balance check fails.
    if (!m_model.m_convention.checkBalance()) {
      return;
    }
    m_adapterHelper.gamePlayerEnterToPlace(pid);
  }
  
  public void exit()
  {
    // With actions enabled, leaving asks for an exit vote, and does nothing while any dialog is
    // open. Otherwise the table is dropped at once.
    if (m_canPerformActions) {
      if (LGApplication.app().modalmanager().modalCount() > 0) {
        return;
      }
      modalVotingExit();
    } else {
      gameDrop();
    }
  }

  public void gameDrop()
  {
    m_adapterHelper.gameDrop();
  }

  public void gameWatcherEnter()
  {
    m_adapterHelper.gameWatcherEnter();
  }

  public void gameAccept()
  {
    m_adapterHelper.gameAccept();
    // Accepting a game clears both flags, so the next begin offer no longer treats the old result
    // dialog specially.
    m_newFlag = false;
    m_endFlag = false;
  }

  public void gameRoundAccept()
  {
    // Only adapters implementing ILGGameCentralized2 accept rounds. Others ignore the call.
    ILGGameCentralized2 adapter = m_adapterHelper as ILGGameCentralized2;
    if (adapter != null) {
      adapter.gameRoundAccept();
    }
  }

  public void gameVotingDraw()
  {
    // The flag is set before the request goes out, so the server's drawOffer echo shows the wait
    // indicator instead of the accept dialog.
    m_offerer = true;
    m_adapterHelper.gameDraw();
  }

  public void gameVotingSurrender()
  {
    m_adapterHelper.gameSurrender();
  }

  public void gameDrawAccept()
  {
    m_adapterHelper.gameVotingAccept();
  }

  public void gameDrawDecline()
  {
    m_adapterHelper.gameVotingDecline();
  }

  public void decline()
  {
    // Reopens the round-begin vote, but only between rounds of a running game.
    if (m_model.isGameRun() && !m_model.isRoundRun()) {
      modalRoundBegin();
    }
  }

  public void onAdd(LGMGameUser user)
  {
    // Adding a known id overwrites its nickname instead of throwing.
    if (m_users == null) {
      m_users = new Dictionary<int, string>();
    }
    if (m_users.ContainsKey(user.m_id)) {
      m_users[user.m_id] = user.m_user.m_nick;
    } else {
      m_users.Add(user.m_id, user.m_user.m_nick);
    }
  }

  public void receive(LGData data)
  {
    onReceive(data);
  }

  protected virtual void onReceive(LGData data) {}

  public void turnTimeIsUpForPlace(LGMGamePlace place)
  {
    onTurnTimeIsUpForPlace(place);
  }

  protected virtual void onTurnTimeIsUpForPlace(LGMGamePlace place) {}

  public void gameTimeIsUpForPlace(LGMGamePlace place)
  {
    onGameTimeIsUpForPlace(place);
  }

  protected virtual void onGameTimeIsUpForPlace(LGMGamePlace place) {}

  public void votingStarted(string subject)
  {
    onVotingStarted(subject);
  }

  protected virtual void onVotingStarted(string subject) {}

  public void votingAccept(string subject, LGMGamePlace place)
  {
    onVotingAccept(subject, place);
  }

  protected virtual void onVotingAccept(string subject, LGMGamePlace place) {}

  public void votingSuccessful(string subject)
  {
    onVotingSuccessful(subject);
  }

  protected virtual void onVotingSuccessful(string subject) {}

  public void votingFailed(string subject)
  {
    onVotingFailed(subject);
  }

  protected virtual void onVotingFailed(string subject) {}

  public void loadRecoverData(LGData data, bool immediate)
  {
    onLoadRecoverData(data, immediate);
  }

  protected virtual void onLoadRecoverData(LGData data, bool immediate) {}

  /////////////////////////////////////////////////////////////////////////////
  /// <summary>
  /// Awake is called when the script instance is being loaded.
  /// </summary>
  protected override void onAwake()
  {
    // Window prefab names need at least one underscore, or indexing the split throws. Seat view
    // prefabs use the last part, so "View_Left" gets key "LEFT", and a name without an underscore
    // uses the whole name.
    base.onAwake();

    m_placePPrefabs = new Dictionary<int, LGVObject>();
    m_placeWPrefabs = new Dictionary<int, LGVObject>();
    m_placeViewPrefabs = new Dictionary<string, LGVObject>();
    foreach (LGVObject gv in placeWPrefabs) {
      int p = LGCommon.stringToInt(gv.name.Split('_')[1]);
      m_placeWPrefabs.Add(p, gv);
    }

    foreach (LGVObject gv in placePPrefabs) {
      int p = LGCommon.stringToInt(gv.name.Split('_')[1]);
      m_placePPrefabs.Add(p, gv);
    }

    foreach (LGVObject lgvgame in placeViewPrefabs) {
      string t = lgvgame.name.Split('_')[lgvgame.name.Split('_').Length - 1].ToUpper();
      m_placeViewPrefabs.Add(t, lgvgame);
    }
  }

  public virtual void onButtonEmptyTouch(ILGVGamePlaceMy user)
  {
    // The empty-seat button of the user's own seat leaves the table through exit.
    exit();
  }

  public virtual void onButtonWhiteTouch(ILGVGamePlaceMy user)
  {
  }
  public virtual void onButtonRedTouch(ILGVGamePlaceMy user)
  {
  }
  public virtual void onButtonGreenTouch(ILGVGamePlaceMy user)
  {
  }
  public virtual void onButtonYellowTouch(ILGVGamePlaceMy user)
  {
  }
}

}
