using UnityEngine;

namespace SELSALIO.Game.Common.Board
{
	/// <summary>
	/// A board cell view (filled by LGVBoardCell), redrawn by its model cell.
	/// </summary>
	public interface ILGVBoardCell
	{
		Transform transform { get; }

		void update();
	}
}
