/*
 * Begin reuses or adds the tween and restarts it from the current local scale; the base class's
 * Update then passes the eased fraction to apply.
 */
using UnityEngine;

/// <summary>
/// Scales an object to a given local scale.
/// </summary>
public class LGVScaleTween : LGVTweenBase
{
	protected Vector3 m_from;
	protected Vector3 m_to;

	public static LGVScaleTween Begin(GameObject go, float duration, Vector3 scale)
	{
		LGVScaleTween tween = go.GetComponent<LGVScaleTween>();
		if (tween == null)
			tween = go.AddComponent<LGVScaleTween>();
		tween.m_from = go.transform.localScale;
		tween.m_to = scale;
		tween.restart(duration);
		return tween;
	}

	protected override void apply(float f)
	{
		// At f 0.5, going from (1,1,1) to (2,2,2) gives (1.5,1.5,1.5).
		transform.localScale = Vector3.Lerp(m_from, m_to, f);
	}
}
