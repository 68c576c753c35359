/*
 * Shows the rules: onStart fills the title and puts the rules.text localized string, with an empty
 * fallback, into WebViewLabel, and the back button reopens the register dialog.
 */
using UnityEngine;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;
using UnityEngine.UI;
using SELSALIO.Modules.Navigator;

// LGVModalRules

public class LGVModalRules : LGVModal
{
	[SerializeField] protected Text      TitleLabel;

	public Text      WebViewLabel;

	public Text      infoBackLabel;

	public void onBackPress()
	{
		LGApplication.app().modalmanager().modalHide(typeof(LGVModalRules), true);
		LGApplication.app().modalmanager().modalShow("LGVModalRegister", true);
	}//onBackPress

	public override void onStart()
	{
		base.onStart();
		TitleLabel.text = localizable("enter.titleHello", "Welcome");

		WebViewLabel.text = localizable("rules.text", string.Empty);

	}//onStart
}
