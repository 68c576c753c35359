/*
 * Shows a "not available" screen. When the scene is created, it sends navigation messages that
 * turn on the back button, hide the bank, award, gift, message, option-1 and profile buttons, and
 * set a localized caption. It then fills the error label with localized text. The scene has no
 * other behaviour, so the back button is the only navigation control these messages leave enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using SELSALIO.Models;

public class LGSNotAvailable : LGVSceneBase 
{
	public Text errorText;
	//=========================================================================
	// SCENE INTERFCACE
	//=========================================================================
	
	protected override void OnLGSceneCreate()
	{
	    base.OnLGSceneCreate();
		// Of the buttons this method sets, only this one is switched on, so it is the exit from
		// this screen.
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.enableBackButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideBankButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideAwardButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideGiftButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideMessageButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption,localizable("enter.titleNotAvailable","Not available")));
		// errorText is never assigned in this class, so it must be set on the component
		// beforehand, or this line throws during creation.
		errorText.text = localizable("enter.notAvailable","Not available now") ;
	}
}
