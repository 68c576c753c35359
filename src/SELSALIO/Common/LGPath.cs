/*
 * Holds data for named paths. LGCondition records a condition's name, event, status, attempt
 * counters and timeout. LGPath maps each source state to one target state and keeps groups of
 * conditions. These classes only store and look up this data; nothing here checks conditions or
 * sends events.
 */
using System;
using System.Collections.Generic;

namespace SELSALIO.Common
{
	public class LGCondition : LGObject
	{
		#region Constructor C#
		
		public LGCondition(String name, String eventName, int timeout)
		{
			m_name = name;
			m_event = eventName;
			m_status = LGConditionStatus.LGConditionStatusNone;
			// A condition starts with one allowed attempt and none used.
			m_attempts = 1;
			m_attemptsCurrent = 0;
			m_timeOut = timeout;
			m_timeOutSource = LGConditionTimeoutSource.LGConditionTimeoutSourceDefault;
		}
		
		#endregion
		
		#region Variable C#
		
		public String m_name;
		
		public String m_event;
		
		public LGConditionStatus m_status;
		public int m_attempts;
		public int m_attemptsCurrent;
		
		public int m_timeOut;
		
		public LGConditionTimeoutSource m_timeOutSource;
		#endregion
	};
	
	public class LGPath : LGObject
	{
		#region Constructor C#
		
		public LGPath(String name, String conditions, String eventBegin, String eventEnd, int timeout)
		{
			m_name = name;
			m_statesLibrary = new Dictionary<String, String>();
			m_eventBegin = eventBegin;
			m_eventEnd = eventEnd;
			m_conditionsLibrary = new List<List<LGCondition>>();
			m_timeOut = timeout;
			m_timeOutSource = LGPathTimeoutSource.LGPathTimeoutSourceDefault;
		}
		
		#endregion
		
		#region Main C#
		
		public bool stateAdd(String stateFrom, String stateTo)
		{
			String state = null;
			// Each source state is mapped once; a source already mapped is rejected.
			if(m_statesLibrary.TryGetValue(stateFrom, out state))
				return false;
			
			m_statesLibrary[stateFrom] = stateTo;

			return true;
		}
		
		/// <summary>
		/// The whole group is rejected if any of its names already appears in any stored group, so
		/// names stay unique across groups. The list is stored by reference, so later changes to it
		/// show up here.
		/// </summary>
		public bool conditionsAdd(List<LGCondition> conditions)
		{
			foreach (LGCondition condition in conditions)
			{
				foreach (List<LGCondition> c in m_conditionsLibrary) 
				{
					foreach (LGCondition cc in c) 
					{
						if(cc.m_name.Equals(condition.m_name))
							return false;
					}
				}
			}
			
			m_conditionsLibrary.Add(conditions);
			
			return true;
		}
		
		/// <summary>
		/// Returns the mapped target state, or null when stateFrom has no mapping.
		/// </summary>
		public String stateTo(String stateFrom)
		{
			String state = null;
			if(!m_statesLibrary.TryGetValue(stateFrom, out state))
				return null;
			
			return state;
		}
		#endregion
		
		#region Variable C#
		
		public String m_name;
		
		public Dictionary<String, String> m_statesLibrary;
		
		public String m_eventBegin;
		
		public String m_eventEnd;
		
		/// <summary>
		/// Each inner list is one group accepted by conditionsAdd.
		/// </summary>
		public List<List<LGCondition>> m_conditionsLibrary;
		
		public int m_timeOut;
		
		public LGPathTimeoutSource m_timeOutSource;
		
		#endregion
	};
}
