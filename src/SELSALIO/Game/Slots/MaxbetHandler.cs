/*
 * Handles the max-bet button: switches on the last toggle of the bet list and the last of the line
 * list, then plays the max-bet sound.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots {
	public class MaxbetHandler : MonoBehaviour {

		protected SlotModel m_model;
		protected Toggle m_betMax;
		protected Toggle m_lineMax;

		// Use this for initialization
		void Start () {
			m_model = game.model();

			int n;
			// Both arrays must be non-empty, since Length-1 picks the final entry.
			n = game.controls().m_tBets.Length-1;
			m_betMax = game.controls().m_tBets[n].GetComponent<Toggle>();

			n = game.controls().m_tLines.Length-1;
			m_lineMax = game.controls().m_tLines[n].GetComponent<Toggle>();
		}

		public void onMaxbet() {
			if (m_betMax) m_betMax.isOn = true;
			if (m_lineMax) m_lineMax.isOn = true;

			game.sounds().playBetMax();
		}
	}
}
