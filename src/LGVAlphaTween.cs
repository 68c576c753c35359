/*
 * Begin reuses or adds the tween and a CanvasGroup, then restart hands timing to the base class,
 * whose Update calls apply with the eased fraction of the way.
 */
using UnityEngine;

/// <summary>
/// Fades an object with everything under it, through its CanvasGroup.
/// </summary>
public class LGVAlphaTween : LGVTweenBase
{
	protected CanvasGroup m_group;
	protected float m_from;
	protected float m_to;

	public static LGVAlphaTween Begin(GameObject go, float duration, float alpha)
	{
		LGVAlphaTween tween = go.GetComponent<LGVAlphaTween>();
		if (tween == null)
			tween = go.AddComponent<LGVAlphaTween>();
		tween.m_group = go.GetComponent<CanvasGroup>();
		if (tween.m_group == null)
			tween.m_group = go.AddComponent<CanvasGroup>();
		// Starting from the present alpha means a second Begin during a fade carries on without a
		// jump.
		tween.m_from = tween.m_group.alpha;
		tween.m_to = alpha;
		tween.restart(duration);
		return tween;
	}

	protected override void apply(float f)
	{
		m_group.alpha = m_from + (m_to - m_from) * f;
	}
}
