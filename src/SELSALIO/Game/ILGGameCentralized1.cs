using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Game
{
	/// <summary>
	/// Server events the standard adapter hands to a centralized game: rounds and turns.
	/// </summary>
	public interface ILGGameCentralized1
	{
		void rootRoundOffer();
		void rootRoundAccept(LGMError error, LGMPlace place);
		void rootRoundDecline(LGMError error, LGMPlace place);
		void rootRoundBegin(LGMError error, LGData data);
		void rootRoundEnd(LGData data);
		void rootTurnOffer(LGData data, LGMPlace place);
		void rootTurnOffers(LGData data, List<LGMPlace> places);
		void rootTurnOfferCancel(LGMError error, LGMPlace place);
		void rootTurnMake(LGMError error, LGData data, LGMPlace place);
	}
}
