namespace SELSALIO.Common
{
	/// <summary>
	/// Where a condition of a state machine path stands: none, run (waiting to start), work,
	/// then done, fail or timeout.
	/// </summary>
	public enum LGConditionStatus
	{
		LGConditionStatusNone,
		LGConditionStatusRun,
		LGConditionStatusWork,
		LGConditionStatusDone,
		LGConditionStatusFail,
		LGConditionStatusTimeout
	}
}
