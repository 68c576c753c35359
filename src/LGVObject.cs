using System;
using UnityEngine;
using SELSALIO.Common.Events;
using SELSALIO.Modules;

/// <summary>
/// Base of the views. The engine messages Awake, Start and Update go to onAwake, onStart and
/// onUpdate; Update also runs the move, scale, alpha and rotate animations frame by frame, in
/// local coordinates and seconds. Events, log and texts work as on LGObject, with this view as
/// sender or receiver.
/// </summary>
public class LGVObject : MonoBehaviour
{
	private static long m_uniqueCount = 0;

	[NonSerialized] protected long m_uniqueId = System.Threading.Interlocked.Increment(ref m_uniqueCount);
	[NonSerialized] protected bool m_started = false;

	public Action<LGVObject> onMoveEnd;
	public Action<LGVObject> onAlphaEnd;
	public Action<LGVObject> onRotateBegin;
	public Action<LGVObject> onRotateEnd;

	// one animation channel: values go from m_from to m_to over m_duration after m_delay
	private class LGVAnimation
	{
		public float[] m_from;
		public float[] m_to;
		public float m_duration;
		public float m_delay;
		public float m_time;
		public bool m_begun;
	}

	private LGVAnimation m_move;
	private LGVAnimation m_scale;
	private LGVAnimation m_alpha;
	private LGVAnimation m_rotate;

	#region life

	private void Awake()
	{
		onAwake();
	}

	private void Start()
	{
		m_started = true;
		onStart();
	}

	private void Update()
	{
		animate(Time.deltaTime);
		onUpdate();
	}

	protected virtual void onAwake()
	{
	}

	public virtual void onStart()
	{
	}

	public virtual void onUpdate()
	{
	}

	protected LGApplication app()
	{
		return LGApplication.app();
	}

	#endregion

	#region objects

	/// <summary>
	/// The prefab instantiate() copies: the object itself unless a subclass picks another.
	/// </summary>
	protected virtual GameObject getPrefab()
	{
		return gameObject;
	}

	public GameObject instantiate()
	{
		return Instantiate(getPrefab());
	}

	/// <summary>
	/// An empty holder placed under parent, e.g. one grid cell that a prefab copy then goes into.
	/// </summary>
	public static RectTransform CreateChildrenGameObject(RectTransform parent)
	{
		GameObject holder = new GameObject("children", typeof(RectTransform));
		RectTransform rect = holder.GetComponent<RectTransform>();
		rect.SetParent(parent, false);
		return rect;
	}

	/// <summary>
	/// The component T of the first object named childName in this tree, null if none.
	/// </summary>
	public T find<T>(string childName)
	{
		foreach (Transform t in GetComponentsInChildren<Transform>(true))
		{
			if (t.name != childName) continue;
			T component = t.GetComponent<T>();
			if (component != null) return component;
		}
		return default(T);
	}

	public T find<T>()
	{
		return GetComponentInChildren<T>();
	}

	public virtual void hide()
	{
		gameObject.SetActive(false);
	}

	public void unHide()
	{
		gameObject.SetActive(true);
	}

	public void bringToFront()
	{
		transform.SetAsLastSibling();
	}

	public void bringSubviewToFront(LGVObject view)
	{
		view.transform.SetAsLastSibling();
	}

	// the child goes off at once (no more Update this frame) and is destroyed at the frame's end
	public void removeChild(LGVObject view)
	{
		view.gameObject.SetActive(false);
		Destroy(view.gameObject);
	}

	#endregion

	#region animation

	public float x()
	{
		return transform.localPosition.x;
	}

	public float y()
	{
		return transform.localPosition.y;
	}

	public float rotation()
	{
		return transform.localEulerAngles.z;
	}

	public void moveTo(float x, float y, float duration = 0, float delay = 0)
	{
		m_move = animation(new float[] {this.x(), this.y()}, new float[] {x, y}, duration, delay);
		moveStep(0);
	}

	public void move(float dx, float dy, float duration = 0, float delay = 0)
	{
		moveTo(x() + dx, y() + dy, duration, delay);
	}

	public void scaleTo(float sx, float sy, float duration = 0, float delay = 0)
	{
		Vector3 scale = transform.localScale;
		m_scale = animation(new float[] {scale.x, scale.y}, new float[] {sx, sy}, duration, delay);
		scaleStep(0);
	}

	public void alphaTo(float alpha, float duration = 0, float delay = 0)
	{
		m_alpha = animation(new float[] {GetComponent<RectTransform>().getAlpha()}, new float[] {alpha}, duration, delay);
		alphaStep(0);
	}

	/// <summary>
	/// Turns to the angle in degrees by the shorter way, e.g. from -5 to 5 through 0.
	/// </summary>
	public void rotateTo(float angle, float duration = 0, float delay = 0)
	{
		float from = rotation();
		float turn = (((angle - from) % 360) + 540) % 360 - 180;
		m_rotate = animation(new float[] {from}, new float[] {from + turn}, duration, delay);
		rotateStep(0);
	}

	public void rotate2(float angle, float duration, float delay)
	{
		rotateTo(angle, duration, delay);
	}

	private LGVAnimation animation(float[] from, float[] to, float duration, float delay)
	{
		LGVAnimation a = new LGVAnimation();
		a.m_from = from;
		a.m_to = to;
		a.m_duration = duration;
		a.m_delay = delay;
		a.m_time = 0;
		a.m_begun = false;
		return a;
	}

	// A call without duration and delay ends at once; an end callback may start the next
	// animation of its channel.
	private void animate(float dt)
	{
		moveStep(dt);
		scaleStep(dt);
		alphaStep(dt);
		rotateStep(dt);
	}

	private void moveStep(float dt)
	{
		float[] v = step(ref m_move, dt);
		if (v == null) return;
		transform.localPosition = new Vector3(v[0], v[1], transform.localPosition.z);
		if (m_move == null && onMoveEnd != null) onMoveEnd(this);
	}

	private void scaleStep(float dt)
	{
		float[] v = step(ref m_scale, dt);
		if (v == null) return;
		transform.localScale = new Vector3(v[0], v[1], transform.localScale.z);
	}

	private void alphaStep(float dt)
	{
		float[] v = step(ref m_alpha, dt);
		if (v == null) return;
		GetComponent<RectTransform>().setAlpha(v[0]);
		if (m_alpha == null && onAlphaEnd != null) onAlphaEnd(this);
	}

	private void rotateStep(float dt)
	{
		bool begun = m_rotate != null && m_rotate.m_begun;
		float[] v = step(ref m_rotate, dt);
		if (v == null) return;
		bool end = m_rotate == null;
		if (!begun && onRotateBegin != null) onRotateBegin(this);
		Vector3 angles = transform.localEulerAngles;
		transform.localEulerAngles = new Vector3(angles.x, angles.y, v[0]);
		if (end && onRotateEnd != null) onRotateEnd(this);
	}

	// The channel's values after dt more seconds, null while it waits for its delay or runs
	// no animation; a channel that reaches its end is cleared.
	private float[] step(ref LGVAnimation a, float dt)
	{
		if (a == null) return null;

		a.m_time += dt;
		if (a.m_time < a.m_delay) return null;
		a.m_begun = true;

		float t = a.m_duration > 0 ? (a.m_time - a.m_delay) / a.m_duration : 1;
		if (t > 1) t = 1;

		float[] value = new float[a.m_to.Length];
		for (int i = 0; i < value.Length; ++i)
		{
			value[i] = a.m_from[i] + (a.m_to[i] - a.m_from[i]) * t;
		}
		if (t >= 1) a = null;
		return value;
	}

	#endregion

	#region log and text

	public void logMsg(string msg)
	{
		Debug.Log(GetType().Name + ": " + msg);
	}

	public string localizable(string key)
	{
		return localizable(key, key);
	}

	public string localizable(string key, string def)
	{
		return SELSALIO.Common.LGLocalizator.text(key, def);
	}

	#endregion

	#region events

	public bool eventSign(string name, Action<LGEvent> action)
	{
		return LGEventManager.manager().eventSign(this, name, action);
	}

	public bool eventUnsign(string name, Action<LGEvent> action)
	{
		return LGEventManager.manager().eventUnsign(this, name, action);
	}

	/// <summary>
	/// true when some sign was removed.
	/// </summary>
	public bool eventUnsignAll()
	{
		return LGEventManager.manager().eventUnsignAll(this) > 0;
	}

	public LGEvent eventSend(string name, object data)
	{
		return LGEventManager.manager().eventSend(this, name, data);
	}

	public LGEvent eventSend(string name, object data, long error)
	{
		return LGEventManager.manager().eventSend(this, name, data, error);
	}

	public LGEvent eventDelay(string name, object data, long error)
	{
		return LGEventManager.manager().eventDelay(this, name, data, error);
	}

	public LGEventSchedule eventSchedule(string name, long count, long period, long delay, object data)
	{
		return LGEventManager.manager().eventSchedule(this, name, count, period, delay, data);
	}

	public bool eventUnschedule(string name)
	{
		return LGEventManager.manager().eventUnschedule(this, name);
	}

	public long eventUnscheduleAll()
	{
		return LGEventManager.manager().eventUnscheduleAll(this);
	}

	#endregion
}
