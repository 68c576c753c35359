/*
 * Runs the password-reminder screen. The send button is enabled only while the e-mail field passes
 * LGCommon.checkEmail. Pressing it subscribes onEventRemind to the session remind event and asks
 * the session to send a reminder. On a successful reply a result text is shown and a per-instance
 * close event is scheduled, whose handler steps the navigator back; hiding the scene cancels that
 * schedule.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Modules;
using SELSALIO.Common;
using SELSALIO.Common.Events;

public class LGSRemind : LGVSceneBase {

	public Text emailPlaceHolder;
	public InputField emailText;
	public Text remindButtonLabel;
	public Text infoButtonLabel;
	public Button remindButton;
	public Text resultText;
	private string m_eventCloseMe = "/event/sremind/close";
	/// <summary>
	/// Appending m_uniqueId gives each instance its own event name, so scheduling or cancelling on
	/// one screen does not touch another.
	/// </summary>
	public string eventCloseMe
	{
		get
		{
			return m_eventCloseMe + m_uniqueId.ToString();
		}
	}

	private void onSchedule(LGEvent e)
	{
		m_navigator.sceneBack();
	}

	protected override void OnLGSceneHideBegin()
	{
		// Drops a close that has not yet fired, so onSchedule cannot call sceneBack after the
		// scene has started to hide.
		eventUnschedule(eventCloseMe);
		base.OnLGSceneHideBegin();
	}

	protected void onEventRemind(LGEvent e)
	{
		logMsg("Smth hapened " + e.m_name);	
		// On an error the screen stays, as on a false return from remind.
		if (e.m_error > 0)
		{
			resultText.text = "Fail";
			return;
		}
		resultText.text = localizable("enter.RemindResult", "Your password was sent to e-mail");
		eventSign(eventCloseMe, onSchedule);
		eventSchedule(eventCloseMe, 1, 2500, 2500, this);
	}

	public void onRemindPress()
	{
		eventSign(LGSession.eventRemind, onEventRemind);
		if (!LGApplication.app().session().remind(emailText.text))
		{		
			resultText.text = "Fail";
		}
		// The button stays disabled after any press, successful or not; only a later edit that
		// passes the e-mail check enables it again.
		remindButton.interactable = false;
	}
	
	public void onInfoPress()
	{
		m_navigator.gotoScene("LGSHelp");
	}


	public void onEmailValueChange(string s) 
	{
		if ( LGCommon.checkEmail(emailText.text))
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

    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideBankButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideAwardButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideGiftButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideMessageButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("enter.titleRemind","Remind password")));

		remindButton.interactable = false;
		emailPlaceHolder.text = localizable("enter.remind_email", "Your e-mail");
		remindButtonLabel.text = localizable("enter.remind_remind", "Send");
		infoButtonLabel.text = localizable("enter.information", "Information");
    }
}
