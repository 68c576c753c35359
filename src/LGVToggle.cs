/*
 * Slider used as a two-state toggle. boolValue holds the state, raises onBoolValueChanged only
 * when it changes and snaps the slider to 0 or 1. The fill image's alpha follows the slider value,
 * so a drag fades the fill in and out.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class LGVToggle : Slider
{
	[System.Serializable]
	public class LGToggleSliderEvent : UnityEvent<bool>
	{

	}


	protected Image fillImage;

	protected bool m_boolValue;


	[SerializeField]
	public LGToggleSliderEvent onBoolValueChanged;


	public bool boolValue
	{
		get
		{
			return m_boolValue;
		}
		set
		{
			if (m_boolValue != value)
			{
				m_boolValue = value;
				// Listeners run before the slider value is snapped.
				onBoolValueChanged.Invoke(value);
			}
			base.value=value?1:0;
			if(fillImage!=null) {
				fillImage.color = new Color(fillImage.color.r,fillImage.color.g,fillImage.color.b,(m_boolValue)?1f:0f);
			}
		}
	}

	public override float value
	{
		get
		{
			return base.value;
		}
		set
		{
			base.value=value;

			fillImage.color = new Color(fillImage.color.r,fillImage.color.g,fillImage.color.b,value);
		}
	}

	protected override void Awake ()
	{
		base.Awake();

		// Requires fillRect to carry an Image; value and boolValue both use this cached reference.
		fillImage=fillRect.GetComponent<Image>();
		fillImage.color = new Color(fillImage.color.r,fillImage.color.g,fillImage.color.b,value);
	}

	public override void OnPointerUp(PointerEventData eventData)
	{
		base.OnPointerUp(eventData);
		if(interactable)
		{
			// A release more than 10 pixels from the press counts as a drag and snaps to the
			// nearer end, e.g. 0.7 becomes true and 1. A shorter movement counts as a tap and
			// flips the state.
			if(Vector2.Distance(eventData.pressPosition,eventData.position)>10)
			{
				if(value>0.5)
				{
					boolValue=true;
					value=1f;
				}
				else
				{
					boolValue=false;
					value=0f;
				}
			}
			else
			{
				boolValue=!boolValue;
				value=(m_boolValue)?1f:0f;
			}
		}
	}


}
