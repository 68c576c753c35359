using SELSALIO.Game.Common;

namespace SELSALIO.Game.Bura
{
	/// <summary>
	/// The Bura table view (filled by LGVBura): the model redraws it after every move.
	/// </summary>
	public interface ILGVBura : ILGVGame
	{
		void updateBura();
	}
}
