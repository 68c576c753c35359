using UnityEngine;

using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;

using UnityEngine.UI;

/* LGSRules - сцена Info правил игры
 * 
 * 		Navigation
 * 				Navigation param = none
 * 
 * 		Base classes
 * 				LGVSceneBase
 * 
 * 		Location
 * 				не меняется
 * 
 * 		Events
 * 				none
 * 
 * 		Methods
 * 				OnLGSceneCreate()
 * 					готовим сцену
 * 
 * 		Elements
 * 				WebViewLabel label - содержит правила игры
 * 
 * 		Popups
 * 				none
 * 
 * 		Login:
 * 				none
 */
public class LGSRules : LGVSceneBase
{
	public Text WebViewLabel;

	/// <summary>
	/// Static scene: hides the lobby buttons and shows the localized rules text.
	/// </summary>
	protected override void OnLGSceneCreate()
	{
		base.OnLGSceneCreate();

		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.enableBackButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideBankButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideAwardButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideGiftButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideMessageButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("rules.titleRules", "Rules")));

		// No fallback is given here, unlike the title.
		WebViewLabel.text = localizable("rules.text");
	}
}
