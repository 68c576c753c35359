/*
 * Runs a state machine in which several stable states can be current at once, and each needs a set
 * number of steps to finish. Stable states live in a library keyed by name; unstable states are
 * combinations of stable states, each with a passing state to jump to. startState or goToState
 * makes one state current, and addState joins others to it. After each change
 * m_currentUnstableStates is narrowed to the combinations that contain every current state. When
 * one combination remains, matches the current set exactly and all its members have finished,
 * updateMetaStable resets them and moves to its passing state.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common.Events;

namespace SELSALIO.Common
{
	/// <summary>
	/// A named state with a step counter; it is finished once m_step reaches
	/// m_desiredNumberOfSteps.
	/// </summary>
	public class LGStableState : LGObject
	{
		public LGStableState(String name, LGCallback action, int steps, LGStateMachine machine)
		{
			m_name = name;
			m_action = action;
			
			m_step = 0;
			m_desiredNumberOfSteps = steps;
		}
		
		public void clear()
		{
			m_step = 0;
		}

		public bool isOver()
		{
			if(m_step >= m_desiredNumberOfSteps)
				return true;

			return false;
		}

		/// <summary>
		/// Counts one step up to the target, then returns false, so this method never pushes m_step
		/// past the target. Example: with 3 steps, four calls return true, true, true, false; with
		/// 0 steps the state is finished from the start.
		/// </summary>
		public bool doStep()
		{
			if(isOver())
				return false;

			m_step ++;
			
			return true;
		}
		
		/// <summary>
		/// Runs the action only while m_step is 0 or 1, that is on the step that entered the state,
		/// and returns false after that. A null p calls the parameterless execute; with no action
		/// it returns true.
		/// </summary>
		public bool doAction(object p)
		{
			if(m_step > 1)
				return false;

			if(m_action != null)
			{
				if(p != null)
					return m_action.execute(p);
				else
					return m_action.execute();
			}

			return true;
		}

		public String m_name;

		LGCallback m_action;

		public int m_step;					//current step
		public int m_desiredNumberOfSteps;	//number of steps for complete state
	};

	/// <summary>
	/// A combination of stable states; when all of them are current and finished, the machine moves
	/// to m_passing.
	/// </summary>
	public class LGUnstableState : LGObject
	{
		public LGUnstableState(List<LGStableState> states, LGStableState passing, LGStateMachine machine)
		{
			m_states = states;

			m_passing = passing;
		}

		public List<LGStableState> m_states;

		public LGStableState m_passing;
	};

	public class LGStateMachine : LGObject
	{
		#region Constructor And Destructor C#
		
		public LGStateMachine(String name)
		{
			
			m_name = name;
			m_stableStates = new Dictionary<String, LGStableState>();
			
			m_unstableStates = new List<LGUnstableState>();
			
			m_currentUnstableStates = new List<LGUnstableState>();
			m_currentStates = new List<LGStableState>();
		}
		
		#endregion
		
		#region Debug C#
		
		private void print()
		{
			List<String> states = new List<String>();
			
			foreach (LGStableState state in m_currentStates)
			{
				String s = String.Empty;
				
				if(state.m_desiredNumberOfSteps > 1)
					s = state.m_name + ":" + state.m_step + "/" + state.m_desiredNumberOfSteps;
				else
					s = state.m_name;

				states.Add(s);
			}

			String description = String.Join(";", states.ToArray());

			logMsg("print " + m_name + " = " + description);
		}
		
		#endregion
		
		#region Main C#
		
		public void clear()
		{
			m_stableStates.Clear();
			m_unstableStates.Clear();
			
			m_currentUnstableStates.Clear();
			m_currentStates.Clear();
		}
		
		public LGStableState addStableStateToLibrary(String name)
		{
			return addStableStateToLibrary(name, null, 1); 
		}

		public LGStableState addStableStateToLibrary(String name, int steps)
		{
			return addStableStateToLibrary(name, null, steps); 
		}

		public LGStableState addStableStateToLibrary(String name, LGCallback action)
		{
			return addStableStateToLibrary(name, action, 1); 
		}

		/// <summary>
		/// Names are unique: an existing entry is returned unchanged, and the new action and step
		/// count are ignored.
		/// </summary>
		public LGStableState addStableStateToLibrary(String name, LGCallback action, int steps)
		{
			LGStableState state = null;
			if(m_stableStates.TryGetValue(name, out state))
				return state;
			
			state = new LGStableState(name, action, steps, this);
			m_stableStates[name] = state;
			
			return state;
		}

		public LGUnstableState addUnstableStateToLibrary(List<LGStableState> states, LGStableState passing)
		{
			LGUnstableState state = new LGUnstableState(states, passing, this);
			m_unstableStates.Add(state);
			
			return state;
		}
		
		/// <summary>
		/// Resets every step counter and empties the current sets but keeps the library; after this
		/// only startState can make a state current, because the other transitions need a current
		/// state.
		/// </summary>
		public void restartMachine()
		{
			foreach (var s in m_stableStates.Values) 
			{
				s.clear();
			}
			
			m_currentUnstableStates.Clear();
			m_currentStates.Clear();
		}
		
		public bool startState(String name)
		{
			LGStableState state = null;
			if(!m_stableStates.TryGetValue(name, out state))
				return false;

			initByStateObject(state);	
			state.doStep();

			return true;
		}
		
		void initByStateObject(LGStableState s)
		{
			// Replaces all current states with s and rebuilds the candidates from the full
			// library, keeping those that contain s.
			m_currentStates.Clear();
			m_currentStates.Add(s);
			
			m_currentUnstableStates = new List<LGUnstableState>(m_unstableStates);
			updateUnstableStatesContainStableState(s);
		}
		
		void updateUnstableStatesContainStableState(LGStableState s)
		{
			// i is moved back after RemoveAt so the item shifted into slot i is checked too.
			for (int i = 0; i < m_currentUnstableStates.Count; i++)
			{
				LGUnstableState unstableState = m_currentUnstableStates[i];
				
				if(!unstableState.m_states.Contains(s))
				{
					m_currentUnstableStates.RemoveAt(i);
					i --;
				}
			}
		}
		
		void updateUnstableStatesContainStableStates(List<LGStableState> states)
		{
			for (int i = 0; i < m_currentUnstableStates.Count; i++)
			{
				LGUnstableState unstableState = m_currentUnstableStates[i];
				
				foreach (LGStableState state in states)
				{
					if(!unstableState.m_states.Contains(state))
					{
						m_currentUnstableStates.RemoveAt(i);
						i --;
						
						break;
					}
				}
			}
		}
		
		LGStableState updateMetaStable(LGStableState s)
		{
			// Both callers make sure there is at least one candidate; more than one means the
			// combination is still undecided, so nothing changes.
			if(m_currentUnstableStates.Count > 1)
				return s;
			
			LGUnstableState unstableState = m_currentUnstableStates[0];
			
			if(m_currentStates.Count != unstableState.m_states.Count)
				return s;
			
			foreach (LGStableState state in m_currentStates)
			{
				if(!unstableState.m_states.Contains(state))
					return s;
			}
			
			// The first unfinished member is returned so the caller can run its action. Example:
			// with members A (1 step, done) and B (2 steps, at 1/2), B is returned.
			for (int i = 0; i < m_currentStates.Count; i++)
			{
				LGStableState state = m_currentStates[i];
				if(!state.isOver())
					return state;
			}
			
			// Finished members are reset before the jump so they can be entered again later; the
			// passing state then takes its first step, so its action can run.
			foreach (LGStableState state in m_currentStates)
			{
				state.clear();
			}
			
			initByStateObject(unstableState.m_passing);
			
			unstableState.m_passing.doStep();
			
			return unstableState.m_passing;
		}

		public bool goToState(String name, object p)
		{
			LGStableState state = doGoToState(name, p);
			if(state == null)
				return false;
			
			state.doAction(p);
			
			return true;
		}

		public bool goToStateWithoutAction(String name, object p)
		{
			LGStableState state = doGoToState(name, p);
			if(state == null)
				return false;
			
			return true;
		}
		
		LGStableState doGoToState(String name, object p)
		{
			if(m_currentStates.Count == 0)
				return null;
			
			LGStableState state = null;
			if(!m_stableStates.TryGetValue(name, out state))
				return null;
			
			// States left behind are reset; if the target was already current it is reset too and
			// restarts at step 1.
			foreach (LGStableState s in m_currentStates)
				s.clear();
			
			initByStateObject(state);
			state.doStep();
			
			return state;
		}
		
		public bool goToState(String name)
		{
			return goToState(name, null);
		}

		public bool goToStateWithoutAction(String name)
		{
			return goToStateWithoutAction(name, null);
		}

		public bool addState(String name, object p)
		{
			LGStableState state = doAddState(name, p);
			if(state == null)
				return false;
			
			state.doAction(p);
			
			return true;
		}

		public bool addStateWithoutAction(String name, object p)
		{
			LGStableState state = doAddState(name, p);
			if(state == null)
				return false;
			
			return true;
		}
		
		LGStableState doAddState(String name, object p)
		{
			if(m_currentStates.Count == 0)
				return null;
			
			LGStableState state = null;
			if(!m_stableStates.TryGetValue(name, out state))
				return null;
			
			// A state that has finished its steps cannot be added again.
			if(state.isOver())
				return null;
			
			bool hasUnstable = m_currentUnstableStates.Count > 0 ? true : false;
			
			m_currentStates.Add(state);
			
			updateUnstableStatesContainStableState(state);
			
			// When candidates existed and none contains the new state, null is returned and no
			// action runs, though the state has already been appended to m_currentStates.
			if(hasUnstable && m_currentUnstableStates.Count == 0)
				return null;
			
			state.doStep();
			
			// With candidates, the returned state may be a different one: the first unfinished
			// member or the passing state.
			if(hasUnstable)
				state = updateMetaStable(state);
			
			return state;
		}

		public bool addState(String name)
		{
			return addState(name, null);
		}
		
		public bool addStateWithoutAction(String name)
		{
			return addStateWithoutAction(name, null);
		}

		public bool delState(String name, object p)
		{
			if(m_currentStates.Count == 0)
				return false;
			
			LGStableState state = null;
			if(!m_stableStates.TryGetValue(name, out state))
				return false;
			
			// Only finished states can be removed. The candidates are then rebuilt from the full
			// library against the remaining states; if none remain, every unstable state is a
			// candidate again.
			if(!state.isOver())
				return false;
			
			if(!m_currentStates.Contains(state))
				return false;

			state.clear();

			m_currentStates.Remove(state);

			m_currentUnstableStates = new List<LGUnstableState>(m_unstableStates);
			updateUnstableStatesContainStableStates(m_currentStates);
			
			return true;
		}
		
		public bool delState(String name)
		{
			return delState(name, null);
		}
		
		public bool doStepForState(String name, object p)
		{
			if(m_currentStates.Count == 0)
				return false;
			
			LGStableState state = null;
			if(!m_stableStates.TryGetValue(name, out state))
				return false;
			
			if(state.isOver())
				return false;
			
			state.doStep();
			
			// Steps before the last return true with no action. The action runs only if
			// updateMetaStable moved to a passing state, which is at step 1, since doAction skips
			// later steps.
			if(!state.isOver())
				return true;
			
			bool hasUnstable = m_currentUnstableStates.Count > 0 ? true : false;
			
			if(!hasUnstable)
				return true;
			
			state = updateMetaStable(state);
			
			state.doAction(p);
			
			return true;
		}
		
		public bool doStepForState(String name)
		{
			return doStepForState(name, null);
		}

		public bool checkState(String name)
		{
			if(m_currentStates.Count == 0)
				return false;
			
			LGStableState state = null;
			if(!m_stableStates.TryGetValue(name, out state))
				return false;
			
			// Only the first current state counts here, which is usually the one entered by
			// startState or goToState; findState checks all current states.
			if(m_currentStates[0] != state)
				return false;
			
			return true;
		}
		
		public bool findState(String name)
		{
			if(m_currentStates.Count == 0)
				return false;
			
			LGStableState state = null;
			if(!m_stableStates.TryGetValue(name, out state))
				return false;
			
			if(!m_currentStates.Contains(state))
				return false;
			
			return true;
		}
		#endregion
		
		#region Variable C#
		
		private String m_name;
		
		private Dictionary<String, LGStableState> m_stableStates;
		
		private List<LGUnstableState> m_unstableStates;
		
		private List<LGUnstableState> m_currentUnstableStates;
		private List<LGStableState> m_currentStates;
		
		#endregion
	};
}
