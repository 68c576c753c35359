using GameCenter;
using SELSALIO.Common;

namespace SELSALIO.Modules
{
    /// <summary>
    /// Game center sign-in of the device's player. initGameCenter starts the platform's sign-in,
    /// and every wake signs in again while the player is not signed in, unless m_skip asks to
    /// leave that one wake alone (set before the camera, the gallery or a purchase hand the
    /// screen to another window, whose return is a wake). Each finished sign-in sends
    /// eventGameCenterAuth, with error 1 when it failed.
    /// </summary>
    public class LGGameCenter : LGObject
    {
        public static string eventGameCenterAuth = "/event/gamecenter/auth";

        public bool m_skip = false;
        protected bool m_processing = false;

        public LGGameCenter()
            : base()
        {
            m_uniqueName = "game center";
        }

        public void initGameCenter()
        {
            logMsg("init...");
            auth();
        }

        public void wake()
        {
            if (m_skip)
            {
                m_skip = false;
                return;
            }
            if (!isInit())
            {
                auth();
            }
        }

        public void sleep()
        {
            // The platform keeps the sign-in while the application sleeps.
        }

        public bool isInit()
        {
            return GameCenterPlayer.authenticated;
        }

        public bool isAuthProcessing()
        {
            return m_processing;
        }

        public string playerId()
        {
            return GameCenterPlayer.id;
        }

        protected void auth()
        {
            if (m_processing)
            {
                return;
            }
            m_processing = true;
            GameCenterPlayer.Authenticate(onAuth);
        }

        protected void onAuth(bool ok)
        {
            m_processing = false;
            logMsg(ok ? "auth ok, player " + playerId() : "auth failed");
            eventSend(eventGameCenterAuth, this, ok ? 0 : 1);
        }
    }
}
