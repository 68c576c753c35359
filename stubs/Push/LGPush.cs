// Plain stand-in for the platform's push service (LGPush, called by LGSession and LGNSession): this platform has no
// push service, so signing up gets no token and the session never sends one.
namespace SELSALIO.Modules.Session
{
	public static class LGPush
	{
		public static string m_token = null;

		public static void signPush()
		{
		}
	}
}
