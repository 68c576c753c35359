/*
 * Input field that sets wasDeselected when it loses selection and clears it when it is selected
 * again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LGVInputField : InputField {

	public bool	wasDeselected=false;

	public override void OnSelect(BaseEventData eventData)
	{
		wasDeselected=false;

		base.OnSelect(eventData);
	}

	public override void OnSubmit(BaseEventData eventData)
	{
		base.OnSubmit(eventData);

		if (isFocused) 
		{
		}
	}

	public override void OnDeselect (BaseEventData eventData)
	{
		wasDeselected=true;

		base.OnDeselect(eventData);
	}	

}
