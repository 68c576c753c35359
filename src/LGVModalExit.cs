/*
 * Asks whether to leave the game: onStart fills the title and button captions from localized keys
 * with English fallbacks, Yes calls Application.Quit and No only hides this dialog.
 */
using UnityEngine;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;
using UnityEngine.UI;
using SELSALIO.Modules.Navigator;
using SELSALIO.Common.Events;

// LGVModalExit

public class LGVModalExit : LGVModal
{
	[SerializeField] protected Text      TitleLabel;
	[SerializeField] protected Button    yesButton;
	[SerializeField] protected Button    noButton;

	[SerializeField] protected Text      yesButtonLabel;
	[SerializeField] protected Text      noButtonLabel;

	public void onYesPress()
	{
		// Application.Quit does nothing while running in the Unity editor.
		Application.Quit();
	}//onYesPress

	public void onNoPress()
	{
		LGApplication.app().modalmanager().modalHide(typeof(LGVModalExit), true);
	}//onNoPress

	public override void onStart()
	{
		base.onStart();

		TitleLabel.text = localizable("quick.ModalExitTitle", "Exit game?");
		yesButtonLabel.text = localizable("quick.ModalExitYes", "Yes");
		noButtonLabel.text = localizable("quick.ModalExitNo", "No");
	}
}
