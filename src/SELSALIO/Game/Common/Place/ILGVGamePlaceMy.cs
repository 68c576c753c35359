namespace SELSALIO.Game.Common.Place
{
	/// <summary>
	/// The local player's own seat view (filled by LGVGamePlaceMy), whose buttons reach the game
	/// view's onButton*Touch.
	/// </summary>
	public interface ILGVGamePlaceMy : ILGVGamePlace
	{
	}
}
