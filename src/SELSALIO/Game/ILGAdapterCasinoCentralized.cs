namespace SELSALIO.Game
{
	/// <summary>
	/// Marks the casino adapter (centralized turns); nothing is called through it.
	/// </summary>
	public interface ILGAdapterCasinoCentralized
	{
	}
}
