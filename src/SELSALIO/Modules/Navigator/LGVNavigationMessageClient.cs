/*
 * Base for navigation participants: onNavigationMessage is an empty virtual receive hook, and
 * sendNavigationMessage raises sendToNavigationMessage.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Modules.Navigator
{
	public class LGVNavigationMessageClient : LGVObject
	{
        public delegate void NavigationMessageDelegate(LGVNavigationMessage message);
        public event NavigationMessageDelegate sendToNavigationMessage;

		public virtual void sendNavigationMessage(LGVNavigationMessage message)
		{
			// Sending with no subscribers does nothing.
			if(sendToNavigationMessage != null)
			{
				sendToNavigationMessage(message);
			}
		}

		public virtual void onNavigationMessage(LGVNavigationMessage message)
		{
		}

	}
}
