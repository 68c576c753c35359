/*
 * Displays an error message as a scene. On creation it sets up the navigation bar, keeping the
 * back button and hiding the bank, award, gift, message, option1 and profile buttons, then fills
 * errorText from the scene content.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules;
using SELSALIO.Common;

public class LGSError : LGVSceneBase
{
    public Text errorText;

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
        sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable ("enter.titleError", "Error")));

        // Content is shown only when it is a string. It is passed as both the localization key and
        // the default, so a known key yields its translation and any other text falls back to
        // itself.
        if ((content != null) && (content.GetType() == typeof(string)))
        {
            errorText.text = localizable ((string)content, (string)content);
        }
        else
        {
            // Null or non-string content shows the same localized title as the caption.
            errorText.text = localizable ("enter.titleError", "Error");
        }
	}
}
