using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Async;
using SELSALIO.Common.DataModels.Account;
using SELSALIO.Common.Events;
using SELSALIO.Common.Market;
using SELSALIO.Game.Client.Network;
using SELSALIO.Game.Common.Account;
using SELSALIO.Game.Common.Cloud;
using SELSALIO.Game.Common.Market;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Network;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Protocol;
using SELSALIO.Game.Common.Session;
using SELSALIO.Modules.Account;
using SELSALIO.Modules.Network.Transport;
using SELSALIO.Modules.Storage.File;
using NetSizeT = System.UInt32;

using UnityEngine.UI;

using SELSALIO.Game.Common.Card;

namespace SELSALIO.Game.Common.Card
{
	public class LGVCardTrick : LGVCardTrash {
		/// <summary>
		/// Like a trash pile, but parented under the given place while the card target still comes
		/// from the template found on the game.
		/// </summary>
		public static LGVCardTrick trick( LGMCardTrick d, LGVGame parent, LGVGamePlace place, string templateName, bool dissolve ) {
			GameObject cgo				= LGVCardSpriteStorage.current.TrickPrefab.instantiate();
			LGVCardTrick c				= cgo.GetComponent<LGVCardTrick>();
			
			c.m_owner					= parent;
			
			RectTransform t				= parent.find<RectTransform>( templateName );
			
			cgo.transform.SetParent		( place.transform,false );
			c.m_cardTemplate			= t.transform.FindChild( "card" ).GetComponent<RectTransform>();

			c.m_model					= d;
			d.m_view					= c;
			
			c.m_dissolve				= dissolve;
			c.setImage					();
			
			return c;
		}
	}
}
