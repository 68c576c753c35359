using System;

using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Nardi.Convention;
using SELSALIO.Models;

namespace SELSALIO.Game.Nardi
{
	/// <summary>
	/// The nardi game at a table. Distributed: the clients run the rules (LGMNardi) on the packets
	/// the server relays, draw dice from the server's random numbers and agree on the results.
	/// </summary>
	[Serializable]
	public class LGANardi : LGGameDistributedBase
	{
		public int m_state;

		// overrides
		protected sealed override bool onCreate()
		{
			// A fresh model is created every time the game is created.
			m_model = new LGMNardi();

			if (m_view == null)
			{
				window.destroyGameView();
			}

			m_view = window.LoadGameView();

			return true;
		}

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

		protected sealed override void onLeaveAsCreator(LGMError error)
		{
			// On error the convention window is shown again so the creator can retry.
			if (error != null)
			{
				m_conventionView.show();
				return;
			}
			m_conventionView.hide();
			m_conventionView.destroy();
			m_conventionView = null;
		}

		protected sealed override LGMGameConvention onConventionReceive(LGData data)
		{
			LGMNardiConvention convention = new LGMNardiConvention();
			convention.m_adapter = this;
			convention.loadConvention(data);

			return convention;
		}

		protected sealed override LGMGameContext onContextReceive(LGData data)
		{
			return new LGMGameContext();
		}

		protected sealed override void onAnalyseTableData(LGData data)
		{
			// Every seat starts with full turn and game time from the convention.
			foreach (LGMGamePlace place in m_model.m_places)
			{
				place.m_place.m_turnTime = m_convention.m_timeTurn;
				place.m_place.m_gameTime = m_convention.m_timeGame;
				place.m_place.m_currentTurnTime = m_convention.m_timeTurn;
				place.m_place.m_currentGameTime = m_convention.m_timeGame;
				gameSetUpTurnTimerAndGameTimer(m_convention.m_timeTurn, m_convention.m_timeGame, place.m_place);
				if (place.m_view != null)
					place.m_view.update();
			}

			base.onAnalyseTableData(data);
		}

		protected sealed override LGMGameContext onReceive(LGMError error, LGData data)
		{
			// A reconnecting client asks for the clocks; seated players answer while a game runs.
			if (data.name() == "TimerAsk")
			{
				if (data.attrInt("id") == m_myId || m_state < 2 || m_joinType != LGMTable.LGMTableJoinType.LGMTableJoinTypePlayer)
					return null;
				LGData timerData = LGData.lgData("TimerSet");
				foreach (LGMGamePlace place in m_model.m_places)
				{
					LGData node = LGData.lgData("timer");
					node.attrAddInt("place", place.m_id);
					node.attrAddInt("gt", gameCurrentGameTimeForPlace(place.m_place));
					// A stopped seat reports the full turn time, a running one what remains.
					node.attrAddInt("tt", place.m_place.m_running ? Math.Max(gameCurrentTurnTimeForPlace(place.m_place), 0) : m_convention.m_timeTurn);
					node.attrAddInt("state", place.m_place.m_running ? 1 : 0);
					timerData.nodeAdd(node);
				}
				gameSendAll(timerData);
			}
			else if (data.name() == "TimerSet")
			{
				if (m_state != 2)
					return null;
				for (int i = 0; i < data.nodeCount(); i++)
				{
					LGData node = data.node(i);
					LGMGamePlace place = m_model.placeById(node.attrInt("place"));
					if (place == null)
						continue;
					if (node.attrInt("state") > 0)
						gameStartTimerForPlace(place.m_place);
					else
						gameStopTimerForPlace(place.m_place);
					gameSetUpCurrentTurnTimerAndGameTimer(node.attrInt("tt"), node.attrInt("gt"), place.m_place);
					if (place.m_view != null)
						place.m_view.update();
				}
			}
			return null;
		}

		protected sealed override void onLoadRecoverData(LGMError error, LGData data)
		{
			LGData node = data.node("RecoverData");

			if (node == null)
			{
				return;
			}

			m_state = node.attrInt("state");

			// Restores this seat's miss flag.
			for (int i = 0; i < node.nodeCount(); i++)
			{
				if (node.node(i).name() == "player" && node.node(i).attrInt("place") == m_myPlace && m_myPlace != 0)
				{
					m_misser = node.node(i).attrInt("misser") != 0;
				}
			}

			// After recovery the client asks the others for the clocks; their TimerSet syncs them.
			LGData timerData = LGData.lgData("TimerAsk");
			timerData.attrAddInt("id", m_myId);
			gameSendAll(timerData);
		}

		/// <summary>
		/// The saved state matches when the count of moves, the state, the game's number and the
		/// seat to move agree.
		/// </summary>
		protected override bool onVerifyData(LGData newdata, LGData olddata)
		{
			return newdata.attrInt("ctr") == olddata.attrInt("ctr")
				&& newdata.attrInt("state") == olddata.attrInt("state")
				&& newdata.attrInt("partiya") == olddata.attrInt("partiya")
				&& newdata.attrInt("current") == olddata.attrInt("current");
		}

		/// <summary>
		/// A finish request is accepted once the game is over and every claimed win matches the
		/// model's.
		/// </summary>
		protected override bool onVerifyFinishRequest(LGData data)
		{
			if (m_responsibles != null)
			{
				m_responsibles.closeVoting();
			}

			if (m_state != 5)
			{
				logMsg("Game is not yet over");
				return false;
			}
			for (int i = 0; i < data.nodeCount(); i++)
			{
				LGData node = data.node(i);
				int win = m_model.getWinForPlace(m_model.placeByUserId(node.attrInt("id")));
				if (node.attrInt("win") != win)
				{
					m_model.printPlacesAndUserIds();
					logMsg("User " + node.attrInt("id") + " wants " + node.attrInt("win") + " instead of " + win);
					return false;
				}
			}
			return true;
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

		protected override bool onVerifyMissRequest(LGData data)
		{
			return data.attrInt("win") == m_model.getWinForPlace(m_model.placeByUserId(data.attrInt("id")));
		}

		protected override bool onVerifyPlaceDropRequest(int data)
		{
			return true;
		}

		/// <summary>
		/// The seat to move acts as responsible for this client.
		/// </summary>
		protected override bool onIsResponsible()
		{
			return m_myPlace == (m_model as LGMNardi).current();
		}
	}
}
