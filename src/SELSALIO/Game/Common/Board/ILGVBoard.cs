namespace SELSALIO.Game.Common.Board
{
	/// <summary>
	/// A board view (filled by LGVBoard): turned when the colour at the bottom changes, redrawn by
	/// its model.
	/// </summary>
	public interface ILGVBoard
	{
		bool m_rotate { get; set; }

		void update();
	}
}
