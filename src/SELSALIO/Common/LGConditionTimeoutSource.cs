namespace SELSALIO.Common
{
	/// <summary>
	/// Whether a condition's timeout is the state machine's default or the one it was built with.
	/// </summary>
	public enum LGConditionTimeoutSource
	{
		LGConditionTimeoutSourceDefault,
		LGConditionTimeoutSourceConstructor
	}
}
