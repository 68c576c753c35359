/*
 * Connects a game object created by ObriVio to a server table. It turns the game's calls into
 * server requests, and it turns server responses and pushed commands into root* callbacks on the
 * game. Two LGStateMachine instances hold the shared state. The adapter machine tracks the
 * handshake and the game phase, and the connection machine tracks this user's role at the table.
 * Many adapter states send a request when they are entered, so each response handler moves the
 * machine on and the next request follows. createGame or wakeGame starts the chain by adding
 * client_ready, onTimer counts down place timers while the game runs, and destroy tears everything
 * down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Session;
using SELSALIO.Modules.Storage;
using SELSALIO.Models;
using UnityEngine;

namespace SELSALIO.Game {
	public class LGAdapterCasino : LGObject, ILGAdapter, ILGAdapterCommon, ILGAdapterCasinoCentralized {
		/// <summary>
		/// Adapter machine state names. The same strings register the states in createStateLibrary
		/// and test or enter them everywhere else, so a name has to match in both places.
		/// </summary>
		static string state_adapter_default = "state_adapter_default";
		static string state_adapter_game_loaded = "state_adapter_game_loaded";
		static string state_adapter_client_ready = "state_adapter_client_ready";
		static string state_adapter_intention = "state_adapter_intention";
		static string state_adapter_there_is_no_convention = "state_adapter_there_is_no_convention";
		static string state_adapter_creator = "state_adapter_creator";
		static string state_adapter_apply_convention = "state_adapter_apply_convention";
		static string state_adapter_convention_has_already_been_applied = "state_adapter_convention_has_already_been_applied";
		static string state_adapter_non_creator = "state_adapter_non_creator";
		static string state_adapter_context = "state_adapter_context";
		static string state_adapter_waiter_to_player = "state_adapter_waiter_to_player";
		static string state_adapter_waiter_to_watcher = "state_adapter_waiter_to_watcher";
		static string state_adapter_watcher_to_player = "state_adapter_watcher_to_player";
		static string state_adapter_player_to_watcher = "state_adapter_player_to_watcher";
		static string state_adapter_game_ready = "state_adapter_game_ready";
		static string state_adapter_game_run = "state_adapter_game_run";
		static string state_adapter_round_run = "state_adapter_round_run";
		static string state_adapter_game_packet = "state_adapter_game_packet";
		static string state_adapter_voting_in_progress = "state_adapter_voting_in_progress";
		static string state_adapter_turn_offer = "state_adapter_turn_offer";
		static string state_adapter_turn_make = "state_adapter_turn_make";
		static string state_adapter_game_drop = "state_adapter_game_drop";
		static string state_adapter_error = "state_adapter_error";

		/// <summary>
		/// Connection machine state names for this user's role. Several can be present at once:
		/// destroy, for example, tests waiter together with creator_enter, non_creator_enter and
		/// chooser_enter.
		/// </summary>
		static string state_user_default = "state_user_default";
		static string state_user_waiter = "state_user_waiter";
		static string state_user_creator_enter = "state_user_creator_enter";
		static string state_user_creator_leave = "state_user_creator_leave";
		static string state_user_non_creator_enter = "state_user_non_creator_enter";
		static string state_user_non_creator_leave = "state_user_non_creator_leave";
		static string state_user_chooser_enter = "state_user_chooser_enter";
		static string state_user_chooser_leave = "state_user_chooser_leave";
		static string state_user_player_enter = "state_user_player_enter";
		static string state_user_player_leave = "state_user_player_leave";
		static string state_user_watcher_enter = "state_user_watcher_enter";
		static string state_user_watcher_leave = "state_user_watcher_leave";

		/// <summary>
		/// Built by ObriVio.createGame and nulled by destroy. Every receiveMsg* handler returns at
		/// once when it is null, so server replies that arrive after destroy are dropped.
		/// </summary>
		protected LGGameBase m_game;
		/// <summary>
		/// Taken from the game_id attribute of the client_ready response; it stays 0 until then and
		/// returns to 0 on destroy.
		/// </summary>
		protected int m_gameId;
		protected LGMTable m_table;
		protected ILGVGameWindow m_view;

		/// <summary>
		/// Tracks the handshake and the game phase. States registered with a callback send their
		/// server request when they are entered.
		/// </summary>
		LGStateMachine m_adapterMachine;
		/// <summary>
		/// Tracks only this user's role: waiter, creator, non-creator, chooser, player or watcher.
		/// Its states carry no callbacks.
		/// </summary>
		LGStateMachine m_connectionMachine;

		/// <summary>
		/// Holds the server's intention from client_ready, then the game's narrower choice from
		/// gameIntention. It is reset to 0 once the user becomes a player or a watcher.
		/// </summary>
		protected int m_intention;
		/// <summary>
		/// This user's id from client_ready. It is used to find the user's own place and to keep
		/// the game from being notified of the user's own table events.
		/// </summary>
		protected int m_selfId;

		/// <summary>
		/// Intention values as the server sends them: 1 for a future player and 2 for a watcher.
		/// </summary>
		static int playerServerIntention = 1;
		static int watcherServerIntention = 2;

		/// <summary>
		/// Intention values after the game has chosen: 1 means the place is picked by hand, 3 means
		/// it is picked automatically, and 2 means watching. The manual value equals
		/// playerServerIntention and the watcher value equals watcherServerIntention. So if the
		/// game never calls gameIntention, the server's value already leads to the manual-place
		/// path or the watcher path in receiveMsgContext.
		/// </summary>
		static int playerPlaceDefaultSelectIntention = 1;
		static int playerPlaceAutoSelectIntention = 3;
		static int watcherIntention = 2;

		/// <summary>
		/// Static, so one value is shared by all instances. It is reset whenever the timer is
		/// subscribed, so the first onTimer tick does not count time that passed before scheduling.
		/// </summary>
		public static long g_time;

		protected string m_votingSubject;
		/// <summary>
		/// When true, server place numbers are rewritten so that players fill places in order; see
		/// parseTableData, playerAdd and playerDel.
		/// </summary>
		protected bool m_shouldChangeOrder;

		public LGAdapterCasino() {
		}

		/// <summary>
		/// Creates the machines with empty libraries. createGame or emulateCreationGame must run
		/// createStateLibrary before any state can be entered.
		/// </summary>
		public LGAdapterCasino(string handle) {
			logMsg("LGAdapterCasino for handle " + handle);

			m_game = null;
			m_gameId = 0;
			m_table = null;
			m_view = null;
			m_adapterMachine = new LGStateMachine("Adapter StateMachine");
			m_connectionMachine = new LGStateMachine("Connection StateMachine");
			m_intention = 0;
			m_selfId = 0;
			m_isTheLatestServer = true;
			m_shouldChangeOrder = false;
		}

		// ILGAdapter

		public bool createGame(LGMTable table, ILGVGameWindow view)
		{
			logMsg($"<color=green><b>createGame</b></color>");

			// After destroy both machines are null, so this returns true without building a game.
			if (m_adapterMachine == null) {
				return true;
			}
			if (m_connectionMachine == null) {
				return true;
			}
			// If the handle is unsupported or creation fails, the method returns false before the
			// table, the view, the events or the machines are touched.
			if (!ObriVio.isSupportedGame(table.m_handle)) {
				return false;
			}

			m_game = ObriVio.createGame(table.m_handle);
			if (m_game == null) {
				return false;
			}
			m_game.rootView(view);

			// Drops any subscriptions and scheduled events this object holds before new ones are
			// added below.
			eventUnsignAll();
			eventUnscheduleAll();

			m_table = table;
			m_view = view;

			// Rebuilds both state libraries and starts both machines in their default states. This
			// has to happen before any addState or goToState below.
			createStateLibrary();
			clearAllTimers();

			// onTimer measures the elapsed time itself from g_time, so the countdown does not
			// depend on the scheduling arguments.
			eventSign("adapter_game_timer", tick => onTimer(tick));
			eventSchedule("adapter_game_timer", 0, 250, 250, this);
			g_time = LGCommon.now();

			// The game is created before client_ready is added, so it already exists when the
			// response arrives and rootIntention is called on it.
			m_game.rootCreate(this);

			// Entering client_ready runs sendClientReady, which is the first request of the
			// handshake.
			m_adapterMachine.addState(state_adapter_client_ready);

			return true;
		}

		/// <summary>
		/// Puts the game to sleep. Events are dropped, both machines restart in their default
		/// states and place timers are cleared. The game, the table and the registered states are
		/// kept so that wakeGame can reuse them.
		/// </summary>
		public void sleepGame()
		{
			logMsg($"<color=green><b>sleepGame</b></color>");
			// Events are dropped before the checks, so even an adapter whose game was never
			// created stops receiving ticks.
			eventUnsignAll();
			eventUnscheduleAll();

			// If the adapter machine is still in its default state, the handshake never began and
			// there is nothing to reset.
			if (m_adapterMachine.checkState(state_adapter_default)) {
				logMsg($"<color=green><b>sleepGame</b></color> <color=red><b>Uncreated game!</b></color>");
				return;
			}
			if (m_table == null || m_game == null) {
				logMsg($"<color=green><b>sleepGame</b></color> <color=red><b>Uncreated game!</b></color>");
				return;
			}

			m_adapterMachine.restartMachine();
			m_adapterMachine.startState(state_adapter_default);

			m_connectionMachine.restartMachine();
			m_connectionMachine.startState(state_user_default);

			clearAllTimers();

			m_game.rootSleep();
		}

		/// <summary>
		/// Restarts the handshake after sleepGame. The timer is subscribed again, the game is
		/// recreated through rootCreate and client_ready is entered again, so a fresh client_ready
		/// and context are requested from the server.
		/// </summary>
		public bool wakeGame()
		{
			logMsg($"<color=green><b>wakeGame</b></color>");
			// Without a table or a game the adapter enters game_drop, which makes isDestroyed
			// true, and reports failure.
			if (m_table == null || m_game == null) {
				logMsg($"<color=green><b>wakeGame</b></color> <color=red><b>Uncreated game!</b></color>");
				m_adapterMachine.goToState(state_adapter_game_drop);
				return false;
			}

			eventSign("adapter_game_timer", tick => onTimer(tick));
			eventSchedule("adapter_game_timer", 0, 250, 250, this);
			g_time = LGCommon.now();

			m_game.rootCreate(this);

			// createStateLibrary is not called here, so this step depends on the states that
			// createGame registered.
			m_adapterMachine.addState(state_adapter_client_ready);

			return true;
		}

		public void hardButtonPress()
		{
			if (m_game != null) {
				m_game.rootHardButton();
			}
		}

		/// <summary>
		/// Sets the game up as if the server had already answered client_ready for a creator. No
		/// timer is scheduled and no client_ready request is sent. The intention is set to manual
		/// place choice, the user becomes a waiter, and entering the creator state runs
		/// creatorEnter through its callback.
		/// </summary>
		public bool emulateCreationGame(LGMTable table, ILGVGameWindow view)
		{
			logMsg($"<color=green><b>emulateCreationGame</b></color>");

			if (m_adapterMachine == null) {
				return true;
			}
			if (m_connectionMachine == null) {
				return true;
			}
			if (!ObriVio.isSupportedGame(table.m_handle)) {
				return false;
			}

			m_game = ObriVio.createGame(table.m_handle);
			if (m_game == null) {
				return false;
			}
			m_game.rootView(view);

			eventUnsignAll();
			eventUnscheduleAll();

			m_table = table;
			m_view = view;

			createStateLibrary();
			clearAllTimers();

			m_game.rootCreate(this);

			m_intention = playerPlaceDefaultSelectIntention;
			m_connectionMachine.goToState(state_user_waiter);
			m_adapterMachine.goToState(state_adapter_creator);

			return true;
		}

		/// <summary>
		/// Clears the timers of every place on the table. Without a table it does nothing.
		/// </summary>
		private void clearAllTimers()
		{
			if (m_table == null) {
				return;
			}
			foreach (var place in m_table.m_places) {
				place.clearAllTimers();
			}
		}

		private void clearCurrentTimers()
		{
			if (m_table == null) {
				return;
			}
			foreach (var place in m_table.m_places) {
				place.clearCurrentTimers();
			}
		}

		public bool isCreated()
		{
			return m_game != null;
		}

		public void showGame()
		{
			if (m_game != null) {
				logMsg($"<color=green><b>showGame</b></color>");
				m_game.rootShow();
			}
		}

		public void hideGame()
		{
			if (m_game != null) {
				logMsg($"<color=green><b>hideGame</b></color>");
				m_game.rootHide();
			}
		}

		/// <summary>
		/// Tears the game down once. Later calls return early, either because the machine is null
		/// or because it is already in game_drop.
		/// </summary>
		public void destroy(bool down)
		{
			if (m_adapterMachine == null) {
				return;
			}

			if (m_adapterMachine.checkState(state_adapter_game_drop)) {
				return;
			}

			logMsg($"<color=green><b>destroy</b></color>");
			clearAllTimers();
			eventUnsignAll();
			eventUnscheduleAll();
			// game_drop is entered before the game is told anything. Adapter methods that check
			// game_drop therefore return early if the game calls back into them during the leave
			// and destroy calls.
			m_adapterMachine.goToState(state_adapter_game_drop);
			if (m_game == null) {
				return;
			}

			// The game is told which role the user is leaving. A waiter who entered as creator
			// gets rootCreatorLeave. A waiter who is choosing a place and did not enter as
			// non-creator gets rootWaiterLeave. A player or a watcher gets the matching leave
			// call. Any other waiter combination gets no leave call.
			if (m_connectionMachine.findState(state_user_waiter)) {
				// The result of delState picks the branch, and the creator flag is removed in the
				// same step.
				if (m_connectionMachine.delState(state_user_creator_enter)) {
					m_game.rootCreatorLeave(null);
				} else if (!m_connectionMachine.findState(state_user_non_creator_enter) &&
				           m_connectionMachine.findState(state_user_chooser_enter)) {
					m_game.rootWaiterLeave(null);
				}
			} else if (m_connectionMachine.checkState(state_user_player_enter)) {
				m_game.rootPlayerLeave(null);
			} else if (m_connectionMachine.checkState(state_user_watcher_enter)) {
				m_game.rootWatcherLeave(null);
			}
			// The down flag is passed through to the game unchanged; gameDrop always passes false.
			m_game.rootDestroy(down);
			m_game = null;

			m_gameId = 0;
			m_table = null;
			m_view = null;
			// The machines are nulled, so after destroy only createGame, destroy and isDestroyed
			// (which check them for null) can be called; other members would throw.
			m_adapterMachine = null;
			m_connectionMachine = null;

			m_intention = 0;
			m_selfId = 0;
			m_isTheLatestServer = true;
			m_shouldChangeOrder = false;
		}

		/// <summary>
		/// True after destroy, when the machine is null, or while in game_drop, which wakeGame also
		/// enters when it has no game.
		/// </summary>
		public bool isDestroyed()
		{
			return m_adapterMachine == null || m_adapterMachine.checkState(state_adapter_game_drop);
		}

		/// <summary>
		/// Distributed games get the time-out callbacks in onTimer and supply their own table data.
		/// Other games get place timers reset from the table settings and receive the full table
		/// XML.
		/// </summary>
		private bool isDistributedGame()
		{
			return m_game is ILGGameDistributed1;
		}

		/// <summary>
		/// Registers every state of both machines. The argument given to addState or goToState
		/// reaches a state's callback as o. The casts in these lambdas therefore have to match what
		/// the callers pass: an int pid, an LGData, or a List&lt;object&gt;.
		/// </summary>
		private void createStateLibrary()
		{
			m_adapterMachine.clear();

			Action<object> action = null;
			var stateAdapterDefault = m_adapterMachine.addStableStateToLibrary(state_adapter_default);
			var stateLoaded = m_adapterMachine.addStableStateToLibrary(state_adapter_game_loaded);

			var stateClientReady = m_adapterMachine.addStableStateToLibrary(
				state_adapter_client_ready,
				LGCallback.lgCallback(this, o => sendClientReady()),
				2);

			var stateIntention = m_adapterMachine.addStableStateToLibrary(state_adapter_intention, 2);

			var stateThereIsNoConvention = m_adapterMachine.addStableStateToLibrary(state_adapter_there_is_no_convention);
			var stateCreator = m_adapterMachine.addStableStateToLibrary(
				state_adapter_creator,
				LGCallback.lgCallback(this, o => creatorEnter()));

			// The creator state is tied to default, loaded, client_ready, intention and
			// there_is_no_convention. The non-creator state below uses the same list with
			// convention_has_already_been_applied instead. receiveMsgClientReady adds exactly one
			// of these two convention states, and that is what separates the creator path from the
			// non-creator path.
			var states = new List<LGStableState>() {
				stateAdapterDefault,
				stateLoaded,
				stateClientReady,
				stateIntention,
				stateThereIsNoConvention,
			};
			m_adapterMachine.addUnstableStateToLibrary(states, stateCreator);

			// Receives the LGData passed by gameApplyConvention and sends it to the server.
			action = o => sendApplyConvention(o as LGData);
			m_adapterMachine.addStableStateToLibrary(
				state_adapter_apply_convention,
				LGCallback.lgCallback(this, action),
				2);

			var stateConventionHasAlreadyBeenApplied = m_adapterMachine.addStableStateToLibrary(state_adapter_convention_has_already_been_applied);
			var stateNonCreator = m_adapterMachine.addStableStateToLibrary(
				state_adapter_non_creator,
				LGCallback.lgCallback(this, o => nonCreatorEnter()));

			states = new List<LGStableState>() {
				stateAdapterDefault,
				stateLoaded,
				stateClientReady,
				stateIntention,
				stateConventionHasAlreadyBeenApplied,
			};
			m_adapterMachine.addUnstableStateToLibrary(states, stateNonCreator);

			// Entered by nonCreatorEnter, or by receiveMsgApplyConvention once a convention has
			// been applied. Either way sendContext runs next.
			var stateContext = m_adapterMachine.addStableStateToLibrary(
				state_adapter_context,
				LGCallback.lgCallback(this, o => sendContext()),
				2);

			// The pid comes from gamePlayerEnterToPlace; this cast needs an int argument.
			action = o => sendWaiterToPlayer((int)o);
			m_adapterMachine.addStableStateToLibrary(
				state_adapter_waiter_to_player,
				LGCallback.lgCallback(this, action),
			    2);

			action = o => sendWaiterToWatcher();
			m_adapterMachine.addStableStateToLibrary(
				state_adapter_waiter_to_watcher,
				LGCallback.lgCallback(this, action),
			    2);

			action = o => sendWatcherToPlayer((int)o);
			m_adapterMachine.addStableStateToLibrary(
				state_adapter_watcher_to_player,
				LGCallback.lgCallback(this, action),
			    2);

			action = o => sendPlayerToWatcher();
			m_adapterMachine.addStableStateToLibrary(
				state_adapter_player_to_watcher,
				LGCallback.lgCallback(this, action),
			    2);

			// Entered after the user becomes a player and sends game_ready. parseTableData enters
			// it without the action when a restored player is already waiting.
			action = o => sendGameReady();
			var stateGameReady = m_adapterMachine.addStableStateToLibrary(
				state_adapter_game_ready,
				LGCallback.lgCallback(this, action),
			    2);

			// States without a callback only record a phase. game_run gates onTimer and the timer
			// methods, and turn_offer gates gameTurnMake.
			var stateGameRun = m_adapterMachine.addStableStateToLibrary(state_adapter_game_run);

			var stateTurnOffer = m_adapterMachine.addStableStateToLibrary(state_adapter_turn_offer);

			// turn_make and game_packet are added and deleted again at once by their callers, so
			// they act as one-shot triggers for sendTurnMake and sendGamePacket.
			action = o => sendTurnMake(o as LGData);
			var stateTurnMake = m_adapterMachine.addStableStateToLibrary(
				state_adapter_turn_make,
	            LGCallback.lgCallback(this, action));

			action = o => sendGamePacket(o as List<object>);
			m_adapterMachine.addStableStateToLibrary(
				state_adapter_game_packet,
				LGCallback.lgCallback(this, action));

			var stateError = m_adapterMachine.addStableStateToLibrary(state_adapter_error);

			// Connection states carry no callbacks; adding or removing them only records the
			// user's role.
			m_connectionMachine.clear();

			var stateDefault = m_connectionMachine.addStableStateToLibrary(state_user_default);
			var stateWaiter = m_connectionMachine.addStableStateToLibrary(state_user_waiter);
			var stateCreatorEnter = m_connectionMachine.addStableStateToLibrary(state_user_creator_enter);
			var stateCreatorLeave = m_connectionMachine.addStableStateToLibrary(state_user_creator_leave);
			var stateNonCreatorEnter = m_connectionMachine.addStableStateToLibrary(state_user_non_creator_enter);
			var stateNonCreatorLeave = m_connectionMachine.addStableStateToLibrary(state_user_non_creator_leave);
			var stateChooserEnter = m_connectionMachine.addStableStateToLibrary(state_user_chooser_enter);
			var stateChooserLeave = m_connectionMachine.addStableStateToLibrary(state_user_chooser_leave);
			var statePlayerEnter = m_connectionMachine.addStableStateToLibrary(state_user_player_enter);
			var statePlayerLeave = m_connectionMachine.addStableStateToLibrary(state_user_player_leave);
			var stateWatcherEnter = m_connectionMachine.addStableStateToLibrary(state_user_watcher_enter);
			var stateWatcherLeave = m_connectionMachine.addStableStateToLibrary(state_user_watcher_leave);

			m_adapterMachine.startState(state_adapter_default);
			m_connectionMachine.startState(state_user_default);
		}

		// ILGAdapterCommon

		private void setShouldChangeOrder()
		{
			m_shouldChangeOrder = false;
		}

		/// <summary>
		/// Needs an attached table; the id getters below return 0 when there is none.
		/// </summary>
		public string handle()
		{
			return m_table.m_handle;
		}

		public int roomId()
		{
			return m_table == null ? 0 : m_table.m_room;
		}

		public int tableId()
		{
			return m_table == null ? 0 : m_table.m_id;
		}

		public int gameId()
		{
			return m_gameId;
		}

		public int gameBet()
		{
			return m_table == null ? 0 : m_table.m_bet;
		}

		public int gameFee()
		{
			return m_table == null ? 0 : m_table.m_fee;
		}

		protected bool m_isTheLatestServer;
		public bool isTheLatestServer()
		{
			return m_isTheLatestServer;
		}

		/// <summary>
		/// Reports false once the game is dropped, even if game_run is still recorded.
		/// </summary>
		public bool isGameRun()
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop)) {
				return false;
			}
			return m_adapterMachine.findState(state_adapter_game_run);
		}

		/// <summary>
		/// Needs both game_run and round_run. parseTableData adds round_run for non-distributed
		/// games whose restored state list contains round_run.
		/// </summary>
		public bool isRoundRun()
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop)) {
				return false;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run)) {
				return false;
			}
			return m_adapterMachine.findState(state_adapter_round_run);
		}

		/// <summary>
		/// These read the table model directly, so a table must be attached.
		/// </summary>
		public LGMPlace place(int pid)
		{
			return m_table.placeById(pid);
		}

		public int placeCount()
		{
			return m_table.m_places.Count;
		}

		public int placeOccupiedCount()
		{
			return m_table.m_placeOccupied;
		}

		public int placeFreeCount()
		{
			return m_table.m_placeFree;
		}

		/// <summary>
		/// The game reports that it has finished loading. The report is accepted only while the
		/// default state is present, and it adds loaded, one of the states the creator and
		/// non-creator states are tied to.
		/// </summary>
		public void gameLoaded()
		{
			if (!m_adapterMachine.findState(state_adapter_default)) {
				return;
			}
			logMsg($"<color=green><b>gameLoaded</b></color>");
			m_adapterMachine.addState(state_adapter_game_loaded);
		}

		/// <summary>
		/// Narrows the server's intention, and only while the intention state is present and the
		/// user is a waiter. Example: the server sent 1, so gameIntention(3) stores 3 (automatic
		/// place), while gameIntention(2) is rejected because 2 needs a server value of 2. Any
		/// value other than 1, 2 or 3 is rejected.
		/// </summary>
		public void gameIntention(int intention)
		{
			if (!m_adapterMachine.findState(state_adapter_intention)) {
				return;
			}
			if (!m_connectionMachine.findState(state_user_waiter)) {
				return;
			}
			if (intention == playerPlaceDefaultSelectIntention) {
				if (m_intention != playerServerIntention) {
					logMsg("gameIntention invalid intention!");
					return;
				}
				m_intention = playerPlaceDefaultSelectIntention;
			} else if (intention == playerPlaceAutoSelectIntention) {
				if (m_intention != playerServerIntention) {
					logMsg("gameIntention invalid intention!");
					return;
				}
				m_intention = playerPlaceAutoSelectIntention;
			} else if (intention == watcherServerIntention) {
				if (m_intention != watcherServerIntention) {
					logMsg("gameIntention invalid intention!");
					return;
				}
				m_intention = watcherIntention;
			} else {
				logMsg("gameIntention invalid intention!");
				return;
			}
			// The intention state is stepped only for an accepted choice.
			m_adapterMachine.doStepForState(state_adapter_intention);
		}
		
		/// <summary>
		/// Only a creator can apply a convention. Entering apply_convention passes the convention
		/// to sendApplyConvention.
		/// </summary>
		public void gameApplyConvention(LGData convention)
		{
			if (!m_adapterMachine.findState(state_adapter_creator)) {
				return;
			}
			m_adapterMachine.goToState(state_adapter_apply_convention, convention);
		}

		public void gamePlayerEnterToPlace()
		{
			gamePlayerEnterToPlace(-1);
		}

		/// <summary>
		/// Ignored once the game is dropped or the user is already a player. A waiter goes on only
		/// with a player intention (1 or 3) and sends waiter_to_player. A watcher sends
		/// watcher_to_player. Any other role is ignored.
		/// </summary>
		public void gamePlayerEnterToPlace(int pid)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop)) {
				return;
			}
			if (m_connectionMachine.checkState(state_user_player_enter)) {
				return;
			}

			// With reordering on, the requested place is replaced by -1, the same value the
			// parameterless overload sends.
			if (m_shouldChangeOrder == true) {
				logMsg($"gamePlayerEnterToPlace CHANGED user - {m_selfId}, wanted place from - {pid} to - -1");
				pid = -1;
			}

			if (m_connectionMachine.findState(state_user_waiter)) {
				if ((m_intention == playerPlaceDefaultSelectIntention ||
				     m_intention == playerPlaceAutoSelectIntention)) {
					m_adapterMachine.goToState(state_adapter_waiter_to_player, pid);
				}
			} else if (m_connectionMachine.checkState(state_user_watcher_enter)) {
				m_adapterMachine.goToState(state_adapter_watcher_to_player, pid);
			}
		}

		/// <summary>
		/// Mirrors gamePlayerEnterToPlace: a waiter needs the watcher intention and sends
		/// waiter_to_watcher, and a player sends player_to_watcher.
		/// </summary>
		public void gameWatcherEnter()
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop)) {
				return;
			}
			if (m_connectionMachine.checkState(state_user_watcher_enter)) {
				return;
			}
			if (m_connectionMachine.findState(state_user_waiter)) {
				if (m_intention == watcherIntention) {
					m_adapterMachine.goToState(state_adapter_waiter_to_watcher);
				}
			} else if (m_connectionMachine.checkState(state_user_player_enter)) {
				m_adapterMachine.goToState(state_adapter_player_to_watcher);
			}
		}

		/// <summary>
		/// Only a player can send a packet addressed to one user. The two-item list makes
		/// sendGamePacket add that user's id.
		/// </summary>
		public void gameSend(LGData data, LGMUser u)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop)) {
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter)) {
				return;
			}
			// Adding the packet state runs sendGamePacket with this list. Deleting it right away
			// leaves no packet state behind, so the next call can add it again.
			List<object> array = new List<object>() { data, u, };
			m_adapterMachine.addState(state_adapter_game_packet, array);
			m_adapterMachine.delState(state_adapter_game_packet);
		}

		public void gameSendAll(LGData data)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop)) {
				return;
			}

			// No role check here. The single-item list means the packet goes out without an id
			// attribute.
			List<object> array = new List<object>() { data };
			m_adapterMachine.addState(state_adapter_game_packet, array);
			m_adapterMachine.delState(state_adapter_game_packet);
		}

		// ILGAdapterCasinoCentralized

		public void gameTurnOfferCancel(LGMPlace place)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop)) {
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run)) {
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_round_run)) {
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter)) {
				return;
			}

			turnOfferCancel(place);
		}

		/// <summary>
		/// Accepted only while a turn offer for this user is pending and the user is a player.
		/// turn_offer is added by turnOfferForUserWithData when the offer names this user.
		/// </summary>
		public void gameTurnMake(LGData data)
		{
			if (!m_adapterMachine.findState(state_adapter_turn_offer)) {
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter)) {
				return;
			}
			if (!data.isName("turn")) {
				logMsg("gameTurnMake only data with 'turn' name is allowed!");
			}
			// Adding turn_make runs sendTurnMake with the data, and the state is removed at once.
			m_adapterMachine.addState(state_adapter_turn_make, data);
			m_adapterMachine.delState(state_adapter_turn_make);
		}

		public void gameTop()
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop)) {
				return;
			}
			logMsg("gameTop not implemented!");
		}
		
		/// <summary>
		/// Ends the game the same way as destroy(false).
		/// </summary>
		public void gameDrop()
		{
			destroy(false);
		}

		/// <summary>
		/// Returns false when the game is dropped or the place is not on this table. The log shows
		/// the place's current values after it applied the new times.
		/// </summary>
		public bool gameSetUpTurnTimerAndGameTimer(int turnTime, int gameTime, LGMPlace place)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop)) {
				return false;
			}
			if (!m_table.m_places.Contains(place)) {
				return false;
			}
			place.setUpTurnTimerAndGameTimer(turnTime, gameTime);
			logMsg($"gameSetUpTurnTimerAndGameTimer place - {place.m_id} turnTime - {place.m_currentTurnTime} gameTime - {place.m_currentGameTime}");
			return true;
		}

		public bool gameSetUpCurrentTurnTimerAndGameTimer(int turnTime, int gameTime, LGMPlace place)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop)) {
				return false;
			}
			if (!m_table.m_places.Contains(place)) {
				return false;
			}
			place.setUpCurrentTurnTimerAndGameTimer(turnTime, gameTime);
			logMsg($"gameSetUpCurrentTurnTimerAndGameTimer place - {place.m_id} turnTime - {place.m_currentTurnTime} gameTime - {place.m_currentGameTime}");
			return true;
		}

		/// <summary>
		/// Works only while the game runs. The current turn time is refilled from the full turn
		/// time and the place is marked running, while the game time is left as it is, so onTimer
		/// counts down from the next tick.
		/// </summary>
		public bool gameStartTimerForPlace(LGMPlace place)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop)) {
				return false;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run)) {
				return false;
			}
			if (!m_table.m_places.Contains(place)) {
				return false;
			}
			place.m_currentTurnTime = place.m_turnTime;
			place.m_running = true;
			logMsg($"gameStartTimerForPlace place - {place.m_id} turnTime - {place.m_currentTurnTime} gameTime - {place.m_currentGameTime}");
			return true;
		}

		/// <summary>
		/// Unlike starting, stopping does not depend on the adapter state; only the place must
		/// belong to this table.
		/// </summary>
		public void gameStopTimerForPlace(LGMPlace place)
		{
			if (!m_table.m_places.Contains(place)) {
				return;
			}
			place.m_running = false;
			logMsg($"gameStopTimerForPlace place - {place.m_id} turnTime - {place.m_currentTurnTime} gameTime - {place.m_currentGameTime}");
		}

		/// <summary>
		/// Counts down running places by the real elapsed time. Example: g_time of 10000 and a
		/// clock of 10260 give an msTick of 260.
		/// </summary>
		void onTimer(LGEvent data)
		{
			var msTick = (int)(LGCommon.now() - g_time);
			// g_time is updated before the state checks, so time that passes while no game is
			// running is not counted on a later tick.
			g_time = LGCommon.now();

			if (m_adapterMachine.checkState(state_adapter_game_drop)) {
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run)) {
				return;
			}
			// Each running place loses msTick from its turn time. On a tick where the turn time
			// reads 0 after that, the same msTick is taken from the game time. For distributed
			// games, that tick also calls rootTurnTimeIsUpForPlace. When the game time reads 0,
			// the place stops and rootGameTimeIsUpForPlace is called. Non-distributed games get no
			// callbacks from here.
			foreach (var place in m_table.m_places) {
				if (!place.m_running) {
					continue;
				}
				place.reduceCurrentTurnTimer(msTick);
				if (isDistributedGame()) {
					var game = m_game as ILGGameDistributed1;
					if (place.m_currentTurnTime == 0) {
						if (game != null) {
							game.rootTurnTimeIsUpForPlace(place);
						}
						place.reduceCurrentGameTimer(msTick);
					}
					if (place.m_currentGameTime == 0) {
						place.m_running = false;
						game.rootGameTimeIsUpForPlace(place);
					}
				} else if (place.m_currentTurnTime == 0) {
					place.reduceCurrentGameTimer(msTick);
				}
			}
		}

		/// <summary>
		/// The getters below return false or -1 for a place that is not on this table, so -1 means
		/// "not ours" rather than a time.
		/// </summary>
		public bool gameIsTimerRunningForPlace(LGMPlace place)
		{
			if (!m_table.m_places.Contains(place)) {
				return false;
			}
			return place.m_running;
		}

		public int gameCurrentTurnTimeForPlace(LGMPlace place)
		{
			if (!m_table.m_places.Contains(place)) {
				return -1;
			}
			return place.m_currentTurnTime;
		}

		public int gameCurrentGameTimeForPlace(LGMPlace place)
		{
			if (!m_table.m_places.Contains(place)) {
				return -1;
			}
			return place.m_currentGameTime;
		}

		/// <summary>
		/// Table changes are passed to the game only while this user is choosing a place, playing
		/// or watching. Otherwise the event just updates the table model.
		/// </summary>
		bool gameNotification()
		{
			var ok = m_connectionMachine.findState(state_user_chooser_enter) ||
			         m_connectionMachine.checkState(state_user_player_enter) ||
			         m_connectionMachine.checkState(state_user_watcher_enter);
			if (!ok) {
				logMsg("gameNotification We will not notify the game about this event!");
			}
			return ok;
		}

		// root

		void sendClientReady()
		{
			string path = m_table.m_path + "/client_ready";

			logMsg($"<color=green><b>sendClientReady</b></color>");
			LGApplication.app().session().sendServer(path, null, this, e => receiveMsgClientReady(e));
		}

		/// <summary>
		/// Handles the first handshake response. On error, the adapter enters error and the game
		/// gets rootError.
		/// </summary>
		void receiveMsgClientReady(LGEvent e)
		{
			if (m_game == null) {
				return;
			}

			var cmd = e.m_data as LGSessionRequest;
			logMsg($"<color=green><b>receiveMsgClientReady</b></color> {cmd.msg().toPrettyString()}");

			if (cmd.isError()) {
				logMsg($"<color=red><b>receiveMsgClientReady</b></color> ERROR - {cmd.error()}");
				m_adapterMachine.goToState(state_adapter_error);
				m_game.rootError(new LGMError(cmd.error()));
				return;
			}
			// Without a user node the response is ignored and the adapter stays in client_ready.
			var userData = cmd.msg().node("user");
			if (userData == null) {
				return;
			}
			m_adapterMachine.doStepForState(state_adapter_client_ready);

			m_gameId = userData.attrInt("game_id");
			m_isTheLatestServer = false;
			// isTheLatestServer is true only when a game_version attribute equals the string
			// "1.2".
			if (userData.isAttr("game_version") && userData.attrStr("game_version") == "1.2") {
				m_isTheLatestServer = true;
			}

			setShouldChangeOrder();

			m_selfId = userData.attrInt("id");
			m_intention = userData.attrInt("intention");

			// The user becomes a waiter and the intention state is added before the game learns
			// its intention. gameIntention needs both, so it can be accepted from inside
			// rootIntention.
			m_connectionMachine.goToState(state_user_waiter);
			m_adapterMachine.addState(state_adapter_intention);
			m_game.rootIntention(m_intention);

			// The convention, possibly null, is stored on the table. The convention flag is added
			// last and decides between the creator and non-creator paths.
			var convention = cmd.msg().node("convention");
			m_table.m_convention.m_xml = convention;
			if (convention != null) {
				m_adapterMachine.addState(state_adapter_convention_has_already_been_applied);
			} else {
				m_adapterMachine.addState(state_adapter_there_is_no_convention);
			}
		}

		/// <summary>
		/// Runs as the creator state's callback. It marks the user as creator and gives the game
		/// the table, and the game's choice comes back through gameApplyConvention.
		/// </summary>
		void creatorEnter()
		{
			logMsg("creatorEnter");
			m_connectionMachine.addState(state_user_creator_enter);
			m_game.rootCreatorEnter(m_table);
		}

		/// <summary>
		/// Runs as the non-creator state's callback. A convention already exists, so the adapter
		/// goes straight to requesting the table context.
		/// </summary>
		void nonCreatorEnter()
		{
			logMsg("nonCreatorEnter");
			m_connectionMachine.addState(state_user_non_creator_enter);
			m_adapterMachine.goToState(state_adapter_context);
		}

		/// <summary>
		/// Wraps the convention in a data node and posts it to the apply_convention path.
		/// </summary>
		void sendApplyConvention(LGData convention)
		{
			LGData data = new LGData("data");
			data.nodeAdd(convention);

			string path = m_table.m_path + "/apply_convention";
			logMsg($"<color=green><b>sendApplyConvention</b></color> {data.toPrettyString()}");
			LGApplication.app().session().sendServer(path, data, this, e => receiveMsgApplyConvention(e));
		}

		/// <summary>
		/// On success with a convention, the convention is stored, the step is completed and the
		/// context is requested. A reply without a convention leaves the adapter in
		/// apply_convention with no further request.
		/// </summary>
		void receiveMsgApplyConvention(LGEvent e)
		{
			if (m_game == null) {
				return;
			}

			var cmd = e.m_data as LGSessionRequest;
			logMsg($"<color=green><b>receiveMsgApplyConvention</b></color> {cmd.msg().toPrettyString()}");

			if (cmd.isError()) {
				logMsg($"<color=red><b>receiveMsgApplyConvention</b></color> ERROR - {cmd.error()}");
				// Returns to creator through goToStateWithoutAction, so creatorEnter is not run
				// again. The game learns of the failure through rootCreatorLeave.
				m_adapterMachine.goToStateWithoutAction(state_adapter_creator);
				m_adapterMachine.addState(state_adapter_error);
				m_game.rootCreatorLeave(new LGMError(cmd.error()));
				return;
			}
			var convention = cmd.msg().node("convention");
			m_table.m_convention.m_xml = convention;
			if (convention != null) {
				m_adapterMachine.doStepForState(state_adapter_apply_convention);
				m_adapterMachine.goToState(state_adapter_context);
			}
		}

		/// <summary>
		/// Posts to the context path with no body. The response goes to receiveMsgContext.
		/// </summary>
		void sendContext()
		{
			var path = m_table.m_path + "/context";

			logMsg($"<color=green><b>sendContext</b></color>");
			LGApplication.app().session().sendServer(path, null, this, e => receiveMsgContext(e));
		}

		/// <summary>
		/// Handles the table context. On error, the adapter enters error and the game gets
		/// rootError.
		/// </summary>
		void receiveMsgContext(LGEvent e)
		{
			if (m_game == null) {
				return;
			}

			var cmd = e.m_data as LGSessionRequest;
			logMsg($"<color=green><b>receiveMsgContext</b></color> {cmd.msg().toPrettyString()}");

			if (cmd.isError()) {
				logMsg($"<color=red><b>receiveMsgContext</b></color> ERROR - {cmd.error()}");
				m_adapterMachine.goToState(state_adapter_error);
				m_game.rootError(new LGMError(cmd.error()));
				return;
			}

			m_adapterMachine.doStepForState(state_adapter_context);

			// Server commands for this table are subscribed only after a successful context. Table
			// updates, forced moves to watcher and turn messages are therefore not handled before
			// this point.
			eventSign(m_table.m_path + "/table_update", tick => receiveCmdTableUpdate(tick));
			eventSign(m_table.m_path + "/player_to_watcher", tick => receiveCmdPlayerToWatcher(tick));
			eventSign(m_table.m_path + "/turn_offer", tick => receiveCmdTurnOffer(tick));
			eventSign(m_table.m_path + "/turn_make", tick => receiveCmdTurnMake(tick));

			// A false result means the table was restored (replace=true). The role was already set
			// from the table, so the game is told directly that the user entered as player or
			// watcher, and the waiter flow below is skipped.
			if (!parseTableData(cmd.msg())) {
				m_intention = 0;
				if (m_connectionMachine.checkState(state_user_player_enter)) {
					var place = m_table.lastPlaceForPlayerWithId(m_selfId);
					m_game.rootPlayerEnter(null, m_table, place, tableData());
				} else if (m_connectionMachine.checkState(state_user_watcher_enter)) {
					m_game.rootWatcherEnter(null, m_table, tableData());
				}
				return;
			}
			if (!m_connectionMachine.findState(state_user_waiter)) {
				logMsg("receiveMsgContext  We have to be a waiters!");
			}
			// The creator or non-creator flag is turned into its leave counterpart, and only the
			// creator is reported to the game.
			if (m_connectionMachine.delState(state_user_creator_enter)) {
				m_connectionMachine.addState(state_user_creator_leave);
				m_game.rootCreatorLeave(null);
			} else if (m_connectionMachine.delState(state_user_non_creator_enter)) {
				m_connectionMachine.addState(state_user_non_creator_leave);
			}

			// Intention 1 makes the user a place chooser and hands the table to the game through
			// rootWaiterEnter. Intention 3 asks for any place with pid -1. Intention 2 asks to
			// become a watcher.
			if (m_intention == playerPlaceDefaultSelectIntention) {
				m_connectionMachine.delState(state_user_creator_leave);
				m_connectionMachine.delState(state_user_non_creator_leave);
				m_connectionMachine.addState(state_user_chooser_enter);
				m_game.rootWaiterEnter(null, m_table, tableData());
			} else if (m_intention == playerPlaceAutoSelectIntention) {
				gamePlayerEnterToPlace();
			} else if (m_intention == watcherIntention) {
				gameWatcherEnter();
			}
		}

		/// <summary>
		/// Applies a table node to the model and returns false when the node restores an existing
		/// session (replace=true), after setting the role and the phase from it. It returns true
		/// otherwise.
		/// </summary>
		bool parseTableData(LGData data)
		{
			LGData table = data.node("table");
			var usersData = table.node("users");
			// With reordering on, each user node is renumbered by its position. Example: users
			// listed with places "2" and "5" become places 1 and 2. The old place is the last
			// entry of the comma list and is only logged.
			if (usersData != null && m_shouldChangeOrder == true) {
				for (int i = 0; i < usersData.nodeCount(); i++) {
					var userData = usersData.node(i);
					int pidNew = i + 1;
					var uid = userData.attrInt("id");
					var placesOld = userData.attrStr("places");
					var pidOld = LGCommon.stringToInt(placesOld.Split(',').Last());

					logMsg($"parseTableData  CHANGED user - {uid}, place from - {pidOld} to - {pidNew}");
					userData.attrSet("places", pidNew);
				}
			}
			m_table.updateTableModelByXmlData(table);
			if (usersData != null) {
				m_table.updateUsersDataByXmlDataWithTimeUpdate(usersData, !isDistributedGame());
			}
			// For non-distributed games, all place timers are cleared and reset from the table's
			// turn and game times.
			if (!isDistributedGame()) {
				clearAllTimers();
				foreach (var place in m_table.m_places) {
					place.setUpTurnTimerAndGameTimer(m_table.m_turnTime, m_table.m_gameTime);
				}
			}

			var replace = table.attrBool("replace");
			if (replace) {
				// The role follows the restored table: a player entry wins over a watcher entry,
				// and with neither the role is left unchanged.
				if (m_table.playerById(m_selfId) != null) {
					m_connectionMachine.goToState(state_user_player_enter);
				} else if (m_table.watcherById(m_selfId) != null) {
					m_connectionMachine.goToState(state_user_watcher_enter);
				}

				var game = table.node("game");
				// The game state is a ';' separated list. Example: "round_run;voting" enters
				// game_run, adds round_run for a non-distributed game, and adds voting_in_progress
				// for a distributed one. user_wait and game_wait restore game_ready for players
				// without sending game_ready again.
				var states = game.attrStr("state").Split(';');
				foreach (var state in states) {
					if (state.Equals("user_wait") && m_connectionMachine.checkState(state_user_player_enter)) {
						m_adapterMachine.goToStateWithoutAction(state_adapter_game_ready);
					}
					if (state.Equals("game_wait") && m_connectionMachine.checkState(state_user_player_enter)) {
						m_adapterMachine.goToStateWithoutAction(state_adapter_game_ready);
					}
					if (state.Equals("round_wait")) {
						m_adapterMachine.goToState(state_adapter_game_run);
					}
					if (state.Equals("round_run")) {
						m_adapterMachine.goToState(state_adapter_game_run);
						if (!isDistributedGame()) {
							m_adapterMachine.addState(state_adapter_round_run);
						}
					}
					if (isDistributedGame() && state.Equals("voting")) {
						m_adapterMachine.addState(state_adapter_voting_in_progress);
					}
				}

				return false;
			}
			return true;
		}

		/// <summary>
		/// Builds the data the game receives on entering. It holds the convention if there is one,
		/// plus either the full table XML for non-distributed games or, for distributed games, the
		/// table's stored data while the game runs.
		/// </summary>
		LGData tableData()
		{
			var xml = new LGData("table_data");
			if (m_table.m_convention.m_xml != null) {
				xml.nodeAdd(m_table.m_convention.m_xml);
			}
			if (!isDistributedGame()) {
				xml.nodeAdd(m_table.toXmlFull());
			} else {
				if (m_adapterMachine.findState(state_adapter_game_run)) {
					if (m_table.m_data != null) {
						xml.nodeAdd(m_table.m_data);
					}
				}
			}

			logMsg($"<color=green><b>tableData</b></color> {xml.toPrettyString()}");
			return xml;
		}

		/// <summary>
		/// Posts data/place with the pid attribute to the waiter_to_player path.
		/// </summary>
		void sendWaiterToPlayer(int pid)
		{
			LGData data = new LGData("data");
			data.nodeAdd("place");
			data.attrAddInt("place.pid", pid);

			string path = m_table.m_path + "/waiter_to_player";
			logMsg($"<color=green><b>sendWaiterToPlayer</b></color> {data.toPrettyString()}");
			LGApplication.app().session().sendServer(path, data, this, e => receiveMsgWaiterToPlayer(e));
		}

		/// <summary>
		/// Completes a waiter's move to a player place. An error reaches the game as
		/// rootWaiterLeave if the user was choosing a place, or as a failed rootPlayerEnter
		/// otherwise.
		/// </summary>
		void receiveMsgWaiterToPlayer(LGEvent e)
		{
			if (m_game == null) {
				return;
			}

			var cmd = e.m_data as LGSessionRequest;
			logMsg($"<color=green><b>receiveMsgWaiterToPlayer</b></color> {cmd.msg().toPrettyString()}");

			// The place is looked up before the error check, so the error path can report it as
			// well.
			var place = m_table.lastPlaceForPlayerWithId(m_selfId);

			if (cmd.isError()) {
				logMsg($"<color=red><b>receiveMsgWaiterToPlayer</b></color> ERROR - {cmd.error()}");
				m_adapterMachine.goToState(state_adapter_error);
				if (m_connectionMachine.findState(state_user_chooser_enter)) {
					m_game.rootWaiterLeave(new LGMError(cmd.error()));
				} else {
					m_game.rootPlayerEnter(new LGMError(cmd.error()), m_table, place, null);
				}
				return;
			}

			m_adapterMachine.doStepForState(state_adapter_waiter_to_player);

			if (m_connectionMachine.delState(state_user_chooser_enter)) {
				m_game.rootWaiterLeave(null);
			}

			m_connectionMachine.goToState(state_user_player_enter);
			m_intention = 0;

			// Finds this user's node in table.users; if the id appears more than once, the last
			// match wins.
			var node = cmd.msg().node("table.users");
			LGData userData = null;
			for (int i = 0; i < node.nodeCount(); i++) {
				if (node.node(i).attrInt("id") == m_selfId) {
					userData = node.node(i);
				}
			}
			// The place timer is stopped before the game enters. Entering game_ready then sends
			// game_ready. Without this user's node the adapter enters error instead.
			if (userData != null) {
				m_table.updateUserDataByXmlDataWithTimeUpdate(userData, !isDistributedGame());
				place.m_running = false;
				m_game.rootPlayerEnter(null, m_table, place, tableData());
				m_adapterMachine.goToState(state_adapter_game_ready);
			} else {
				logMsg($"<color=red><b>receiveMsgWaiterToPlayer</b></color> user = null ");
				m_adapterMachine.goToState(state_adapter_error);
				m_game.rootError(new LGMError(cmd.error()));
			}
		}

		/// <summary>
		/// Posts an empty data node to the waiter_to_watcher path.
		/// </summary>
		void sendWaiterToWatcher()
		{
			LGData data = new LGData("data");

			string path = m_table.m_path + "/waiter_to_watcher";

			logMsg($"<color=green><b>sendWaiterToWatcher</b></color> {data.toPrettyString()}");
			LGApplication.app().session().sendServer(path, data, this, e => receiveMsgWaiterToWatcher(e));
		}

		/// <summary>
		/// On success the chooser flag is removed and reported, the user becomes a watcher, the
		/// table is reparsed and the game enters as watcher with fresh table data.
		/// </summary>
		void receiveMsgWaiterToWatcher(LGEvent e)
		{
			if (m_game == null) {
				return;
			}
			var cmd = e.m_data as LGSessionRequest;
			logMsg($"<color=green><b>receiveMsgWaiterToWatcher</b></color> {cmd.msg().toPrettyString()}");

			if (cmd.isError()) {
				logMsg($"<color=red><b>receiveMsgWaiterToWatcher</b></color> ERROR - {cmd.error()}");
				m_adapterMachine.goToState(state_adapter_error);
				if (m_connectionMachine.findState(state_user_chooser_enter)) {
					m_game.rootWaiterLeave(new LGMError(cmd.error()));
				} else {
					m_game.rootWatcherEnter(new LGMError(cmd.error()), m_table, null);
				}
				return;
			}

			m_adapterMachine.doStepForState(state_adapter_waiter_to_watcher);
			if (m_connectionMachine.delState(state_user_chooser_enter)) {
				m_game.rootWaiterLeave(null);
			}

			m_connectionMachine.goToState(state_user_watcher_enter);
			m_intention = 0;
			parseTableData(cmd.msg());
			m_game.rootWatcherEnter(null, m_table, tableData());
		}

		/// <summary>
		/// Posts data/place with the pid attribute to the watcher_to_player path.
		/// </summary>
		void sendWatcherToPlayer(int pid)
		{
			LGData data = new LGData("data");
			data.nodeAdd("place");
			data.attrAddInt("place.pid", pid);

			string path = m_table.m_path + "/watcher_to_player";
			logMsg($"<color=green><b>sendWatcherToPlayer</b></color> {data.toPrettyString()}");
			LGApplication.app().session().sendServer(path, data, this, e => receiveMsgWatcherToPlayer(e));
		}

		/// <summary>
		/// On success the game leaves watching, the user becomes a player, the table is reparsed
		/// and the game enters the user's last place, followed by game_ready.
		/// </summary>
		void receiveMsgWatcherToPlayer(LGEvent e)
		{
			if (m_game == null) {
				return;
			}

			var cmd = e.m_data as LGSessionRequest;
			logMsg($"<color=green><b>receiveMsgWatcherToPlayer</b></color> {cmd.msg().toPrettyString()}");

			if (cmd.isError()) {
				logMsg($"<color=red><b>receiveMsgWatcherToPlayer</b></color> ERROR - {cmd.error()}");
				m_adapterMachine.goToState(state_adapter_error);
				m_game.rootWatcherLeave(new LGMError(cmd.error()));
				return;
			}

			m_adapterMachine.doStepForState(state_adapter_watcher_to_player);

			m_game.rootWatcherLeave(null);
			m_connectionMachine.goToState(state_user_player_enter);
			m_intention = 0;
			parseTableData(cmd.msg());
			var place = m_table.lastPlaceForPlayerWithId(m_selfId);
			m_game.rootPlayerEnter(null, m_table, place, tableData());
			m_adapterMachine.goToState(state_adapter_game_ready);
		}

		/// <summary>
		/// Posts an empty data node to the player_to_watcher path.
		/// </summary>
		void sendPlayerToWatcher()
		{
			LGData data = new LGData("data");

			string path = m_table.m_path + "/player_to_watcher";
			logMsg($"<color=green><b>sendPlayerToWatcher</b></color> {data.toPrettyString()}");
			LGApplication.app().session().sendServer(path, data, this, e => receiveMsgPlayerToWatcher(e));
		}

		/// <summary>
		/// The mirror of receiveMsgWatcherToPlayer, without game_ready.
		/// </summary>
		void receiveMsgPlayerToWatcher(LGEvent e)
		{
			if (m_game == null) {
				return;
			}

			var cmd = e.m_data as LGSessionRequest;
			logMsg($"<color=green><b>receiveMsgPlayerToWatcher</b></color> {cmd.msg().toPrettyString()}");
			if (cmd.isError()) {
				logMsg($"<color=red><b>receiveMsgPlayerToWatcher</b></color> ERROR - {cmd.error()}");
				m_adapterMachine.goToState(state_adapter_error);
				m_game.rootPlayerLeave(new LGMError(cmd.error()));
				return;
			}

			m_adapterMachine.doStepForState(state_adapter_player_to_watcher);
			m_game.rootPlayerLeave(null);
			m_connectionMachine.goToState(state_user_watcher_enter);
			m_intention = 0;
			parseTableData(cmd.msg());
			m_game.rootWatcherEnter(null, m_table, tableData());
		}

		/// <summary>
		/// Server-pushed move from player to watcher. Messages not named cmd_stc are ignored. If
		/// the user is not a player this is only logged, and the move is applied anyway.
		/// </summary>
		void receiveCmdPlayerToWatcher(LGEvent e)
		{
			var cmd = e.m_data as LGSessionRequest;
			var msg = cmd.cmd();
			if (!msg.isName("cmd_stc")) {
				return;
			}
			logMsg($"<color=green><b>receiveCmdPlayerToWatcher</b></color> {msg.toPrettyString()}");

			if (!m_connectionMachine.checkState(state_user_player_enter)) {
				logMsg("receiveCmdPlayerToWatcher  I'am not a player!");
			}

			m_game.rootPlayerLeave(null);
			m_connectionMachine.goToState(state_user_watcher_enter);
			m_intention = 0;
			parseTableData(msg);
			m_game.rootWatcherEnter(null, m_table, tableData());
		}

		/// <summary>
		/// In this method and the similar ones below, the table model is always updated, while the
		/// game hears of the change only when gameNotification allows it and the user is someone
		/// else.
		/// </summary>
		void waiterAdd(LGData user)
		{
			var uid = user.attrInt("id");

			logMsg($"waiterAdd WAITER_ADD user - {uid}");
			var u = m_table.waiterAdd(uid);

			var notify = gameNotification() && uid != m_selfId;
			if (notify) {
				m_game.rootWaiterAdd(u);
			}
		}

		void waiterDel(LGData user)
		{
			var uid = user.attrInt("id");

			logMsg($"waiterDel WAITER_DEL user - {uid}");
			var u = m_table.waiterDel(uid);

			var notify = gameNotification() && uid != m_selfId;
			if (notify) {
				m_game.rootWaiterDel(u);
			}
		}

		void watcherAdd(LGData user)
		{
			var uid = user.attrInt("id");

			logMsg($"watcherAdd WATCHER_ADD user - {uid}");
			var u = m_table.watcherAdd(uid);

			var notify = gameNotification() && uid != m_selfId;
			if (notify) {
				m_game.rootWatcherAdd(u);
			}
		}

		void watcherDel(LGData user)
		{
			var uid = user.attrInt("id");

			logMsg($"watcherDel WATCHER_DEL user - {uid}");
			var u = m_table.watcherDel(uid);

			var notify = gameNotification() && uid != m_selfId;
			if (notify) {
				m_game.rootWatcherDel(u);
			}
		}

		/// <summary>
		/// Seats a user from a player_add update.
		/// </summary>
		void playerAdd(LGData user)
		{
			var uid = user.attrInt("id");
			var places = user.attrStr("places");
			// The places attribute is a comma list and the last entry is used; for example, "2,4"
			// gives place 4.
			var pid = LGCommon.stringToInt(places.Split(',').Last());
			var place = m_table.placeById(pid);

			logMsg($"playerAdd PLAYER_ADD user - {uid}, to place - {pid}");

			// With reordering on, the user takes the first place that has no user, whatever the
			// server sent.
			if (m_shouldChangeOrder == true) {
				foreach (var placeTmp in m_table.m_places) {
					if (placeTmp.m_user == null) {
						place = placeTmp;
						break;
					}
				}
				logMsg($"playerAdd CHANGED user - {uid}, place from - {pid}, place to - {place.m_id}");
				pid = place.m_id;
			}

			if (!isDistributedGame()) {
				place.m_running = false;
			}
			m_table.playerAdd(uid, pid);
			m_table.updateUserDataByXmlDataWithTimeUpdate(user, false);

			var notify = gameNotification() && uid != m_selfId;
			if (notify) {
				m_game.rootPlayerAddToPlace(place, null);
			}
		}

		/// <summary>
		/// Removes a user from their last place. With reordering on, an order map moves the leaving
		/// place to the end. Example: places 1 to 4 with place 2 leaving give {1:1, 2:4, 3:2, 4:3}.
		/// The map is built only if pid is below the place count and that place has a user.
		/// </summary>
		void playerDel(LGData user)
		{
			var uid = user.attrInt("id");

			var place = m_table.lastPlaceForPlayerWithId(uid);
			var pid = place.m_id;

			logMsg($"playerDel PLAYER_DEL user - {uid}, from place - {pid}");

			Dictionary<int, int> order = null;
			if (m_shouldChangeOrder == true) {
				bool first = true;
				first = pid < m_table.m_places.Count;
				if (first) first = m_table.place(pid).m_user != null;

				if (first) {
					order = new Dictionary<int, int>();
					int index = 0;
					foreach (var placeCurrent in m_table.m_places) {
						if (placeCurrent != place) {
							order[placeCurrent.m_id] = ++index;
						} else {
							order[placeCurrent.m_id] = m_table.m_places.Count;
						}
					}
				}
			}

			if (!isDistributedGame()) {
				place.m_running = false;
			}

			// The game is notified before the table model removes the user; the order map, or
			// null, goes with the notification.
			var notify = gameNotification() && uid != m_selfId;
			if (notify) {
				m_game.rootPlayerDelFromPlace(place, order);
			}
			m_table.playerDelFromPlace(uid, place);

			if (m_shouldChangeOrder == true) {
				m_table.changeOrder(order);
			}
		}

		/// <summary>
		/// Dispatches each child of a cmd_stc update by its name, passing its user node. Names
		/// other than the six handled here are ignored.
		/// </summary>
		void receiveCmdTableUpdate(LGEvent e)
		{
			var cmd = e.m_data as LGSessionRequest;
			var msg = cmd.cmd();
			if (!msg.isName("cmd_stc")) {
				return;
			}
			logMsg($"<color=green><b>receiveCmdTableUpdate</b></color> {msg.toPrettyString()}");

			LGData cmd_stc = null;
			for (var i = 0; i < msg.nodeCount(); ++i) {
				cmd_stc = msg.node(i);
				var user = cmd_stc.node("user");
				if (cmd_stc.isName("waiter_add")) {
					waiterAdd(user);
				} else if (cmd_stc.isName("waiter_del")) {
					waiterDel(user);
				} else if (cmd_stc.isName("watcher_add")) {
					watcherAdd(user);
				} else if (cmd_stc.isName("watcher_del")) {
					watcherDel(user);
				} else if (cmd_stc.isName("player_add")) {
					playerAdd(user);
				} else if (cmd_stc.isName("player_del")) {
					playerDel(user);
				}
			}
		}

		/// <summary>
		/// Posts to the game_ready path with no body. The response only completes the game_ready
		/// step, or enters error.
		/// </summary>
		void sendGameReady()
		{
			var path = m_table.m_path + "/game_ready";

			logMsg($"<color=green><b>sendGameReady</b></color>");
			LGApplication.app().session().sendServer(path, null, this, e => receiveMsgGameReady(e));
		}

		void receiveMsgGameReady(LGEvent e)
		{
			if (m_game == null) {
				return;
			}

			var cmd = e.m_data as LGSessionRequest;
			logMsg($"<color=green><b>receiveMsgGameReady</b></color> {cmd.msg().toPrettyString()}");

			if (cmd.isError()) {
				logMsg($"<color=red><b>receiveMsgGameReady</b></color> ERROR - {cmd.error()}");
				m_adapterMachine.goToState(state_adapter_error);
				return;
			}
			m_adapterMachine.doStepForState(state_adapter_game_ready);
		}

		/// <summary>
		/// Wraps the payload as data/data/payload. The two-item list from gameSend adds the id
		/// attribute of the addressed user.
		/// </summary>
		void sendGamePacket(List<object> array)
		{
			LGData data = array[0] as LGData;
			logMsg($"<color=green><b>sendGamePacket</b></color> {data.toPrettyString()}");

			LGMUser user = null;
			if (array.Count > 1) {
				user = array[1] as LGMUser;
			}
			LGData main = new LGData("data");
			LGData nodeData = main.nodeAdd("data");
			nodeData.nodeAdd(data);
			if (array.Count > 1) {
				main.attrAddInt("id", user.m_id);
			}

			string path = m_table.m_path + "/game";
			logMsg($"<color=green><b>sendGamePacket</b></color> {main.toPrettyString()}");
			LGApplication.app().session().sendServer(path, main, this, e => receiveMsgGame(e));
		}

		/// <summary>
		/// A successful reply needs no handling. An error is passed on only to distributed games,
		/// through rootReceive.
		/// </summary>
		void receiveMsgGame(LGEvent e)
		{
			if (m_game == null) {
				return;
			}

			var cmd = e.m_data as LGSessionRequest;
			logMsg($"<color=green><b>receiveMsgGame</b></color> {cmd.msg().toPrettyString()}");

			if (cmd.isError()) {
				logMsg($"<color=red><b>receiveMsgGame</b></color> ERROR - {cmd.error()}");
				var game = m_game as ILGGameDistributed1;
				game?.rootReceive(new LGMError(cmd.error()), null);
				return;
			}
		}

		void receiveCmdGame(LGEvent e)
		{
			var cmd = e.m_data as LGSessionRequest;
			var msg = cmd.cmd();
			if (!msg.isName("cmd_stc")) {
				return;
			}
			logMsg($"<color=green><b>receiveCmdGame</b></color> {msg.toPrettyString()}");

			LGData data = msg.node("data");

			var game = m_game as ILGGameDistributed1;
			game?.rootReceive(null, data.node(0));
		}

		/// <summary>
		/// Handles a turn offer for one user node or a users list. Each user's place is started and
		/// the game gets rootTurnOffer or rootTurnOffers.
		/// </summary>
		void receiveCmdTurnOffer(LGEvent e)
		{
			var cmd = e.m_data as LGSessionRequest;
			var msg = cmd.cmd();
			if (!msg.isName("cmd_stc")) {
				return;
			}
			logMsg($"<color=green><b>receiveCmdTurnOffer</b></color> {msg.toPrettyString()}");

			if (msg.isNode("user")) {
				LGData user = msg.node("user");
				var place = turnOfferForUserWithData(user);
				logMsg($"<color=green><b>receiveCmdTurnOffer</b></color> place = {place.m_id}");
				var game = m_game as ILGGameCasinoCentralized1;
				if (game != null) {
					game.rootTurnOffer(msg, place);
				}
			} else if (msg.isNode("users")) {
				LGData users = msg.node("users");
				List<LGMPlace> places = new List<LGMPlace>();
				for (int i = 0; i < users.nodeCount(); i++) {
					LGData user = users.node(i);
					var place = turnOfferForUserWithData(user);
					places.Add(place);
				}
				// Builds the log text, for example "1, 3" for two offered places.
				var tmp = string.Empty;
				foreach (var place in places) {
					if (tmp.Length > 0) {
						tmp += ", ";
					}
					tmp += place.m_id;
				}
				logMsg($"<color=green><b>receiveCmdTurnOffer</b></color> places = {tmp}");

				var game = m_game as ILGGameCasinoCentralized1;
				game?.rootTurnOffers(msg, places);
			} else {
				logMsg("receiveCmdTurnOffer empty turn_offer packet!");
			}
		}

		/// <summary>
		/// Updates the user's data with times and starts that user's place timer. Adding turn_offer
		/// when the user is this one is what later allows gameTurnMake.
		/// </summary>
		LGMPlace turnOfferForUserWithData(LGData user)
		{
			m_table.updateUserDataByXmlDataWithTimeUpdate(user, true);

			var uid = user.attrInt("id");
			var place = m_table.lastPlaceForPlayerWithId(uid);
			place.m_running = true;
			logMsg($"turnOfferForUserWithData place = {place.m_id}");

			if (uid == m_selfId) {
				m_adapterMachine.addState(state_adapter_turn_offer);
			}
			return place;
		}

		/// <summary>
		/// Stops the place timer and, if the place is this user's own, clears the pending offer.
		/// The game is told through rootTurnOfferCancel.
		/// </summary>
		void turnOfferCancel(LGMPlace place)
		{
			logMsg($"<color=green><b>turnOfferCancel</b></color> place = {place.m_id}");
			place.m_running = false;
			if (place.m_user.m_id == m_selfId) {
				m_adapterMachine.delState(state_adapter_turn_offer);
			}

			var game = m_game as ILGGameCasinoCentralized1;
			game?.rootTurnOfferCancel(null, place);
		}

		/// <summary>
		/// Wraps the turn in a data node and posts it to the turn_make path.
		/// </summary>
		void sendTurnMake(LGData turn)
		{
			LGData data = new LGData("data");
			data.nodeAdd(turn);

			string path = m_table.m_path + "/turn_make";
			logMsg($"<color=green><b>sendTurnMake</b></color> {data.toPrettyString()}");
			LGApplication.app().session().sendServer(path, data, this, e => receiveMsgTurnMake(e));
		}

		/// <summary>
		/// On success the pending offer is cleared, so a further gameTurnMake waits for the next
		/// offer. On error the game gets a failed rootTurnMake for this user's place.
		/// </summary>
		void receiveMsgTurnMake(LGEvent e)
		{
			if (m_game == null) {
				return;
			}

			var cmd = e.m_data as LGSessionRequest;
			logMsg($"<color=green><b>receiveMsgTurnMake</b></color> {cmd.msg().toPrettyString()}");

			if (cmd.isError()) {
				logMsg($"<color=red><b>receiveMsgTurnMake</b></color> ERROR - {cmd.error()}");
				var place = m_table.lastPlaceForPlayerWithId(m_selfId);
				var game = m_game as ILGGameCasinoCentralized1;
				if (game != null) {
					game.rootTurnMake(new LGMError(cmd.error()), null, place);
				}
				return;
			}
			m_adapterMachine.delState(state_adapter_turn_offer);
		}

		/// <summary>
		/// Applies a pushed turn: the user data is updated, then the place of any user whose place
		/// node holds a turn is stopped, with the last such place reported. The game receives the
		/// table XML renamed to data.
		/// </summary>
		void receiveCmdTurnMake(LGEvent e)
		{
			var cmd = e.m_data as LGSessionRequest;
			var msg = cmd.cmd();
			if (!msg.isName("cmd_stc")) {
				return;
			}
			logMsg($"<color=green><b>receiveCmdTurnMake</b></color> {msg.toPrettyString()}");

			m_table.updateUsersDataByXmlDataWithTimeUpdate(msg, true);

			LGMPlace place = null;
			for (int i = 0; i < msg.nodeCount(); ++i) {
				LGData data = msg.node(i);
				var userId = data.attrInt("id");
				var placeData = data.node("place");
				if (placeData.isNode("turn")) {
					place = m_table.lastPlaceForPlayerWithId(userId);
					place.m_running = false;
				}
			}

			LGData xml = m_table.toXml();
			xml.nameSet("data");

			var game = m_game as ILGGameCasinoCentralized1;
			game?.rootTurnMake(null, xml, place);
		}

		// Unsupported
		public void gameAccept()
		{
		}

		public void gameSaveRecoverData(LGData data)
		{
		}

		public void gameLoadRecoverData()
		{
		}

		public void gameRandom(int size, int max)
		{
		}

		public void gameShuffle(int size)
		{
		}

		public void gameVotingMiss(LGData results)
		{
		}
		
		public void gameVotingPlayerDrop(LGData results)
		{
		}

		public void gameVotingPlaceDrop(LGMPlace place)
		{
		}

		public void gameVotingDraw(LGData results)
		{
		}

		public void gameVotingSurrender(LGData results)
		{
		}

		public void gameVotingEnd(LGData results)
		{
		}

		public void gameVotingRoundEnd(LGData results)
		{
		}

		public void gameVotingCustom(LGData data, string subject)
		{
		}

		public void gameVotingAccept()
		{
		}

		public void gameVotingDecline()
		{
		}

		public void gameVotingDrop()
		{
		}

		public void gameRoundAccept()
		{
		}

		public void gameRoundDecline()
		{
		}

		public void gameVotingSurrender()
		{
		}

		public void gameVotingDraw()
		{
		}
	}
}
