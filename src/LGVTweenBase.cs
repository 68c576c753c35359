using UnityEngine;

/// <summary>
/// Base of the tweens: after delay seconds it moves its value from the start to the end over
/// duration seconds along method, then stops; destroyOnFinished then destroys the object.
/// </summary>
public abstract class LGVTweenBase : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
	}

	public Method method = Method.Linear;
	public bool steeperCurves = false;
	public float delay = 0f;
	public float duration = 1f;
	public bool destroyOnFinished = false;

	private float m_time = 0f;

	protected static T begin<T>(GameObject go, float duration) where T : LGVTweenBase
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
			tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.m_time = 0f;
		tween.enabled = true;
		return tween;
	}

	void Update()
	{
		m_time += Time.deltaTime;
		if (m_time < delay)
			return;

		float t = duration > 0f ? System.Math.Min((m_time - delay) / duration, 1f) : 1f;
		if (method == Method.EaseIn)
		{
			// Slow start: the curve follows the last quarter of a sine wave.
			t = 1f - (float)System.Math.Sin(0.5 * System.Math.PI * (1f - t));
			if (steeperCurves)
				t *= t;
		}
		sample(t);

		if (m_time - delay >= duration)
		{
			enabled = false;
			if (destroyOnFinished)
				Destroy(gameObject);
		}
	}

	/// <summary>
	/// Applies the value at factor 0 (start) to 1 (end).
	/// </summary>
	protected abstract void sample(float factor);
}
