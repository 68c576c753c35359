/*
 * Image that turns fully transparent while it has no sprite, and restores its last non-zero alpha
 * once a sprite is set.
 */
using UnityEngine.UI;

using UnityEngine;

public class LGVImageBase : Image {

	protected float oldalpha=1f;

	public override void SetAllDirty ()
	{
		base.SetAllDirty();

		if(sprite==null) {
			if(color.a!=0f) oldalpha=color.a;
			color = new Color(color.r,color.g,color.b,0f);
		}
		else
		if(color.a==0) {
			color = new Color(color.r,color.g,color.b,oldalpha);
		}

	}

}
