/*
 * Declares the one interface a game calls upward: table queries first, then grouped requests for
 * joining, voting, rounds and turns, peer packets, seat clocks, recover data and server
 * randomness, and last the vote results a game submits.
 */
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Game
{
	/// <summary>
	/// The root a game reaches through LGGameBase.root: table facts and every request a game of
	/// any kind sends; an adapter leaves empty those its kind of game never sends.
	/// </summary>
	public interface ILGAdapterCommon
	{
		string handle();
		int roomId();
		int tableId();
		int gameId();
		int gameBet();
		int gameFee();
		bool isGameRun();
		bool isRoundRun();
		LGMPlace place(int pid);

		void gameLoaded();
		void gameIntention(int intention);
		void gameApplyConvention(LGData convention);
		void gamePlayerEnterToPlace();
		void gamePlayerEnterToPlace(int pid);
		void gameWatcherEnter();
		void gameAccept();
		void gameDrop();

		void gameVotingSurrender();
		void gameVotingDraw();
		void gameVotingAccept();
		void gameVotingDecline();
		void gameVotingDrop();

		void gameRoundAccept();
		void gameRoundDecline();
		void gameTurnMake(LGData data);

		void gameSend(LGData data, LGMUser u);
		void gameSendAll(LGData data);
		/// <summary>
		/// Nardi's adapter sets full times here for every seat from its convention, and uses the
		/// Current variant with the remaining times from a TimerSet packet.
		/// </summary>
		bool gameSetUpTurnTimerAndGameTimer(int turnTime, int gameTime, LGMPlace place);
		bool gameSetUpCurrentTurnTimerAndGameTimer(int turnTime, int gameTime, LGMPlace place);
		bool gameStartTimerForPlace(LGMPlace place);
		void gameStopTimerForPlace(LGMPlace place);
		bool gameIsTimerRunningForPlace(LGMPlace place);
		int gameCurrentTurnTimeForPlace(LGMPlace place);
		int gameCurrentGameTimeForPlace(LGMPlace place);
		void gameSaveRecoverData(LGData data);
		void gameLoadRecoverData();
		/// <summary>
		/// Nardi asks for one number below 6 for an opening die and two for a roll.
		/// </summary>
		void gameRandom(int size, int max);
		void gameShuffle(int size);

		void gameVotingMiss(LGData results);
		void gameVotingPlayerDrop(LGData results);
		void gameVotingPlaceDrop(LGMPlace place);
		/// <summary>
		/// These overload the parameterless voting calls above and are told apart by the argument.
		/// </summary>
		void gameVotingDraw(LGData results);
		void gameVotingSurrender(LGData results);
		void gameVotingEnd(LGData results);
		void gameVotingRoundEnd(LGData results);
		void gameVotingCustom(LGData data, string subject);
	}
}
