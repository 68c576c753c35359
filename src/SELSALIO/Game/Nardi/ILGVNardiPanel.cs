namespace SELSALIO.Game.Nardi
{
	/// <summary>
	/// The side panel view (filled by LGVNardiPanel), redrawn by its model.
	/// </summary>
	public interface ILGVNardiPanel
	{
		void update();
	}
}
