/*
 * Loading indicator that holds its Animator; hide and unHide come from its base.
 */
using UnityEngine;

public class LGVLoader : LGVObject {

	[SerializeField]
	protected Animator animator;

}
