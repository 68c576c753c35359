/*
 * Base modal view holding content from its opener and an overridable, empty back-button hook.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Prefab;

namespace SELSALIO.Modules.Modal
{
	public class LGVModal : LGVObject
	{
		public virtual void onHardBackButtonPress()
		{
		}
		
		public object content;
	}
}
