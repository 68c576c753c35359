/*
 * An LGVObject subclass that adds only an empty constructor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots
{
	public class GameDispatcher : LGVObject
	{
		public GameDispatcher()
		{

		}
	}
}
