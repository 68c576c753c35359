/*
 * Scroll-line base that calls its onCreate hook from Unity's Start; subclasses override the hook.
 */
using UnityEngine;
using UnityEngine.UI;

public class LGVPickerLineBase : LGVObject
{
	public ScrollRect m_scroll;

	public int m_width;

	protected virtual void onCreate()
	{
	}

	private void Start()
	{
		onCreate();
	}

	private void Update()
	{
	}
}
