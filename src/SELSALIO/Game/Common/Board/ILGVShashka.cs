namespace SELSALIO.Game.Common.Board
{
	/// <summary>
	/// A checker view (filled by LGVShashka), redrawn by its model checker.
	/// </summary>
	public interface ILGVShashka
	{
		void update();
	}
}
