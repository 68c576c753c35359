/*
 * Button that tells a short press from a long one. Pointer-down records the time, and Update fires
 * onLongPress once the press has lasted longer than longPressDelay. The click that follows is then
 * swallowed, so onClick does not fire for it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

using SELSALIO.Common;

public class LGVButtonLongShort : Button
{
	[System.Serializable]
	public class LGVLongPressEvent : UnityEvent
	{
	}

	[SerializeField]
	protected LGVLongPressEvent m_OnLongPress;



	public LGVLongPressEvent onLongPress
	{
		get {return m_OnLongPress;}
		set {m_OnLongPress=value;}
	}



	protected long	clickStart=0;

	private bool	longPressFired=false;

	/// <summary>
	/// Uses the same unit as LGCommon.now().
	/// </summary>
	public long	longPressDelay=1000;

	protected LGVButtonLongShort()
	{
		m_OnLongPress=new LGVLongPressEvent();
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		if(eventData.button!=PointerEventData.InputButton.Left)
			return;
		// Update sets longPressFired, so a press already reported as long does not also raise
		// onClick. Base OnPointerClick is not called, so onClick is invoked here directly.
		if(!IsActive() || !IsInteractable() || longPressFired)
			return;
		
		if(clickStart>0 && (LGCommon.now()-clickStart)>longPressDelay) {
			onLongPress.Invoke();
			clickStart=0;
		}
		else
			onClick.Invoke();

	}

	public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
	{
		base.OnPointerDown(eventData);

		clickStart=LGCommon.now();
		longPressFired=false;
	}

	public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
	{
		base.OnPointerUp(eventData);
		clickStart=0;
	}

	void Update()
	{
		if(clickStart>0 && (LGCommon.now()-clickStart)>longPressDelay) {
			onLongPress.Invoke();
			clickStart=0;
			longPressFired=true;
		}
	}
}
