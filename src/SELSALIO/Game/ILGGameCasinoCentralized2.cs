using SELSALIO.Common;

namespace SELSALIO.Game
{
	/// <summary>
	/// The one request a casino game sends: its turn.
	/// </summary>
	public interface ILGGameCasinoCentralized2
	{
		void gameTurnMake(LGData data);
	}
}
