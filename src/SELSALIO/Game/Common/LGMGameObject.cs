using SELSALIO.Common;

namespace SELSALIO.Game.Common
{
	/// <summary>
	/// Base of the game models: create/destroy life and events of LGObject.
	/// </summary>
	public class LGMGameObject : LGObject
	{
	}
}
