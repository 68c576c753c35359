using UnityEngine;

/// <summary>
/// Scales an object to a local scale.
/// </summary>
public class LGVScaleTween : LGVTweenBase
{
	private Vector3 m_from;
	private Vector3 m_to;

	public static LGVScaleTween Begin(GameObject go, float duration, Vector3 scale)
	{
		LGVScaleTween tween = begin<LGVScaleTween>(go, duration);
		tween.m_from = go.transform.localScale;
		tween.m_to = scale;
		return tween;
	}

	protected override void sample(float factor)
	{
		transform.localScale = Vector3.Lerp(m_from, m_to, factor);
	}
}
