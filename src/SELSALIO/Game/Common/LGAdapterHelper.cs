namespace SELSALIO.Game.Common
{
	/// <summary>
	/// Names for LGGameBase.m_joinType as the result screens compare it.
	/// </summary>
	public class LGAdapterHelper
	{
		public static class JoinAction
		{
			public const int PLAYER = 1;
			public const int WATCHER = 2;
		}
	}
}
