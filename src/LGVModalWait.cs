/*
 * Shows a waiting message with an optional icon, taking the caption from the dialog's content when
 * it opens.
 */
using UnityEngine;
using SELSALIO.Modules.Modal;
using UnityEngine.UI;
using SELSALIO.Common.Events;

// LGVModalWait

public class LGVModalWait : LGVModal
{
	[SerializeField] protected Text      	WaitLabelText = null;
	[SerializeField] protected Image        WaitIcon = null;

	public string caption
	{ 
		get { return WaitLabelText.text; }
		// A non-empty value is used as a localization key with itself as the fallback text, while
		// null or empty clears the label.
		set { if (value != null && value.Length > 0)
		{
				WaitLabelText.text = localizable(value, value);
			}
			else {
				WaitLabelText.text = string.Empty;
			}
		}
	}

	public Sprite icon
	{ set { if (value != null)
			{
				WaitIcon.overrideSprite = value;
			}
		}
	}

	public override void onStart()
	{
		base.onStart();

		// A null content clears the label directly instead of going through the caption setter.
		if (content != null)
		{
			var captionText = content.ToString();
			caption = captionText;
		}
		else {
			WaitLabelText.text = string.Empty;
		}
	}//onStart
}
