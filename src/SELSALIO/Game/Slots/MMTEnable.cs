/*
 * Rewinds the movie each time this object is enabled, and restarts playback on every enable after
 * the first.
 */
using UnityEngine;
using MMT;

namespace SELSALIO.Game.Slots {
	public class MMTEnable : MonoBehaviour {

		public MobileMovieTexture mmt;

		private bool m_isAwake = false;

		void Awake() {
			m_isAwake = true;
		}

		void OnEnable() {
			mmt.PlayPosition = 0;
			if (!m_isAwake) mmt.Play();
			m_isAwake = false;
		}
	}
}
