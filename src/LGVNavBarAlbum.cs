/*
 * Album navigation bar that adds one right-hand button to the base bar. After the base handler has
 * run, the four option1 messages show, hide, enable or disable that button. Pressing it sends
 * option1ButtonPress.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;

public class LGVNavBarAlbum : LGVNavBarBase
{
	public Button rightButton;

	public LGVNavBarAlbum()
		: base()
	{
	}

	public override void onNavigationMessage(LGVNavigationMessage message)
	{
		base.onNavigationMessage(message);
		switch (message.type)
		{
			case LGVNavigationMessage.NavigationMessageType.hideOption1Button:
				{
					// rightButton must be assigned, because it is used here without the null check
					// the base bar applies to its back button.
					rightButton.gameObject.SetActive(false);
					break;
				}
			case LGVNavigationMessage.NavigationMessageType.showOption1Button:
				{
					rightButton.gameObject.SetActive(true);
					break;
				}
			case LGVNavigationMessage.NavigationMessageType.disableOption1Button:
				{
					rightButton.interactable = false;
					break;
				}
			case LGVNavigationMessage.NavigationMessageType.enableOption1Button:
				{
					rightButton.interactable = true;
					break;
				}
			default:
				{
					break;
				}
			
		}
	}

	public virtual void onRightButtonPress()
	{
		this.sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.option1ButtonPress));
	}
}
