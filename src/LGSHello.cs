/*
 * Prompts the player to top up their balance. On creation it configures the navigation bar like
 * the other info scenes and fills three labels with localized text. The top-up button handler
 * opens LGSBank.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules;
using SELSALIO.Common;

public class LGSHello : LGVSceneBase
{
    public Button TopUpButton;
    public Text TopUpButtonLabel;
    public Text WebViewLabel;
    public Text CommentLabel;
    
    /// <summary>
    /// Opens LGSBank by name through this scene's navigator.
    /// </summary>
    public void onTopUpButtonPress()
    {
        m_navigator.gotoScene ("LGSBank");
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
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable ("enter.titleHello", "Error")));

        // The body key is suffixed with LGVRoot.current.ProjectName, so each project can carry its
        // own text under "hello.view_" plus its name. The default text contains a Unity rich-text
        // colour tag.
        WebViewLabel.text = localizable ("hello.view_" + LGVRoot.current.ProjectName, "Your game balance is lower than <color=#ffff00>50.00</color>");
        CommentLabel.text = localizable ("hello.help", "Tap this button or your balance icon at the rigth bottom corner to get to the bank");
        TopUpButtonLabel.text = localizable ("hello.topup_now", "Top-up");
	}
}
