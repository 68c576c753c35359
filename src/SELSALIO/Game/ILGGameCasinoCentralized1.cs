using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Game
{
	/// <summary>
	/// Server turn events the casino adapter hands to its game.
	/// </summary>
	public interface ILGGameCasinoCentralized1
	{
		void rootTurnOffer(LGData data, LGMPlace place);
		void rootTurnOffers(LGData data, List<LGMPlace> places);
		void rootTurnOfferCancel(LGMError error, LGMPlace place);
		void rootTurnMake(LGMError error, LGData data, LGMPlace place);
	}
}
