using SELSALIO.Game.Common;
using SELSALIO.Game.Nardi.Place;

namespace SELSALIO.Game.Nardi
{
	/// <summary>
	/// The nardi table view (filled by LGVNardi): the opening roll's window, where each seat is
	/// offered its die and the rolled values shown, and the two dice of a move.
	/// </summary>
	public interface ILGVNardi : ILGVGame
	{
		void firstDiceWindowOfferToThePlace(LGMNardiPlace place);
		void firstDiceWindowOfferToTheMyPlace(LGMNardiPlaceMy place);
		void firstDiceWindowTurn(int value, LGMNardiPlace place, bool retry);
		void firstDiceWindowMyTurn(int value, LGMNardiPlaceMy place, bool retry);
		void rollDices(int dices);
		void hideDices();
	}
}
