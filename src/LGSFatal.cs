/*
 * Displays a fatal error scene with a close button. On creation it configures the navigation bar
 * like the error scene, labels the close button, and fills errorText from the scene content.
 * String content is used as both key and default, and any other content shows the fatal title.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules;
using SELSALIO.Common;

public class LGSFatal : LGVSceneBase
{
	[SerializeField] protected Text errorText;
	[SerializeField] protected Button closeButton;
	[SerializeField] protected Text closeButtonLabel;

    /// <summary>
    /// Close goes back only when this scene's navigator reports canDoBack; otherwise the touch is
    /// ignored. The back itself is requested through the application navigator.
    /// </summary>
    public void onCloseTouch()
    {
        if (m_navigator.canDoBack ())
        {
            logMsg("onCloseTouch");
            LGApplication.app ().navigator().sceneBack();
        }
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
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable ("enter.titleFatal", "Fatal Error")));

        // The label is set on every creation, so whatever text the prefab's own label holds is
        // replaced.
        closeButtonLabel.text = localizable ("enter.buttonClose", "Close");

		if ((content != null) && (content.GetType() == typeof(string)))
		{
            errorText.text = localizable ((string)content, (string)content);
		}
		else
		{
			errorText.text = localizable ("enter.titleFatal", "Fatal Error");
		}
	}
}
