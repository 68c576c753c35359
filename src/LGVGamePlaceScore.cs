/*
 * Holds scene references for three coloured bars with text labels and a backing rectangle; it has
 * no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;

public class LGVGamePlaceScore : LGVObject
{
	[SerializeField] protected RectTransform m_back;
	public RectTransform m_color1;
	public Text m_label1;
	public RectTransform m_color2;
	public Text m_label2;
	public RectTransform m_color3;
	public Text m_label3;
}
