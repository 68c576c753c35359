using UnityEngine;

/// <summary>
/// Fades an object, with everything under it, to an alpha through its CanvasGroup.
/// </summary>
public class LGVAlphaTween : LGVTweenBase
{
	private float m_from;
	private float m_to;
	private CanvasGroup m_group;

	public static LGVAlphaTween Begin(GameObject go, float duration, float alpha)
	{
		LGVAlphaTween tween = begin<LGVAlphaTween>(go, duration);
		tween.m_group = go.GetComponent<CanvasGroup>();
		if (tween.m_group == null)
			tween.m_group = go.AddComponent<CanvasGroup>();
		tween.m_from = tween.m_group.alpha;
		tween.m_to = alpha;
		return tween;
	}

	protected override void sample(float factor)
	{
		m_group.alpha = m_from + (m_to - m_from) * factor;
	}
}
