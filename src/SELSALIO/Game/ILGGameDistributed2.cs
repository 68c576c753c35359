using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Game
{
	/// <summary>
	/// Requests the model of a distributed game sends through its adapter helper: packets to the
	/// table, shuffles and random numbers, the recover snapshot and the votes that settle a game.
	/// </summary>
	public interface ILGGameDistributed2
	{
		void gameSend(LGData data, LGMUser u);
		void gameSendAll(LGData data);
		void gameSaveRecoverData(LGData data);
		void gameRandom(int size, int max);
		void gameShuffle(int size);
		void gameSendMiss(int pid);
		void gameSendPlayerDrop(int pid);
		void gameSendPlaceDrop(int pid);
		void gameSendDraw();
		void gameSendSurrender();
		void gameSendRoundEnd();
		void gameSendGameEnd();
		bool gameIsMiss();
	}
}
