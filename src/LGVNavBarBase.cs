/*
 * Base navigation bar. It maps incoming navigation messages onto its back button and caption, and
 * reports back presses as a backButtonPress message. Subclasses call this handler first and then
 * handle their own buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;


public class LGVNavBarBase : LGVNavigationMessageClient
{
	public Text caption;

	[HideInInspector]
	public LGVNavigator navigator;
	
	public Button backButton;
	
	public LGVNavBarBase() : base()
	{
	}
	void Start()
	{
	}

	public override void onNavigationMessage(LGVNavigationMessage message)
	{
		base.onNavigationMessage(message);
		
		switch (message.type)
		{
			case LGVNavigationMessage.NavigationMessageType.hideBackButton:
				{
					// backButton may be left unassigned, so each back-button case checks it. The
					// three caption cases need caption to be assigned.
					if (backButton)
						backButton.gameObject.SetActive(false);
					break;
				}
			case LGVNavigationMessage.NavigationMessageType.showBackButton:
				{
					if (backButton)
						backButton.gameObject.SetActive(true);
					break;
				}
            case LGVNavigationMessage.NavigationMessageType.disableBackButton:
				{
					if (backButton)
						backButton.interactable = false;
					break;
				}
			case LGVNavigationMessage.NavigationMessageType.enableBackButton:
				{
					if (backButton)
						backButton.interactable = true;
					break;
				}
			case LGVNavigationMessage.NavigationMessageType.setCaption:
				{
					// A null context leaves the caption unchanged. A context that is not a string
					// becomes null through the as cast, and that null is written as the text.
					if (message.context != null)
					{
						caption.text = message.context as String;
					}
					break;
				}
			case LGVNavigationMessage.NavigationMessageType.showCaption:
				{
					caption.gameObject.SetActive(true);
					break;
				}
			case LGVNavigationMessage.NavigationMessageType.hideCaption:
				{
					caption.gameObject.SetActive(false);
					break;
				}
			default:
				{
					break;
				}
		}
	}

	public virtual void onBackButtonPress()
	{
		this.sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.backButtonPress));
	}
	
	void Update()
	{
		
	}
}
