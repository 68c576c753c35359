namespace SELSALIO.Game.Common.Place
{
	/// <summary>
	/// The view showing a seated user (filled by LGVGameUser).
	/// </summary>
	public interface ILGVGameUser
	{
	}
}
