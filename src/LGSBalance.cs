/*
 * Shows a low-balance notice whose button leads to the "LGSBank" scene. When the scene is created,
 * it sends navigation messages that enable the back button, hide six other bar buttons and set the
 * caption. It then fills its three labels with localized text, and the second argument of each
 * localizable call is the fallback text.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;

public class LGSBalance : LGVSceneBase
{
	public Button TopUpButton;

	public Text TopUpButtonLabel;

	public Text WebViewLabel;

	public Text CommentLabel;

	public void onTopUpButtonPress()
	{
		m_navigator.gotoScene("LGSBank");
	}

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
		// The caption uses the key "enter.titleBalance" with "Error" as its fallback.
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("enter.titleBalance", "Error")));
		WebViewLabel.text = localizable("balance.view", "Your game balance is lower than <color=#ffff00>50.00</color>");
		CommentLabel.text = localizable("balance.help", "Tap this button or your balance icon at the rigth bottom corner to get to the bank");
		TopUpButtonLabel.text = localizable("balance.topup_now", "Top-up");
	}
}
