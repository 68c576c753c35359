using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Game
{
	/// <summary>
	/// Server events the adapter hands to a distributed game: relayed packets, server random
	/// numbers and shuffles, the recover snapshot, seat clocks and votes. An adapter treats a game
	/// as distributed exactly when it implements this.
	/// </summary>
	public interface ILGGameDistributed1
	{
		void rootReceive(LGMError error, LGData data);
		void rootSaveRecoverData(LGMError error, int sid);
		void rootLoadRecoverData(LGMError error, LGData data);
		void rootRandom(LGMError error, string data);
		void rootShuffle(LGMError error, string data);
		void rootTurnTimeIsUpForPlace(LGMPlace place);
		void rootGameTimeIsUpForPlace(LGMPlace place);
		void rootVotingRequestApproved(LGMError error);
		void rootVotingMiss(LGData data);
		void rootVotingPlayerDrop(LGData data);
		void rootVotingPlaceDrop(LGMPlace place);
		void rootVotingDraw(LGData data);
		void rootVotingSurrender(LGData data);
		void rootVotingFinish(LGData data);
		void rootVotingRoundEnd(LGData data);
		void rootVotingRoundBegin();
		void rootVotingAccept(LGMError error, LGMPlace place);
		void rootVotingDecline(LGMError error, LGMPlace place);
		void rootVotingClose(int result);
		void rootVotingDrop(LGMError error);
	}
}
