/*
 * Exit confirmation modal. Yes hides the modal and logs the session out. No, the close touch and
 * the hardware back button only hide it. Callers can relabel the two buttons and the title.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Modules;
using SELSALIO.Modules.Modal;

public class LGVExitGame : LGVModal
{
    [SerializeField]
    protected Text m_buttonYes;
    [SerializeField]
    protected Text m_buttonNo;
    [SerializeField]
    protected Text m_title;

    public LGVExitGame()
    {
    }

    public virtual void onCloseTouch()
    {
        LGApplication.app().modalmanager().modalHide(this.gameObject.name);
    }

    public override void onHardBackButtonPress()
    {
        // The base back handling runs first, then the press is treated exactly like No.
        base.onHardBackButtonPress();
        this.onButtonNoTouch();
    }

    public void onButtonYesTouch()
	{
		LGApplication.app().modalmanager().modalHide(this.gameObject.name);
        LGApplication.app().session().logout();
	}

    public void onButtonNoTouch()
    {
        LGApplication.app().modalmanager().modalHide(this.gameObject.name);
    }

    public void setButtonYesCaption(string caption)
	{
		// Each caption setter does nothing when its Text field is not assigned.
		if (m_buttonYes != null)
		{
            m_buttonYes.text = caption;
        }
	}

    public void setButtonNoCaption(string caption)
    {
        if (m_buttonNo)
        {
            m_buttonNo.text = caption;
        }
    }

    public void setTitleCaption(string caption)
    {
        if (m_title)
        {
            m_title.text = caption;
        }
    }


}
