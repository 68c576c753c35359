using SELSALIO.Common;

namespace SELSALIO.Game.Common.Place
{
	/// <summary>
	/// A seat view (filled by LGVGamePlace); its model seat forwards its changes to it.
	/// </summary>
	public interface ILGVGamePlace
	{
		ILGVGame m_game { get; set; }
		LGMGamePlace m_model { get; set; }

		bool isMyPlace();
		void update();

		void playerEnter();
		void playerLeave();
		void gameBeginVote(bool vote);
		void gameBegin(bool begin);
		void gameEnd();
		void roundBegin(bool begin);
		void roundEnd();
		void loadRecoverData(LGData data, bool immediate);
	}
}
