namespace SELSALIO.Game.Common
{
	/// <summary>
	/// Marks a slot in a table layout ("Place0"...); context names the seat view that goes there
	/// (the last "_" token of a seat prefab's name).
	/// </summary>
	public class LGVTemplate : LGVObject
	{
		public string context;
	}
}
