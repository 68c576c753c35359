/*
 * Shows a help page. It configures the navigation bar with the back button kept and the other
 * buttons hidden, sets a localized Help caption, then fills a single label.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules;
using SELSALIO.Common;

public class LGSHelp : LGVSceneBase
{
    public Text WebViewLabel;
    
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
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable ("help.titleHelp", "Help")));

        // The key is built from the project name, giving each project its own help text. The
        // default is string.Empty, so no fallback text is supplied when a project has none.
        WebViewLabel.text = localizable ("help.text_" + LGVRoot.current.ProjectName, string.Empty);
	}
}
