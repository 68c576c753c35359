/*
 * Vertical scroll wheel that snaps to evenly spaced rows, using Vlg.padding.top as the row step.
 * Row i sits at content y = i × step. When no drag is active, LateUpdate first moves toward any
 * requested row (gotoPos). Otherwise it reports onItemChanged whenever the nearest row changes.
 * Once speed drops below maxVelocity, it pulls the content toward the nearest row and fires
 * onItemStop once for each newly settled row.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Picker : ScrollRect, IPointerClickHandler
{
	[System.Serializable]
	public class PagerEvent : UnityEvent<int>
	{
	}

	[SerializeField]
	protected VerticalLayoutGroup Vlg;

	protected RectTransform MyRecttransform;

	protected bool m_Dragging1;

	[SerializeField]
	protected float maxVelocity = 10f;

	protected int curSelected;

	protected int prevSelected;

	[SerializeField]
	protected PagerEvent m_OnItemChanged = new PagerEvent();

	[SerializeField]
	protected PagerEvent m_OnItemStop = new PagerEvent();

	/// <summary>
	/// -1 means no target row is requested.
	/// </summary>
	protected int gotoPos = -1;

	public PagerEvent onItemChanged
	{
		get
		{
			return m_OnItemChanged;
		}
		set
		{
			m_OnItemChanged = value;
		}
	}

	public PagerEvent onItemStop
	{
		get
		{
			return m_OnItemStop;
		}
		set
		{
			m_OnItemStop = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		MyRecttransform = GetComponent<RectTransform>();
		// Whatever is set in the Inspector, the wheel scrolls only vertically with elastic,
		// inertial movement, and the viewport is cleared.
		horizontal = false;
		vertical = true;
		movementType = MovementType.Elastic;
		elasticity = 0.1f;
		inertia = true;
		decelerationRate = 0.135f;
		scrollSensitivity = 1f;
		viewport = null;
	}

	protected override void OnRectTransformDimensionsChange()
	{
		base.OnRectTransformDimensionsChange();
	}

	public override void OnBeginDrag(PointerEventData eventData)
	{
		base.OnBeginDrag(eventData);
		if (eventData.button != PointerEventData.InputButton.Left)
		{
			return;
		}
		if (!IsActive())
		{
			return;
		}
		m_Dragging1 = true;
		// Starting a drag cancels any pending target row so the user keeps control.
		gotoPos = -1;
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		base.OnEndDrag(eventData);
		if (eventData.button != PointerEventData.InputButton.Left)
		{
			return;
		}
		m_Dragging1 = false;
		gotoPos = -1;
	}

	public void SetElementImmediate(int pos)
	{
		if (pos < 0)
		{
			pos = 0;
		}
		else if (pos > base.content.childCount - 1)
		{
			pos = base.content.childCount - 1;
		}
		// The content jumps straight to the row, e.g. pos 5 with a step of 40 gives y = 200.
		// gotoPos stays set until LateUpdate finds that row nearest and clears it.
		gotoPos = pos;
		float f = (float)gotoPos * Vlg.padding.top;
		base.content.anchoredPosition = Vector2.up * f;
	}

	public void SetElement(int pos)
	{
		if (pos < 0)
		{
			pos = 0;
		}
		else if (pos > base.content.childCount - 1)
		{
			pos = base.content.childCount - 1;
		}
		// Only records the target; LateUpdate animates the move.
		gotoPos = pos;
	}

	public virtual void OnPointerClick(PointerEventData eventData)
	{
		Vector2 localPoint = Vector2.zero;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(base.viewRect, eventData.position, eventData.pressEventCamera, out localPoint);
		// Clicks in the upper third of the view go up one row, and clicks in the lower third go
		// down one. At row 0 an upward click sets gotoPos to -1, which requests nothing.
		if (0f - localPoint.y < base.viewRect.rect.height / 3f)
		{
			gotoPos = curSelected - 1;
		}
		else if (0f - localPoint.y > base.viewRect.rect.height * 2f / 3f)
		{
			SetElement(curSelected + 1);
		}
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		if (!m_Dragging1)
		{
			// Nearest row from the current offset: y = 130 with a step of 40 rounds 3.25 down to
			// row 3, clamped to the rows that exist.
			int num = Mathf.RoundToInt(base.content.anchoredPosition.y / Vlg.padding.top);
			if (num < 0)
			{
				num = 0;
			}
			else if (num > base.content.childCount - 1)
			{
				num = base.content.childCount - 1;
			}
			if (gotoPos > -1)
			{
				float num2 = (float)gotoPos * Vlg.padding.top;
				// Moves one unit toward the target and sets velocity to twice the remaining
				// distance. Change and stop events are skipped until the target row is the nearest
				// one.
				base.content.anchoredPosition += Vector2.up * Mathf.Sign(num2 - base.content.anchoredPosition.y);
				base.velocity = new Vector2(0f, (num2 - base.content.anchoredPosition.y) * 2f);
				if (gotoPos == num)
				{
					gotoPos = -1;
				}
				return;
			}
			if (curSelected != num)
			{
				onItemChanged.Invoke(num);
				curSelected = num;
			}
			if (Mathf.Abs(base.velocity.y) < maxVelocity)
			{
				float num3 = (float)num * Vlg.padding.top;
				// Snap velocity is twice the distance to the nearest row, so the motion slows as
				// it gets close.
				base.velocity = new Vector2(0f, (num3 - base.content.anchoredPosition.y) * 2f);
				// prevSelected makes onItemStop fire once per row the wheel settles on, not on
				// every slow frame.
				if (prevSelected != num)
				{
					prevSelected = num;
					onItemStop.Invoke(num);
				}
			}
		}
	}
}
