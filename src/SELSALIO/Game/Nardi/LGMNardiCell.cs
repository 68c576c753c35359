using SELSALIO.Game.Common.Board;

namespace SELSALIO.Game.Nardi
{
	/// <summary>
	/// A cell of the nardi board: 0 white's bear-off, 1..24 the points, 25 black's bear-off, 26 and
	/// 27 the white and black bars (short game).
	/// </summary>
	public class LGMNardiCell : LGMBoardCell
	{
		public bool isBearOff() { return isWhiteBearOff() || isBlackBearOff(); }
		public bool isWhiteBearOff() { return m_id == 0; }
		public bool isBlackBearOff() { return m_id == 25; }
		public bool isWhiteBar() { return m_id == 26; }
		public bool isBlackBar() { return m_id == 27; }
	}
}
