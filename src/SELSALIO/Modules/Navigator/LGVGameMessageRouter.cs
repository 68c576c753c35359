/*
 * Passes each received message to the base handler, then re-raises it to its own subscribers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Modules.Navigator
{
	public class LGVGameMessageRouter : LGVNavigationMessageClient
	{
		public override void onNavigationMessage(LGVNavigationMessage message)
		{
			base.onNavigationMessage(message);
			sendNavigationMessage(message);
		}
	}
}
