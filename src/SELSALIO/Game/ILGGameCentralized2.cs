using SELSALIO.Common;

namespace SELSALIO.Game
{
	/// <summary>
	/// Requests a centralized game sends on behalf of its view and model.
	/// </summary>
	public interface ILGGameCentralized2
	{
		void gameRoundAccept();
		void gameRoundDecline();
		void gameTurnMake(LGData data);
	}
}
