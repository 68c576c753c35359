/*
 * Shows one numbered line through Lines while the pointer is over this object, and removes every
 * normal line when the pointer leaves.
 */
using UnityEngine;

namespace SELSALIO.Game.Slots {
	public class LineCapOver : MonoBehaviour {

		protected Lines m_lines;

		protected int m_id;

		// Use this for initialization
		void Start () {
			m_lines = game.controls().m_lines.GetComponent<Lines>();
		}

		public void idSet(int id) {
			m_id = id;
		}

		/// <summary>
		/// Needs idSet to have run first, and Start to have fetched m_lines.
		/// </summary>
		public void onPointerEnter() {
			m_lines.showLineNormal(m_id);
		}

		public void onPointerExit() {
			m_lines.deleteLinesNormal();
		}

	}
}
