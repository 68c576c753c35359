/*
 * Shows a download progress screen: on creation it hides the navigation buttons, sets the caption
 * and writes a 0% status line, and then every frame rewrites that line with the progress string
 * held in LGAssetStorage.m_progress.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using SELSALIO.Models;
using SELSALIO.Modules.Session;
using SELSALIO.Modules.Modal;
using SELSALIO.Modules.Prefab;

public class LGSDownloading : LGVSceneBase 
{
	public  Text errorText;
	//=========================================================================
	// SCENE INTERFCACE
	//=========================================================================
	
	protected override void OnLGSceneCreate()
	{
	    // The base setup runs before the navigation messages and the first text are sent.
	    base.OnLGSceneCreate();
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideBackButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideBankButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideAwardButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideGiftButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideMessageButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption,localizable("enter.titleDownloading","Downloading")));
		// This is the same localized template that Update rewrites each frame, so the screen shows
		// 0% until the first frame runs.
		errorText.text = localizable("enter.downloading","Content is loading, wait please - 0%") ;
	}

	private void Update()
	{
        // m_progress is already a string and is inserted as it is, without parsing or range
        // checks.
        string curl = LGAssetStorage.m_progress;
		// The template is fetched again each frame and its "0%" is swapped for the progress value,
		// so "42" gives "Content is loading, wait please - 42%"; if a translation has no "0%", the
		// text stays fixed.
		errorText.text = localizable("enter.downloading","Content is loading, wait please - 0%").Replace("0%", curl + "%") ;
	}
}
