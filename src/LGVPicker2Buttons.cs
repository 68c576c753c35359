/*
 * Modal picker with two labelled buttons whose touches call optional public delegates. An unset
 * delegate makes a touch do nothing, and a label setter does nothing when its Text reference is
 * missing.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;

public class LGVPicker2Buttons : LGVPickerBase
{
	public delegate void OnButtonTouch();

	public OnButtonTouch onButton1TouchDelegat;

	public OnButtonTouch onButton2TouchDelegat;

	[SerializeField]
	protected Text Button1Label;

	[SerializeField]
	protected Text Button2Label;

	public void setButton1Label(string label)
	{
		if ((bool)Button1Label)
		{
			Button1Label.text = label;
		}
	}

	public void setButton2Label(string label)
	{
		if ((bool)Button2Label)
		{
			Button2Label.text = label;
		}
	}

	public void onButton1Touch()
	{
		if (onButton1TouchDelegat != null)
		{
			onButton1TouchDelegat();
		}
	}

	public void onButton2Touch()
	{
		if (onButton2TouchDelegat != null)
		{
			onButton2TouchDelegat();
		}
	}
}
