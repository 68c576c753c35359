/*
 * Trick pile built like the trash pile but from TrickPrefab, and parented under the given place's
 * transform. The "card" target still comes from the named template under parent, and card
 * placement and fading are inherited unchanged.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Place;
using NetSizeT = System.UInt32;

using UnityEngine.UI;

using SELSALIO.Game.Common.Card;

namespace SELSALIO.Game.Common.Card
{
	public class LGVCardTrick : LGVCardTrash {
		/// <summary>
		/// dissolve defaults to false, so placed cards move onto the template while fading.
		/// </summary>
		public static LGVCardTrick trick( LGMCardTrick d, LGVGame parent, LGVGamePlace place, string templateName, bool dissolve = false ) {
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
