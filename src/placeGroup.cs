using UnityEngine;

/// <summary>
/// One seat layout of LGVBigTable: the group object and its seat anchors.
/// </summary>
[System.Serializable]
public class placeGroup
{
	public GameObject placeGroupParent;
	public RectTransform[] place;
}
