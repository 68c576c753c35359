/*
 * Adapts the Bura game to a distributed table. It builds the Bura model and game view, applies the
 * received convention's game type, maximum score and time limits to every place, and releases
 * everything on destroy. At game or round start the client at place 1 shuffles directly, while
 * other clients route the shuffle through a vote on m_responsibles. Timers are resynced by
 * messages: a recovering client sends TimerAsk, a joined player answers with one TimerSet covering
 * all places, and receivers restart or stop each place's timer. Finish and surrender requests pass
 * only in state 5, when every claimed win matches the model.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Common.Events;
using System;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Bura.Convention;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Bura
{
	public class LGABura : LGGameDistributedBase
	{
		public LGABura()
			: base()
		{
		}

		/// <summary>
		/// The values read here are 2, which blocks a new shuffle and is the only state that
		/// applies TimerSet; 2 or above, which lets TimerAsk be answered; 4, which allows round
		/// end; and 5, which allows finish. This file assigns it only from recover data.
		/// </summary>
		public int m_state;

		protected sealed override bool onCreate()
		{
			m_model = new LGMBura();
			if (m_view == null)
				window.destroyGameView();
			// A freshly loaded view always replaces m_view, and creation never reports failure.
			m_view = window.LoadGameView();
			return (true);
		}

		protected sealed override void onDestroy()
		{
			// The base cleanup runs first. Each owned object is then released and nulled, so a
			// second destroy skips it.
			base.onDestroy();
			if (m_model != null) {
				m_model.destroy();
				m_model = null;
			}
			if (m_conventionView != null) {
				m_conventionView.hide();
				m_conventionView.destroy();
				m_conventionView = null;
			}
			if (m_view != null) {
				m_view.destroy();
				m_view = null;
			}
		}

		protected sealed override void onEnterAsCreator(LGMError error, LGMTable table, LGData data)
		{
			if (Debug.isDebugBuild)
				Debug.Log("onEnterAsCreator");
			m_conventionView = window.LoadGameConvention();
			// The adapter is set before create() so the view can call back into this game during
			// creation.
			m_conventionView.m_adapter = this;
			m_conventionView.create();
		}

		protected sealed override void onLeaveAsCreator(LGMError error)
		{
			// After a failed leave the convention view is shown again and kept. Only a successful
			// leave hides, destroys and clears it.
			if (error != null) {
				m_conventionView.show();
				return;
			}
			m_conventionView.hide();
			m_conventionView.destroy();
			m_conventionView = null;
		}

		protected sealed override LGMGameConvention onConventionReceive(LGData data)
		{
			LGMBuraConvention convention = new LGMBuraConvention();
			// The adapter is assigned before loadConvention so the convention can reach this game
			// while parsing.
			convention.m_adapter = this;
			convention.loadConvention(data);
			return(convention);
		}

		protected sealed override LGMGameContext onContextReceive(LGData data)
		{
			// The incoming data is ignored, and a new empty context is returned each time.
			LGMGameContext context = new LGMGameContext();
			return(context);
		}

		/// <summary>
		/// Requires m_model to be an LGMBura and m_convention an LGMBuraConvention. Otherwise the
		/// as-cast yields null and the member call throws.
		/// </summary>
		protected sealed override void onAnalyseTableData(LGData data)
		{
			(m_model as LGMBura).gameTypeSet((m_convention as LGMBuraConvention).m_gameType);
            (m_model as LGMBura).maxScoreSet((m_convention as LGMBuraConvention).m_maxScore);

            // Both the limits and the current remaining times are reset to full. For example,
            // timeTurn 30 and timeGame 600 leave every place at 30 and 600 before its timers are
            // set up and its view is refreshed.
            foreach (LGMGamePlace place in m_model.m_places) {
				place.m_place.m_turnTime = m_convention.m_timeTurn;
				place.m_place.m_gameTime = m_convention.m_timeGame;

				place.m_place.m_currentTurnTime = m_convention.m_timeTurn;
				place.m_place.m_currentGameTime = m_convention.m_timeGame;

				gameSetUpTurnTimerAndGameTimer(m_convention.m_timeTurn, m_convention.m_timeGame, place.m_place);

				if (place.m_view != null)
					place.m_view.update();
			}

			// The base handler runs last, after every place already carries the convention's
			// times.
			base.onAnalyseTableData(data);
		}

		protected sealed override void onEnterAsWaiter(LGMError error, LGMTable table, LGData data)
		{
		}

		protected sealed override void onLeaveAsWaiter(LGMError error)
		{

		}

		protected sealed override void onEnterAsPlayer(LGMError error, LGMTable table, LGData data)
		{
			
		}

		protected sealed override void onLeaveAsPlayer(LGMError error)
		{
			
		}

		protected sealed override void onEnterAsWatcher(LGMError error, LGMTable table, LGData data)
		{
			
		}

		protected sealed override void onLeaveAsWatcher(LGMError error)
		{
			
		}

		protected sealed override void onWaiterEnter(LGMError error, LGMUser user)
		{

		}

		protected sealed override void onWaiterLeave(LGMError error, LGMUser user)
		{

		}

		protected sealed override void onPlayerEnter(LGMError error, LGMUser user, LGMPlace place)
		{

		}

		protected sealed override void onPlayerLeave(LGMError error, LGMUser user, LGMPlace place)
		{

		}

		protected sealed override void onWatcherEnter(LGMError error, LGMUser user)
		{

		}

		protected sealed override void onWatcherLeave(LGMError error, LGMUser user)
		{

		}

		protected sealed override void onGameBeginOffer(LGMError error)
		{

		}

		protected sealed override void onGameBeginVote(LGMError error, LGMPlace place, bool vote)
		{

		}

		protected sealed override void onGameBegin(LGMError error, LGData data)
		{
            if (error != null)
				return;
			// State 2 means play is already under way, so a repeated begin does not reshuffle.
			if (m_state == 2)
				return;
			// If m_responsibles is null on a client not at place 1, no shuffle is started.
			if (m_myPlace == 1)
				doShuffle();
			else if (m_responsibles != null) {
				Action<object> action = delegate(object o) {
					doShuffle();
				};
				LGCallback reaction = LGCallback.lgCallback(this, action);
				m_responsibles.reaction = reaction;
				m_responsibles.subject = "shuffle";
				m_responsibles.vote();
			}
		}
        
		public void doShuffle()
		{
			gameShuffle(36);
		}

		protected sealed override void onGameEnd(LGMError error, LGData data)
		{

		}
        
		protected sealed override LGMGameContext onReceive(LGMError error, LGData data)
		{
			// A received ShuffleDeck ends the pending shuffle vote. Every branch returns null.
			if (data.name() == "ShuffleDeck") {
				if (m_responsibles != null)
					m_responsibles.closeVoting();
			} else if (data.name() == "Combo") {
			} else if (data.name() == "TimerAsk") {
				// The sender skips its own TimerAsk, and nothing is answered before state 2.
				if (data.attrInt("id") == m_myId)
					return(null);
				if (m_state < 2)
					return(null);
				// Only a client that joined as a player answers a TimerAsk, and it sends one
				// TimerSet that covers every place.
				if (m_joinType == LGMTable.LGMTableJoinType.LGMTableJoinTypePlayer) {
					LGData d = LGData.lgData("TimerSet");
					foreach (LGMGamePlace place in m_model.m_places) {
						LGData t = LGData.lgData("timer");
						t.attrAddInt("place", place.m_id);
						t.attrAddInt("gt", gameCurrentGameTimeForPlace(m_model.placeById(place.m_id).m_place));
						// A stopped place reports its full turn time. A running place reports what
						// remains, clamped at zero, so -3 is sent as 0.
						if (place.m_place.m_running == false)
							t.attrAddInt("tt", m_convention.m_timeTurn);
						else
							t.attrAddInt("tt", gameCurrentTurnTimeForPlace(m_model.placeById(place.m_id).m_place) > 0 ? gameCurrentTurnTimeForPlace(m_model.placeById(place.m_id).m_place) : 0);
						t.attrAddInt("state", place.m_place.m_running ? 1 : 0);
						d.nodeAdd(t);
					}
					gameSendAll(d);
				}
			} else if (data.name() == "TimerSet") {
				// TimerSet is applied only in state 2. Entries for unknown place ids are skipped.
				if (m_state != 2)
					return(null);
				for (int i = 0; i < data.nodeCount(); i++) {
					LGData d = data.node(i);
					LGMGamePlace place = m_model.placeById(d.attrInt("place"));
					if (place == null)
						continue;
					// A nonzero state marks the place active and green and starts its timer. Zero
					// marks it white and stops the timer.
					if (d.attrInt("state") > 0) {
						place.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive;
						place.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen;
						gameStartTimerForPlace(m_model.placeById(place.m_id).m_place);
					} else {
						place.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateLight;
						place.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightWhite;
						gameStopTimerForPlace(m_model.placeById(place.m_id).m_place);
					}
					// The current turn and game times are then overwritten with the sender's tt
					// and gt values.
					gameSetUpCurrentTurnTimerAndGameTimer(d.attrInt("tt"), d.attrInt("gt"), m_model.placeById(place.m_id).m_place);
					if (place.m_view != null)
						place.m_view.update();
				}
			}

			return(null);
		}

		protected sealed override void onLoadRecoverData(LGMError error, LGData data)
		{
			LGData d = data.node("RecoverData");
			// Without a RecoverData node the method returns before sending TimerAsk, so no timer
			// resync is requested.
			if (d == null)
				return;
			UnityEngine.Debug.Log("RECOVERING AND ClearScene...");

			m_state = d.attrInt("state");
			if (m_state > 1) {
				
				for (int i = 0; i < d.nodeCount(); i++) {
					if (d.node(i).name() == "player") {
						int place = d.node(i).attrInt("place");
						// Place 0 is skipped. Only the entry for this client's own place sets
						// m_misser, and any nonzero value means true.
						if (place == 0)
							continue;
						if (place == m_myPlace) {
							m_misser = d.node(i).attrInt("misser")== 0? false : true;
						}
					}
				}
			}

			LGData timer = LGData.lgData("TimerAsk");
			// The own id is attached so that this client ignores its own request when it arrives
			// back.
			timer.attrAddInt("id", m_myId);
			gameSendAll(timer);
		}

		protected override bool onVerifyData(LGData newdata, LGData olddata)
		{
			return (true);
		}
		
		protected override bool onVerifyFinishRequest(LGData data)
		{
			// The pending vote is closed whether or not the request is accepted.
			if (m_responsibles != null)
				m_responsibles.closeVoting();
			if (m_state == 5) {
				for (int i = 0; i < data.nodeCount(); i++) {
					LGData n = data.node(i);

					Debug.Log("<b>"+n.attrInt("win")+" | "+(m_model as LGMBura).getWinForPlace(m_model.placeByUserId(n.attrInt("id"))));

					// Each node's claimed win is compared with the model's value for the place of
					// that user id. The first mismatch is logged and rejects the request.
					if (n.attrInt("win") != (m_model as LGMBura).getWinForPlace(m_model.placeByUserId(n.attrInt("id")))) {
						m_model.printPlacesAndUserIds();
						logMsg("User " + n.attrInt("id") + " wants " + n.attrInt("win") + " instead of " + (m_model as LGMBura).getWinForPlace(m_model.placeByUserId(n.attrInt("id"))));
						return (false);
					}
				}
				return (true);
			}
			logMsg("Game is not yet over");
			return (false);
		}

		protected override bool onVerifyDrawRequest(LGData data)
		{
			return (true);
		}

        protected override bool onVerifySurrenderRequest(LGData data)
        {
			logMsg("onVerifySurrenderRequest");
			// The surrender attribute is read as a place id. The model is adjusted before and
			// after the finish check, so that check sees the surrender applied.
			LGMGamePlace place = m_model.placeById(data.attrInt("surrender"));
			(m_model as LGMBura).onSendSurrenderBefore(place);
			bool ret = onVerifyFinishRequest(data);
			(m_model as LGMBura).onSendSurrenderAfter(place);
			return ret;
        }

        protected override bool onVerifyPlayerDropRequest(LGData data)
		{
			return (true);
		}

		protected override bool onVerifyMissRequest(LGData data)
		{
			// Miss requests are always rejected.
			return (false);
		}

		protected override bool onVerifyPlaceDropRequest(int data)
		{
			return (true);
		}

		protected override bool onVerifyRoundEndRequest(LGData data)
		{
			if (m_responsibles != null)
				m_responsibles.closeVoting();
			// Round end is accepted only in state 4, after any open vote is closed.
			if (m_state == 4)
				return (true);
			logMsg("Game is not yet over");
			return (false);
		}
		
		protected override void onVotingSuccessful(string subject)
		{
			// Only round_begin is handled. It follows the same shuffle path as game begin, then
			// begins the model round, except when the state is 2.
			if (subject == "round_begin") {
				if (m_state == 2)
					return;
				if (m_myPlace == 1)
					doShuffle();
				else if (m_responsibles != null) {
					Action<object> action = delegate(object o) {
						doShuffle();
					};
					LGCallback reaction = LGCallback.lgCallback(this, action);
					m_responsibles.reaction = reaction;
					m_responsibles.subject = "shuffle";
					m_responsibles.vote();
				}
				m_model.roundBegin(true);
			}
		}

		protected override bool onIsResponsible()
		{
			// This client is responsible when its place equals the model's current place.
			return (m_myPlace == (m_model as LGMBura).current());
		}
	}
}
