/*
 * Extension methods that fade a UI element, together with its children, through a CanvasGroup on
 * its RectTransform. The Graphic overloads forward to the graphic's RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

public static class LGVRectTransformAlphaExtension {

	/// <summary>
	/// Adds a CanvasGroup on first use. getAlpha reports 1 without adding one.
	/// </summary>
	public static float setAlpha(this RectTransform trans,float newAlpha) {
		CanvasGroup group=trans.GetComponent<CanvasGroup>();
		if(group==null) {
			group=trans.gameObject.AddComponent<CanvasGroup>();
		}
		group.alpha=newAlpha;

		return group.alpha;
	}

	public static float getAlpha(this RectTransform trans) {
		CanvasGroup group=trans.GetComponent<CanvasGroup>();
		if(group==null) {
			return 1;
		}
		return group.alpha;
	}

	public static float setAlpha(this Graphic gr,float newAlpha) {
		return setAlpha(gr.rectTransform,newAlpha);
	}
	public static float getAlpha(this Graphic gr) {
		return getAlpha(gr.rectTransform);
	}
}
