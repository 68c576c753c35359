using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;
using UnityEngine.UI;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Common.Events;

// LGVModalRemind

public class LGVModalRemind : LGVModal
{
	[SerializeField] protected Text      TitleLabel;

	public Text      emailPlaceHolder;

	public InputField   emailText;

	public Text      remindButtonLabel;
	public Text      infoButtonLabel;
	public Button    remindButton;
	public Text      resultText;

	/// <summary>
	/// Appending m_uniqueId in eventCloseMe gives each instance its own close-event name.
	/// </summary>
	private string m_eventCloseMe = "/event/sremind/close";

	public Text      infoBackLabel;

	public void onInfoButtonPress()
	{
		LGApplication.app().modalmanager().modalHide(typeof(LGVModalRemind), true);
		LGApplication.app().modalmanager().modalShow("LGVModalHelp", true);
	}//onInfoButtonPress

	public void onBackPress()
	{
		LGApplication.app().modalmanager().modalHide(typeof(LGVModalRemind), true);
		LGApplication.app().modalmanager().modalShow("LGVModalLogin", true);
	}//onBackPress

	public string eventCloseMe
	{
		get { return m_eventCloseMe + m_uniqueId; }
	}//eventCloseMe

	/// <summary>
	/// Cancels the scheduled close event, then hides this modal and shows the login modal.
	/// </summary>
	private void onSchedule(LGEvent e)
	{
		eventUnschedule(eventCloseMe);
		onBackPress();
	}//onSchedule

	protected void onEventRemind(LGEvent e)
	{
		logMsg("Smth hapened " + e.m_name);
		// On error it shows "Fail" and returns without scheduling a close, so the modal stays
		// open.
		if (e.m_error > 0)
		{
			resultText.text = "Fail";
			return;
		}
		resultText.text = localizable("enter.RemindResult", "Your password was sent to e-mail");

		// On success it subscribes onSchedule, then schedules the close event, so the modal
		// returns to login after a delay.
		eventSign(eventCloseMe, onSchedule);
		eventSchedule(eventCloseMe, 1, 2500, 2500, this);
	}//onEventRemind

	public void onRemindPress()
	{
		// Subscribes before the request is sent, so a reply raised during remind still reaches
		// onEventRemind.
		eventSign(LGSession.eventRemind, onEventRemind);

		if (!LGApplication.app().session().remind(emailText.text))
		{
			resultText.text = "Fail";
		}
		// Disabled whether or not remind accepted the request; only onEmailValueChange turns it
		// back on.
		remindButton.interactable = false;
	}

	/// <summary>
	/// Ignores s and checks emailText.text instead.
	/// </summary>
	public void onEmailValueChange(string s)
	{
		if (LGCommon.checkEmail(emailText.text))
		{
			remindButton.interactable = true;
		}
		else
		{
			remindButton.interactable = false;
		}
	}

	public void onEmailEndEdit(string s)
	{
		logMsg("onTextEditEnd " + emailText.text);
	}

	public override void onStart()
	{
		base.onStart();
		TitleLabel.text = localizable("enter.titleHello", "Welcome");

		// The button stays off until onEmailValueChange sees a valid address.
		remindButton.interactable = false;
		emailPlaceHolder.text = localizable("enter.remind_email", "Your e-mail");
		remindButtonLabel.text = localizable("enter.remind_remind", "Send");
		infoButtonLabel.text = localizable("enter.information", "Information");

	}//onStart
}
