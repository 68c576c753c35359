using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Durak.Place
{
	/// <summary>
	/// The local player's Durak seat view (filled by LGVDurakPlaceMy).
	/// </summary>
	public interface ILGVDurakPlaceMy : ILGVGamePlaceMy
	{
	}
}
