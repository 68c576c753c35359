/*
 * Component with an empty onUnSuccessEnd handler and no state.
 */
using UnityEngine;

namespace SELSALIO.Game.Slots
{
	public class AnimHead : MonoBehaviour
	{
		public AnimHead()
		{

		}

		public void onUnSuccessEnd()
		{
			
		}

	}
}
