namespace SELSALIO.Game.Common.Gof
{
	/// <summary>
	/// Join types of a table as LGGameBase.m_joinType holds them (0 is a waiter).
	/// </summary>
	public class LGMGofTable
	{
		public const int Player = 1;
		public const int Watcher = 2;
	}
}
