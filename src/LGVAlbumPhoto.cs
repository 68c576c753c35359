/*
 * Image view that also shows a caption through an optional label.
 */
using UnityEngine;
using UnityEngine.UI;

public class LGVAlbumPhoto : LGVSimpleImage {

	[SerializeField]
	protected Text m_label;

	protected LGVAlbumPhoto() {
	}

	public void setLabel(string aa)
	{
		if (m_label!=null)
			m_label.text = aa;
	}

}
