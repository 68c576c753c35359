// Plain stand-in for the movie texture plugin (MMT.MobileMovieTexture): the component and the members the project's
// code calls. There is no video: a movie lasts no time, so Play finishes on the next frame (or on the first frame
// after it is unpaused), firing onFinished.
namespace MMT
{
    public class MobileMovieTexture : UnityEngine.MonoBehaviour
    {
        public delegate void OnFinished(MobileMovieTexture sender);
        public event OnFinished onFinished;

        private bool m_pause;

        public bool IsPlaying { get; private set; }
        public double PlayPosition { get; set; }
        public double Duration => 0;

        public bool Pause
        {
            get => m_pause;
            set
            {
                m_pause = value;
                if (!m_pause && IsPlaying)
                    UnityEngine.PlayerLoop.Post(finish);
            }
        }

        public void Play()
        {
            IsPlaying = true;
            m_pause = false;
            PlayPosition = 0;
            UnityEngine.PlayerLoop.Post(finish);
        }

        public void Stop()
        {
            IsPlaying = false;
            m_pause = false;
            PlayPosition = 0;
        }

        private void finish()
        {
            if (!this || !IsPlaying || m_pause)
                return;
            IsPlaying = false;
            PlayPosition = Duration;
            onFinished?.Invoke(this);
        }
    }
}
