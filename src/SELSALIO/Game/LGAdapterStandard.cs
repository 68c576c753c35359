/*
 * Connects one game object to a server table through a session. It builds requests to paths under
 * the table, turns replies and pushed table commands into root* callbacks on the game, and tracks
 * progress in two state machines: one for the adapter's request and game phases, one for this
 * user's role at the table. Control starts in createGame, where adding client_ready sends the
 * first request. Its reply picks the creator or non-creator path, both of which lead to context.
 * The context reply subscribes the table commands and seats the user as chooser, player or
 * watcher. From then on the shared table model, own id, intention, voting subject and the static
 * tick reference g_time carry state between calls, and destroy ends everything by nulling the
 * references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules; 
using SELSALIO.Modules.Session;
using UnityEngine;

namespace SELSALIO.Game
{
    /// <summary>
    /// One class serves every adapter interface. isDistributedGame decides at run time whether the
    /// centralized half (rounds, turns, draw and finish) or the distributed half (packets, random,
    /// shuffle, recovery data, voting) is active. Public game* methods are what the game calls.
    /// Private send* methods post requests, and the receiveMsg* and receiveCmd* handlers take
    /// replies and server commands and call back into m_game.
    /// </summary>
    public class LGAdapterStandard : LGObject, ILGAdapter, ILGAdapterCommon, ILGAdapterStandardCentralized, ILGAdapterStandardDistributed
    {
        /// <summary>
        /// Leaves both state machines null. On such an adapter createGame and emulateCreationGame
        /// return true without creating anything, destroy returns at once and isDestroyed reports
        /// true.
        /// </summary>
        public LGAdapterStandard() : base()
        {
        }

        /// <summary>
        /// The handle is only logged. The game object is created later from the handle of the table
        /// passed to createGame, not from this argument.
        /// </summary>
        public LGAdapterStandard(string handle) : base()
        {
            logMsg("LGAdapterStandard for handle " + handle);

            m_game = null;
            m_gameId = 0;
            m_table = null;
            m_view = null;

            // Both machines start empty; createStateLibrary registers their states when a game is
            // created.
            m_adapterMachine = new LGStateMachine("Adapter StateMachine");

            m_connectionMachine = new LGStateMachine("Connection StateMachine");

            m_intention = 0;
            m_selfId = 0;
            // Starts true, but receiveMsgClientReady sets it again from the server's game_version
            // before any voting command is handled.
            m_isTheLatestServer = true;
            m_shouldChangeOrder = false;
        }

        #region ILGAdapter Members

        /// <summary>
        /// Creates the game from the table handle, gives it the view, registers all states, starts
        /// the periodic timer and finally adds client_ready, whose registered callback sends the
        /// first server request. Returns false when ObriVio.isSupportedGame rejects the handle or
        /// no game object comes back. Returns true without doing anything when either state machine
        /// is null.
        /// </summary>
        public bool createGame(LGMTable table, ILGVGameWindow view)
        {
            logMsg("<color=green><b>createGame</b></color>");
            // The machines are null after destroy or when the parameterless constructor was used;
            // this exit still reports success although no game is made.
            if(m_adapterMachine == null) {
                return true;
            }

            if(m_connectionMachine == null) {
                return true;
            }

            if(!ObriVio.isSupportedGame(table.m_handle)) {
                return false;
            }

            // m_game is replaced before the old subscriptions are dropped. No rootDestroy is
            // called here for a previous game object.
            m_game = ObriVio.createGame(table.m_handle);
            if(m_game == null) {
                return false;
            }

            // The view reaches the game before rootCreate, so the game already has it while
            // creating itself.
            m_game.rootView(view);

            // Dropping every subscription and schedule first keeps handlers signed for an earlier
            // table from firing against the new one.
            eventUnsignAll();
            eventUnscheduleAll();

            m_table = table;
            m_view = view;

            // Must run after m_game is set: createStateLibrary calls isDistributedGame, which
            // tests m_game, to choose between the distributed and the centralized set of states.
            this.createStateLibrary();

            
            // clearAllTimers walks m_table, so it only acts now that m_table holds the new table.
            clearAllTimers();
            // onTimer is subscribed under the same event name that is then scheduled, with this
            // adapter as the owner passed last.
            eventSign("adapter_game_timer", onTimer);
            eventSchedule("adapter_game_timer", 0, 250, 250, this);

            // g_time is static and shared, so it is reset right before the game starts. That way
            // the first onTimer interval is measured from here and not from a value left by
            // another adapter.
            g_time = LGCommon.now();
            m_game.rootCreate(this);

            // client_ready was registered with a callback that calls sendClientReady, so adding it
            // is what starts the server handshake. It comes after rootCreate so the game exists
            // when the reply arrives.
            m_adapterMachine.addState(LGAdapterStandard.state_adapter_client_ready);

            return true;
        }

        /// <summary>
        /// Puts a created game to sleep. It drops every subscription, restarts both machines in
        /// their default states and clears all place timers before calling rootSleep. For an
        /// adapter still in the default state, or without table or game, it only drops the
        /// subscriptions.
        /// </summary>
        public void sleepGame()
        {
            logMsg("<color=green><b>sleepGame</b></color>");

            // Unsubscribing comes before the guards, so even an uncreated adapter stops receiving
            // timer ticks and table commands.
            eventUnsignAll();
            eventUnscheduleAll();

            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_default)) {
                logMsg("<color=green><b>sleepGame</b></color> <color=red><b>Uncreated game!</b></color>");
                return;
            }

            if(m_table == null || m_game == null) {
                logMsg("<color=green><b>sleepGame</b></color> <color=red><b>Uncreated game!</b></color>");
                return;
            }

            // After the restart the handshake must be replayed from the start; wakeGame does that
            // by adding client_ready again.
            m_adapterMachine.restartMachine();
            m_adapterMachine.startState(LGAdapterStandard.state_adapter_default);

            m_connectionMachine.restartMachine();
            m_connectionMachine.startState(LGAdapterStandard.state_user_default);

            clearAllTimers();

            // The game is told last, after timers are cleared, so no tick reaches a sleeping game.
            m_game.rootSleep();
        }

        /// <summary>
        /// Restarts a slept game. It re-subscribes and reschedules the timer, resets g_time, calls
        /// rootCreate again and re-adds client_ready, which sends a fresh client_ready request. The
        /// state library built by createGame is reused. Without table or game it enters game_drop
        /// and returns false, after which destroy returns immediately.
        /// </summary>
        public bool wakeGame()
        {
            logMsg("<color=green><b>wakeGame</b></color>");

            if(m_table == null || m_game == null) {
                logMsg("<color=green><b>wakeGame</b></color> <color=red><b>Uncreated game!</b></color>");
                m_adapterMachine.goToState(LGAdapterStandard.state_adapter_game_drop);
                return false;
            }

            // Same subscription and schedule as in createGame, since sleepGame removed them.
            eventSign("adapter_game_timer", onTimer);
            eventSchedule("adapter_game_timer", 0, 250, 250, this);

            g_time = LGCommon.now();
            // rootCreate is called again on the existing game object, not on a new one.
            m_game.rootCreate(this);

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_client_ready);
            return true;
        }

        /// <summary>
        /// Forwards a hardware button press to the game; does nothing when no game exists.
        /// </summary>
        public void hardButtonPress()
        {
            if(m_game != null) {
                m_game.rootHardButton();
            }
        }

        /// <summary>
        /// Sets the game up locally as the table creator without the client_ready exchange. The
        /// intention is fixed to default place selection, the user becomes a waiter, and moving to
        /// the creator state runs creatorEnter, which passes the table to rootCreatorEnter. No
        /// timer is subscribed or scheduled on this path, and client_ready is never added, so no
        /// client_ready request is sent.
        /// </summary>
        public bool emulateCreationGame(LGMTable table, ILGVGameWindow view)
        {
            logMsg("<color=green><b>emulateCreationGame</b></color>");
            if(m_adapterMachine == null) {
                return true;
            }

            if(m_connectionMachine == null) {
                return true;
            }

            if(!ObriVio.isSupportedGame(table.m_handle)) {
                return false;
            }

            m_game = ObriVio.createGame(table.m_handle);
            if(m_game == null) {
                return false;
            }

            m_game.rootView(view);

            eventUnsignAll();
            eventUnscheduleAll();

            m_table = table;
            m_view = view;

            this.createStateLibrary();

            clearAllTimers();

            // rootCreate runs before the state changes so the game exists when creatorEnter calls
            // it.
            m_game.rootCreate(this);

            // Value 1, the intention with which receiveMsgContext later makes the user a place
            // chooser.
            m_intention = playerPlaceDefaultSelectIntention;

            // The connection machine becomes a waiter before the creator state is entered; destroy
            // looks for the waiter state before it decides that rootCreatorLeave is due.
            m_connectionMachine.goToState(LGAdapterStandard.state_user_waiter);
            m_adapterMachine.goToState(LGAdapterStandard.state_adapter_creator);

            return true;
        }

        /// <summary>
        /// True from a successful createGame or emulateCreationGame until destroy nulls m_game.
        /// </summary>
        public bool isCreated()
        {
            return m_game != null;
        }

        /// <summary>
        /// showGame and hideGame only forward to the game and are silent when no game exists.
        /// </summary>
        public void showGame()
        {
            if(m_game != null) {
                logMsg("<color=green><b>showGame</b></color>");

                m_game.rootShow();
            }
        }

        public void hideGame()
        {
            if(m_game != null) {
                logMsg("<color=green><b>hideGame</b></color>");

                m_game.rootHide();
            }
        }

        /// <summary>
        /// Tears the adapter down once. It clears timers and subscriptions, enters game_drop, tells
        /// the game it leaves in whatever role the connection machine shows, calls rootDestroy with
        /// down and nulls every reference. A second call returns early, either at the game_drop
        /// check or because the machine is already null. gameDrop calls it with false.
        /// </summary>
        public void destroy(bool down)
        {
            if(m_adapterMachine == null) {
                return;
            }

            // wakeGame's failure path also enters game_drop, so an adapter that failed to wake is
            // treated here as already destroyed.
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            logMsg("<color=green><b>destroy</b></color>");

            // Timers and subscriptions go first, so no tick or server command runs while the game
            // is being told to leave.
            clearAllTimers();

            eventUnsignAll();
            eventUnscheduleAll();

            // Entering game_drop before the leave callbacks makes each game* entry point that
            // checks game_drop refuse work if the game calls back during teardown.
            m_adapterMachine.goToState(LGAdapterStandard.state_adapter_game_drop);

            // With no game object nothing needs telling, but the adapter still stays in game_drop
            // with its references kept.
            if(m_game == null) {
                return;
            }

            // One leave callback at most is chosen. Under waiter, delState removes creator_enter
            // and its result decides that rootCreatorLeave is due; a non-creator gets no callback;
            // a chooser gets rootWaiterLeave. Outside waiter, players and watchers get their own
            // leave callback. All pass null as the error.
            if(m_connectionMachine.findState(LGAdapterStandard.state_user_waiter)) {
                if(m_connectionMachine.delState(LGAdapterStandard.state_user_creator_enter)) {
                    m_game.rootCreatorLeave(null);
                }
                else if(m_connectionMachine.findState(LGAdapterStandard.state_user_non_creator_enter)) {
                }
                else if(m_connectionMachine.findState(LGAdapterStandard.state_user_chooser_enter)) {
                    m_game.rootWaiterLeave(null);
                }
            }
            else if(m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                m_game.rootPlayerLeave(null);
            }
            else if(m_connectionMachine.checkState(LGAdapterStandard.state_user_watcher_enter)) {
                m_game.rootWatcherLeave(null);
            }

            // down is passed straight through; this adapter does not read it.
            m_game.rootDestroy(down);

            // After rootDestroy the references are dropped, so isCreated returns false and every
            // receiveMsg handler that checks m_game ignores late replies.
            this.m_game = null;
            
            this.m_gameId = 0;
            this.m_table = null;
            this.m_view = null;

            // Nulling the machine makes a second destroy return at its first check and makes
            // isDestroyed return true.
            this.m_adapterMachine = null;

            this.m_connectionMachine = null;

            this.m_intention = 0;
            this.m_selfId = 0;
            this.m_isTheLatestServer = true;
            this.m_shouldChangeOrder = false;
        }

        /// <summary>
        /// True when no adapter machine exists (destroyed, or built with the parameterless
        /// constructor) or when checkState reports game_drop.
        /// </summary>
        public bool isDestroyed()
        {
            if(m_adapterMachine == null) {
                return true;
            }

            return m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop);
        }

        /// <summary>
        /// Clears every timer on each place of the current table; does nothing when there is no
        /// table.
        /// </summary>
        private void clearAllTimers()
        {
            if(m_table == null) {
                return;
            }

            foreach(LGMPlace place in m_table.m_places) {
                place.clearAllTimers();
            }
        }

        /// <summary>
        /// The narrower variant used by receiveCmdGameEnd, just before current timers are set again
        /// from the table's turn and game times.
        /// </summary>
        private void clearCurrentTimers()
        {
            if(m_table == null) {
                return;
            }

            foreach(LGMPlace place in m_table.m_places) {
                place.clearCurrentTimers();
            }
        }

        /// <summary>
        /// The test that splits the two game families: a game object implementing
        /// ILGGameDistributed1 counts as distributed, any other as centralized.
        /// </summary>
        private bool isDistributedGame()
        {
            return m_game is ILGGameDistributed1;
        }

        /// <summary>
        /// Registers every state of both machines and starts each in its default. A stable state
        /// may carry a callback that runs the matching send method; the value passed with addState
        /// or goToState is what the callback receives as its object argument. Which game-specific
        /// states exist depends on isDistributedGame, so m_game must be set before this runs.
        /// </summary>
        private void createStateLibrary()
        {
            // Clearing first lets a new createGame on the same adapter rebuild the library without
            // the states of an earlier game.
            m_adapterMachine.clear();

            {
                // One variable is reused for every callback. Each lambda is passed by delegate
                // value to LGCallback.lgCallback when its state is registered, so assigning a new
                // lambda later does not change states already registered.
                Action<object> lgFunc = null;

                {
                    LGStableState s_adapter_default = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_default);
                    LGStableState s_adapter_game_loaded = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_game_loaded);

                    lgFunc = (object o) => {
                        sendClientReady();
                    };

                    // Adding this state sends client_ready; createGame and wakeGame both rely on
                    // that.
                    LGStableState s_adapter_client_ready = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_client_ready, LGCallback.lgCallback(this, lgFunc), LGAdapterStandard.flag_persistent);
                    
                    LGStableState s_adapter_intention = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_intention, LGAdapterStandard.flag_persistent);
                    // This state and convention_has_already_been_applied are the alternatives
                    // receiveMsgClientReady adds, depending on whether its reply carried a
                    // convention.
                    LGStableState s_adapter_there_is_no_convention = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_there_is_no_convention);

                    lgFunc = (object o) => { 
                        creatorEnter();
                    };

                    // Its callback enters the user as table creator; below it is registered as
                    // unstable against the states listed in ar1.
                    LGStableState s_adapter_creator = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_creator, LGCallback.lgCallback(this, lgFunc));

                    // This creator list ends with there_is_no_convention and the non-creator list
                    // further down ends with convention_has_already_been_applied; otherwise the
                    // two are the same. So the convention in the client_ready reply decides which
                    // of the two unstable states applies.
                    List<LGStableState> ar1 = new List<LGStableState>() { s_adapter_default, s_adapter_game_loaded, s_adapter_client_ready, s_adapter_intention, s_adapter_there_is_no_convention };
                    m_adapterMachine.addUnstableStateToLibrary(ar1, s_adapter_creator);

                    lgFunc = (object o) => {
                        // o is the convention handed to goToState by gameApplyConvention; a value
                        // of another type becomes null through as.
                        sendApplyConvention(o as LGData);
                    };

                    LGStableState s_adapter_apply_convention = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_apply_convention, LGCallback.lgCallback(this, lgFunc), LGAdapterStandard.flag_persistent);
                    LGStableState s_adapter_convention_has_already_been_applied = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_convention_has_already_been_applied);

                    lgFunc = (object o) => {
                        nonCreatorEnter();
                    };

                    // Its callback skips the convention step and goes straight to context.
                    LGStableState s_adapter_non_creator = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_non_creator, LGCallback.lgCallback(this, lgFunc));

                    ar1 = new List<LGStableState>() { s_adapter_default, s_adapter_game_loaded, s_adapter_client_ready, s_adapter_intention, s_adapter_convention_has_already_been_applied };
                    m_adapterMachine.addUnstableStateToLibrary(ar1, s_adapter_non_creator);

                    lgFunc = (object o) => {
                        sendContext();
                    };

                    // Entering context requests the full table context. The creator reaches it
                    // after apply_convention succeeds, the non-creator directly.
                    LGStableState s_adapter_context = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_context, LGCallback.lgCallback(this, lgFunc), LGAdapterStandard.flag_persistent);

                    lgFunc = (object o) => {
                        // o is the place id given to goToState by gamePlayerEnterToPlace. The cast
                        // needs a boxed int, and -1 is a valid value.
                        sendWaiterToPlayer((int)o);
                    };

                    LGStableState s_adapter_waiter_to_player = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_waiter_to_player, LGCallback.lgCallback(this, lgFunc), LGAdapterStandard.flag_persistent);

                    lgFunc = (object o) => {
                        sendWaiterToWatcher();
                    };

                    // Entered by gameWatcherEnter for a waiter whose intention is watcher; the
                    // request carries no arguments.
                    LGStableState s_adapter_waiter_to_watcher = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_waiter_to_watcher, LGCallback.lgCallback(this, lgFunc), LGAdapterStandard.flag_persistent);

                    lgFunc = (object o) => {
                        sendWatcherToPlayer((int)o);
                    };

                    // Same place id contract as waiter_to_player, entered when a watcher asks for
                    // a seat.
                    LGStableState s_adapter_watcher_to_player = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_watcher_to_player, LGCallback.lgCallback(this, lgFunc), LGAdapterStandard.flag_persistent);

                    lgFunc = (object o) => {
                        sendPlayerToWatcher();
                    };

                    // Entered by gameWatcherEnter when a seated player asks to watch.
                    LGStableState s_adapter_player_to_watcher = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_player_to_watcher, LGCallback.lgCallback(this, lgFunc), LGAdapterStandard.flag_persistent);

                    lgFunc = (object o) => {
                        sendGameReady();
                    };

                    // Its callback sends game_ready. receiveMsgGameAccept and playerDel return
                    // here with goToStateWithoutAction, so that no second request is sent.
                    LGStableState s_adapter_game_ready = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_game_ready, LGCallback.lgCallback(this, lgFunc), LGAdapterStandard.flag_persistent);
                    // No callback: receiveCmdGameOffer adds it and gameAccept requires it.
                    LGStableState s_adapter_game_offer = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_game_offer);

                    lgFunc = (object o) => {
                        sendGameAccept();
                    };

                    LGStableState s_adapter_game_accept = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_game_accept, LGCallback.lgCallback(this, lgFunc), LGAdapterStandard.flag_persistent);

                    // No callback. game_run is the gate that most running-game entry points and
                    // onTimer check; receiveCmdGameBegin and parseTableData enter it.
                    LGStableState s_adapter_game_run = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_game_run);

                    // Specific for distributed games
                    if(isDistributedGame()) {
                        lgFunc = (object o) => {
                            sendSaveRecoverData(o as LGData);
                        };

                        // Registered without flag_persistent, unlike load_recover_data.
                        // gameSaveRecoverData adds and removes it in one call, so it only serves
                        // to fire the send.
                        LGStableState s_adapter_save_recover_data = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_save_recover_data, LGCallback.lgCallback(this, lgFunc));

                        lgFunc = (object e) => {
                            sendLoadRecoverData();
                        };

                        // Stays until receiveMsgLoadRecoverData steps and removes it.
                        LGStableState s_adapter_load_recover_data = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_load_recover_data, LGCallback.lgCallback(this, lgFunc), LGAdapterStandard.flag_persistent);

                        lgFunc = (object o) => {
                            // o is the two-element list of size and max built by gameRandom.
                            sendRandom(o as List<int>);
                        };

                        LGStableState s_adapter_random = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_random, LGCallback.lgCallback(this, lgFunc), LGAdapterStandard.flag_persistent);

                        lgFunc = (object o) => {
                            // o is the boxed size from gameShuffle.
                            sendShuffle((int)o);
                        };

                        LGStableState s_adapter_shuffle = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_shuffle, LGCallback.lgCallback(this, lgFunc), LGAdapterStandard.flag_persistent);

                        lgFunc = (object o) => {
                            // o is a list holding the payload and, for gameSend only, the target
                            // user. Like save_recover_data, it is added and removed at once.
                            sendGamePacket(o as List<object>);
                        };

                        LGStableState s_adapter_game_packet = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_game_packet, LGCallback.lgCallback(this, lgFunc));
                    }

                    // Specific for traditional games
                    else {
                        // round_offer, round_run, round_end and turn_offer carry no callback and
                        // act only as markers; round_accept, round_decline and turn_make send
                        // requests.
                        LGStableState s_adapter_round_offer = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_round_offer);

                        lgFunc = (object o) => {
                            sendRoundAccept();
                        };

                        LGStableState s_adapter_round_accept = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_round_accept, LGCallback.lgCallback(this, lgFunc), LGAdapterStandard.flag_persistent);

                        lgFunc = (object o) => {
                            sendRoundDecline();
                        };

                        LGStableState s_adapter_round_decline = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_round_decline, LGCallback.lgCallback(this, lgFunc), LGAdapterStandard.flag_persistent);

                        LGStableState s_adatper_round_run = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_round_run);
                        LGStableState s_adatper_round_end = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_round_end);

                        LGStableState s_adapter_turn_offer = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_turn_offer);

                        lgFunc = (object o) => {
                            sendTurnMake(o as LGData);
                        };

                        // Like game_packet, added and removed at once by gameTurnMake, so only its
                        // send matters.
                        LGStableState s_adapter_turn_make = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_turn_make, LGCallback.lgCallback(this, lgFunc));
                    }

                    // voting marks our own request while it awaits its reply and is removed when
                    // the reply is handled. voting_in_progress marks an open vote, whether we or
                    // another player started it.
                    LGStableState s_adapter_voting = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_voting, LGAdapterStandard.flag_persistent);
                    LGStableState s_adapter_voting_in_progress = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_voting_in_progress);

                    LGStableState s_adapter_game_end = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_game_end);
                    // Most game* methods return early once this is the current state; destroy and
                    // wakeGame's failure path enter it.
                    LGStableState s_adapter_game_drop = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_game_drop);
                    LGStableState s_adapter_error = m_adapterMachine.addStableStateToLibrary(LGAdapterStandard.state_adapter_error);
                }

                {
                    // The connection machine tracks this user's role: waiter first, then creator
                    // or non-creator, then chooser, player or watcher. Leave states record which
                    // enter state was closed.
                    m_connectionMachine.clear();

                    LGStableState ss_user_default = m_connectionMachine.addStableStateToLibrary(LGAdapterStandard.state_user_default);
                    LGStableState ss_user_waiter = m_connectionMachine.addStableStateToLibrary(LGAdapterStandard.state_user_waiter);
                    LGStableState ss_user_creator_enter = m_connectionMachine.addStableStateToLibrary(LGAdapterStandard.state_user_creator_enter);
                    LGStableState ss_user_creator_leave = m_connectionMachine.addStableStateToLibrary(LGAdapterStandard.state_user_creator_leave);
                    LGStableState ss_user_non_creator_enter = m_connectionMachine.addStableStateToLibrary(LGAdapterStandard.state_user_non_creator_enter);
                    LGStableState ss_user_non_creator_leave = m_connectionMachine.addStableStateToLibrary(LGAdapterStandard.state_user_non_creator_leave);
                    LGStableState ss_user_chooser_enter = m_connectionMachine.addStableStateToLibrary(LGAdapterStandard.state_user_chooser_enter);
                    LGStableState ss_user_chooser_leave = m_connectionMachine.addStableStateToLibrary(LGAdapterStandard.state_user_chooser_leave);
                    LGStableState ss_user_player_enter = m_connectionMachine.addStableStateToLibrary(LGAdapterStandard.state_user_player_enter);
                    LGStableState ss_user_player_leave = m_connectionMachine.addStableStateToLibrary(LGAdapterStandard.state_user_player_leave);
                    LGStableState ss_user_watcher_enter = m_connectionMachine.addStableStateToLibrary(LGAdapterStandard.state_user_watcher_enter);
                    LGStableState ss_user_watcher_leave = m_connectionMachine.addStableStateToLibrary(LGAdapterStandard.state_user_watcher_leave);
                }
            }

            // Both machines start in their defaults here; sleepGame later restarts them to the
            // same states.
            m_adapterMachine.startState(LGAdapterStandard.state_adapter_default);

            m_connectionMachine.startState(LGAdapterStandard.state_user_default);
        }

        /// <summary>
        /// Decides whether this client renumbers places itself. The result is true only for
        /// centralized games whose game id is neither 16 nor 80. When true, parseTableData,
        /// playerAdd, playerDel and gamePlayerEnterToPlace set aside the server's place numbers. It
        /// reads m_gameId, so it must run after receiveMsgClientReady has stored the id.
        /// </summary>
        private void setShouldChangeOrder()
        {
            // Reset first, so the early returns below leave false and not a value from an earlier
            // table.
            m_shouldChangeOrder = false;

            if(isDistributedGame()) {
                return;
            }

            if(m_gameId == 16) {
                return;
            }

            if(m_gameId == 80) {
                return;
            }

            this.m_shouldChangeOrder = true;
        }
        #endregion

        #region ILGAdapterCommon Members
        /// <summary>
        /// Unlike roomId and the other getters below it, this does not check m_table and needs
        /// createGame to have run.
        /// </summary>
        public string handle()
        {
            return m_table.m_handle;
        }

        /// <summary>
        /// roomId, tableId, gameBet and gameFee all return 0 when there is no table.
        /// </summary>
        public int roomId()
        {
            if(m_table == null) {
                return 0;
            }

            return m_table.m_room;
        }

        public int tableId()
        {
            if(m_table == null) {
                return 0;
            }

            return m_table.m_id;
        }

        /// <summary>
        /// 0 until the client_ready reply stores game_id, and 0 again after destroy.
        /// </summary>
        public int gameId()
        {
            return m_gameId;
        }
            
        public int gameBet()
        {
            if(m_table == null) {
                return 0;
            }

            return m_table.m_bet;
        }

        public int gameFee()
        {
            if(m_table == null) {
                return 0;
            }

            return m_table.m_fee;
        }

        /// <summary>
        /// Chooses how receiveCmdVotingRequest reads a vote. True means the data sits under a user
        /// or server node next to a votes list.
        /// </summary>
        public bool isTheLatestServer()
        {
            return m_isTheLatestServer;
        }

        /// <summary>
        /// Checks game_drop first, then whether game_run is found.
        /// </summary>
        public bool isGameRun()
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return false;
            }

            return m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run);
        }

        /// <summary>
        /// round_run alone is not enough; game_run must be found too, and the adapter must not be
        /// dropped.
        /// </summary>
        public bool isRoundRun()
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return false;
            }
            
            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run)) {
                return false;
            }
            return m_adapterMachine.findState(LGAdapterStandard.state_adapter_round_run);
        }

        /// <summary>
        /// The place accessors read m_table directly with no null check, so they need createGame to
        /// have run.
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
        #endregion
        #region ILGAdapterStandardCentralized Members

        /// <summary>
        /// Records that the game has finished loading; it is ignored unless the default state is
        /// found. game_loaded is one of the states listed for both the creator and the non-creator
        /// unstable states.
        /// </summary>
        public void gameLoaded()
        {
            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_default)) {
                return;
            }

            logMsg("<color=green><b>gameLoaded</b></color>");
            m_adapterMachine.addState(LGAdapterStandard.state_adapter_game_loaded);
        }

        /// <summary>
        /// Confirms or refines the intention the server reported. The game may answer 1 or 3 only
        /// when the server said player (1), and 2 only when it said watcher (2); any other answer
        /// is logged and ignored. For example, server intention 1 with answer 3 stores
        /// playerPlaceAutoSelectIntention, so receiveMsgContext later seats the user automatically.
        /// A valid answer steps the intention state.
        /// </summary>
        public void gameIntention(int intention)
        {
            // Both guards hold only after receiveMsgClientReady, which adds intention and makes
            // the user a waiter.
            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_intention)) {
                return;
            }

            if(!m_connectionMachine.findState(LGAdapterStandard.state_user_waiter)) {
                return;
            }

            // playerServerIntention and playerPlaceDefaultSelectIntention are both 1, so answer 1
            // leaves m_intention at 1.
            if(intention == 1) {
                if(m_intention != LGAdapterStandard.playerServerIntention) {
                    logMsg("gameIntention invalid intention!");
                    return;
                }

                m_intention = LGAdapterStandard.playerPlaceDefaultSelectIntention;
            }
            else if(intention == 3) {
                if(m_intention != LGAdapterStandard.playerServerIntention) {
                    logMsg("gameIntention invalid intention!");
                    return;
                }

                m_intention = LGAdapterStandard.playerPlaceAutoSelectIntention;
            }
            else if(intention == 2) {
                if(m_intention != LGAdapterStandard.watcherServerIntention) {
                    logMsg("gameIntention invalid intention!");
                    return;
                }

                m_intention = LGAdapterStandard.watcherIntention;
            }
            else {
                logMsg("gameIntention invalid intention!");
                return;
            }

            // Reached only for a valid answer; an invalid one leaves the intention state
            // unstepped.
            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_intention);
        }

        /// <summary>
        /// Only a creator can submit a convention. goToState hands it to the apply_convention
        /// callback, which calls sendApplyConvention.
        /// </summary>
        public void gameApplyConvention(LGData convention)
        {
            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_creator)) {
                return;
            }

            m_adapterMachine.goToState(LGAdapterStandard.state_adapter_apply_convention, convention);
        }

        /// <summary>
        /// -1 is the place value sent when no particular place is asked for.
        /// </summary>
        public void gamePlayerEnterToPlace()
        {
            gamePlayerEnterToPlace(-1);
        }

        /// <summary>
        /// Asks for a seat, either as a waiter via waiter_to_player or as a watcher via
        /// watcher_to_player, passing pid along. A waiter is seated only when the intention is 1 or
        /// 3. An existing player or a dropped adapter is ignored, and so is a user in any other
        /// role.
        /// </summary>
        public void gamePlayerEnterToPlace(int pid)
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }

            // In renumbering mode the requested pid is replaced by -1; playerAdd then assigns the
            // first free place locally.
            if(m_shouldChangeOrder) {
                logMsg("gamePlayerEnterToPlace CHANGED user - " + m_selfId + ", wanted place from - " + pid + " to - " + (-1));

                pid = -1;
            }

            if(m_connectionMachine.findState(LGAdapterStandard.state_user_waiter)) {
                if((m_intention == LGAdapterStandard.playerPlaceDefaultSelectIntention) || (m_intention == LGAdapterStandard.playerPlaceAutoSelectIntention)) {
                    m_adapterMachine.goToState(LGAdapterStandard.state_adapter_waiter_to_player, pid);
                }
            }
            else if(m_connectionMachine.checkState(LGAdapterStandard.state_user_watcher_enter)) {
                m_adapterMachine.goToState(LGAdapterStandard.state_adapter_watcher_to_player, pid);
            }
        }

        /// <summary>
        /// Asks for watcher status. A waiter whose intention is watcher (2) goes to
        /// waiter_to_watcher, and a seated player goes to player_to_watcher. A watcher, a dropped
        /// adapter or any other role is ignored.
        /// </summary>
        public void gameWatcherEnter()
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(m_connectionMachine.checkState(LGAdapterStandard.state_user_watcher_enter)) {
                return;
            }

            if(m_connectionMachine.findState(LGAdapterStandard.state_user_waiter)) {
                if(m_intention == LGAdapterStandard.watcherIntention) {
                    m_adapterMachine.goToState(LGAdapterStandard.state_adapter_waiter_to_watcher);
                }
            }
            else if(m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                m_adapterMachine.goToState(LGAdapterStandard.state_adapter_player_to_watcher);
            }
        }

        /// <summary>
        /// Accepts a pending game offer, only for a player and only while game_offer is found.
        /// Adding game_accept runs sendGameAccept.
        /// </summary>
        public void gameAccept()
        {
            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_offer)) {
                return;
            }

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_game_accept);
        }
        #endregion
        #region ILGAdapterStandardDistributed Members

        /// <summary>
        /// Sends recovery data for the server to store, only for a player in a running game. The
        /// state is added and removed in the same call, so each call sends one request and nothing
        /// lingers.
        /// </summary>
        public void gameSaveRecoverData(LGData data)
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run)) {
                return;
            }

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }
            
            m_adapterMachine.addState(LGAdapterStandard.state_adapter_save_recover_data, data);
            m_adapterMachine.delState(LGAdapterStandard.state_adapter_save_recover_data);
        }

        /// <summary>
        /// Requests the stored recovery data during a running game; unlike saving, it needs no
        /// player role.
        /// </summary>
        public void gameLoadRecoverData()
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run)) {
                return;
            }

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_load_recover_data);
        }

        /// <summary>
        /// Sends a packet addressed to one user. The two-element list tells sendGamePacket to put
        /// that user's id on the request. Only players may send.
        /// </summary>
        public void gameSend(LGData data, LGMUser u)
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }

            List<object> a = new List<object>() { data, u};

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_game_packet, a);
            m_adapterMachine.delState(LGAdapterStandard.state_adapter_game_packet);
        }

        /// <summary>
        /// Broadcast form: the one-element list makes sendGamePacket leave out the id. Unlike
        /// gameSend, there is no player check.
        /// </summary>
        public void gameSendAll(LGData data)
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            List<object> a = new List<object>() { data};

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_game_packet, a);
            m_adapterMachine.delState(LGAdapterStandard.state_adapter_game_packet);
        }

        /// <summary>
        /// Asks the server for random numbers. size and max travel as a two-element list in that
        /// order, and the result comes back through rootRandom.
        /// </summary>
        public void gameRandom(int size, int max)
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }

            List<int> a = new List<int>() {size, max};
            // random stays until receiveMsgRandom steps and removes it.
            m_adapterMachine.addState(LGAdapterStandard.state_adapter_random, a);
        }

        /// <summary>
        /// Asks the server to shuffle size items; the result comes back through rootShuffle.
        /// </summary>
        public void gameShuffle(int size)
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_shuffle, size);
        }

        /// <summary>
        /// Opens a vote on subject with the game's results attached, only for a player in a running
        /// game. voting is added before the request so receiveMsgVotingRequest can step and remove
        /// it.
        /// </summary>
        public void gameVoting(LGData results, string subject)
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run)) {
                return;
            }

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_voting);

            {
                // Layout: a root data node, a child data node with the subject attribute, and the
                // results placed under that child.
                LGData data = new LGData("data");
                data.nodeAdd("data");
                data.attrAddStr("data.subject", subject);
                data.nodeAdd(results, "data");

                sendVotingRequest(data);
            }
        }

        /// <summary>
        /// The gameVoting* wrappers differ only in the subject string; receiveCmdVotingRequest on
        /// other clients matches it in lower case.
        /// </summary>
        public void gameVotingMiss(LGData results)
        {
            gameVoting(results, "voting_miss");
        }

        public void gameVotingPlayerDrop(LGData results)
        {
            gameVoting(results, "player_drop");
        }

        /// <summary>
        /// Opens a vote to drop a place. The place must belong to this table, and only its id is
        /// sent, under data.place.
        /// </summary>
        public void gameVotingPlaceDrop(LGMPlace place)
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run)) {
                return;
            }

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }

            // Contains tests membership in this table's place list; a place from another table is
            // ignored.
            if(!m_table.m_places.Contains(place)) {
                return;
            }

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_voting);

            {
                LGData data = new LGData("data");
                data.nodeAdd("data");
                data.attrAddStr("data.subject", "place_drop");
                data.nodeAdd("data.place");
                data.attrAddInt("data.place.id", place.m_id);

                sendVotingRequest(data);
            }
        }

        public void gameVotingDraw(LGData results)
        {
            gameVoting(results, "draw");
        }

        public void gameVotingSurrender(LGData results)
        {
            gameVoting(results, "surrender");
        }

        public void gameVotingEnd(LGData results)
        {
            gameVoting(results, "finish");
        }

        public void gameVotingRoundEnd(LGData results)
        {
            gameVoting(results, "round_end");
        }

        public void gameVotingCustom(LGData data, string subject)
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run)) {
                return;
            }

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }

            logMsg("gameIntention not implemented!");
        }

        /// <summary>
        /// Accepts an open vote, which needs game_run, voting_in_progress and a player role.
        /// Distributed games send voting_accept with m_votingSubject, which receiveCmdVotingRequest
        /// or receiveMsgSurrenderRequest stored. Centralized games pick the request by that same
        /// subject.
        /// </summary>
        public void gameVotingAccept()
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_voting_in_progress)) {
                return;
            }

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }

            // voting is added so the reply handler has a state to step and remove.
            m_adapterMachine.addState(LGAdapterStandard.state_adapter_voting);

            if(isDistributedGame()) {
                sendVotingAccept();
            }
            else {
                if(m_votingSubject.Equals("draw")) {
                    sendDrawAccept();
                }
                else if(m_votingSubject.Equals("finish")) {
                    sendFinishAccept();
                }
            }
        }

        /// <summary>
        /// Mirror of gameVotingAccept that sends the decline requests.
        /// </summary>
        public void gameVotingDecline()
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_voting_in_progress)) {
                return;
            }

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_voting);

            if(isDistributedGame()) {
                sendVotingDecline();
            }
            else {
                if(m_votingSubject.Equals("draw")) {
                    sendDrawDecline();
                }
                else if(m_votingSubject.Equals("finish")) {
                    sendFinishDecline();
                }
            }
        }

        /// <summary>
        /// Withdraws an open vote. It has the same guards as accepting, and the request carries
        /// m_votingSubject.
        /// </summary>
        public void gameVotingDrop()
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_voting_in_progress)) {
                return;
            }

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_voting);

            sendVotingDrop();
        }

        /// <summary>
        /// Accepts an offered round in a centralized game; adding round_accept runs
        /// sendRoundAccept. Needs game_run, round_offer and a player role.
        /// </summary>
        public void gameRoundAccept()
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_round_offer)) {
                return;
            }

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_round_accept);
        }

        /// <summary>
        /// Declining uses goToState into round_decline rather than addState; its callback sends
        /// round_decline.
        /// </summary>
        public void gameRoundDecline()
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_round_offer)) {
                return;
            }

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }

            m_adapterMachine.goToState(LGAdapterStandard.state_adapter_round_decline);
        }

        /// <summary>
        /// Lets the game cancel a turn offer for a place during a running round; the work happens
        /// in turnOfferCancel.
        /// </summary>
        public void gameTurnOfferCancel(LGMPlace place)
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_round_run)) {
                return;
            }

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }

            turnOfferCancel(place);
        }

        /// <summary>
        /// Submits this user's turn. Needs game_run, round_run, turn_offer and a player role. A
        /// data node not named turn is only logged and is still sent.
        /// </summary>
        public void gameTurnMake(LGData data)
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_round_run)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_turn_offer)) {
                return;
            }

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }

            if(!data.isName("turn")) {
                logMsg("gameTurnMake only data with 'turn' name is allowed!");
            }

            // Added and removed at once, so the sendTurnMake callback fires once per call.
            // turn_offer is cleared only when receiveMsgTurnMake confirms success.
            m_adapterMachine.addState(LGAdapterStandard.state_adapter_turn_make, data);
            m_adapterMachine.delState(LGAdapterStandard.state_adapter_turn_make);
        }

        /// <summary>
        /// Parameterless overload for centralized games. It adds voting and posts a surrender
        /// request, and its reply opens the vote locally.
        /// </summary>
        public void gameVotingSurrender()
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run)) {
                return;
            }

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_voting);

            sendSurrenderRequest();
        }

        public void gameVotingDraw()
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run)) {
                return;
            }

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_voting);

            sendDrawRequest();
        }

        public void gameVotingEnd()
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run)) {
                return;
            }

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                return;
            }

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_voting);

            sendFinishRequest();
        }
        #endregion

        #region ILGAdapterCommon Members
        public void gameTop()
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            logMsg("gameTop not implemented!");
        }

        /// <summary>
        /// Drops the game through destroy with down set to false.
        /// </summary>
        public void gameDrop()
        {
            destroy(false);
        }

        /// <summary>
        /// Sets a place's turn and game timers after checking that the place belongs to this table.
        /// Returns false when the adapter is dropped or the place is foreign. The log shows the
        /// place's current values after the call.
        /// </summary>
        public bool gameSetUpTurnTimerAndGameTimer(int turnTime, int gameTime, LGMPlace place)
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return false;
            }

            if(!m_table.m_places.Contains(place)) {
                return false;
            }

            place.setUpTurnTimerAndGameTimer(turnTime, gameTime);
            
            logMsg("gameSetUpTurnTimerAndGameTimer place - " + place.m_id + " turnTime - " + place.m_currentTurnTime + " gameTime - " + place.m_currentGameTime);

            return true;
        }

        /// <summary>
        /// Same checks as gameSetUpTurnTimerAndGameTimer, but calls
        /// setUpCurrentTurnTimerAndGameTimer on the place.
        /// </summary>
        public bool gameSetUpCurrentTurnTimerAndGameTimer(int turnTime, int gameTime, LGMPlace place)
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return false;
            }

            if(!m_table.m_places.Contains(place)) {
                return false;
            }

            place.setUpCurrentTurnTimerAndGameTimer(turnTime, gameTime);
            
            logMsg("gameSetUpCurrentTurnTimerAndGameTimer place - " + place.m_id + " turnTime - " + place.m_currentTurnTime + " gameTime - " + place.m_currentGameTime);

            return true;
        }

        /// <summary>
        /// Starts a place's countdown: the current turn time is reset to the full turn time and the
        /// place marked running, so onTimer begins reducing it. Works only during game_run and for
        /// a place of this table.
        /// </summary>
        public bool gameStartTimerForPlace(LGMPlace place)
        {
            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return false;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run)) {
                return false;
            }

            if(!m_table.m_places.Contains(place)) {
                return false;
            }

            place.m_currentTurnTime = place.m_turnTime;
            place.m_running = true;

            logMsg("gameStartTimerForPlace place - " + place.m_id + " turnTime - " + place.m_currentTurnTime + " gameTime - " + place.m_currentGameTime);

            return true;
        }

        /// <summary>
        /// Stops a place's countdown and keeps its remaining times. Unlike starting, it has no
        /// dropped-state or game_run check.
        /// </summary>
        public void gameStopTimerForPlace(LGMPlace place)
        {
            if(!m_table.m_places.Contains(place)) {
                return;
            }

            place.m_running = false;

            logMsg("gameStopTimerForPlace place - " + place.m_id + " turnTime - " + place.m_currentTurnTime + " gameTime - " + place.m_currentGameTime);
        }

        /// <summary>
        /// Runs on each scheduled tick. The time since the previous tick, measured against the
        /// shared g_time, is taken off the turn time of every running place. The game time drains
        /// only on ticks where the turn time reads 0 after that. Nothing is reduced outside
        /// game_run.
        /// </summary>
        private void onTimer(LGEvent data)
        {
            // Example: g_time 10000 and now 10250 give an interval of 250. A running place with
            // turn time 250 drops to 0, so its game time also loses 250 in the same tick.
            int timeInterval = (int)(LGCommon.now() - g_time);
            // g_time moves on before the state checks, so time spent outside game_run is not
            // counted later.
            g_time = LGCommon.now();

            if(m_adapterMachine.checkState(LGAdapterStandard.state_adapter_game_drop)) {
                return;
            }

            if(!m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run)) {
                return;
            }

            foreach(LGMPlace place in this.m_table.m_places) {
                if(place.m_running) {
                    place.reduceCurrentTurnTimer(timeInterval);

                    if(isDistributedGame()) {
                        ILGGameDistributed1 game = this.m_game as ILGGameDistributed1;

                        // rootTurnTimeIsUpForPlace repeats on every tick while the turn time stays
                        // at 0 and the place keeps running.
                        if(place.m_currentTurnTime == 0) {
                            if(game != null) {
                                game.rootTurnTimeIsUpForPlace(place);
                            }

                            place.reduceCurrentGameTimer(timeInterval);
                        }

                        if(place.m_currentGameTime == 0) {
                            // running is cleared first, so a place's game-time callback fires once
                            // until the place is started again.
                            place.m_running = false;

                            game.rootGameTimeIsUpForPlace(place);
                        }
                    }
                    else {
                        // Centralized games only have their timers reduced; no game callback is
                        // made from the tick.
                        if(place.m_currentTurnTime == 0) {
                            place.reduceCurrentGameTimer(timeInterval);
                        }
                    }
                }
            }
        }

        public bool gameIsTimerRunningForPlace(LGMPlace place)
        {
            if(!m_table.m_places.Contains(place)) {
                return false;
            }

            return place.m_running;
        }

        /// <summary>
        /// -1 marks a place of another table, keeping it apart from a time that has run down to 0.
        /// gameCurrentGameTimeForPlace uses the same convention.
        /// </summary>
        public int gameCurrentTurnTimeForPlace(LGMPlace place)
        {
            if(!m_table.m_places.Contains(place)) {
                return -1;
            }

            return place.m_currentTurnTime;
        }

        public int gameCurrentGameTimeForPlace(LGMPlace place)
        {
            if(!m_table.m_places.Contains(place)) {
                return -1;
            }

            return place.m_currentGameTime;
        }

        /// <summary>
        /// Decides whether table changes reach the game: only when this user is a chooser, player
        /// or watcher. Plain waiters and users still in the creator or non-creator phase are not
        /// told. The callers also skip events about this user.
        /// </summary>
        private bool gameNotification()
        {
            bool canBeNotified = m_connectionMachine.findState(LGAdapterStandard.state_user_chooser_enter) ||
                m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter) ||
                    m_connectionMachine.checkState(LGAdapterStandard.state_user_watcher_enter);

            if(!canBeNotified) {
                logMsg("gameNotification We will not notify the game about this event!");
            }

            return canBeNotified;
        }
        #endregion

        #region State sendClientReady
        /// <summary>
        /// Starts the handshake for the table at m_table.m_path; the reply goes to
        /// receiveMsgClientReady.
        /// </summary>
        private void sendClientReady()
        {
            string path = m_table.m_path + "/client_ready";

            logMsg("<color=green><b>sendClientReady</b></color>");

            LGApplication.app().session().sendServer(path, null, this, receiveMsgClientReady);
        }

        /// <summary>
        /// Handles the client_ready reply. It stores the game id, the server version flag, own id
        /// and intention, makes the user a waiter, adds intention and tells the game the intention.
        /// It then stores the convention and adds one of the two convention states, which selects
        /// the creator or non-creator path. An error enters state_adapter_error and calls
        /// rootError.
        /// </summary>
        private void receiveMsgClientReady(LGEvent e)
        {
            // A reply can arrive after destroy has nulled m_game; each receiveMsg handler returns
            // in that case.
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgClientReady</b></color> " + ssr.msg().toPrettyString());

            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgClientReady</b></color> ERROR - " + ssr.error());

                m_adapterMachine.goToState(LGAdapterStandard.state_adapter_error);
                m_game.rootError(new LGMError(ssr.error()));
                return;
            }

            // A reply without a user node is ignored, and client_ready stays unstepped.
            LGData user = ssr.msg().node("user");
            if(user == null) {
                return;
            }

            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_client_ready);

            m_gameId = user.attrInt("game_id");
            // Only a game_version attribute equal to the string 1.2 marks the latest server. A
            // missing attribute or any other value selects the older voting layout.
            this.m_isTheLatestServer = false;
            if(user.isAttr("game_version") && user.attrStr("game_version") == "1.2") {
                this.m_isTheLatestServer = true;
            }
            // Must follow the m_gameId assignment above, since setShouldChangeOrder reads it.
            setShouldChangeOrder();

            m_selfId = user.attrInt("id");
            // The server intention is 1 for player or 2 for watcher, and gameIntention checks any
            // answer against it.
            m_intention = user.attrInt("intention");

            m_connectionMachine.goToState(LGAdapterStandard.state_user_waiter);
            m_adapterMachine.addState(LGAdapterStandard.state_adapter_intention);
            // The game learns the intention before the convention state is added.
            m_game.rootIntention(m_intention);

            LGData convention = ssr.msg().node("convention");
            // A null convention is stored too, replacing any earlier one.
            m_table.m_convention.m_xml = convention;

            if(convention != null) {
                m_adapterMachine.addState(LGAdapterStandard.state_adapter_convention_has_already_been_applied);
            }
            else {
                m_adapterMachine.addState(LGAdapterStandard.state_adapter_there_is_no_convention);
            }
        }
        #endregion
        #region State creatorEnter
        /// <summary>
        /// Callback of the creator state. It marks the user as creator and passes the table to
        /// rootCreatorEnter. gameApplyConvention is accepted only while this creator state is
        /// found.
        /// </summary>
        private void creatorEnter()
        {
            logMsg("creatorEnter");

            m_connectionMachine.addState(LGAdapterStandard.state_user_creator_enter);
            m_game.rootCreatorEnter(m_table);
        }
        #endregion
        #region State nonCreatorEnter
        /// <summary>
        /// Callback of the non-creator state: a convention already exists, so the user goes
        /// straight to context.
        /// </summary>
        private void nonCreatorEnter()
        {
            logMsg("nonCreatorEnter");

            m_connectionMachine.addState(LGAdapterStandard.state_user_non_creator_enter);
            m_adapterMachine.goToState(LGAdapterStandard.state_adapter_context);
        }

        #endregion
        #region State sendApplyConvention
        /// <summary>
        /// Wraps the convention under a data root and posts it to apply_convention.
        /// </summary>
        private void sendApplyConvention(LGData convention)
        {
            LGData data = new LGData("data");
            data.nodeAdd(convention);

            string path = m_table.m_path + "/apply_convention";

            logMsg("<color=green><b>sendApplyConvention</b></color> " + data.toPrettyString());

            LGApplication.app().session().sendServer(path, data, this, receiveMsgApplyConvention);
        }

        /// <summary>
        /// Handles the apply_convention reply. On error it goes back to creator without rerunning
        /// creatorEnter, adds the error state and calls rootCreatorLeave with the error. On success
        /// it stores the returned convention and, when one is present, steps apply_convention and
        /// moves to context.
        /// </summary>
        private void receiveMsgApplyConvention(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgApplyConvention</b></color> " + ssr.msg().toPrettyString());

            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgApplyConvention</b></color> ERROR - " + ssr.error());

                // WithoutAction keeps creatorEnter from running again, so rootCreatorEnter is not
                // repeated after a failed convention.
                m_adapterMachine.goToStateWithoutAction(LGAdapterStandard.state_adapter_creator);
                m_adapterMachine.addState(LGAdapterStandard.state_adapter_error);
                m_game.rootCreatorLeave(new LGMError(ssr.error()));
                return;
            }

            LGData convention = ssr.msg().node("convention");
            m_table.m_convention.m_xml = convention;

            // A reply without a convention is stored as null and nothing else happens;
            // apply_convention stays unstepped.
            if(convention == null) {
                return;
            }

            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_apply_convention);
            m_adapterMachine.goToState(LGAdapterStandard.state_adapter_context);
        }
        #endregion
        #region State sendContext
        /// <summary>
        /// Requests the table context; the reply goes to receiveMsgContext.
        /// </summary>
        private void sendContext()
        {
            string path = m_table.m_path + "/context";

            logMsg("<color=green><b>sendContext</b></color>");

            LGApplication.app().session().sendServer(path, null, this, receiveMsgContext);
        }

        /// <summary>
        /// Handles the context reply and subscribes the table's server commands: a shared set, the
        /// distributed or centralized set, and game_end. parseTableData then tells a rejoin from a
        /// fresh entry. On rejoin the game gets rootPlayerEnter or rootWatcherEnter directly. On a
        /// fresh entry the creator or non-creator role is closed and the intention chooses between
        /// picking a place, taking one automatically, and watching.
        /// </summary>
        private void receiveMsgContext(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgContext</b></color> " + ssr.msg().toPrettyString());

            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgContext</b></color> ERROR - " + ssr.error());

                m_adapterMachine.goToState(LGAdapterStandard.state_adapter_error);
                m_game.rootError(new LGMError(ssr.error()));
                return;
            }

            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_context);

            // Subscriptions begin only here, so table commands that arrive before the context
            // reply are not handled.
            eventSign(m_table.m_path + "/table_update", receiveCmdTableUpdate);
            eventSign(m_table.m_path + "/game_accept", receiveCmdGameAccept);
            eventSign(m_table.m_path + "/game_offer", receiveCmdGameOffer);
            eventSign(m_table.m_path + "/game_begin", receiveCmdGameBegin);
            eventSign(m_table.m_path + "/player_to_watcher", receiveCmdPlayerToWatcher);

            if(isDistributedGame()) {
                eventSign(m_table.m_path + "/save", receiveCmdSaveRecoverData);
                eventSign(m_table.m_path + "/game", receiveCmdGame);
                eventSign(m_table.m_path + "/voting_request", receiveCmdVotingRequest);
                eventSign(m_table.m_path + "/voting_accept", receiveCmdVotingAccept);
                eventSign(m_table.m_path + "/voting_decline", receiveCmdVotingDecline);
                eventSign(m_table.m_path + "/voting_close", receiveCmdVotingClose);
                eventSign(m_table.m_path + "/voting_drop", receiveCmdVotingDrop);
            }
            else {
                eventSign(m_table.m_path + "/round_offer", receiveCmdRoundOffer);
                eventSign(m_table.m_path + "/round_accept", receiveCmdRoundAccept);
                eventSign(m_table.m_path + "/round_decline", receiveCmdRoundDecline);
                eventSign(m_table.m_path + "/round_begin", receiveCmdRoundBegin);
                eventSign(m_table.m_path + "/round_end", receiveCmdRoundEnd);
                eventSign(m_table.m_path + "/turn_offer", receiveCmdTurnOffer);
                eventSign(m_table.m_path + "/turn_make", receiveCmdTurnMake);
                eventSign(m_table.m_path + "/draw_request", receiveCmdDrawRequest);
                eventSign(m_table.m_path + "/draw_accept", receiveCmdDrawAccept);
                eventSign(m_table.m_path + "/draw_decline", receiveCmdDrawDecline);
                eventSign(m_table.m_path + "/finish_request", receiveCmdFinishRequest);
                eventSign(m_table.m_path + "/finish_accept", receiveCmdFinishAccept);
                eventSign(m_table.m_path + "/finish_decline", receiveCmdFinishDecline);
            }

            // game_end is subscribed for both game families.
            eventSign(m_table.m_path + "/game_end", receiveCmdGameEnd);

            // false from parseTableData means the table carried replace. The role has then already
            // been set from whether this user is listed as a player or a watcher.
            if(!parseTableData(ssr.msg())) {
                // 0 matches none of the intention constants, so later intention checks ignore it.
                m_intention = 0;

                // A user listed neither as player nor as watcher gets no enter callback.
                if(m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                    LGMPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);

                    m_game.rootPlayerEnter(null, m_table, place, tableData());
                }
                else if(m_connectionMachine.checkState(LGAdapterStandard.state_user_watcher_enter)) {
                    m_game.rootWatcherEnter(null, m_table, tableData());
                }

                return;
            }

            if(!m_connectionMachine.findState(LGAdapterStandard.state_user_waiter)) {
                logMsg("receiveMsgContext  We have to be a waiters!");
            }

            // delState removes the enter state and its result drives the branch, so at most one
            // enter state becomes its leave state. Only the creator gets rootCreatorLeave.
            if(m_connectionMachine.delState(LGAdapterStandard.state_user_creator_enter)) {
                m_connectionMachine.addState(LGAdapterStandard.state_user_creator_leave);
                m_game.rootCreatorLeave(null);
            }
            else if(m_connectionMachine.delState(LGAdapterStandard.state_user_non_creator_enter)) {
                m_connectionMachine.addState(LGAdapterStandard.state_user_non_creator_leave);
            }

            // Intention 1: the leave markers are removed, the user becomes a chooser, and the game
            // gets the table data to pick a place. The pick is sent later through
            // gamePlayerEnterToPlace.
            if(m_intention == LGAdapterStandard.playerPlaceDefaultSelectIntention) {
                m_connectionMachine.delState(LGAdapterStandard.state_user_creator_leave);
                m_connectionMachine.delState(LGAdapterStandard.state_user_non_creator_leave);
                m_connectionMachine.addState(LGAdapterStandard.state_user_chooser_enter);
                m_game.rootWaiterEnter(null, m_table, tableData());
            }
            else if((m_intention == LGAdapterStandard.playerPlaceAutoSelectIntention)) {
                // Intention 3 seats the user at once with pid -1.
                gamePlayerEnterToPlace();
            }
            else if(m_intention == LGAdapterStandard.watcherIntention) {
                // Intention 2 asks for watcher status; gameWatcherEnter checks the intention
                // again.
                gameWatcherEnter();
            }
        }

        /// <summary>
        /// Applies a table node from a reply or command to m_table. Returns true normally. Returns
        /// false when the table has replace set, in which case it also rebuilds the role and
        /// adapter phases from the table.
        /// </summary>
        private bool parseTableData(LGData data)
        {
            LGData table = data.node("table");

            LGData users = table.node("users");
            // In renumbering mode each user's places attribute is overwritten with its 1-based
            // position in the users list before the model is updated. Example: id 7 with places 3
            // and id 9 with places 1,2 become places 1 and 2.
            if(m_shouldChangeOrder) {
                if(users != null) {
                    for(int u = 0; u < users.nodeCount(); u++) {
                        LGData user = users.node(u);

                        int place = u + 1;
                        int id = user.attrInt("id");
                        string places = user.attrStr("places");
                        // currentPlace is only logged; it is the last comma-separated entry, for
                        // example 2 from 1,2.
                        int currentPlace = LGCommon.stringToInt(places.Split(new char[] { ',' }).Last<string>());

                        logMsg("parseTableData  CHANGED user - " + id + ", place from - " + currentPlace + " to - " + place);

                        user.attrSet("places", place);
                    }
                }
            }

            m_table.updateTableModelByXmlData(table);

            if(users != null) {
                // The time-update flag is set only for centralized games.
                m_table.updateUsersDataByXmlDataWithTimeUpdate(users, !isDistributedGame());
            }

            // Centralized games reset every place's timers to the table's turn and game time on
            // each parse; distributed games keep theirs.
            if(!isDistributedGame()) {
                clearAllTimers();

                foreach(LGMPlace place in m_table.m_places) {
                    place.setUpTurnTimerAndGameTimer(m_table.m_turnTime, m_table.m_gameTime);
                }
            }

            // With replace set, the role is rebuilt from the table instead of going through the
            // waiter flow.
            bool replace = table.attrBool("replace");
            if(replace) {
                if(m_table.playerById(m_selfId) != null)	{
                    m_connectionMachine.goToState(LGAdapterStandard.state_user_player_enter);
                }
                else if(m_table.watcherById(m_selfId) != null) {
                    m_connectionMachine.goToState(LGAdapterStandard.state_user_watcher_enter);
                }

                LGData game = table.node("game");
                // The game state attribute is a semicolon-separated list, and each token is
                // applied in order. Example: round_run;voting enters game_run, adds round_run for
                // a centralized game, and adds voting_in_progress for a distributed one.
                string[] states = game.attrStr("state").Split(new char[] { ';' });
                foreach(string state in states) {
                    if(state.Equals("user_wait"))	{
                        if(m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                            // WithoutAction restores game_ready for a player without sending
                            // game_ready again; user_wait and game_wait are handled the same way.
                            m_adapterMachine.goToStateWithoutAction(LGAdapterStandard.state_adapter_game_ready);
                        }
                    }
                    if(state.Equals("game_wait")) {
                        if(m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                            m_adapterMachine.goToStateWithoutAction(LGAdapterStandard.state_adapter_game_ready);
                        }
                    }

                    if(state.Equals("round_wait"))	{
                        // game_run has no callback, so entering it sends nothing.
                        m_adapterMachine.goToState(LGAdapterStandard.state_adapter_game_run);
                    }
                    if(state.Equals("round_run")) {
                        m_adapterMachine.goToState(LGAdapterStandard.state_adapter_game_run);

                        if(!isDistributedGame()) {
                            m_adapterMachine.addState(LGAdapterStandard.state_adapter_round_run);
                        }
                    }
                    if(isDistributedGame() && state.Equals("voting")) {
                        m_adapterMachine.addState(LGAdapterStandard.state_adapter_voting_in_progress);
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the table_data node handed to the game on entry and after loading recovery data.
        /// It holds the convention when one is stored, then either the full table XML (centralized)
        /// or, for distributed games, the stored recovery data once the game runs and data exists.
        /// </summary>
        private LGData tableData()
        {
            LGData data = new LGData("table_data");

            if(m_table.m_convention.m_xml != null) {
                data.nodeAdd(m_table.m_convention.m_xml);
            }

            if(!isDistributedGame()) {
                data.nodeAdd(m_table.toXmlFull());
            }
            else {
                if(m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_run) && m_table.m_data != null) {
                    data.nodeAdd(m_table.m_data);
                }
            }

            logMsg("<color=green><b>tableData</b></color> " + data.toPrettyString());

            return data;
        }
        #endregion
        #region State sendWaiterToPlayer
        /// <summary>
        /// Sends the chosen place id as place.pid; -1 when no particular place was asked for.
        /// </summary>
        private void sendWaiterToPlayer(int pid)
        {
            LGData data = new LGData("data");

            data.nodeAdd("place");
            data.attrAddInt("place.pid", pid);

            string path = m_table.m_path + "/waiter_to_player";

            logMsg("<color=green><b>sendWaiterToPlayer</b></color> " + data.toPrettyString());

            LGApplication.app().session().sendServer(path, data, this, receiveMsgWaiterToPlayer);
        }

        /// <summary>
        /// Handles the seat reply. On error a chooser gets rootWaiterLeave and anyone else gets
        /// rootPlayerEnter with the error. On success the chooser role ends and the user becomes a
        /// player with the intention cleared. The user's data is updated, the game is told, and
        /// game_ready is entered, which sends game_ready.
        /// </summary>
        private void receiveMsgWaiterToPlayer(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgWaiterToPlayer</b></color> " + ssr.msg().toPrettyString());

            // The own place is looked up before the error check, because the error path passes it
            // to rootPlayerEnter.
            LGMPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);

            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgWaiterToPlayer</b></color> ERROR - " + ssr.error());

                m_adapterMachine.goToState(LGAdapterStandard.state_adapter_error);

                if(m_connectionMachine.findState(LGAdapterStandard.state_user_chooser_enter)) {
                    m_game.rootWaiterLeave(new LGMError(ssr.error()));
                }
                else {
                    m_game.rootPlayerEnter(new LGMError(ssr.error()), m_table, place, null);
                }

                return;
            }

            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_waiter_to_player);

            // delState removes the chooser role and its result decides whether rootWaiterLeave is
            // due.
            if(m_connectionMachine.delState(LGAdapterStandard.state_user_chooser_enter)) {
                m_game.rootWaiterLeave(null);
            }

            m_connectionMachine.goToState(LGAdapterStandard.state_user_player_enter);
            m_intention = 0;

            LGData user = ssr.msg().node("user");
            m_table.updateUserDataByXmlDataWithTimeUpdate(user, !isDistributedGame());

            // Centralized games keep the new player's clock stopped until a turn is offered.
            if(!isDistributedGame()) {
                place.m_running = false;
            }

            m_game.rootPlayerEnter(null, m_table, place, tableData());

            m_adapterMachine.goToState(LGAdapterStandard.state_adapter_game_ready);
        }
        #endregion
        #region State sendWaiterToWatcher
        /// <summary>
        /// Sends an empty data node; the reply goes to receiveMsgWaiterToWatcher.
        /// </summary>
        private void sendWaiterToWatcher()
        {
            LGData data = new LGData("data");

            string path = m_table.m_path + "/waiter_to_watcher";

            logMsg("<color=green><b>sendWaiterToWatcher</b></color> " + data.toPrettyString());

            LGApplication.app().session().sendServer(path, data, this, receiveMsgWaiterToWatcher);
        }

        /// <summary>
        /// Counterpart of receiveMsgWaiterToPlayer for watching. The reply's table is parsed, with
        /// its result unused, before rootWatcherEnter, and no game_ready follows.
        /// </summary>
        private void receiveMsgWaiterToWatcher(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgWaiterToWatcher</b></color> " + ssr.msg().toPrettyString());

            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgWaiterToWatcher</b></color> ERROR - " + ssr.error());

                m_adapterMachine.goToState(LGAdapterStandard.state_adapter_error);

                if(m_connectionMachine.findState(LGAdapterStandard.state_user_chooser_enter)) {
                    m_game.rootWaiterLeave(new LGMError(ssr.error()));
                }
                else {
                    m_game.rootWatcherEnter(new LGMError(ssr.error()), m_table, null);
                }

                return;
            }

            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_waiter_to_watcher);

            if(m_connectionMachine.delState(LGAdapterStandard.state_user_chooser_enter)) {
                m_game.rootWaiterLeave(null);
            }

            m_connectionMachine.goToState(LGAdapterStandard.state_user_watcher_enter);
            m_intention = 0;

            parseTableData(ssr.msg());

            m_game.rootWatcherEnter(null, m_table, tableData());
        }
        #endregion
        #region State sendWatcherToPlayer
        /// <summary>
        /// Same request layout as sendWaiterToPlayer, posted to watcher_to_player.
        /// </summary>
        private void sendWatcherToPlayer(int pid)
        {
            LGData data = new LGData("data");

            data.nodeAdd("place");
            data.attrAddInt("place.pid", pid);

            string path = m_table.m_path + "/watcher_to_player";

            logMsg("<color=green><b>sendWatcherToPlayer</b></color> " + data.toPrettyString());

            LGApplication.app().session().sendServer(path, data, this, receiveMsgWatcherToPlayer);
        }

        /// <summary>
        /// A watcher taking a seat. The game sees rootWatcherLeave before rootPlayerEnter, the own
        /// place is looked up only after the table is parsed, and then game_ready is entered.
        /// </summary>
        private void receiveMsgWatcherToPlayer(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgWatcherToPlayer</b></color> " + ssr.msg().toPrettyString());

            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgWatcherToPlayer</b></color> ERROR - " + ssr.error());

                m_adapterMachine.goToState(LGAdapterStandard.state_adapter_error);
                m_game.rootWatcherLeave(new LGMError(ssr.error()));
                return;
            }

            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_watcher_to_player);

            m_game.rootWatcherLeave(null);

            m_connectionMachine.goToState(LGAdapterStandard.state_user_player_enter);
            m_intention = 0;

            parseTableData(ssr.msg());

            // Looked up after parseTableData, so the place reflects the table from this reply.
            LGMPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);

            m_game.rootPlayerEnter(null, m_table, place, tableData());

            m_adapterMachine.goToState(LGAdapterStandard.state_adapter_game_ready);
        }
        #endregion
        #region State sendPlayerToWatcher
        /// <summary>
        /// Sends an empty data node; the reply goes to receiveMsgPlayerToWatcher.
        /// </summary>
        private void sendPlayerToWatcher()
        {
            LGData data = new LGData("data");

            string path = m_table.m_path + "/player_to_watcher";

            logMsg("<color=green><b>sendPlayerToWatcher</b></color> " + data.toPrettyString());

            LGApplication.app().session().sendServer(path, data, this, receiveMsgPlayerToWatcher);
        }

        /// <summary>
        /// Own player-to-watcher reply: rootPlayerLeave, the role becomes watcher, the table is
        /// parsed and rootWatcherEnter follows. An error only reports rootPlayerLeave with the
        /// error.
        /// </summary>
        private void receiveMsgPlayerToWatcher(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgPlayerToWatcher</b></color> " + ssr.msg().toPrettyString());

            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgPlayerToWatcher</b></color> ERROR - " + ssr.error());

                m_adapterMachine.goToState(LGAdapterStandard.state_adapter_error);
                m_game.rootPlayerLeave(new LGMError(ssr.error()));
                return;
            }

            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_player_to_watcher);

            m_game.rootPlayerLeave(null);

            m_connectionMachine.goToState(LGAdapterStandard.state_user_watcher_enter);
            m_intention = 0;

            parseTableData(ssr.msg());

            m_game.rootWatcherEnter(null, m_table, tableData());
        }

        /// <summary>
        /// Server-pushed move of this user from player to watcher, with the same steps as a
        /// successful receiveMsgPlayerToWatcher. The role check only logs, so a non-player still
        /// goes through.
        /// </summary>
        private void receiveCmdPlayerToWatcher(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            LGData cmd = ssr.cmd();
            // Commands not named cmd_stc are ignored, here and in every other receiveCmd handler.
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdPlayerToWatcher</b></color> " + cmd.toPrettyString());

            if(!m_connectionMachine.checkState(LGAdapterStandard.state_user_player_enter)) {
                logMsg("receiveCmdPlayerToWatcher  I'am not a player!");
            }

            m_game.rootPlayerLeave(null);

            m_connectionMachine.goToState(LGAdapterStandard.state_user_watcher_enter);
            m_intention = 0;

            parseTableData(cmd);

            m_game.rootWatcherEnter(null, m_table, tableData());
        }
        #endregion
        #region Table update
        /// <summary>
        /// Table update helpers change m_table first, then notify the game only when
        /// gameNotification allows and the user is not this one.
        /// </summary>
        private void waiterAdd(LGData user)
        {
            int id = user.attrInt("id");
            logMsg("waiterAdd WAITER_ADD user - " + id);

            LGMUser waiter = m_table.waiterAdd(id);

            bool canBeTriggered = gameNotification() && (id != m_selfId);
            if(canBeTriggered) {
                m_game.rootWaiterAdd(waiter);
            }
        }

        private void waiterDel(LGData user)
        {
            int id = user.attrInt("id");
            logMsg("waiterDel WAITER_DEL user - " + id);

            LGMUser waiter = m_table.waiterDel(id);

            bool canBeTriggered = gameNotification() && (id != m_selfId);
            if(canBeTriggered) {
                m_game.rootWaiterDel(waiter);
            }
        }

        private void watcherAdd(LGData user)
        {
            int id = user.attrInt("id");
            logMsg("watcherAdd WATCHER_ADD user - " + id);

            LGMUser watcher = m_table.watcherAdd(id);

            bool canBeTriggered = gameNotification() && (id != m_selfId);
            if(canBeTriggered) {
                m_game.rootWatcherAdd(watcher);
            }
        }

        private void watcherDel(LGData user)
        {
            int id = user.attrInt("id");
            logMsg("watcherDel WATCHER_DEL user - " + id);

            LGMUser watcher = m_table.watcherDel(id);

            bool canBeTriggered = gameNotification() && (id != m_selfId);
            if(canBeTriggered) {
                m_game.rootWatcherDel(watcher);
            }
        }

        /// <summary>
        /// Seats another player. The place comes from the last entry of the places attribute, for
        /// example 4 from 2,4. In renumbering mode the first place without a user is taken instead;
        /// the server's place stays when none is free. The game hears rootPlayerAddToPlace after
        /// the table has been updated.
        /// </summary>
        private void playerAdd(LGData user)
        {
            int id = user.attrInt("id");
            string places = user.attrStr("places");
            int place_ = LGCommon.stringToInt(places.Split(new char[] { ',' }).Last<string>());
            LGMPlace place = m_table.placeById(place_);

            logMsg("playerAdd PLAYER_ADD user - " + id + ", to place - " + place_);

            if(m_shouldChangeOrder) {
                foreach(LGMPlace pl in m_table.m_places) {
                    if(pl.m_user == null) {
                        place = pl;
                        break;
                    }
                }

                logMsg("playerAdd CHANGED user - " + id + ", place from - " + place_ + ", place to - " + place.m_id);

                place_ = place.m_id;
            }

            // Centralized clocks stay stopped on a newly seated place.
            if(!isDistributedGame()) {
                place.m_running = false;
            }
            m_table.playerAdd(id, place_);
            m_table.updateUserDataByXmlDataWithTimeUpdate(user, false);

            bool canBeTriggered = gameNotification() && (id != m_selfId);
            if(canBeTriggered) {
                m_game.rootPlayerAddToPlace(place, null);
            }
        }

        /// <summary>
        /// Removes a player and tells the game before changing the table. Afterwards, pending game
        /// or round offers are cancelled with an error.
        /// </summary>
        private void playerDel(LGData user)
        {
            int id = user.attrInt("id");
            LGMPlace place = m_table.lastPlaceForPlayerWithId(id);
            int place_ = place.m_id;

            logMsg("playerDel PLAYER_DEL user - " + id + ", from place - " + place_);

            Dictionary<int, int> order = null;
            // In renumbering mode, when the checks below pass, the leaving place moves to the end
            // and the others are renumbered from 1 in list order. Example: places 1, 2 and 3 with
            // 1 leaving give {1:3, 2:1, 3:2}.
            if(m_shouldChangeOrder) {
                bool findCreator = true;

                // findCreator holds only when place_ is below the place count and
                // m_table.place(place_) has a user; otherwise order stays null.
                findCreator = place_ < m_table.m_places.Count;
                if(findCreator) {
                    findCreator = m_table.place(place_).m_user != null;
                }

                if(findCreator) {
                    order = new Dictionary<int, int>();

                    int p = 0;

                    foreach(LGMPlace pl in m_table.m_places) {
                        if(pl != place) {
                            order[pl.m_id] = ++p;
                        }
                        else {
                            order[pl.m_id] = m_table.m_places.Count;
                        }
                    }
                }
            }

            if(!isDistributedGame()) {
                place.m_running = false;
            }

            // rootPlayerDelFromPlace runs before playerDelFromPlace, so the game still sees the
            // player at the place.
            bool canBeTriggered = gameNotification() && (id != m_selfId);
            if(canBeTriggered) {
                m_game.rootPlayerDelFromPlace(place, order);
            }

            m_table.playerDelFromPlace(id, place);

            if(m_shouldChangeOrder) {
                m_table.changeOrder(order);
            }

            // A player leaving during a game offer cancels it. The adapter returns to game_ready
            // without resending, and rootGameBegin gets errorGameCantBeginGame.
            if(m_adapterMachine.findState(LGAdapterStandard.state_adapter_game_offer)) {
                m_adapterMachine.goToStateWithoutAction(LGAdapterStandard.state_adapter_game_ready);
                m_game.rootGameBegin(new LGMError(LGMError.errorGameCantBeginGame), null);
            }

            // Likewise a pending round offer is dropped together with its acceptance, and
            // rootRoundBegin gets errorGameCantBeginRound.
            if(!isDistributedGame() && m_adapterMachine.findState(LGAdapterStandard.state_adapter_round_offer)) {
                m_adapterMachine.delState(LGAdapterStandard.state_adapter_round_offer);
                m_adapterMachine.delState(LGAdapterStandard.state_adapter_round_accept);

                ILGGameCentralized1 game = this.m_game as ILGGameCentralized1;

                if(game != null) {
                    game.rootRoundBegin(new LGMError(LGMError.errorGameCantBeginRound), null);
                }
            }
        }

        /// <summary>
        /// Applies a batch of table changes in the order of the command's child nodes. Each child
        /// carries one user node, and children with other names are skipped.
        /// </summary>
        private void receiveCmdTableUpdate(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            LGData cmd = ssr.cmd();
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdTableUpdate</b></color> " + cmd.toPrettyString());

            LGData node = null;

            for(int c = 0; c < cmd.nodeCount(); c++) {
                node = cmd.node(c);
                LGData user = node.node("user");

                if(node.isName("waiter_add")) {
                    waiterAdd(user);
                }
                else if(node.isName("waiter_del")) {
                    waiterDel(user);
                }
                else if(node.isName("watcher_add")) {
                    watcherAdd(user);
                }
                else if(node.isName("watcher_del")) {
                    watcherDel(user);
                }
                else if(node.isName("player_add")) {
                    playerAdd(user);
                }
                else if(node.isName("player_del")) {
                    playerDel(user);
                }
            }
        }
        #endregion
        #region State sendGameReady
        /// <summary>
        /// Tells the server this player is ready; it runs through the game_ready callback.
        /// </summary>
        private void sendGameReady()
        {
            string path = m_table.m_path + "/game_ready";

            logMsg("<color=green><b>sendGameReady</b></color>");

            LGApplication.app().session().sendServer(path, null, this, receiveMsgGameReady);
        }

        /// <summary>
        /// An error enters state_adapter_error and is reported through rootGameOffer; success steps
        /// game_ready.
        /// </summary>
        private void receiveMsgGameReady(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgGameReady</b></color> " + ssr.msg().toPrettyString());

            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgGameReady</b></color> ERROR - " + ssr.error());

                m_adapterMachine.goToState(LGAdapterStandard.state_adapter_error);
                m_game.rootGameOffer(new LGMError(ssr.error()));
                return;
            }

            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_game_ready);
        }

        /// <summary>
        /// The server offers the game. game_offer is added, which makes gameAccept possible.
        /// </summary>
        private void receiveCmdGameOffer(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            LGData cmd = ssr.cmd();
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdGameOffer</b></color> " + cmd.toPrettyString());

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_game_offer);
            m_game.rootGameOffer(null);
        }
        #endregion
        #region State sendGameAccept
        /// <summary>
        /// Runs through the game_accept callback that gameAccept triggers.
        /// </summary>
        private void sendGameAccept()
        {
            string path = m_table.m_path + "/game_accept";

            logMsg("<color=green><b>sendGameAccept</b></color>");

            LGApplication.app().session().sendServer(path, null, this, receiveMsgGameAccept);
        }

        /// <summary>
        /// On error the adapter returns to game_ready without resending, and the error is reported
        /// with this user's own place.
        /// </summary>
        private void receiveMsgGameAccept(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgGameAccept</b></color> " + ssr.msg().toPrettyString());

            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgGameAccept</b></color> ERROR - " + ssr.error());

                m_adapterMachine.goToStateWithoutAction(LGAdapterStandard.state_adapter_game_ready);
                LGMPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);
                m_game.rootGameAccept(new LGMError(ssr.error()), place);
                return;
            }

            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_game_accept);
        }

        /// <summary>
        /// Broadcast of any player's acceptance, mapped to that player's last place.
        /// </summary>
        private void receiveCmdGameAccept(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            LGData cmd = ssr.cmd();
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdGameAccept</b></color> " + cmd.toPrettyString());

            LGData user = cmd.node("user");
            int id = user.attrInt("id");
            LGMPlace place = m_table.lastPlaceForPlayerWithId(id);

            m_game.rootGameAccept(null, place);
        }
        #endregion
        #region State receiveCmdGameBegin
        /// <summary>
        /// The game has begun. game_run opens the running-game entry points and lets onTimer reduce
        /// clocks.
        /// </summary>
        private void receiveCmdGameBegin(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            LGData cmd = ssr.cmd();
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdGameBegin</b></color> " + cmd.toPrettyString());

            m_adapterMachine.goToState(LGAdapterStandard.state_adapter_game_run);
            m_game.rootGameBegin(null, null);
        }
        #endregion
        #region State sendSaveRecoverData
        /// <summary>
        /// Nests the data under data/data and posts it to save.
        /// </summary>
        private void sendSaveRecoverData(LGData data)
        {
            LGData task = new LGData("data");

            LGData node = task.nodeAdd("data");
            node.nodeAdd(data);

            string path = m_table.m_path + "/save";

            logMsg("<color=green><b>sendSaveRecoverData</b></color> " + task.toPrettyString());

            LGApplication.app().session().sendServer(path, task, this, receiveMsgSaveRecoverData);
        }

        /// <summary>
        /// Only errors are handled here, reported with id 0; the stored id arrives separately
        /// through receiveCmdSaveRecoverData.
        /// </summary>
        private void receiveMsgSaveRecoverData(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgSaveRecoverData</b></color> " + ssr.msg().toPrettyString());

            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgSaveRecoverData</b></color> ERROR - " + ssr.error());

                ILGGameDistributed1 game = this.m_game as ILGGameDistributed1;
                if(game != null) {
                    game.rootSaveRecoverData(new LGMError(ssr.error()), 0);
                }
                return;
            }
        }

        /// <summary>
        /// Passes the id attribute of the command's data node to rootSaveRecoverData.
        /// </summary>
        private void receiveCmdSaveRecoverData(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            LGData cmd = ssr.cmd();
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdSaveRecoverData</b></color> " + cmd.toPrettyString());

            LGData data = cmd.node("data");
            ILGGameDistributed1 game = this.m_game as ILGGameDistributed1;
            if(game != null) {
                game.rootSaveRecoverData(null, data.attrInt("id"));
            }
        }
        #endregion
        #region State sendLoadRecoverData
        private void sendLoadRecoverData()
        {
            string path = m_table.m_path + "/load";

            logMsg("<color=green><b>sendLoadRecoverData</b></color>");

            LGApplication.app().session().sendServer(path, null, this, receiveMsgLoadRecoverData);
        }

        /// <summary>
        /// Handles the load reply. The load state is stepped and removed before the error check, so
        /// a failed load can be asked for again.
        /// </summary>
        private void receiveMsgLoadRecoverData(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgLoadRecoverData</b></color> " + ssr.msg().toPrettyString());

            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_load_recover_data);
            m_adapterMachine.delState(LGAdapterStandard.state_adapter_load_recover_data);

            ILGGameDistributed1 game = this.m_game as ILGGameDistributed1;
            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgLoadRecoverData</b></color> ERROR - " + ssr.error());
                
                if(game != null) {
                    game.rootLoadRecoverData(new LGMError(ssr.error()), null);
                }

                return;
            }

            // The first child of the reply becomes m_table.m_data; tableData includes it because
            // gameLoadRecoverData only runs during game_run.
            m_table.m_data = ssr.msg().node(0);
            
            if(game != null) {
                game.rootLoadRecoverData(null, tableData());
            }
        }
        #endregion
        #region State sendGamePacket
        /// <summary>
        /// Unpacks the list built by gameSend or gameSendAll: element 0 is the payload, element 1
        /// the target user when present. The payload is nested under data/data, and the target's id
        /// goes on the root as id.
        /// </summary>
        private void sendGamePacket(List<object> array)
        {
            LGData data = array[0] as LGData;

            logMsg("<color=green><b>sendGamePacket</b></color> " + data.toPrettyString());

            LGMUser user = null;
            if(array.Count > 1) {
                user = array[1] as LGMUser;
            }

            LGData task = new LGData("data");

            LGData node = task.nodeAdd("data");
            node.nodeAdd(data);

            if(array.Count > 1) {
                task.attrAddInt("id", user.m_id);
            }

            string path = m_table.m_path + "/game";

            logMsg("<color=green><b>sendGamePacket</b></color> " + task.toPrettyString());

            LGApplication.app().session().sendServer(path, task, this, receiveMsgGame);
        }

        /// <summary>
        /// Only errors are reported here; packets from other clients arrive through receiveCmdGame.
        /// </summary>
        private void receiveMsgGame(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgGame</b></color> " + ssr.msg().toPrettyString());

            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgGame</b></color> ERROR - " + ssr.error());

                ILGGameDistributed1 game = this.m_game as ILGGameDistributed1;
                if(game != null) {
                    game.rootReceive(new LGMError(ssr.error()), null);
                }
                return;
            }
        }

        /// <summary>
        /// Delivers the first child of the command's data node to the game.
        /// </summary>
        private void receiveCmdGame(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            LGData cmd = ssr.cmd();
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdGame</b></color> " + cmd.toPrettyString());

            LGData data = cmd.node("data");
            ILGGameDistributed1 game = this.m_game as ILGGameDistributed1;
            if(game != null) {
                game.rootReceive(null, data.node(0));
            }
        }
        #endregion
        #region State sendRandom
        private void sendRandom(List<int> array)
        {
            LGData data = new LGData("data");

            data.nodeAdd("data");
            // Reads size then max, in the order gameRandom put them in the list.
            data.attrAddInt("data.size", array[0]);
            data.attrAddInt("data.max", array[1]);

            string path = m_table.m_path + "/random";

            logMsg("<color=green><b>sendRandom</b></color> " + data.toPrettyString());

            LGApplication.app().session().sendServer(path, data, this, receiveMsgRandom);
        }

        /// <summary>
        /// random is stepped and removed before the error check, so another gameRandom can follow
        /// either way. The result is the array attribute of the reply's data node; a reply without
        /// that node gets no callback.
        /// </summary>
        private void receiveMsgRandom(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgRandom</b></color> " + ssr.msg().toPrettyString());

            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_random);
            m_adapterMachine.delState(LGAdapterStandard.state_adapter_random);

            ILGGameDistributed1 game = this.m_game as ILGGameDistributed1;
            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgRandom</b></color> ERROR - " + ssr.error());

                if(game != null) {
                    game.rootRandom(new LGMError(ssr.error()), null);
                }

                return;
            }

            LGData node = ssr.msg().node("data");
            if(node != null) {
                if(game != null) {
                    game.rootRandom(null, node.attr("array"));
                }
            }
        }
        #endregion
        #region State sendShuffle
        private void sendShuffle(int size)
        {
            LGData data = new LGData("data");

            data.nodeAdd("data");
            data.attrAddInt("data.size", size);

            string path = m_table.m_path + "/shuffle";

            logMsg("<color=green><b>sendShuffle</b></color> " + data.toPrettyString());

            LGApplication.app().session().sendServer(path, data, this, receiveMsgShuffle);
        }

        /// <summary>
        /// Same pattern as receiveMsgRandom, for shuffle.
        /// </summary>
        private void receiveMsgShuffle(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgShuffle</b></color> " + ssr.msg().toPrettyString());

            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_shuffle);
            m_adapterMachine.delState(LGAdapterStandard.state_adapter_shuffle);

            ILGGameDistributed1 game = this.m_game as ILGGameDistributed1;
            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgShuffle</b></color> ERROR - " + ssr.error());

                if(game != null) {
                    game.rootShuffle(new LGMError(ssr.error()), null);
                }

                return;
            }

            LGData node = ssr.msg().node("data");
            if(node != null) {
                if(game != null) {
                    game.rootShuffle(null, node.attr("array"));
                }
            }
        }
        #endregion
        #region State sendVotingRequest
        /// <summary>
        /// Posts a prepared voting request; its reply decides whether the vote opens.
        /// </summary>
        private void sendVotingRequest(LGData data)
        {
            string path = m_table.m_path + "/voting_request";

            logMsg("<color=green><b>sendVotingRequest</b></color> " + data.toPrettyString());

            LGApplication.app().session().sendServer(path, data, this, receiveMsgVotingRequest);
        }

        /// <summary>
        /// voting is stepped and removed first. On success the vote is open locally and
        /// rootVotingRequestApproved gets null; on error it gets the error.
        /// </summary>
        private void receiveMsgVotingRequest(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgVotingRequest</b></color> " + ssr.msg().toPrettyString());

            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_voting);
            m_adapterMachine.delState(LGAdapterStandard.state_adapter_voting);

            ILGGameDistributed1 game = this.m_game as ILGGameDistributed1;
            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgVotingRequest</b></color> ERROR - " + ssr.error());

                if(game != null) {
                    game.rootVotingRequestApproved(new LGMError(ssr.error()));
                }

                return;
            }

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_voting_in_progress);

            if(game != null) {
                game.rootVotingRequestApproved(null);
            }
        }

        /// <summary>
        /// Handles a vote opened at the table. The latest-server layout nests data under user, or
        /// under server when there is no user node, and lists the votes cast. The older layout has
        /// data directly under the command. The lowercased subject is kept in m_votingSubject and
        /// selects the game callback, which gets the first child of data.
        /// </summary>
        private void receiveCmdVotingRequest(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            LGData cmd = ssr.cmd();

            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdVotingRequest</b></color> " + cmd.toPrettyString()
                + " m_isTheLatestServer = " + (this.m_isTheLatestServer ? "YES" : "NO"));

            LGData user = null;
            LGData node = null;

            if(this.m_isTheLatestServer) {
                if(cmd.isNode("user")) {
                    user = cmd.node("user");
                }
                else {
                    user = cmd.node("server");
                }

                node = user.node("data");

            }
            else {
                node = cmd.node("data");
            }

            // A request without data is logged and ignored, and no vote is marked open.
            if(node == null) {
                logMsg("<color=green><b>receiveCmdVotingRequest</b></color> data = null");
                return;
            }

            if(this.m_isTheLatestServer) {
                LGData votes = user.node("votes");
                if(votes != null) {
                    {
                        LGData vote;

                        int c = 0;
                        for(; c < votes.nodeCount(); c++) {
                            vote = votes.node(c);
                            int id = vote.attrInt("id");
                            // This user has already voted, so voting_in_progress is not added and
                            // the game is not asked again.
                            if(id == m_selfId) {
                                logMsg("<color=green><b>receiveCmdVotingRequest</b></color> already voted!");
                                return;
                            }
                        }
                    }
                }
            }

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_voting_in_progress);

            // Stored before the game check so later accept, decline and drop requests carry it.
            m_votingSubject = node.attrStr("subject").ToLower();
            ILGGameDistributed1 game = this.m_game as ILGGameDistributed1;
            if(game == null) {
                logMsg("<color=green><b>receiveCmdVotingRequest</b></color> game == null");
                return;
            }

            if(m_votingSubject.Equals("voting_miss")) {
                game.rootVotingMiss(node.node(0));
            }
            else if(m_votingSubject.Equals("player_drop")) {
                game.rootVotingPlayerDrop(node.node(0));
            }
            else if(m_votingSubject.Equals("place_drop")) {
                // For place_drop the first child of data holds the place id that
                // gameVotingPlaceDrop sent.
                LGMPlace place = m_table.placeById(node.node(0).attrInt("id"));
                game.rootVotingPlaceDrop(place);
            }
            else if(m_votingSubject.Equals("draw")) {
                game.rootVotingDraw(node.node(0));
            }
            else if(m_votingSubject.Equals("surrender")) {
                game.rootVotingSurrender(node.node(0));
            }
            else if(m_votingSubject.Equals("finish")) {
                game.rootVotingFinish(node.node(0));
            }
            else if(m_votingSubject.Equals("round_end")) {
                game.rootVotingRoundEnd(node.node(0));
            }
            else if(m_votingSubject.Equals("round_begin")) {
                game.rootVotingRoundBegin();
            }
            else {
                logMsg("<color=green><b>receiveCmdVotingRequest</b></color>  invalid voting subject!");
                return;
            }
        }
        #endregion
        #region State sendVotingAccept
        /// <summary>
        /// The subject sent is the one stored from the open vote.
        /// </summary>
        private void sendVotingAccept()
        {
            LGData data = new LGData("data");
            data.nodeAdd("data");
            data.attrAddStr("data.subject", m_votingSubject);

            string path = m_table.m_path + "/voting_accept";

            logMsg("<color=green><b>sendVotingAccept</b></color> " + data.toPrettyString());

            LGApplication.app().session().sendServer(path, data, this, receiveMsgVotingAccept);
        }

        /// <summary>
        /// Reports this user's own acceptance, or its failure, with the user's own place; voting is
        /// stepped and removed first.
        /// </summary>
        private void receiveMsgVotingAccept(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgVotingAccept</b></color> " + ssr.msg().toPrettyString());

            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_voting);
            m_adapterMachine.delState(LGAdapterStandard.state_adapter_voting);
            LGMPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);

            ILGGameDistributed1 game = this.m_game as ILGGameDistributed1;
            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgVotingAccept</b></color> ERROR - " + ssr.error());

                if(game != null) {
                    game.rootVotingAccept(new LGMError(ssr.error()), place);
                }

                return;
            }

            if(game != null) {
                game.rootVotingAccept(null, place);
            }
        }

        /// <summary>
        /// Another player's acceptance, mapped to their last place.
        /// </summary>
        private void receiveCmdVotingAccept(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            LGData cmd = ssr.cmd();
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdVotingAccept</b></color> " + cmd.toPrettyString());

            LGData user = cmd.node("user");
            int id = user.attrInt("id");
            LGMPlace place = m_table.lastPlaceForPlayerWithId(id);

            ILGGameDistributed1 game = this.m_game as ILGGameDistributed1;
            if(game != null) {
                game.rootVotingAccept(null, place);
            }
        }
        #endregion
        #region State sendVotingDecline
        /// <summary>
        /// Same layout as sendVotingAccept, posted to voting_decline.
        /// </summary>
        private void sendVotingDecline()
        {
            LGData data = new LGData("data");
            data.nodeAdd("data");
            data.attrAddStr("data.subject", m_votingSubject);

            string path = m_table.m_path + "/voting_decline";

            logMsg("<color=green><b>sendVotingDecline</b></color> " + data.toPrettyString());

            LGApplication.app().session().sendServer(path, data, this, receiveMsgVotingDecline);
        }

        private void receiveMsgVotingDecline(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgVotingDecline</b></color> " + ssr.msg().toPrettyString());

            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_voting);
            m_adapterMachine.delState(LGAdapterStandard.state_adapter_voting);

            LGMPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);

            ILGGameDistributed1 game = this.m_game as ILGGameDistributed1;
            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgVotingDecline</b></color> ERROR - " + ssr.error());

                if(game != null) {
                    game.rootVotingDecline(new LGMError(ssr.error()), place);
                }

                return;
            }

            if(game != null) {
                game.rootVotingDecline(null, place);
            }
        }

        /// <summary>
        /// Another player's decline, mapped to their last place.
        /// </summary>
        private void receiveCmdVotingDecline(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            LGData cmd = ssr.cmd();
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdVotingDecline</b></color> " + cmd.toPrettyString());

            LGData user = cmd.node("user");
            int id = user.attrInt("id");
            LGMPlace place = m_table.lastPlaceForPlayerWithId(id);

            ILGGameDistributed1 game = this.m_game as ILGGameDistributed1;
            if(game != null) {
                game.rootVotingDecline(null, place);
            }
        }

        /// <summary>
        /// Closes the open vote. voting_in_progress is removed and the result attribute of the data
        /// node goes to rootVotingClose, with 0 when the command has no data node.
        /// </summary>
        private void receiveCmdVotingClose(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            LGData cmd = ssr.cmd();
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdVotingClose</b></color> " + cmd.toPrettyString());

            LGData data = cmd.node("data");

            m_adapterMachine.delState(LGAdapterStandard.state_adapter_voting_in_progress);

            ILGGameDistributed1 game = this.m_game as ILGGameDistributed1;
            if((data == null) || (game == null)) {
                game.rootVotingClose(0);
                return;
            }

            int value = data.attrInt("result");
            if(game != null) {
                game.rootVotingClose(value);
            }
        }
        #endregion
        #region State sendVotingDrop
        /// <summary>
        /// Same layout as sendVotingAccept, posted to voting_drop.
        /// </summary>
        private void sendVotingDrop()
        {
            LGData data = new LGData("data");
            data.nodeAdd("data");
            data.attrAddStr("data.subject", m_votingSubject);

            string path = m_table.m_path + "/voting_drop";

            logMsg("<color=green><b>sendVotingDrop</b></color> " + data.toPrettyString());

            LGApplication.app().session().sendServer(path, data, this, receiveMsgVotingDrop);
        }

        /// <summary>
        /// voting_in_progress is removed whatever the outcome; then success or the error is
        /// reported.
        /// </summary>
        private void receiveMsgVotingDrop(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgVotingDrop</b></color> " + ssr.msg().toPrettyString());

            m_adapterMachine.delState(LGAdapterStandard.state_adapter_voting_in_progress);

            ILGGameDistributed1 game = this.m_game as ILGGameDistributed1;
            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgVotingDrop</b></color> ERROR - " + ssr.error());

                if(game != null) {
                    game.rootVotingDrop(new LGMError(ssr.error()));
                }

                return;
            }

            if(game != null) {
                game.rootVotingDrop(null);
            }
        }

        /// <summary>
        /// Another client withdrew the vote; the open vote is removed and the game told.
        /// </summary>
        private void receiveCmdVotingDrop(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            LGData cmd = ssr.cmd();
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdVotingDrop</b></color> " + cmd.toPrettyString());
            m_adapterMachine.delState(LGAdapterStandard.state_adapter_voting_in_progress);

            ILGGameDistributed1 game = this.m_game as ILGGameDistributed1;
            if(game != null) {
                game.rootVotingDrop(null);
            }
        }
        #endregion
        #region ROUND
        #region State receiveCmdRoundOffer
        /// <summary>
        /// A new round is offered. A previous round_end marker is removed and round_offer added,
        /// which enables gameRoundAccept and gameRoundDecline.
        /// </summary>
        private void receiveCmdRoundOffer(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)e.m_data;

            LGData cmd = ssr.cmd();
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdRoundOffer</b></color> " + cmd.toPrettyString());

            m_adapterMachine.delState(LGAdapterStandard.state_adapter_round_end);

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_round_offer);

            ILGGameCentralized1 game = this.m_game as ILGGameCentralized1;
            if(game != null) {
                game.rootRoundOffer();
            }
        }
        #endregion
        #region State sendRoundAccept
        private void sendRoundAccept()
        {
            string path = m_table.m_path + "/round_accept";

            logMsg("<color=green><b>sendRoundAccept</b></color>");

            LGApplication.app().session().sendServer(path, null, this, receiveMsgRoundAccept);
        }

        /// <summary>
        /// An error is reported only while round_offer is still found. If a round begin or a player
        /// leaving has already removed it, the error is dropped.
        /// </summary>
        private void receiveMsgRoundAccept(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgRoundAccept</b></color> " + ssr.msg().toPrettyString());

            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgRoundAccept</b></color> ERROR - " + ssr.error());

                if(m_adapterMachine.findState(LGAdapterStandard.state_adapter_round_offer)) {
                    m_adapterMachine.delState(LGAdapterStandard.state_adapter_round_offer);
                    m_adapterMachine.delState(LGAdapterStandard.state_adapter_round_accept);

                    LGMPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);

                    ILGGameCentralized1 game = this.m_game as ILGGameCentralized1;
                    if(game != null) {
                        game.rootRoundAccept(new LGMError(ssr.error()), place);
                    }
                }

                return;
            }

            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_round_accept);
        }

        /// <summary>
        /// Any player's round acceptance, mapped to their last place.
        /// </summary>
        private void receiveCmdRoundAccept(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            LGData cmd = ssr.cmd();
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdRoundAccept</b></color> " + cmd.toPrettyString());

            LGData user = cmd.node("user");
            int id = user.attrInt("id");
            LGMPlace place = m_table.lastPlaceForPlayerWithId(id);

            ILGGameCentralized1 game = this.m_game as ILGGameCentralized1;
            if(game != null) {
                game.rootRoundAccept(null, place);
            }
        }
        #endregion
        #region State sendRoundDecline
        private void sendRoundDecline()
        {
            string path = m_table.m_path + "/round_decline";

            logMsg("<color=green><b>sendRoundDecline</b></color>");

            LGApplication.app().session().sendServer(path, null, this, receiveMsgRoundDecline);
        }

        /// <summary>
        /// A failed decline enters state_adapter_error and is reported with the own place.
        /// </summary>
        private void receiveMsgRoundDecline(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgRoundDecline</b></color> " + ssr.msg().toPrettyString());

            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgRoundDecline</b></color> ERROR - " + ssr.error());

                m_adapterMachine.goToState(LGAdapterStandard.state_adapter_error);

                LGMPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);

                ILGGameCentralized1 game = this.m_game as ILGGameCentralized1;
                if(game != null) {
                    game.rootRoundDecline(new LGMError(ssr.error()), place);
                }
                return;
            }

            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_round_decline);
        }

        /// <summary>
        /// Another player declined. round_decline is entered without action, so sendRoundDecline
        /// does not run for this user.
        /// </summary>
        private void receiveCmdRoundDecline(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            LGData cmd = ssr.cmd();
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdRoundDecline</b></color> " + cmd.toPrettyString());

            LGData user = cmd.node("user");
            int id = user.attrInt("id");
            LGMPlace place = m_table.lastPlaceForPlayerWithId(id);

            m_adapterMachine.goToStateWithoutAction(LGAdapterStandard.state_adapter_round_decline);

            ILGGameCentralized1 game = this.m_game as ILGGameCentralized1;
            if(game != null) {
                game.rootRoundDecline(null, place);
            }
        }
        #endregion
        #region State receiveCmdRoundBegin
        /// <summary>
        /// A round starts. The offer and accept markers are cleared and round_run is added. Users
        /// are updated with their times, every clock is stopped until turns are offered, and the
        /// game node is stored in m_table.m_gameNode before the full table XML goes to
        /// rootRoundBegin.
        /// </summary>
        private void receiveCmdRoundBegin(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            LGData cmd = ssr.cmd();
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdRoundBegin</b></color> " + cmd.toPrettyString());

            m_adapterMachine.delState(LGAdapterStandard.state_adapter_round_offer);
            m_adapterMachine.delState(LGAdapterStandard.state_adapter_round_accept);

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_round_run);

            LGData users = cmd.node("users");
            m_table.updateUsersDataByXmlDataWithTimeUpdate(users, true);
            foreach(LGMPlace place in m_table.m_places) {
                place.m_running = false;
            }

            m_table.m_gameNode = cmd.node("game");

            ILGGameCentralized1 game = this.m_game as ILGGameCentralized1;
            if(game != null) {
                game.rootRoundBegin(null, m_table.toXmlFull());
            }
        }
        #endregion
        #region State receiveCmdRoundEnd
        /// <summary>
        /// A round ends. round_run gives way to round_end, users are updated, every clock is
        /// stopped, and the table XML is wrapped in a data node for rootRoundEnd.
        /// </summary>
        private void receiveCmdRoundEnd(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            LGData cmd = ssr.cmd();
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdRoundEnd</b></color> " + cmd.toPrettyString());

            m_adapterMachine.delState(LGAdapterStandard.state_adapter_round_run);

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_round_end);

            LGData users = cmd.node("users");
            m_table.updateUsersDataByXmlDataWithTimeUpdate(users, true);
            foreach(LGMPlace place in m_table.m_places) {
                place.m_running = false;
            }

            LGData node =  new LGData("data");

            node.nodeAdd(m_table.toXml());

            ILGGameCentralized1 game = this.m_game as ILGGameCentralized1;
            if(game != null) {
                game.rootRoundEnd(node);
            }
        }
        #endregion
        #region State sendTurnOffer
        /// <summary>
        /// A turn offer names either one user or a users list. Each offered place is started, and
        /// turn_offer is added when it is this user's. The game gets rootTurnOffer or
        /// rootTurnOffers with the whole command. A command with neither node is only logged.
        /// </summary>
        private void receiveCmdTurnOffer(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)e.m_data;

            LGData cmd = ssr.cmd();
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdTurnOffer</b></color> " + cmd.toPrettyString());

            if(cmd.isNode("user")) {
                LGData user = cmd.node("user");
                LGMPlace place = turnOfferForUserWithData(user);

                logMsg("<color=green><b>receiveCmdTurnOffer</b></color> place = " + place.m_id);

                ILGGameCentralized1 game = this.m_game as ILGGameCentralized1;
                if(game != null) {
                    game.rootTurnOffer(cmd, place);
                }
            }
            else if(cmd.isNode("users")) {
                LGData users = cmd.node("users");

                List<LGMPlace> places = new List<LGMPlace>();

                for(int u = 0; u < users.nodeCount(); u++) {
                    LGData user = users.node(u);

                    LGMPlace place = turnOfferForUserWithData(user);
                    places.Add(place);
                }

                // Place ids are joined with commas for the log, for example 2, 4.
                string text = string.Empty;

                foreach(LGMPlace place in places) {
                    if(text.Length > 0) {
                        text += ", ";
                    }

                    text += place.m_id;
                }

                logMsg("<color=green><b>receiveCmdTurnOffer</b></color> places = " + text);

                ILGGameCentralized1 game = this.m_game as ILGGameCentralized1;
                if(game != null) {
                    game.rootTurnOffers(cmd, places);
                }
            }
            else {
                logMsg("receiveCmdTurnOffer empty turn_offer packet!");
            }
        }

        /// <summary>
        /// Updates the offered user's data, marks their last place running and returns it.
        /// turn_offer is added only when the user is this one.
        /// </summary>
        private LGMPlace turnOfferForUserWithData(LGData user)
        {
            m_table.updateUserDataByXmlDataWithTimeUpdate(user, true);

            int id = user.attrInt("id");

            LGMPlace place = m_table.lastPlaceForPlayerWithId(id);
            place.m_running = true;

            logMsg("turnOfferForUserWithData place = " + place.m_id);

            if(id == m_selfId) {
                m_adapterMachine.addState(LGAdapterStandard.state_adapter_turn_offer);
            }

            return place;
        }

        /// <summary>
        /// Stops the place's clock. turn_offer is removed only when the place's user is this user.
        /// </summary>
        private void turnOfferCancel(LGMPlace place)
        {
            logMsg("<color=green><b>turnOfferCancel</b></color> place = " + place.m_id);

            place.m_running = false;

            if(place.m_user.m_id == m_selfId) {
                m_adapterMachine.delState(LGAdapterStandard.state_adapter_turn_offer);
            }

            ILGGameCentralized1 game = this.m_game as ILGGameCentralized1;
            if(game != null) {
                game.rootTurnOfferCancel(null, place);
            }
        }
        #endregion
        #region State sendTurnMake
        /// <summary>
        /// Wraps the turn under a data root and posts it to turn_make.
        /// </summary>
        private void sendTurnMake(LGData turn)
        {
            LGData data = new LGData("data");
            data.nodeAdd(turn);

            string path = m_table.m_path + "/turn_make";

            logMsg("<color=green><b>sendTurnMake</b></color> " + data.toPrettyString());

            LGApplication.app().session().sendServer(path, data, this, receiveMsgTurnMake);
        }

        /// <summary>
        /// turn_offer is removed only on success. After an error it stays, so gameTurnMake still
        /// passes its guards and the turn can be sent again.
        /// </summary>
        private void receiveMsgTurnMake(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            logMsg("<color=green><b>receiveMsgTurnMake</b></color> " + ssr.msg().toPrettyString());

            if(ssr.isError()) {
                logMsg("<color=red><b>receiveMsgTurnMake</b></color> ERROR - " + ssr.error());

                LGMPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);

                ILGGameCentralized1 game = this.m_game as ILGGameCentralized1;
                if(game != null) {
                    game.rootTurnMake(new LGMError(ssr.error()), null, place);
                }

                return;
            }

            m_adapterMachine.delState(LGAdapterStandard.state_adapter_turn_offer);
        }

        /// <summary>
        /// A turn was made. The command's children are user nodes and are applied to the table with
        /// time update. The place of the last child that has a turn node is stopped and passed,
        /// with the table XML renamed data, to rootTurnMake.
        /// </summary>
        private void receiveCmdTurnMake(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            LGData cmd = ssr.cmd();
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdTurnMake</b></color> " + cmd.toPrettyString());

            m_table.updateUsersDataByXmlDataWithTimeUpdate(cmd, true);

            int id;
            LGMPlace place = null;

            for(int u = 0; u < cmd.nodeCount(); u++) {
                LGData user = cmd.node(u);

                id = user.attrInt("id");

                if(user.isNode("turn")) {
                    place = m_table.lastPlaceForPlayerWithId(id);
                    place.m_running = false;
                }
            }

            LGData data = m_table.toXml();
            data.nameSet("data");

            logMsg("<color=green><b>receiveCmdTurnMake</b></color> place = " + place.m_id);

            ILGGameCentralized1 game = this.m_game as ILGGameCentralized1;
            if(game != null) {
                game.rootTurnMake((LGMError)null, data, place);
            }
        }
        #endregion
        #region Voting surrender
        /// <summary>
        /// Posts without a body; the reply handler opens the surrender vote.
        /// </summary>
        private void sendSurrenderRequest()
        {
            string path = m_table.m_path + "/surrender_request2";

            LGApplication.app().session().sendServer(path, null, this, receiveMsgSurrenderRequest);
        }

        /// <summary>
        /// voting is stepped and removed first. On success the vote is open and m_votingSubject
        /// becomes surrender, so a later accept or decline knows the subject.
        /// </summary>
        private void receiveMsgSurrenderRequest(LGEvent e)
        {
            if(m_game == null) {
                return;
            }

            m_adapterMachine.doStepForState(LGAdapterStandard.state_adapter_voting);
            m_adapterMachine.delState(LGAdapterStandard.state_adapter_voting);

            if(e.isError()) {
                return;
            }

            m_adapterMachine.addState(LGAdapterStandard.state_adapter_voting_in_progress);

            m_votingSubject = "surrender";
        }
        #endregion
        #region State sendDrawRequest
        private void sendDrawRequest()
        {
        }

        private void receiveMsgDrawRequest(LGEvent e)
        {
        }

        private void receiveCmdDrawRequest(LGEvent e)
        {
        }
        #endregion
        #region State sendDrawAccept
        private void sendDrawAccept()
        {
        }

        private void receiveMsgDrawAccept(LGEvent e)
        {
        }

        private void receiveCmdDrawAccept(LGEvent e)
        {
        }
        #endregion
        #region State sendDrawDecline
        private void sendDrawDecline()
        {
        }

        private void receiveMsgDrawDecline(LGEvent e)
        {
        }

        private void receiveCmdDrawDecline(LGEvent e)
        {
        }
        #endregion
        #region Voting finish
        private void sendFinishRequest()
        {
        }

        private void receiveMsgFinishRequest(LGEvent e)
        {
        }

        private void receiveCmdFinishRequest(LGEvent e)
        {
        }
        #endregion
        #region State sendFinishAccept
        private void sendFinishAccept()
        {
        }

        private void receiveMsgFinishAccept(LGEvent e)
        {
        }

        private void receiveCmdFinishAccept(LGEvent e)
        {
        }
        #endregion
        #region State sendFinishDecline
        private void sendFinishDecline()
        {
        }

        private void receiveMsgFinishDecline(LGEvent e)
        {
        }

        private void receiveCmdFinishDecline(LGEvent e)
        {
        }
        #endregion
        #endregion
        #region State receiveCmdGameEnd
        /// <summary>
        /// Ends the game. Current timers are cleared, game_end is entered and users are updated
        /// without time update. Each place's current turn and game timer is reset to the table
        /// values. Every listed player's stat for this game id gets rate_after from its result node
        /// and is announced through eventStat, and the table XML goes to rootGameEnd.
        /// </summary>
        private void receiveCmdGameEnd(LGEvent e)
        {
            LGSessionRequest ssr = (LGSessionRequest)(e.m_data);

            LGData cmd = ssr.cmd();
            if(!cmd.isName("cmd_stc")) {
                return;
            }

            logMsg("<color=green><b>receiveCmdGameEnd</b></color> " + cmd.toPrettyString());

            clearCurrentTimers();

            m_adapterMachine.goToState(LGAdapterStandard.state_adapter_game_end);

            cmd = cmd.node("users");

            m_table.updateUsersDataByXmlDataWithTimeUpdate(cmd, false);
            foreach(LGMPlace place in m_table.m_places) {
                place.setUpCurrentTurnTimerAndGameTimer(m_table.m_turnTime, m_table.m_gameTime);
            }

            for(int c = 0; c < cmd.nodeCount(); c++) {
                LGData user1 = cmd.node(c);
                int id = user1.attrInt("id");
                LGData result = user1.node("result");
                // Users not found among the players are skipped.
                LGMUser user2 = m_table.playerById(id);
                if(user2 != null) {
                    LGMUserStat stat = user2.stat(m_gameId);
                    stat.m_rate = result.attrInt("rate_after");

                    eventSend(user2.eventStat, user2, 0);
                }
            }

            m_game.rootGameEnd(m_table.toXml());
        }
        #endregion


        // States
        private static string state_adapter_default = "state_adapter_default";
        /// <summary>
        /// State names used both to register the library and in every check; the strings serve only
        /// as keys.
        /// </summary>
        private static string state_adapter_game_loaded = "state_adapter_game_loaded";
        private static string state_adapter_client_ready = "state_adapter_client_ready";
        private static string state_adapter_intention = "state_adapter_intention";
        private static string state_adapter_there_is_no_convention = "state_adapter_there_is_no_convention";
        private static string state_adapter_creator = "state_adapter_creator";
        private static string state_adapter_apply_convention = "state_adapter_apply_convention";
        private static string state_adapter_convention_has_already_been_applied = "state_adapter_convention_has_already_been_applied";
        private static string state_adapter_non_creator = "state_adapter_non_creator";
        private static string state_adapter_context = "state_adapter_context";
        private static string state_adapter_waiter_to_player = "state_adapter_waiter_to_player";
        private static string state_adapter_waiter_to_watcher = "state_adapter_waiter_to_watcher";
        private static string state_adapter_watcher_to_player = "state_adapter_watcher_to_player";
        private static string state_adapter_player_to_watcher = "state_adapter_player_to_watcher";
        private static string state_adapter_game_ready = "state_adapter_game_ready";
        private static string state_adapter_game_offer = "state_adapter_game_offer";
        private static string state_adapter_game_accept = "state_adapter_game_accept";
        private static string state_adapter_game_run = "state_adapter_game_run";

        private static string state_adapter_round_offer = "state_adapter_round_offer";
        private static string state_adapter_round_accept = "state_adapter_round_accept";
        private static string state_adapter_round_decline = "state_adapter_round_decline";
        private static string state_adapter_round_run = "state_adapter_round_run";
        private static string state_adapter_round_end = "state_adapter_round_end";

        private static string state_adapter_save_recover_data = "state_adapter_save_recover_data";
        private static string state_adapter_load_recover_data = "state_adapter_load_recover_data";
        private static string state_adapter_game_packet = "state_adapter_game_packet";
        private static string state_adapter_random = "state_adapter_random";
        private static string state_adapter_shuffle = "state_adapter_shuffle";

        private static string state_adapter_voting = "state_adapter_voting";
        private static string state_adapter_voting_in_progress = "state_adapter_voting_in_progress";

        private static string state_adapter_turn_offer = "state_adapter_turn_offer";
        private static string state_adapter_turn_make = "state_adapter_turn_make";

        private static string state_adapter_game_end = "state_adapter_game_end";
        private static string state_adapter_game_drop = "state_adapter_game_drop";
        private static string state_adapter_error = "state_adapter_error";

        /// <summary>
        /// Connection-machine states. creator_leave and non_creator_leave are set by
        /// receiveMsgContext when the creator or non-creator phase closes.
        /// </summary>
        private static string state_user_default = "state_user_default";
        private static string state_user_waiter = "state_user_waiter";
        private static string state_user_creator_enter = "state_user_creator_enter";
        private static string state_user_creator_leave = "state_user_creator_leave";
        private static string state_user_non_creator_enter = "state_user_non_creator_enter";
        private static string state_user_non_creator_leave = "state_user_non_creator_leave";
        private static string state_user_chooser_enter = "state_user_chooser_enter";
        private static string state_user_chooser_leave = "state_user_chooser_leave";
        private static string state_user_player_enter = "state_user_player_enter";
        private static string state_user_player_leave = "state_user_player_leave";
        private static string state_user_watcher_enter = "state_user_watcher_enter";
        private static string state_user_watcher_leave = "state_user_watcher_leave";

        /// <summary>
        /// Passed for client_ready, intention, apply_convention, context, the four role changes,
        /// game_ready, game_accept, load, random, shuffle, round accept and decline, and voting.
        /// </summary>
        private const int flag_persistent = 2;

        /// <summary>
        /// Intention values as the server sends them: 1 for player, 2 for watcher.
        /// </summary>
        private static int playerServerIntention = 1;
        private static int watcherServerIntention = 2;

        /// <summary>
        /// Intention values after the game's answer: 1 chooses a place, 3 is seated automatically,
        /// 2 watches. The player constants share 1 and the watcher constants share 2, so
        /// gameIntention can store 1 or 2 unchanged.
        /// </summary>
        private static int playerPlaceDefaultSelectIntention = 1;
        private static int playerPlaceAutoSelectIntention = 3;
        private static int watcherIntention = 2;

        /// <summary>
        /// Static, so every adapter instance reads and writes the same tick reference; createGame,
        /// wakeGame and onTimer each reset it.
        /// </summary>
        public static long g_time = 0;

        // Called elements and data
        protected LGGameBase m_game;
        /// <summary>
        /// 0 until the client_ready reply; read by setShouldChangeOrder and used for player stats
        /// at game end.
        /// </summary>
        protected int m_gameId;
        /// <summary>
        /// Holds places, users, convention, path and recovery data; every server path is built from
        /// m_table.m_path.
        /// </summary>
        protected LGMTable m_table;
        protected ILGVGameWindow m_view;
		
        /// <summary>
        /// Adapter progress: pending requests and active game and round phases. Several of its
        /// states can be found at once, as isRoundRun needs game_run and round_run together.
        /// </summary>
        private LGStateMachine m_adapterMachine;
        /// <summary>
        /// This user's role at the table, from waiter through creator, chooser, player or watcher.
        /// </summary>
        private LGStateMachine m_connectionMachine;

        /// <summary>
        /// Starts as the server intention, is refined by gameIntention, and becomes 0 once the user
        /// is seated, watching or rejoining.
        /// </summary>
        protected int m_intention;
        /// <summary>
        /// This user's id from the client_ready reply; used to find the own place and to skip
        /// notifications about this user.
        /// </summary>
        protected int m_selfId;
        /// <summary>
        /// Lowercased subject of the open vote, or surrender after our own surrender request; read
        /// when accepting, declining or dropping the vote.
        /// </summary>
        protected string m_votingSubject;

        protected bool m_isTheLatestServer;
        /// <summary>
        /// Set by setShouldChangeOrder; when true this client assigns place numbers itself instead
        /// of using the server's.
        /// </summary>
        protected bool m_shouldChangeOrder;
    }
}
