/*
 * Contract of the game view that LGMGame drives: the model updates its own seats first and then
 * calls the matching method here, so the view sees seats already changed; seat views and modals
 * call back through the later members.
 */
using System.Collections;
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Common
{
	/// <summary>
	/// The game view (filled by LGVGame): the model forwards every state change to it, seat views
	/// and modals call back into it.
	/// </summary>
	public interface ILGVGame
	{
		LGGameBase m_adapterHelper { get; set; }
		LGMGame m_model { get; set; }

		void destroy();
		void clear();
		/// <summary>
		/// LGMGame calls this after its own onContext; on entry the seats are already rebuilt from
		/// the context's table.
		/// </summary>
		void context(LGMGameContext context);

		/// <summary>
		/// The creator entry comes before any seats are built, unlike the other three entries.
		/// </summary>
		void enterAsCreator();
		void leaveAsCreator();
		void enterAsWaiter();
		void leaveAsWaiter();
		void enterAsPlayer();
		void leaveAsPlayer();
		void enterAsWatcher();
		void leaveAsWatcher();
		void playerEnter(LGMGameUser user, LGMGamePlace place);
		void playerLeave(LGMGameUser user, LGMGamePlace place);
		/// <summary>
		/// Called after the model has renumbered and re-sorted its seats; order maps old seat id to
		/// new, e.g. {1:2, 2:1} swaps two seats.
		/// </summary>
		void placeOrder(Dictionary<int, int> order);

		void gameBeginOffer();
		void gameBeginVote(LGMGamePlace place, bool vote);
		void gameBegin(bool begin);
		void gameEnd(LGMGameResult result);
		void gameEndIntermediate(LGMGameResult result);
		void roundBeginOffer();
		void roundBeginVote(LGMGamePlace place, bool vote);
		void roundBegin(bool begin);
		void roundEnd(LGMGameRoundResult result);
		void turnOffers(ArrayList places);
		void turnOffer(LGMGamePlace place);
		void turnMake(bool make);
		void turnMake(bool make, LGMGamePlace place);

		/// <summary>
		/// Reaches the view only for packets without an error; Durak calls it after applying the
		/// packet and refreshing the seats.
		/// </summary>
		void receive(LGData data);
		/// <summary>
		/// Called after every seat has loaded the same data.
		/// </summary>
		void loadRecoverData(LGData data, bool immediate);
		void turnTimeIsUpForPlace(LGMGamePlace place);
		void gameTimeIsUpForPlace(LGMGamePlace place);
		void votingStarted(string subject);
		void votingAccept(string subject, LGMGamePlace place);
		void votingSuccessful(string subject);
		void votingFailed(string subject);

		bool canPerformActions();
		void exit();
		void openGameMenu();
		void gamePlayerEnterToPlace(int pid);
		void playerAdd(LGMGamePlace place);
		void playerDel(int id);
		void onAdd(LGMGameUser user);
		void setNeedReorder();

		/// <summary>
		/// Reached from the buttons of the local player's own seat view.
		/// </summary>
		void onButtonEmptyTouch(ILGVGamePlaceMy user);
		void onButtonWhiteTouch(ILGVGamePlaceMy user);
		void onButtonRedTouch(ILGVGamePlaceMy user);
		void onButtonGreenTouch(ILGVGamePlaceMy user);
		void onButtonYellowTouch(ILGVGamePlaceMy user);
	}
}
