/*
 * Bridges a networked table (root) and a game model for turn-based multiplayer games. Each
 * incoming root* callback first runs a subclass hook and then the matching m_model method.
 * Outgoing vote requests are recorded in m_votingsSent as subject/place pairs, so that each
 * approval reply from the server can be matched in arrival order. If another vote is already
 * active, a request is moved to m_votingsQueued and resent by revote once the open vote closes or
 * drops. Recovery snapshots are held back until this client's own state has been confirmed against
 * the server's copy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

using SELSALIO.Modules;
using SELSALIO.Modules.Prefab;

namespace SELSALIO.Game
{
    [System.Serializable]
    public abstract class LGGameDistributedBase : LGGameBase, ILGGameDistributed1, ILGGameDistributed2
    {
        /// <summary>
        /// Set when a "miss" vote that this client started succeeds. While it is true, every
        /// incoming vote request (miss, drops, draw, surrender, finish, round end) only shows the
        /// wait modal and sends no reply. It is cleared at each game begin and is read through
        /// gameIsMiss.
        /// </summary>
        protected bool                                              m_misser;
        /// <summary>
        /// Requests waiting to be resent. Each entry takes two consecutive items: a subject string,
        /// then a boxed place id or null. revote consumes exactly one such pair.
        /// </summary>
        protected Queue<object>                                     m_votingsQueued;
        /// <summary>
        /// Requests sent but not yet answered, stored in the same two-item layout.
        /// rootVotingRequestApproved dequeues one pair per reply, so replies must arrive in the
        /// order the requests were sent.
        /// </summary>
        protected Queue<object>                                     m_votingsSent;
        /// <summary>
        /// Command chain built on player enter for this client's place. It runs a vote among
        /// responsibles before game end, and its voting is closed whenever recovery data is
        /// forwarded. It is null before enter and after a clean leave.
        /// </summary>
        protected LGGameCommandChain                                m_responsibles;
        /// <summary>
        /// User id per place, captured at table analysis and at game begin, with 0 for an empty
        /// place. makeResultsData reads ids from this snapshot, not from the live place, so a user
        /// who left after the snapshot is still reported with the earlier id.
        /// </summary>
        private Dictionary<Common.Place.LGMGamePlace, int>          m_placesUids;
        /// <summary>
        /// Subject of the vote currently open. It is set when this client's request is approved or
        /// when another player's request arrives, and it is reset to empty on close or drop. The
        /// accept, decline and close handlers report against it.
        /// </summary>
        private string                                              m_subject;
        /// <summary>
        /// Marks that the open vote is this client's own "miss" request, so that a successful close
        /// sets m_misser.
        /// </summary>
        protected bool                                              m_missTry;
        /// <summary>
        /// False after table data carried recovery data, until a locally saved state matches the
        /// server's copy. While it is false, gameSaveRecoverData forwards nothing and
        /// rootSaveRecoverData requests fresh data.
        /// </summary>
        private bool                                                m_recovered;
        /// <summary>
        /// Id read from the recovery node of the table data. A save notice carrying the same sid is
        /// ignored. It is reset to 0 at game begin.
        /// </summary>
        private int                                                 m_recoverID;
        /// <summary>
        /// Latest state passed to gameSaveRecoverData, kept even when it is not forwarded, so
        /// rootLoadRecoverData can compare it with the loaded recovery data.
        /// </summary>
        private LGData                                              m_currentGameState;

        /// <summary>
        /// Subclass hook for an incoming game message. It runs before the model sees the message,
        /// and its return value is discarded by rootReceive.
        /// </summary>
        protected abstract Common.Data.LGMGameContext               onReceive(LGMError error, LGData data);

        public LGGameDistributedBase()
        {
            m_misser            = false;
            m_votingsQueued     = new Queue<object>();
            m_votingsSent       = new Queue<object>();
            m_responsibles      = null;
            m_placesUids        = new Dictionary<Common.Place.LGMGamePlace, int>();
            m_subject           = string.Empty;
            m_missTry           = false;
            m_recovered         = false;
            m_currentGameState  = null;
        }
        protected override void                             onDestroy()
        {
            m_placesUids.Clear();
        }
        /// <summary>
        /// Rebuilds the snapshot from the model's places. Clearing first keeps Add from throwing on
        /// a place already present. The map stays empty when the model or its place list is
        /// missing.
        /// </summary>
        private void                                        updatePlacesUids()
        {
            m_placesUids.Clear();
            if(null == m_model)
                return;
            if(null == m_model.m_places)
                return;
            foreach(var plc in m_model.m_places)
            {
                if(null == plc.m_user)
                    m_placesUids.Add(plc, 0);
                else
                    m_placesUids.Add(plc, plc.m_user.m_id);
            }
        }
        /// <summary>
        /// A "data" node in the table data means the game is already in progress. The node feeds
        /// the subclass hook and the model, with the model's flag false here versus true in
        /// rootLoadRecoverData. Recovery is then marked unconfirmed with no stored state, so
        /// outgoing saves wait until rootLoadRecoverData verifies a newer local state.
        /// </summary>
        protected override void                             onAnalyseTableData(LGData data)
        {
            base.onAnalyseTableData(data);
            if(data.isNode("data"))
            {
                m_recoverID = data.node("data").attrInt("id");
                onLoadRecoverData(null, data.node("data"));
                m_model.loadRecoverData(null, data.node("data"), false);
                m_recovered = false;
                m_currentGameState = null;
            }
            updatePlacesUids();
        }
        protected virtual void                               onTurnTimeIsUpForPlace(LGMPlace place)
        {
        }
        protected virtual void                              onGameTimeIsUpForPlace(LGMPlace place)
        {
        }
        /// <summary>
        /// The default of true makes gameSendGameEnd send at once. A subclass returning false
        /// routes game end through the command-chain vote instead.
        /// </summary>
        protected virtual bool                              onIsResponsible()
        {
            return true;
        }
        protected virtual void                              onRoundBeginOffer(LGMError error)
        {
        }
        protected virtual void                              onLoadRecoverData(LGMError error, LGData data)
        {
        }
        protected virtual void                              onRandom(LGMError error, string data)
        {
        }
        protected virtual void                             onShuffle(LGMError error, string data)
        {
        }
        protected virtual void                              onVotingStarted(string subject)
        {
            logMsg(("<color=green><b>onVotingStarted</b></color> subject = "+subject));
        }
        protected virtual void                              onVotingAccept(string subject, LGMPlace place)
        {
            logMsg(("<color=green><b>onVotingAccept</b></color> subject = "+subject+" place = "+place.m_id));
        }
        protected virtual void                              onVotingSuccessful(string subject)
        {
            logMsg(("<color=green><b>onVotingSuccessful</b></color> subject = "+subject));
        }
        protected virtual void                              onVotingFailed(string subject)
        {
            logMsg(("<color=green><b>onVotingFailed</b></color> subject = "+subject));
        }
        /// <summary>
        /// Called from rootLoadRecoverData with the stored local state first and the loaded
        /// RecoverData node second. Returning true confirms recovery.
        /// </summary>
        protected virtual bool                              onVerifyData(LGData newdata, LGData olddata)
        {
            return true;
        }
        /// <summary>
        /// The verify hooks here default to false, so without an override every incoming request of
        /// that kind is declined.
        /// </summary>
        protected virtual bool                              onVerifyMissRequest(LGData data)
        {
            return false;
        }
        protected virtual bool                              onVerifyPlayerDropRequest(LGData data)
        {
            return false;
        }
        protected virtual bool                              onVerifyPlaceDropRequest(int pid)
        {
            return false;
        }
        protected virtual bool                              onVerifyDrawRequest(LGData data)
        {
            return false;
        }
        protected virtual bool                              onVerifySurrenderRequest(LGData data)
        {
            return false;
        }
        protected virtual bool                              onVerifyFinishRequest(LGData data)
        {
            return false;
        }
        protected virtual bool                              onVerifyRoundEndRequest(LGData data)
        {
            return false;
        }
        /// <summary>
        /// Every onSend* method keeps the same order: model "before" hook, record the subject/place
        /// pair, send to root if present, model "after" hook. The pair is recorded even when root
        /// is null. The payload holds the place's user id, its game score and the win the model
        /// computes for it.
        /// </summary>
        protected virtual void                              onSendMiss(int pid)
        {
            var place               = m_model.placeById(pid);
            m_model.onSendMissBefore(place);
            m_votingsSent.Enqueue("miss");
            m_votingsSent.Enqueue(pid);
            if(null != root)
            {
                var data            = new LGData("user");
                data.attrAddInt("id", place.m_user.m_id);
                data.attrAddInt("score", place.m_scoreGame);
                var win             = m_model.getWinForPlace(place);
                data.attrAddInt("win", win);
                root.gameVotingMiss(data);
            }
            m_model.onSendMissAfter(place);
        }
        /// <summary>
        /// Same sequence as onSendMiss under "player_drop", with the same id/score/win payload.
        /// </summary>
        protected virtual void                              onSendPlayerDrop(int pid)
        {
            var place               = m_model.placeById(pid);
            m_model.onSendPlayerDropBefore(place);
            m_votingsSent.Enqueue("player_drop");
            m_votingsSent.Enqueue(pid);
            if(null != root)
            {
                var data            = new LGData("user");
                data.attrAddInt("id", place.m_user.m_id);
                data.attrAddInt("score", place.m_scoreGame);
                var win             = m_model.getWinForPlace(place);
                data.attrAddInt("win", win);
                root.gameVotingPlayerDrop(data);
            }
            m_model.onSendPlayerDropAfter(place);
        }
        /// <summary>
        /// Sends the root's own place object for pid rather than a data node.
        /// </summary>
        protected virtual void                              onSendPlaceDrop(int pid)
        {
            var place               = m_model.placeById(pid);
            m_model.onSendPlaceDropBefore(place);
            m_votingsSent.Enqueue("place_drop");
            m_votingsSent.Enqueue(pid);
            if(null != root)
            {
                var lgmPlace        = root.place(pid);
                root.gameVotingPlaceDrop(lgmPlace);
            }
            m_model.onSendPlaceDropAfter(place);
        }
        /// <summary>
        /// Draw, round end and game end enqueue null as the place so the queue stays in pairs.
        /// Their payload is results for every place with no commission.
        /// </summary>
        protected virtual void                              onSendDraw()
        {
            m_model.onSendDrawBefore();
            m_votingsSent.Enqueue("draw");
            m_votingsSent.Enqueue(null);
            if(null != root)
            {
                var data            = makeResultsData(false);
                root.gameVotingDraw(data);
            }
            m_model.onSendDrawAfter();
        }
        /// <summary>
        /// Surrender always concerns this client's own place. The results payload gets an extra
        /// "surrender" attribute holding that place id.
        /// </summary>
        protected virtual void                              onSendSurrender()
        {
            var place               = m_model.placeById(m_myPlace);
            m_model.onSendSurrenderBefore(place);
            m_votingsSent.Enqueue("surrender");
            m_votingsSent.Enqueue(m_myPlace);
            if(null != root)
            {
                var data            = makeResultsData(false);
                data.attrAddInt("surrender", m_myPlace);
                root.gameVotingSurrender(data);
            }
            m_model.onSendSurrenderAfter(place);
        }
        protected virtual void                              onSendRoundEnd()
        {
            m_model.onSendRoundEndBefore();
            m_votingsSent.Enqueue("round_end");
            m_votingsSent.Enqueue(null);
            if(null != root)
            {
                var data            = makeResultsData(false);
                root.gameVotingRoundEnd(data);
            }
            m_model.onSendRoundEndAfter();
        }
        protected virtual void                              onSendGameEnd()
        {
            m_model.onSendGameEndBefore();
            m_votingsSent.Enqueue("game_end");
            m_votingsSent.Enqueue(null);
            if(null != root)
            {
                var data            = makeResultsData(false);
                root.gameVotingEnd(data);
            }
            m_model.onSendGameEndAfter();
        }
        /// <summary>
        /// A round counts as running whenever the game runs. The override is sealed, so subclasses
        /// cannot separate the two.
        /// </summary>
        protected sealed override bool                              onIsRoundRun()
        {
            return isGameRun();
        }
        public sealed override void rootPlayerEnter(LGMError error, LGMTable table, LGMPlace place, LGData data)
        {
            base.rootPlayerEnter(error, table, place, data);
            logMsg(("<color=green><b>rootPlayerEnter</b></color> table = "+table.m_id+" place = "+place.m_id+" data = "+data.toPrettyString()));
            // A new chain is built on every enter, for the place the base call assigned.
            m_responsibles              = new LGGameCommandChain(m_myPlace);
        }
        public sealed override void rootPlayerLeave(LGMError error)
        {
            base.rootPlayerLeave(error);
            logMsg(("<color=green><b>rootPlayerLeave</b></color>"));
            // A leave that carries an error keeps the chain. Only a clean leave destroys it.
            if(null != error)
                return;
            m_responsibles.destroy();
            m_responsibles              = null;
        }
        public sealed override void rootGameOffer(LGMError error)
        {
            base.rootGameOffer(error);
        }
        public sealed override void rootGameBegin(LGMError error, LGData data)
        {
            // A new game starts with no miss. After the base call the snapshot is refreshed,
            // recovery counts as confirmed, and the recovery id goes back to 0.
            m_misser            = false;
            base.rootGameBegin(error, data);
            updatePlacesUids();
            m_recovered         = true;
            m_recoverID         = 0;
        }
        public void          rootReceive(LGMError error, LGData data)
        {
            logMsg(("<color=green><b>rootReceive</b></color> "+data.toPrettyString()));
            onReceive(error, data);
            m_model.receive(error, data);
        }
        /// <summary>
        /// Server notice that recovery data was saved under sid. A sid equal to the stored id needs
        /// nothing. Otherwise, an unconfirmed client requests a fresh load and lets the model
        /// record the save. Once recovered, the notice is only logged.
        /// </summary>
        public void          rootSaveRecoverData(LGMError error, int sid)
        {
            logMsg(("<color=green><b>rootSaveRecoverData</b></color> sid = "+sid));
            if(sid == m_recoverID)
                return;
            if(! m_recovered)
            {
                logMsg("<color=green><b>rootSaveRecoverData</b></color> Fuck, my recover data is old! Loading new data..");
                if(null != root)
                    root.gameLoadRecoverData();
                m_model.saveRecoverData(error, sid);
            }
        }
        public void          rootLoadRecoverData(LGMError error, LGData data)
        {
            logMsg(("<color=green><b>rootLoadRecoverData</b></color> "+data.toPrettyString()));
            // Verification runs only if a local state was saved since the last table analysis and
            // recovery is still unconfirmed. A match sets m_recovered, which lets later saves
            // reach root. The data is loaded into the hook and the model whether or not it
            // matched.
            if(null != m_currentGameState)
            {
                if(! m_recovered)
                {
                    if( onVerifyData( m_currentGameState, data.node("data").node("RecoverData") ) )
                    {
                        m_recovered             = true;
                    }
                }
            }
            onLoadRecoverData(error, data.node("data"));
            m_model.loadRecoverData(error, data.node("data"), true);
        }
        public void          rootRandom(LGMError error, string data)
        {
            logMsg(("<color=green><b>rootRandom</b></color> "+data));
            onRandom(error, data);
            m_model.random(error, data);
        }
        public void         rootShuffle(LGMError error, string data)
        {
            logMsg(("<color=green><b>rootShuffle</b></color> "+data));
            onShuffle(error, data);
            m_model.shuffle(error, data);
        }
        /// <summary>
        /// The root's place is mapped to the model's place by id before the model is told. The same
        /// mapping is used for game time below.
        /// </summary>
        public void          rootTurnTimeIsUpForPlace(LGMPlace place)
        {
            onTurnTimeIsUpForPlace(place);
            var plc                 = m_model.placeById(place.m_id);
            m_model.turnTimeIsUpForPlace(plc);
        }
        public void          rootGameTimeIsUpForPlace(LGMPlace place)
        {
            onGameTimeIsUpForPlace(place);
            var plc                 = m_model.placeById(place.m_id);
            m_model.gameTimeIsUpForPlace(plc);
        }
        /// <summary>
        /// Reply to this client's oldest outstanding request. With errorGameVotingAlreadyActivated,
        /// the pair moves intact to m_votingsQueued and is resent after the running vote ends. With
        /// any other error, the pair is discarded. Each error path removes two items, which is one
        /// pair.
        /// </summary>
        public void          rootVotingRequestApproved(LGMError error)
        {
            logMsg(("<color=green><b>rootVotingRequestApproved</b></color>"));
            if(null != error)
            {
                if(LGMError.errorGameVotingAlreadyActivated == error.m_id)
                {
                    logMsg(("<color=red><b>rootVotingRequestApproved</b></color> with error - "+error.m_id+" errorGameVotingAlreadyActivated"));
                    var m1              = m_votingsSent.Dequeue();
                    m_votingsQueued.Enqueue(m1);
                    var m2              = m_votingsSent.Dequeue();
                    m_votingsQueued.Enqueue(m2);
                }
                else
                {
                    m_votingsSent.Dequeue();
                    m_votingsSent.Dequeue();
                }
                if(LGMError.errorGameVotingIncorrectSuggestion == error.m_id)
                {
                    logMsg(("<color=red><b>rootVotingRequestApproved</b></color> with error - "+error.m_id+" errorGameVotingIncorrectSuggestion"));
                }
                if(LGMError.errorGameVotingIncorrectSubject == error.m_id)
                {
                    logMsg(("<color=red><b>rootVotingRequestApproved</b></color> with error - "+error.m_id+" errorGameVotingIncorrectSubject"));
                }
                return;
            }
            // On approval the wait modal is shown and stays up until rootVotingClose or
            // rootVotingDrop hides it.
            LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
            m_subject                       = m_votingsSent.Dequeue() as string;
            // The place id is discarded; only the subject is needed to follow the open vote.
            m_votingsSent.Dequeue();
            if("miss" == m_subject)
                m_missTry                   = true;
            onVotingStarted(m_subject);
            m_model.votingStarted(m_subject);
        }
        /// <summary>
        /// Another player asked for a miss. The subject and wait modal are set even when m_misser
        /// keeps this client silent. On accept, the model hears of the acceptance for the
        /// requester's place; on decline, it is told the vote failed. The model is notified only
        /// when root exists.
        /// </summary>
        public void          rootVotingMiss(LGData data)
        {
            logMsg(("<color=green><b>rootVotingMiss</b></color> "+data.toPrettyString()));
            m_subject                       = "miss";
            LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
            if(m_misser)
                return;
            var userid              = data.attrInt("id");
            var pl                  = m_model.placeByUserId(userid);
            if(onVerifyMissRequest(data))
            {
                if(null != root)
                {
                    root.gameVotingAccept();
                    m_model.votingAccept(m_subject, pl);
                }
            }
            else
            {
                if(null != root)
                {
                    root.gameVotingDecline();
                    m_model.votingFailed(m_subject);
                }
            }
        }
        /// <summary>
        /// Same handling as rootVotingMiss under the subject "player_drop".
        /// </summary>
        public void          rootVotingPlayerDrop(LGData data)
        {
            logMsg(("<color=green><b>rootVotingPlayerDrop</b></color> "+data.toPrettyString()));
            m_subject                       = "player_drop";
            LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
            if(m_misser)
                return;
            var userid              = data.attrInt("id");
            var pl                  = m_model.placeByUserId(userid);
            if(onVerifyPlayerDropRequest(data))
            {
                if(null != root)
                {
                    root.gameVotingAccept();
                    m_model.votingAccept(m_subject, pl);
                }
            }
            else
            {
                if(null != root)
                {
                    root.gameVotingDecline();
                    m_model.votingFailed(m_subject);
                }
            }
        }
        /// <summary>
        /// The place is looked up by its own id, not by user id as in the miss and player-drop
        /// handlers.
        /// </summary>
        public void          rootVotingPlaceDrop(LGMPlace place)
        {
            logMsg(("<color=green><b>rootVotingPlaceDrop</b></color> place = "+place.m_id));
            m_subject                       = "place_drop";
            LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
            if(m_misser)
                return;
            var userid              = place.m_id;
            var pl                  = m_model.placeById(userid);
            if(onVerifyPlaceDropRequest(place.m_id))
            {
                if(null != root)
                {
                    root.gameVotingAccept();
                    m_model.votingAccept(m_subject, pl);
                }
            }
            else
            {
                if(null != root)
                {
                    root.gameVotingDecline();
                    m_model.votingFailed(m_subject);
                }
            }
        }
        /// <summary>
        /// Draw, surrender, finish and round-end requests only reply to root. The model is not told
        /// here and learns the outcome at rootVotingClose.
        /// </summary>
        public void          rootVotingDraw(LGData data)
        {
            logMsg(("<color=green><b>rootVotingDraw</b></color> "+data.toPrettyString()));
            m_subject                       = "draw";
            LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
            if(m_misser)
                return;
            if(onVerifyDrawRequest(data))
            {
                if(null != root)
                {
                    root.gameVotingAccept();
                }
            }
            else
            {
                if(null != root)
                {
                    root.gameVotingDecline();
                }
            }
        }
        public void          rootVotingSurrender(LGData data)
        {
            logMsg(("<color=green><b>rootVotingSurrender</b></color> "+data.toPrettyString()));
            m_subject                       = "surrender";
            LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
            if(m_misser)
                return;
            if(onVerifySurrenderRequest(data))
            {
                if(null != root)
                {
                    root.gameVotingAccept();
                }
            }
            else
            {
                if(null != root)
                {
                    root.gameVotingDecline();
                }
            }
        }
        /// <summary>
        /// An incoming finish request is tracked under "game_end", the same subject this client
        /// uses for its own game-end request.
        /// </summary>
        public void          rootVotingFinish(LGData data)
        {
            logMsg(("<color=green><b>rootVotingFinish</b></color> "+data.toPrettyString()));
            m_subject                       = "game_end";
            LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
            if(m_misser)
                return;
            if(onVerifyFinishRequest(data))
            {
                if(null != root)
                {
                    root.gameVotingAccept();
                }
            }
            else
            {
                if(null != root)
                {
                    root.gameVotingDecline();
                }
            }
        }
        public void          rootVotingRoundEnd(LGData data)
        {
            logMsg(("<color=green><b>rootVotingRoundEnd</b></color> "+data.toPrettyString()));
            m_subject                       = "round_end";
            LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
            if(m_misser)
                return;
            if(onVerifyRoundEndRequest(data))
            {
                if(null != root)
                {
                    root.gameVotingAccept();
                }
            }
            else
            {
                if(null != root)
                {
                    root.gameVotingDecline();
                }
            }
        }
        /// <summary>
        /// Round begin opens no modal and casts no reply. It only records the subject and calls the
        /// offer hook with no error.
        /// </summary>
        public void          rootVotingRoundBegin()
        {
            logMsg(("<color=green><b>rootVotingRoundBegin</b></color>"));
            m_subject                       = "round_begin";
            onRoundBeginOffer(null);
        }
        public void          rootVotingCustom(LGData data)
        {
            logMsg(("<color=green><b>rootVotingCustom</b></color> "+data.toPrettyString()));
        }
        /// <summary>
        /// Another place accepted the open vote. Errors are only logged and change no state.
        /// </summary>
        public void          rootVotingAccept(LGMError error, LGMPlace place)
        {
            logMsg(("<color=green><b>rootVotingAccept</b></color> place = "+place.m_id));
            if(null != error)
            {
                if(LGMError.errorGameVotingAlreadyVoted == error.m_id)
                {
                    logMsg(("<color=red><b>rootVotingAccept</b></color> with error - "+error.m_id+" errorGameVotingAlreadyVoted"));
                }
                if(LGMError.errorGameVotingNotInvolved == error.m_id)
                {
                    logMsg(("<color=red><b>rootVotingAccept</b></color> with error - "+error.m_id+" errorGameVotingNotInvolved"));
                }
                if(LGMError.errorGameVotingNotActivated == error.m_id)
                {
                    logMsg(("<color=red><b>rootVotingAccept</b></color> with error - "+error.m_id+" errorGameVotingNotActivated"));
                }
                if(LGMError.errorGameCantVote == error.m_id)
                {
                    logMsg(("<color=red><b>rootVotingAccept</b></color> with error - "+error.m_id+" errorGameCantVote"));
                }
                return;
            }
            onVotingAccept(m_subject, place);
            var pl                  = m_model.placeById(place.m_id);
            m_model.votingAccept(m_subject, pl);
        }
        /// <summary>
        /// A decline from any place reaches the model as a failed vote for the current subject. The
        /// onVotingFailed hook is called only at close.
        /// </summary>
        public void          rootVotingDecline(LGMError error, LGMPlace place)
        {
            logMsg(("<color=green><b>rootVotingDecline</b></color> place = "+place.m_id));
            if(null != error)
            {
                if(LGMError.errorGameVotingAlreadyVoted == error.m_id)
                {
                    logMsg(("<color=red><b>rootVotingDecline</b></color> with error - "+error.m_id+" errorGameVotingAlreadyVoted"));
                }
                if(LGMError.errorGameVotingNotInvolved == error.m_id)
                {
                    logMsg(("<color=red><b>rootVotingDecline</b></color> with error - "+error.m_id+" errorGameVotingNotInvolved"));
                }
                if(LGMError.errorGameVotingNotActivated == error.m_id)
                {
                    logMsg(("<color=red><b>rootVotingDecline</b></color> with error - "+error.m_id+" errorGameVotingNotActivated"));
                }
                if(LGMError.errorGameCantVote == error.m_id)
                {
                    logMsg(("<color=red><b>rootVotingDecline</b></color> with error - "+error.m_id+" errorGameCantVote"));
                }
                return;
            }
            m_model.votingFailed(m_subject);
        }
        /// <summary>
        /// A result of 1 means the vote passed; any other value is handled as a failure. The
        /// subject and miss flag are cleared before any queued request is resent.
        /// </summary>
        public void          rootVotingClose(int result)
        {
            logMsg(("<color=green><b>rootVotingClose</b></color> result = "+result));
            LGApplication.app().modalmanager().modalWaitHide(true);
            if(1 == result)
            {
                onVotingSuccessful(m_subject);
                m_model.votingSuccessful(m_subject);
                // Only a successful close of this client's own miss request turns into m_misser.
                if(m_missTry)
                    m_misser        = true;
            }
            else
            {
                onVotingFailed(m_subject);
                m_model.votingFailed(m_subject);
            }
            m_missTry               = false;
            m_subject               = string.Empty;
            if(m_votingsQueued.Count > 0)
                revote();
        }
        /// <summary>
        /// A dropped vote calls neither the success nor the failure path. It only hides the modal,
        /// clears state and resends at most one queued request.
        /// </summary>
        public void          rootVotingDrop(LGMError error)
        {
            logMsg(("<color=green><b>rootVotingDrop</b></color>"));
            LGApplication.app().modalmanager().modalWaitHide(true);
            m_missTry               = false;
            m_subject               = string.Empty;
            if(m_votingsQueued.Count > 0)
                revote();
        }
        /// <summary>
        /// Builds one "user" node per model place, with the id from the snapshot (0 if absent), the
        /// score and the win. With commission, the win is scaled by 1 − fee/100, using 11 when
        /// gameFee is not positive; a win of 200 with fee 5 gives about 190, truncated by the cast.
        /// Every call in this file passes false, so wins go out unscaled.
        /// </summary>
        protected LGData     makeResultsData(bool commission)
        {
            var results             = new LGData("result");
            foreach(var plc in m_model.m_places)
            {
                var user            = new LGData("user");
                int userid          = 0;
                if(! m_placesUids.TryGetValue(plc, out userid))
                    user.attrAddInt("id", 0);
                else
                    user.attrAddInt("id", userid);
                user.attrAddInt("score", plc.m_scoreGame);
                var w               = m_model.getWinForPlace(plc);
                w                   = (int)(w * (commission ? (1f - (float)(root.gameFee() > 0 ? root.gameFee() : 11f) * 0.01f) : 1f));
                user.attrAddInt("win", w);
                results.nodeAdd(user);
            }
            return results;
        }
        /// <summary>
        /// Resends the oldest queued request through its normal onSend* path, which records it
        /// again in m_votingsSent. A subject not listed below is consumed and dropped.
        /// </summary>
        private void            revote()
        {
            string subject              = m_votingsQueued.Dequeue() as string;
            // Draw, round end and game end queue no place (null).
            int place                   = (m_votingsQueued.Dequeue() as int?) ?? 0;
            if("miss" == subject)
                onSendMiss(place);
            else if("player_drop" == subject)
                onSendPlayerDrop(place);
            else if("place_drop" == subject)
                onSendPlaceDrop(place);
            else if("draw" == subject)
                onSendDraw();
            else if("surrender" == subject)
                onSendSurrender();
            else if("round_end" == subject)
                onSendRoundEnd();
            else if("game_end" == subject)
                onSendGameEnd();
        }
        // ILGGameDistributed1 ~>
        public void                                        gameSend(LGData data, LGMUser u)
        {
            // Every root forwarder in this block does nothing when root is null, and queries then
            // report false or 0.
            if(null == root)
                return;
            root.gameSend(data, u);
        }
        public void                                        gameSendAll(LGData data)
        {
            if(null == root)
                return;
            root.gameSendAll(data);
        }
        public bool                                        gameSetUpTurnTimerAndGameTimer(int turnTime, int gameTime, LGMPlace place)
        {
            if(null == root)
                return false;
            return root.gameSetUpTurnTimerAndGameTimer(turnTime, gameTime, place);
        }
        public bool                                        gameSetUpCurrentTurnTimerAndGameTimer(int turnTime, int gameTime, LGMPlace place)
        {
            if(null == root)
                return false;
            return root.gameSetUpCurrentTurnTimerAndGameTimer(turnTime, gameTime, place);
        }
        public bool                                        gameStartTimerForPlace(LGMPlace place)
        {
            if(null == root)
                return false;
            return root.gameStartTimerForPlace(place);
        }
        public void                                        gameStopTimerForPlace(LGMPlace place)
        {
            if(null == root)
                return;
            root.gameStopTimerForPlace(place);
        }
        public bool                                        gameIsTimerRunningForPlace(LGMPlace place)
        {
            if(null == root)
                return false;
            return root.gameIsTimerRunningForPlace(place);
        }
        public int                                         gameCurrentTurnTimeForPlace(LGMPlace place)
        {
            if(null == root)
                return 0;
            return root.gameCurrentTurnTimeForPlace(place);
        }
        public int                                         gameCurrentGameTimeForPlace(LGMPlace place)
        {
            if(null == root)
                return 0;
            return root.gameCurrentGameTimeForPlace(place);
        }
        /// <summary>
        /// The state is stored first so rootLoadRecoverData can verify it later. It is forwarded
        /// only for join type 1 and confirmed recovery. After forwarding, any open command-chain
        /// voting is closed.
        /// </summary>
        public void                                        gameSaveRecoverData(LGData data)
        {
            m_currentGameState          = data;
            if(1 != m_joinType)
                return;
            if(! m_recovered)
                return;
            if(null != root)
                root.gameSaveRecoverData(data);
            if(null != m_responsibles)
                m_responsibles.closeVoting();
        }
        public void                                        gameLoadRecoverData()
        {
            if(null != root)
                root.gameLoadRecoverData();
        }
        public void                                        gameRandom(int size, int max)
        {
            if(null != root)
                root.gameRandom(size, max);
        }
        public void                                        gameShuffle(int size)
        {
            if(null != root)
                root.gameShuffle(size);
        }
        public bool                                        gameIsMiss()
        {
            return m_misser;
        }
        public void                                        gameVotingMiss(LGData results)
        {
            if(null == root)
                return;
            root.gameVotingMiss(results);
        }
        public void                                        gameVotingPlayerDrop(LGData results)
        {
            if(null == root)
                return;
            root.gameVotingPlayerDrop(results);
        }
        public void                                        gameVotingPlaceDrop(LGMPlace place)
        {
            if(null == root)
                return;
            root.gameVotingPlaceDrop(place);
        }
        public void                                        gameVotingRoundEnd(LGData results)
        {
            if(null == root)
                return;
            root.gameVotingRoundEnd(results);
        }
        public void                                        gameVotingEnd(LGData results)
        {
            if(null == root)
                return;
            root.gameVotingEnd(results);
        }
        public void                                        gameVotingCustom(LGData data, string subject)
        {
            if(null == root)
                return;
            root.gameVotingCustom(data, subject);
        }
        public void                                        gameVotingDrop()
        {
            if(null == root)
                return;
            root.gameVotingDrop();
        }
        public void                                        gameSendMiss(int pid)
        {
            onSendMiss(pid);
        }
        public void                                        gameSendPlayerDrop(int pid)
        {
            onSendPlayerDrop(pid);
        }
        public void                                        gameSendPlaceDrop(int pid)
        {
            onSendPlaceDrop(pid);
        }
        public void                                        gameSendDraw()
        {
            onSendDraw();
        }
        public void                                        gameSendSurrender()
        {
            onSendSurrender();
        }
        public void                                        gameSendRoundEnd()
        {
            onSendRoundEnd();
        }
        /// <summary>
        /// Game end goes out directly when onIsResponsible allows it. Otherwise the chain gets a
        /// callback that does the same send, so game end is sent only when the chain reacts. With
        /// no chain, as before enter or after a clean leave, nothing is sent.
        /// </summary>
        public void                                        gameSendGameEnd()
        {
            if(onIsResponsible())
            {
                onSendGameEnd();
            }
            else
            {
                if(null != m_responsibles)
                {
                    Action<object> callback = (object o) => {onSendGameEnd(); return;};
                    LGCallback cb               = LGCallback.lgCallback(this, callback);
                    m_responsibles.reaction     = cb;
                    m_responsibles.subject      = "game_end";
                    m_responsibles.vote();
                }
            }
        }
        /// <summary>
        /// Draw and surrender from the base game go straight into the voting path, without the
        /// responsibility check that game end passes through.
        /// </summary>
        public override void                               gameDraw()
        {
            gameSendDraw();
        }
        public override void                               gameSurrender()
        {
            gameSendSurrender();
        }
    }
}
