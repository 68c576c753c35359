namespace SELSALIO.Game
{
	/// <summary>
	/// Marks a standard adapter serving a centralized game (the server runs the rules); nothing is called through it.
	/// </summary>
	public interface ILGAdapterStandardCentralized
	{
	}
}
