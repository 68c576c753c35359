using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Place
{
	/// <summary>
	/// Model of one table seat: the server seat m_place (with its clocks), the user on it, its
	/// scores, and the state and light its view shows. Game changes reach it from its game model,
	/// which passes them on to the seat view; a game's own seat adds its rules in the on* hooks.
	/// </summary>
	public class LGMGamePlace : LGMGameObject
	{
		/// <summary>
		/// How the seat is shown. Games name some states by other words; those are the same values.
		/// </summary>
		public enum LGMGamePlaceState
		{
			LGMGamePlaceStateNone,
			LGMGamePlaceStateEmpty,
			LGMGamePlaceStateEmptyJoin,
			LGMGamePlaceStateOccupy,
			LGMGamePlaceStateOccupyVote,
			LGMGamePlaceStateMiss,
			LGMGamePlaceStateMissEmpty,
			LGMGamePlaceStateLight,
			LGMGamePlaceStateShine,
			LGMGamePlaceStateActive,
			LGMGamePlaceStateOccupyBot,
			LGMGamePlaceStateEmptyBot,

			None = LGMGamePlaceStateNone,
			UNAVAILABLE = LGMGamePlaceStateNone,
			CanEnter = LGMGamePlaceStateEmpty,
			EMPTY = LGMGamePlaceStateEmpty,
			Occupy = LGMGamePlaceStateOccupy,
			OCCUPIED = LGMGamePlaceStateOccupy,
		}

		/// <summary>
		/// Colour of the seat's glow in the Light, Shine and Active states.
		/// </summary>
		public enum LGMGamePlaceLight
		{
			LGMGamePlaceLightNone,
			LGMGamePlaceLightGreen,
			LGMGamePlaceLightRed,
			LGMGamePlaceLightYellow,
			LGMGamePlaceLightBlue,
			LGMGamePlaceLightWhite,
		}

		public int m_id;
		public LGMPlace m_place;
		public LGMGameUser m_user;
		public LGMGame m_game;

		public int m_scoreGame;
		public int m_scoreRound;

		public LGMGamePlaceState m_state;
		public LGMGamePlaceLight m_light;

		private ILGVGamePlace _m_view;

		public LGMGamePlace()
		{
			m_state = LGMGamePlaceState.LGMGamePlaceStateEmpty;
		}

		public LGMGamePlace(int id, LGMPlace place, LGMUser user)
		{
			m_id = id;
			m_place = place;
			m_user = (user != null) ? new LGMGameUser(user.m_id) : null;

			m_state = isOccupy() ? LGMGamePlaceState.LGMGamePlaceStateOccupy : LGMGamePlaceState.LGMGamePlaceStateEmpty;
		}

		/// <summary>
		/// Set by the seat view when it takes this seat as its model (null when it lets go).
		/// </summary>
		public ILGVGamePlace m_view
		{
			get { return _m_view; }
			set
			{
				_m_view = value;
				onSetView();
			}
		}

		public bool isOccupy()
		{
			return m_user != null;
		}

		public bool canEnter()
		{
			return m_user == null;
		}

		public bool isMyPlace()
		{
			return m_user != null && m_game != null && m_game.m_adapterHelper != null && m_user.m_id == m_game.m_adapterHelper.m_myId;
		}

		// clocks of the server seat: the current ones run down, the initial ones are the limits
		// (0 = no clock)
		public int turnTime()
		{
			return m_place.m_currentTurnTime;
		}

		public int gameTime()
		{
			return m_place.m_currentGameTime;
		}

		public int initialTurnTime()
		{
			return m_place.m_turnTime;
		}

		public int initialGameTime()
		{
			return m_place.m_gameTime;
		}

		public void clear()
		{
			onClear();
		}

		/// <summary>
		/// Clears after delay seconds (e.g. to let a leaving player's cards fly off first).
		/// </summary>
		public void clear(float delay)
		{
			eventSign("LGMGamePlaceClear" + m_uniqueId, onClearDelay);
			eventSchedule("LGMGamePlaceClear" + m_uniqueId, 1, (long)(delay * 1000), (long)(delay * 1000), this);
		}

		private void onClearDelay(LGEvent e)
		{
			eventUnsign("LGMGamePlaceClear" + m_uniqueId, onClearDelay);
			clear();
		}

		// events from the game model

		public void playerEnter(LGMGameUser user)
		{
			m_user = user;
			m_state = LGMGamePlaceState.LGMGamePlaceStateOccupy;

			onPlayerEnter(user);
			if (m_view != null) m_view.playerEnter();
		}

		public void playerLeave(LGMGameUser user)
		{
			m_user = null;
			m_state = LGMGamePlaceState.LGMGamePlaceStateEmpty;

			onPlayerLeave(user);
			if (m_view != null) m_view.playerLeave();
		}

		public void gameBeginVote(bool vote)
		{
			if (isOccupy()) m_state = vote ? LGMGamePlaceState.LGMGamePlaceStateOccupyVote : LGMGamePlaceState.LGMGamePlaceStateOccupy;

			if (m_view != null) m_view.gameBeginVote(vote);
		}

		public void gameBegin(bool begin)
		{
			if (isOccupy()) m_state = LGMGamePlaceState.LGMGamePlaceStateOccupy;

			onGameBegin(begin);
			if (m_view != null) m_view.gameBegin(begin);
		}

		public void gameEnd()
		{
			onGameEnd();
			if (m_view != null) m_view.gameEnd();
		}

		public void roundBegin(bool begin)
		{
			onRoundBegin(begin);
			if (m_view != null) m_view.roundBegin(begin);
		}

		public void roundEnd()
		{
			if (m_view != null) m_view.roundEnd();
		}

		public void loadRecoverData(LGData data, bool immediate)
		{
			onLoadRecoverData(data, immediate);
			if (m_view != null) m_view.loadRecoverData(data, immediate);
		}

		// hooks of a game's own seat

		protected virtual void onSetView()
		{
		}

		protected virtual void onClear()
		{
		}

		protected virtual void onPlayerEnter(LGMGameUser user)
		{
		}

		protected virtual void onPlayerLeave(LGMGameUser user)
		{
		}

		protected virtual void onTimerUpdate()
		{
		}

		protected virtual void onGameBegin(bool begin)
		{
		}

		protected virtual void onGameEnd()
		{
		}

		protected virtual void onRoundBegin(bool begin)
		{
		}

		protected virtual void onLoadRecoverData(LGData data, bool immediate)
		{
		}
	}
}
