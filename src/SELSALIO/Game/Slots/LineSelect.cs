/*
 * Applies a line-group choice only when its toggle turns on: stores the group id, notifies the
 * game, plays a sound and hides the group panel 0.4 s later.
 */
using UnityEngine;

namespace SELSALIO.Game.Slots {
	public class LineSelect : MonoBehaviour {

		public int id;

		// Use this for initialization
		void Start () {
		}

		public void check(bool b) {
			if (b) {
				game.model().groupCurrentSet(id);
				game.lineSelect();
				game.sounds().playLineSelect();
				Invoke("groupLineHide", 0.4F);
			}
		}

		protected void groupLineHide() {
			game.controls().m_linesGroup.SetActive(false);
		}
	}
}
