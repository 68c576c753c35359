using UnityEngine;

namespace SELSALIO.Game.Common
{
	/// <summary>
	/// A game view the player can touch (card, card row, board cell, checker, the game itself). It
	/// belongs to its game view m_owner; m_active says whether it takes touches now. A touch that
	/// was captured on it (see LGVBoard) ends in onTouch; the swipe recognizer calls swipe*.
	/// </summary>
	public class LGVActiveObject : LGVGameObject
	{
		public LGVGame m_owner;
		public bool m_active = true;
		public int m_index;

		public override void touchesEnded(Vector2 touch)
		{
			onTouch();
		}

		protected virtual void onTouch()
		{
		}

		/// <summary>
		/// Lays the view out again from its model.
		/// </summary>
		public virtual void restore()
		{
		}

		public virtual void swipeUp()
		{
		}

		public virtual void swipeDown()
		{
		}

		public virtual void swipeLeft()
		{
		}

		public virtual void swipeRight()
		{
		}
	}
}
