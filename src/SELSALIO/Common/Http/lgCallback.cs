using SELSALIO.Common.Events;

namespace SELSALIO.Common.Http
{
	/// <summary>
	/// Handler of an HTTP exchange's result event.
	/// </summary>
	public delegate void lgCallback(LGEvent e);
}
