namespace SELSALIO.Modules.Session
{
    /// <summary>
    /// Push notifications of the device. signPush asks the platform for a push token; there is no
    /// push service here, so the request is only recorded and m_token stays empty, which leaves
    /// LGSession.tokenQuery nothing to send.
    /// </summary>
    public static class LGPush
    {
        public static string m_token = null;

        private static bool m_signed = false;

        public static void signPush()
        {
            m_signed = true;
            UnityEngine.Debug.Log("push: signed, no push service");
        }
    }
}
