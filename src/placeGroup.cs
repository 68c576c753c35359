using UnityEngine;

/// <summary>
/// One seat layout of the big table: the group object and its seat anchors.
/// </summary>
[System.Serializable]
public class placeGroup
{
	public GameObject placeGroupParent;
	public RectTransform[] place;
}
