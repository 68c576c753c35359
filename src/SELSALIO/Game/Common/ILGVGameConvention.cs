namespace SELSALIO.Game.Common
{
	/// <summary>
	/// The convention (table set-up) screen a creator fills in; it applies its convention through
	/// m_adapter.
	/// </summary>
	public interface ILGVGameConvention
	{
		LGGameBase m_adapter { get; set; }

		void create();
		void show();
		void hide();
		void destroy();
	}
}
