using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Board {
	/// <summary>
	/// Frame animation on an image: shows its sprites in turn, one pass taking the seconds given to
	/// open, Repeat passes (counted down while playing), then stops and calls onFinish.
	/// </summary>
	public class LGVSpriteAnim : MonoBehaviour
	{
		[SerializeField] protected Image m_image;
		[SerializeField] protected Sprite[] m_sprites;

		public System.Action<LGVSpriteAnim> onFinish;
		public int Repeat;

		protected float m_length;
		protected float m_time;
		protected bool m_playing;

		public bool isPlaying
		{
			get { return m_playing; }
		}

		public void open(float length, int repeat)
		{
			m_length = length;
			Repeat = repeat;
		}

		public void Play()
		{
			m_time = 0f;
			m_playing = true;
		}

		/// <summary>
		/// Stops where it is, without onFinish.
		/// </summary>
		public void Stop()
		{
			m_playing = false;
		}

		void Update()
		{
			if (!m_playing)
				return;
			m_time += Time.deltaTime;
			if (m_time >= m_length)
			{
				m_time = 0f;
				Repeat--;
				if (Repeat <= 0)
				{
					m_playing = false;
					if (onFinish != null)
						onFinish(this);
					return;
				}
			}
			if (m_image != null && m_sprites != null && m_sprites.Length > 0 && m_length > 0f)
				m_image.sprite = m_sprites[(int)(m_time / m_length * m_sprites.Length) % m_sprites.Length];
		}
	}
}
