using System.Collections;
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Common
{
	/// <summary>
	/// Model of a game at a table. The adapter (m_adapterHelper) hands it every server event; it
	/// keeps the seats and their users and passes each change on to its seats and to the game
	/// view. A game's own model (Durak, Bura, ...) adds its rules by overriding the virtual
	/// methods, and talks to the server only through m_adapterHelper.
	/// </summary>
	public class LGMGame : LGMGameObject
	{
		public LGGameBase m_adapterHelper;
		public ILGVGame m_view;
		public LGMGameConvention m_convention;
		/// <summary>
		/// One seat per table seat, ordered by id (1, 2, ...); built on each entry to the table.
		/// </summary>
		public List<LGMGamePlace> m_places;

		public LGMGame()
		{
			m_adapterHelper = null;
			m_view = null;
			m_convention = null;
			m_places = new List<LGMGamePlace>();
		}

		/// <summary>
		/// Makes the model seat for a table seat; a game returns its own seat class.
		/// </summary>
		public virtual LGMGamePlace placeNew(LGMPlace place)
		{
			return new LGMGamePlace(place.m_id, place, place.m_user);
		}

		public override void destroy()
		{
			placesDestroy();

			base.destroy();
		}

		public void clear()
		{
			onClear();
		}

		protected virtual void onClear()
		{
		}

		public void context(LGMGameContext context)
		{
			onContext(context);

			m_view.context(context);
		}

		protected virtual void onContext(LGMGameContext context)
		{
		}

		// ##########################################################################
		// seats

		public LGMGamePlace placeById(int pid)
		{
			foreach (LGMGamePlace p in m_places)
			{
				if (p.m_id == pid) return p;
			}
			return null;
		}

		public LGMGamePlace placeByUserId(int uid)
		{
			foreach (LGMGamePlace p in m_places)
			{
				if (p.m_user != null && p.m_user.m_id == uid) return p;
			}
			return null;
		}

		/// <summary>
		/// The local user's seat, or null for a waiter or watcher.
		/// </summary>
		public LGMGamePlace placeMy()
		{
			foreach (LGMGamePlace p in m_places)
			{
				if (p.isMyPlace()) return p;
			}
			return null;
		}

		public int placeCount()
		{
			return m_places.Count;
		}

		/// <summary>
		/// Renumbers the seats: order maps an old seat id to its new one.
		/// </summary>
		public void placeOrder(Dictionary<int, int> order)
		{
			int id;
			foreach (LGMGamePlace p in m_places)
			{
				if (order.TryGetValue(p.m_id, out id)) p.m_id = id;
			}
			m_places.Sort((a, b) => a.m_id - b.m_id);

			m_view.placeOrder(order);
		}

		public void printPlacesAndUserIds()
		{
			foreach (LGMGamePlace p in m_places)
			{
				logMsg("place " + p.m_id + " user " + (p.m_user != null ? p.m_user.m_id : 0));
			}
		}

		private void placesDestroy()
		{
			foreach (LGMGamePlace p in m_places)
			{
				p.destroy();
			}
			m_places.Clear();
		}

		// ##########################################################################
		// state

		public bool isGameRun()
		{
			return m_adapterHelper != null && m_adapterHelper.isGameRun();
		}

		public bool isRoundRun()
		{
			return m_adapterHelper != null && m_adapterHelper.isRoundRun();
		}

		// ##########################################################################
		// roles of the local user

		public virtual void enterAsCreator(LGMGameContext context)
		{
			m_view.enterAsCreator();
		}

		public virtual void leaveAsCreator()
		{
			m_view.leaveAsCreator();
		}

		public virtual void enterAsWaiter(LGMGameContext context)
		{
			enter(context);
			m_view.enterAsWaiter();
		}

		public virtual void leaveAsWaiter()
		{
			m_view.leaveAsWaiter();
		}

		public virtual void enterAsPlayer(LGMGameContext context)
		{
			enter(context);
			m_view.enterAsPlayer();
		}

		public virtual void leaveAsPlayer()
		{
			m_view.leaveAsPlayer();
		}

		public virtual void enterAsWatcher(LGMGameContext context)
		{
			enter(context);
			m_view.enterAsWatcher();
		}

		public virtual void leaveAsWatcher()
		{
			m_view.leaveAsWatcher();
		}

		/// <summary>
		/// Creates the model on the first entry and builds the seats from the context's table, so
		/// they are there before the view lays the table out.
		/// </summary>
		private void enter(LGMGameContext context)
		{
			if (!isCreate()) create();

			placesDestroy();
			foreach (LGMPlace place in context.m_table.m_places)
			{
				LGMGamePlace p = placeNew(place);
				p.m_game = this;
				p.create();
				m_places.Add(p);
			}

			this.context(context);
		}

		// ##########################################################################
		// other users

		public virtual void playerEnter(LGMGameUser user, LGMGamePlace place)
		{
			place.playerEnter(user);
			m_view.playerEnter(user, place);
		}

		public virtual void playerLeave(LGMGameUser user, LGMGamePlace place)
		{
			place.playerLeave(user);
			m_view.playerLeave(user, place);
		}

		// ##########################################################################
		// game, round and turn

		public virtual void gameBeginOffer()
		{
			m_view.gameBeginOffer();
		}

		public virtual void gameBeginVote(LGMGamePlace place, bool vote)
		{
			place.gameBeginVote(vote);
			m_view.gameBeginVote(place, vote);
		}

		public virtual void gameBegin(bool begin)
		{
			foreach (LGMGamePlace p in m_places)
			{
				p.gameBegin(begin);
			}
			m_view.gameBegin(begin);
		}

		public virtual void gameEnd(LGMGameResult result)
		{
			foreach (LGMGamePlace p in m_places)
			{
				p.gameEnd();
			}
			m_view.gameEnd(result);
		}

		public virtual void roundBeginOffer()
		{
			m_view.roundBeginOffer();
		}

		public virtual void roundBeginVote(LGMGamePlace place, bool vote)
		{
			m_view.roundBeginVote(place, vote);
		}

		public virtual void roundBegin(bool begin)
		{
			foreach (LGMGamePlace p in m_places)
			{
				p.roundBegin(begin);
			}
			m_view.roundBegin(begin);
		}

		public virtual void roundEnd(LGMGameRoundResult result)
		{
			foreach (LGMGamePlace p in m_places)
			{
				p.roundEnd();
			}
			m_view.roundEnd(result);
		}

		public virtual void turnOffer(LGMGamePlace place)
		{
			m_view.turnOffer(place);
		}

		public virtual void turnOffers(ArrayList places)
		{
			m_view.turnOffers(places);
		}

		/// <summary>
		/// The seat's clock was stopped by the adapter; its view shows that.
		/// </summary>
		public virtual void turnOfferCancel(bool ok, LGMGamePlace place)
		{
			if (place.m_view != null) place.m_view.update();
		}

		public virtual void turnMake(bool make)
		{
			m_view.turnMake(make);
		}

		public virtual void turnMake(bool make, LGMGamePlace place)
		{
			m_view.turnMake(make, place);
		}

		// ##########################################################################
		// distributed games: the clients run the rules

		/// <summary>
		/// A packet some client of the table (this one too) sent with gameSend/gameSendAll.
		/// </summary>
		public virtual void receive(LGMError error, LGData data)
		{
			if (error != null) return;

			m_view.receive(data);
		}

		/// <summary>
		/// The server stored a recover snapshot under sid.
		/// </summary>
		public virtual void saveRecoverData(LGMError error, int sid)
		{
		}

		/// <summary>
		/// data is the table's saved state (its "RecoverData" child); immediate means restore
		/// without animation.
		/// </summary>
		public virtual void loadRecoverData(LGMError error, LGData data, bool immediate)
		{
			if (error != null) return;

			foreach (LGMGamePlace p in m_places)
			{
				p.loadRecoverData(data, immediate);
			}
			m_view.loadRecoverData(data, immediate);
		}

		/// <summary>
		/// Server-drawn numbers asked for with gameRandom.
		/// </summary>
		public virtual void random(LGMError error, string data)
		{
		}

		/// <summary>
		/// A server-drawn order asked for with gameShuffle.
		/// </summary>
		public virtual void shuffle(LGMError error, string data)
		{
		}

		public virtual void turnTimeIsUpForPlace(LGMGamePlace place)
		{
			m_view.turnTimeIsUpForPlace(place);
		}

		public virtual void gameTimeIsUpForPlace(LGMGamePlace place)
		{
			m_view.gameTimeIsUpForPlace(place);
		}

		public virtual void votingStarted(string subject)
		{
			m_view.votingStarted(subject);
		}

		public virtual void votingAccept(string subject, LGMGamePlace place)
		{
			m_view.votingAccept(subject, place);
		}

		public virtual void votingSuccessful(string subject)
		{
			m_view.votingSuccessful(subject);
		}

		public virtual void votingFailed(string subject)
		{
			m_view.votingFailed(subject);
		}

		// ##########################################################################
		// settlement: what a seat wins (hundredths) by the game's rules; the vote senders ask it
		// between the Before and After hooks, in which a game may mark the seat as the one that
		// missed, dropped or surrendered

		public virtual int getWinForPlace(LGMGamePlace place)
		{
			return 0;
		}

		public virtual void onSendMissBefore(LGMGamePlace place)
		{
		}

		public virtual void onSendMissAfter(LGMGamePlace place)
		{
		}

		public virtual void onSendPlayerDropBefore(LGMGamePlace place)
		{
		}

		public virtual void onSendPlayerDropAfter(LGMGamePlace place)
		{
		}

		public virtual void onSendPlaceDropBefore(LGMGamePlace place)
		{
		}

		public virtual void onSendPlaceDropAfter(LGMGamePlace place)
		{
		}

		public virtual void onSendDrawBefore()
		{
		}

		public virtual void onSendDrawAfter()
		{
		}

		public virtual void onSendSurrenderBefore(LGMGamePlace place)
		{
		}

		public virtual void onSendSurrenderAfter(LGMGamePlace place)
		{
		}

		public virtual void onSendRoundEndBefore()
		{
		}

		public virtual void onSendRoundEndAfter()
		{
		}

		public virtual void onSendGameEndBefore()
		{
		}

		public virtual void onSendGameEndAfter()
		{
		}
	}
}
