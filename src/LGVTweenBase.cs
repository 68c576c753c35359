using UnityEngine;

/// <summary>
/// Base of the tweens: after delay seconds moves its value from start to end over duration
/// seconds, eased by method, one step each frame; destroyOnFinished removes the object at the end.
/// </summary>
public abstract class LGVTweenBase : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn
	}

	public float delay;
	public float duration;
	public Method method = Method.Linear;
	/// <summary>
	/// Eases once more, so the change starts slower still.
	/// </summary>
	public bool steeperCurves;
	public bool destroyOnFinished;

	protected float m_time;

	/// <summary>
	/// Puts the value at the point f of the way, 0 start, 1 end.
	/// </summary>
	protected abstract void apply(float f);

	protected void restart(float seconds)
	{
		duration = seconds;
		m_time = 0f;
		enabled = true;
	}

	void Update()
	{
		m_time += Time.deltaTime;
		float t = m_time - delay;
		if (t < 0f)
			return;
		float f = (t < duration) ? t / duration : 1f;
		if (method == Method.EaseIn)
		{
			f = f * f;
			if (steeperCurves)
				f = f * f;
		}
		apply(f);
		if (t < duration)
			return;
		enabled = false;
		if (destroyOnFinished)
			Destroy(gameObject);
	}
}
