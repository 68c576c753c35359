/*
 * Adapts the distributed game base to Durak: it builds the Durak model and game view, turns the
 * table convention into Durak options applied with per-place timers, and decides who shuffles when
 * a game begins. After recovery, timers are resynchronised through a TimerAsk broadcast that
 * players answer with a TimerSet snapshot of every place. The verify hooks decide whether peer
 * requests are accepted. They compare shared game data by structure, and compare claimed results
 * against the wins the local model computes.
 */
using System;

using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Durak.Convention;
using SELSALIO.Models;
using SELSALIO.Modules;

namespace SELSALIO.Game.Durak
{
	[Serializable]
	public class LGADurak : LGGameDistributedBase
	{
		/// <summary>
		/// Game phase number loaded from recovery data. Several hooks branch on it: TimerSet is
		/// handled only at 2, onGameBegin skips shuffling at 2, TimerAsk is ignored below 2, and
		/// finish requests need 5.
		/// </summary>
		public int m_state;

		// overrides
		protected sealed override bool onCreate()
		{
			m_model = new LGMDurak();

			if (m_view == null)
			{
				window.destroyGameView();
			}

			m_view = window.LoadGameView();

			return true;
		}

		/// <summary>
		/// Base teardown runs first, then the model, convention view and game view are released;
		/// the view's GameObject is destroyed before the view's own destroy call.
		/// </summary>
		protected sealed override void onDestroy()
		{
			base.onDestroy();

			if (m_model != null)
			{
				m_model.destroy();
				m_model = null;
			}

			if (m_conventionView != null)
			{
				m_conventionView.hide();
				m_conventionView.destroy();
				m_conventionView = null;
			}

			if (m_view != null)
			{
				GameObject.Destroy(m_viewGO);
				m_view.destroy();
				m_view = null;
			}
		}

		protected sealed override void onEnterAsCreator(LGMError error, LGMTable table, LGData data)
		{
			m_conventionView = window.LoadGameConvention();
			m_conventionView.m_adapter = this;
			m_conventionView.create();
		}

		/// <summary>
		/// After a failed leave the convention view is shown again; after a successful one it is
		/// hidden, destroyed and cleared.
		/// </summary>
		protected sealed override void onLeaveAsCreator(LGMError error)
		{
			if (error != null)
			{
				m_conventionView.show();
			}
			else
			{
				m_conventionView.hide();
				m_conventionView.destroy();
				m_conventionView = null;
			}
		}

		/// <summary>
		/// Creates a fresh Durak convention linked back to this adapter and fills it from the
		/// received data.
		/// </summary>
		protected sealed override LGMGameConvention onConventionReceive(LGData data)
		{
			LGMDurakConvention contract = new LGMDurakConvention();
			contract.m_adapter = this;
			contract.loadConvention(data);

			return contract;
		}

		/// <summary>
		/// The received data is not read; every call returns a new empty context.
		/// </summary>
		protected sealed override LGMGameContext onContextReceive(LGData data)
		{
			LGMGameContext context = new LGMGameContext();

			return context;
		}

		/// <summary>
		/// Once the base has processed the table data, every place gets the convention's turn and
		/// game time as both limit and current value. Its timers are then set up and its view, if
		/// any, is refreshed.
		/// </summary>
		protected sealed override void onAnalyseTableData(LGData data)
		{
			(m_model as LGMDurak).gameTypeSet((m_convention as LGMDurakConvention).m_gameType);
			(m_model as LGMDurak).teamsSet((m_convention as LGMDurakConvention).m_team);
			(m_model as LGMDurak).prioritySet((m_convention as LGMDurakConvention).m_priority);
			(m_model as LGMDurak).addnearonlySet((m_convention as LGMDurakConvention).m_addnearonly);
			(m_model as LGMDurak).quickSet((m_convention as LGMDurakConvention).m_quick);
			// The model gets the options above before the base loads a saved game into it.
			base.onAnalyseTableData(data);

			foreach (LGMGamePlace place in m_model.m_places)
			{
				place.m_place.m_turnTime = m_convention.m_timeTurn;
				place.m_place.m_gameTime = m_convention.m_timeGame;
				place.m_place.m_currentTurnTime = m_convention.m_timeTurn;
				place.m_place.m_currentGameTime = m_convention.m_timeGame;
				gameSetUpTurnTimerAndGameTimer(m_convention.m_timeTurn, m_convention.m_timeGame, place.m_place);
				if (place.m_view !=null)
					place.m_view.update();
			}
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

		/// <summary>
		/// Errors and a game already in state 2 skip shuffling. Place 1 shuffles directly. Any
		/// other place can only shuffle through a vote named shuffle whose reaction calls
		/// doShuffle, and does nothing without a responsibles object.
		/// </summary>
		protected sealed override void onGameBegin(LGMError error, LGData data)
		{
			if (error != null)
			{
				return;
			}
			if (m_state==2)
			{
				return;
			}

			if(m_myPlace == 1)
			{
				doShuffle();
			}
			else
			{
				if(m_responsibles == null)
				{
					return;
				}

				Action<object> action = (object o) => {
					doShuffle();
				};

				LGCallback callback = LGCallback.lgCallback(this, action);
				m_responsibles.reaction = callback;
				m_responsibles.subject = "shuffle";
				m_responsibles.vote();
			}
		}

		/// <summary>
		/// Maps the convention's deck setting to the shuffle argument: 1 passes 36, 2 passes 24, 3
		/// passes 52, and any other value falls back to 36.
		/// </summary>
		public void doShuffle()
		{
			if ((m_convention as LGMDurakConvention).m_deck == 1)
			{
				gameShuffle(36);
			}
			else if ((m_convention as LGMDurakConvention).m_deck == 2)
			{
				gameShuffle(24);
			}
			else if ((m_convention as LGMDurakConvention).m_deck == 3)
			{
				gameShuffle(52);
			}
			else
			{
				gameShuffle(36);
			}
		}

		protected sealed override void onGameEnd(LGMError error, LGData data)
		{

		}

		/// <summary>
		/// Handles the two timer sync messages and always returns null.
		/// </summary>
		protected sealed override LGMGameContext onReceive(LGMError error, LGData data)
		{
			if (data.name() == "TimerAsk")
			{
				// another person asked
				if (data.attrInt("id") == m_myId || m_state<2)
					return null;
                
				// Only seated players answer. The reply holds one timer node per place with its
				// id, current game time, turn time and running flag (1 or 0).
				if (m_joinType==LGMTable.LGMTableJoinType.LGMTableJoinTypePlayer) // send informations
				{
					LGData timerData = LGData.lgData("TimerSet");
					foreach (LGMGamePlace place in m_model.m_places)
					{
                        
						LGData node = LGData.lgData("timer");
						node.attrAddInt("place", place.m_id);
						node.attrAddInt("gt", gameCurrentGameTimeForPlace(m_model.placeById(place.m_id).m_place));
						// An idle place reports the full turn time from the convention; a running
						// one reports its remaining turn time floored at zero, so -3 becomes 0.
						if (!place.m_place.m_running)
						{
							node.attrAddInt("tt", m_convention.m_timeTurn);
						}else{
							node.attrAddInt("tt", gameCurrentTurnTimeForPlace(m_model.placeById(place.m_id).m_place)>0 ? gameCurrentTurnTimeForPlace(m_model.placeById(place.m_id).m_place) : 0);
						}

						node.attrAddInt("state", place.m_place.m_running ? 1:0);
						timerData.nodeAdd(node);

					}
					gameSendAll(timerData);
				}
			}
			else if (data.name() == "TimerSet")
			{
				if (m_state!=2) // something wrong, perhaps comes after game end
					return null;
				// Each node updates one place. Places with a nonzero game score become bots and
				// skip the time sync below; the others take their state and light from the running
				// flag and from whether they are next to move.
				for (int i=0;i<data.nodeCount();i++)
				{
					LGData node = data.node(i);
					LGMGamePlace place = m_model.placeById(node.attrInt("place"));
					if (place.m_scoreGame!=0)  // set BOT state and stop the stuff
					{
						place.m_state = place.isOccupy() ? LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateOccupyBot : LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateEmptyBot;
						gameStopTimerForPlace(m_model.placeById(place.m_id).m_place);
					}
					else
					{
						// for active stuff
						if (node.attrInt("state") > 0)
						{
							place.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive;
							if ((m_model as LGMDurak).next() == place.m_id)
							{
								place.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightYellow;
							}
							else
							{
								place.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen;
							}
							gameStartTimerForPlace(m_model.placeById(place.m_id).m_place);
						}
						else  // for staying
						{
							// An idle place that is next shines red when takes() is 1 and yellow
							// otherwise. Idle places that are not next turn green and keep their
							// previous state.
							if ((m_model as LGMDurak).next() == place.m_id)
							{
								place.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateShine;
								if((m_model as LGMDurak).takes() == 1)
								{
									place.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightRed;
								}
								else
								{
									place.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightYellow;
								}
							}
							else
							{
								place.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen;
							}
							gameStopTimerForPlace(m_model.placeById(place.m_id).m_place);
						}

						// time sync up
						gameSetUpCurrentTurnTimerAndGameTimer(node.attrInt("tt"), node.attrInt("gt"), m_model.placeById(place.m_id).m_place);
						if (place.m_view != null)
							place.m_view.update();
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Restores the phase and this player's misser flag from RecoverData, then broadcasts
		/// TimerAsk so seated players reply with TimerSet. Without a RecoverData node nothing is
		/// restored or asked.
		/// </summary>
		protected sealed override void onLoadRecoverData(LGMError error, LGData data)
		{
			LGData node = data.node("RecoverData");

			if(node == null)
			{
				return;
			}

			m_state = node.attrInt("state");

			if (m_state > 1)
			{
				for(int i=0; i<node.nodeCount(); i++)
				{
					if(node.node(i).name() != "player")
					{
						continue;
					}

					// Player nodes with place 0 are skipped; only the node for this client's place
					// sets m_misser, from a nonzero misser attribute.
					int place = node.node(i).attrInt("place");
					if(place == 0)
					{
						continue;
					}

					if(place == m_myPlace)
					{
						m_misser = node.node(i).attrInt("misser") != 0;
					}
				}
			}
            
			LGData timerData = LGData.lgData("TimerAsk");
			timerData.attrAddInt("id", m_myId);
			gameSendAll(timerData);
		}

		/// <summary>
		/// Treats the two snapshots as matching when the counters ctr, phase, passes, passedPlayers
		/// and takes are equal and the deck, winners, table, avail and each per-user section hold
		/// the same number of attributes. Attribute values inside those sections are not compared.
		/// Once a check fails, the &amp;&amp; chain skips the remaining comparisons.
		/// </summary>
		protected override bool onVerifyData(LGData newdata, LGData olddata)
		{
			bool v = false;

			v = newdata.attrInt("ctr") == olddata.attrInt("ctr");
			v = v && newdata.attrInt("phase") == olddata.attrInt("phase");
			v = v && newdata.attrInt("passes") == olddata.attrInt("passes");
			v = v && newdata.attrInt("passedPlayers") == olddata.attrInt("passedPlayers");
			v = v && newdata.attrInt("takes") == olddata.attrInt("takes");

			v = v && newdata.node("deck").attrCount() == olddata.node("deck").attrCount();
			v = v && newdata.node("winners").attrCount() == olddata.node("winners").attrCount();

			v = v && newdata.node("gameInfo").node("table").attrCount() == olddata.node("gameInfo").node("table").attrCount();
			v = v && newdata.node("gameInfo").node("avail").attrCount() == olddata.node("gameInfo").node("avail").attrCount();

			for (int i=0; i<m_model.placeCount(); i++)
			{
				// A user section present in only one snapshot is not compared and cannot fail the
				// check.
				if (newdata.node("gameInfo").isNode("user" + i) && olddata.node("gameInfo").isNode("user" + i))
				{
					v = v && newdata.node("gameInfo").node("user" + i).attrCount() == olddata.node("gameInfo").node("user" + i).attrCount();
				}
			}

			logMsg("onVerifyData" + v + " " + newdata.toString() + " - " + olddata.toString());

			return v;
		}

		/// <summary>
		/// Any open vote is closed before the request is judged, whatever the outcome.
		/// </summary>
		protected override bool onVerifyFinishRequest(LGData data)
		{
			if (m_responsibles != null)
			{
				m_responsibles.closeVoting();
			}

			if (m_state==5) //State==over
			{
				// Accepts only if every node's claimed win equals the win the local model computes
				// for that user's place; the first mismatch is logged and rejects the whole
				// request.
				for (int i=0;i<data.nodeCount();i++)
				{
					LGData node = data.node(i);
					if (node.attrInt("win") != (m_model as LGMDurak).getWinForPlace(m_model.placeByUserId(node.attrInt("id"))))
					{
						m_model.printPlacesAndUserIds();
						logMsg("User " + node.attrInt("id") + " wants " + node.attrInt("win") + " instead of " + (m_model as LGMDurak).getWinForPlace(m_model.placeByUserId(node.attrInt("id"))));
						return false;
					}
				}
				return true;
			}
			else //State==playing
			{
				logMsg("Game is not yet over");
				return false;
			}
		}

		protected override bool onVerifyDrawRequest(LGData data)
		{
			return true;
		}

		protected override bool onVerifySurrenderRequest(LGData data)
		{
			return true;
		}

		protected override bool onVerifyPlayerDropRequest(LGData data)
		{
			return true;
		}

		/// <summary>
		/// Same win check as the finish request, for a single user, but without any phase
		/// condition.
		/// </summary>
		protected override bool onVerifyMissRequest(LGData data)
		{
			if (data.attrInt("win") != (m_model as LGMDurak).getWinForPlace(m_model.placeByUserId(data.attrInt("id"))))
			{
				logMsg("EPIC VOTING FAIL !!!!! The guy " + m_model.placeByUserId(data.attrInt("id")).m_id + " wants " + data.attrInt("win") + " instead of " + (m_model as LGMDurak).getWinForPlace(m_model.placeByUserId(data.attrInt("id"))));
				return false;
			}

			return true;
		}

		protected override bool onVerifyPlaceDropRequest(int data)
		{
			return true;
		}

		/// <summary>
		/// The subject is ignored; intermediate results are shown only when a miss was attempted.
		/// </summary>
		protected override void onVotingSuccessful(string subject)
		{
			// just display results (intermediate)
			if (m_missTry==true)
			{
				onIntermediate();
			}
		}

		/// <summary>
		/// This client is responsible while its place is the model's current place.
		/// </summary>
		protected override bool onIsResponsible()
		{
			return m_myPlace == (m_model as LGMDurak).current();
		}

		// LGD methods
		private void onIntermediate()
		{
			// Each result node adds its user id and win; the other result fields are filled with
			// zeros and empty strings before the set goes to the view.
			LGData data = makeResultsData(true);
			LGMGameResult results = new LGMGameResult();
			for (int i=0;i<data.nodeCount();i++)
			{
				LGData node = data.node(i);
				LGMUser user = LGMUser.lgUser(node.attrInt("id"));
				int win = node.attrInt("win");

				results.add(user, win, 0, 0, string.Empty, string.Empty);
			}
			Debug.LogWarning(results.count());
			m_view.gameEndIntermediate(results);
		}
	}
}
