namespace SELSALIO.Common
{
	/// <summary>
	/// Whether a path's timeout is the state machine's default or the one it was built with.
	/// </summary>
	public enum LGPathTimeoutSource
	{
		LGPathTimeoutSourceDefault,
		LGPathTimeoutSourceConstructor
	}
}
