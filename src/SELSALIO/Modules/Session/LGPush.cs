namespace SELSALIO.Modules.Session
{
	/// <summary>
	/// Push notifications. Plain stand-in: this platform has no push service, so signing up
	/// gets no token and the session never sends one.
	/// </summary>
	public static class LGPush
	{
		public static string m_token = null;

		public static void signPush()
		{
		}
	}
}
