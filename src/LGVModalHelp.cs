using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;
using UnityEngine.UI;

// LGVModalHelp

public class LGVModalHelp : LGVModal
{
	[SerializeField] protected Text      TitleLabel;

	public Text      WebViewLabel;

	public void onBackPress()
	{
		LGApplication.app().modalmanager().modalHide(typeof(LGVModalHelp), true);
	}//onBackPress

	public override void onStart()
	{
		base.onStart();
		TitleLabel.text = localizable("enter.titleHello", "Welcome");

		// With no text for this project the label is left empty, as in LGSHelp.
		WebViewLabel.text = localizable("help.text_" + LGVRoot.current.ProjectName, string.Empty);
	}//onStart
}
