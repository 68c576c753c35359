/*
 * Base for picker modals. On start it calls the onCreate hook through create. Update runs
 * onFirstUpdate once on the first frame and then onUpdate every frame. Closing, either through the
 * hardware back button or the close press, hides the modal registered under the LGVPickerBase
 * type, whatever the subclass.
 */
using UnityEngine;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;

public class LGVPickerBase : LGVModal
{
	public RectTransform m_body;

	protected bool m_firstUpdate;

	protected virtual void onCreate()
	{
	}

	protected virtual void onFirstUpdate()
	{
	}

	public override void onUpdate()
	{
	}

	public override void onHardBackButtonPress()
	{
		close();
	}

	public virtual void close()
	{
		LGApplication.app().modalmanager().modalHide(typeof(LGVPickerBase), true);
	}

	public void onClosePress()
	{
		close();
	}

	public bool create()
	{
		onCreate();
		// The result reports whether m_body is assigned and is ignored by onStart.
		return m_body != null;
	}

	public void destroy()
	{
	}

	public override void onStart()
	{
		base.onStart();
		m_firstUpdate = true;
		create();
	}

	private void Update()
	{
		if (m_firstUpdate)
		{
			onFirstUpdate();
			m_firstUpdate = false;
		}
		onUpdate();
	}
}
