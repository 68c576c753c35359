/*
 * Adds a third and fourth button to the two-button picker. They follow the same rules: optional
 * delegates called on touch, and label setters that skip a missing Text reference.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;

public class LGVPicker4Buttons : LGVPicker2Buttons
{
	public OnButtonTouch onButton3TouchDelegat;

	public OnButtonTouch onButton4TouchDelegat;

	[SerializeField]
	protected Text Button3Label;

	[SerializeField]
	protected Text Button4Label;

	public void setButton3Label(string label)
	{
		if ((bool)Button3Label)
		{
			Button3Label.text = label;
		}
	}

	public void setButton4Label(string label)
	{
		if ((bool)Button4Label)
		{
			Button4Label.text = label;
		}
	}

	public void onButton3Touch()
	{
		if (onButton3TouchDelegat != null)
		{
			onButton3TouchDelegat();
		}
	}

	public void onButton4Touch()
	{
		if (onButton4TouchDelegat != null)
		{
			onButton4TouchDelegat();
		}
	}
}
