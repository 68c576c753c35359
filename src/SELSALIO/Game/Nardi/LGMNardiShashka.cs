using SELSALIO.Game.Common.Board;

namespace SELSALIO.Game.Nardi
{
	/// <summary>
	/// A nardi checker: white ones are 1..15, black ones 16..30.
	/// </summary>
	public class LGMNardiShashka : LGMShashka
	{
	}
}
