/*
 * Line whose onCreate copies m_label into the LabelText component.
 */
using UnityEngine;
using UnityEngine.UI;

public class LGVPickerLineString : LGVPickerLineBase
{
	public string m_label;

	public string m_value;

	public Text LabelText;

	protected override void onCreate()
	{
		LabelText.text = m_label;
	}
}
