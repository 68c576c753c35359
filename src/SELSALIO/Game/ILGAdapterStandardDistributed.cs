namespace SELSALIO.Game
{
	/// <summary>
	/// Marks a standard adapter serving a distributed game (the clients run the rules); nothing is called through it.
	/// </summary>
	public interface ILGAdapterStandardDistributed
	{
	}
}
