using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;

namespace SELSALIO.Game.Durak
{
	/// <summary>
	/// The Durak table view (filled by LGVDurak): the model redraws it after every move and shows
	/// a defender's take.
	/// </summary>
	public interface ILGVDurak : ILGVGame
	{
		void updateDurak(int showstart);
		void takeStart();
		void takeAdd(ILGVCard card);
		void takeFinish();
	}
}
