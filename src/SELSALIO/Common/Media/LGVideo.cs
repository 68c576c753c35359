/*
 * Drives a MobileMovieTexture shown through an Image. Start falls back to this object's Image,
 * assigns the mobile material, finds the texture among the children and subscribes an empty finish
 * handler. The remaining methods only forward to that texture, so Start must have run first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Common.Media
{
	public class LGVideo : MonoBehaviour
	{
		public Material m_standaloneMovieMaterial;
		public Material m_mobileMovieMaterial;
		
		public MMT.MobileMovieTexture m_movieTexture;
		public Image m_movieView;
		
		private void OnFinished(MMT.MobileMovieTexture sender)
		{
		}
		
		void Start () 
		{
			if (m_movieView == null) m_movieView = GetComponent<Image>();

			m_movieView.material	= m_mobileMovieMaterial;
			m_movieTexture			= GetComponentInChildren<MMT.MobileMovieTexture>();
			
			m_movieTexture.onFinished += OnFinished;
		}

		public void Play()
		{
			// A fresh Play happens only when the movie is neither paused nor playing; otherwise
			// clearing Pause resumes a paused movie and leaves a playing one unchanged.
			if(m_movieTexture.Pause == false && m_movieTexture.IsPlaying == false)
			{
				m_movieTexture.Play();
			}
			else
			{
				m_movieTexture.Pause = false;
			}
		}
		
		public void Pause()
		{
			// Pause is set only while the movie is playing.
			if(m_movieTexture.IsPlaying)
				m_movieTexture.Pause = true;
		}
		
		public void Stop()
		{
			m_movieTexture.Stop();
		}
		
		public bool isPlaying()
		{
			return m_movieTexture.IsPlaying;
		}

		public double playPosition()
		{
			return m_movieTexture.PlayPosition;
		}

		public double duration()
		{
			return m_movieTexture.Duration;
		}

		public void playPositionSet(double f)
		{
			m_movieTexture.PlayPosition = f;
		}
	}
}
