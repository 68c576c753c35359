/*
 * Runs a string-keyed state machine whose transitions are paths: a path maps source states to
 * target states and holds ordered groups of conditions that must all finish before the state
 * changes. Once a default state is set, callers register states, conditions and paths, link states
 * with pathAdd and start a run with pathBegin. Outside code reports each condition through
 * conditionWork, conditionDone or conditionFail. pathStepNext walks the groups and pathEnd moves
 * the state, while failures, timeouts and pathFail go to pathStepBack, which keeps the state.
 * Timers and notifications use inherited event calls, and the history fields record how the last
 * transition ended.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common.Events;
using SELSALIO.Models;

namespace SELSALIO.Common
{
	/// <summary>
	/// Most queries and commands return false, null or 0 until stateDefault has been called,
	/// because they check m_stateDefault directly or through pathIsRun. Condition registration and
	/// defaultTimeout do not need a default state.
	/// </summary>
	public class LGStateMachine2 : LGObject
	{
		public LGStateMachine2(string name)
		{
			m_name = name;
			// The counter is static and shared by all machines. Each machine keeps the value it
			// got at construction, and generated event names use that value.
			m_stateMachineId = ++g_stateMachineId;
		}

		/// <summary>
		/// Empties the state, condition and path libraries and all history, and sets m_timeOut back
		/// to -1. After this, most methods fail again until stateDefault is called. Per-run fields
		/// are emptied through clear().
		/// </summary>
		public void reset()
		{
			m_timeOut = -1;
			m_statesLibrary.Clear();
			m_conditionsLibrary.Clear();
			m_pathsLibrary.Clear();
			m_stateDefault = null;
			m_stateCurrent = null;
			clear();
			m_historyStateFrom = null;
			m_historyStateTo = null;
			m_historyStatePrev = null;
			m_historyStateFailed = null;
			m_historyConditionFailed = null;
			m_historyConditionError = 0;
			m_historyPathPrev = null;
			m_historyPathFailed = null;
		}

		/// <summary>
		/// Drops only the per-run data: payload, per-run condition copies, group index and current
		/// path. With m_pathCurrent null, pathIsRun() reports false, so pathEnd, pathStepBack and
		/// stateCurrent all end a run with this call. Libraries and history are kept.
		/// </summary>
		public void clear()
		{
			m_data = null;
			m_conditionsInPathCurrent.Clear();
			m_conditionIndex = 0;
			m_pathCurrent = null;
		}

		public void print()
		{
		}

		/// <summary>
		/// Gives the new value to conditions and paths created without an explicit timeout, and to
		/// m_timeOut, which later such items receive. Items created with their own timeout keep it.
		/// A run already in progress keeps the timeouts it copied or scheduled at pathBegin.
		/// </summary>
		public bool defaultTimeout(int timeout)
		{
			foreach(LGCondition condition in m_conditionsLibrary) {
				if(condition.m_timeOutSource == LGConditionTimeoutSource.LGConditionTimeoutSourceDefault) {
					condition.m_timeOut = timeout;
				}
			}

			foreach(LGPath path in m_pathsLibrary) {
				if(path.m_timeOutSource == LGPathTimeoutSource.LGPathTimeoutSourceDefault) {
					path.m_timeOut = timeout;
				}
			}

			m_timeOut = timeout;

			return true;
		}

		bool stateIsInLibrary(string state)
		{
			return m_statesLibrary.Contains( state );
		}

		/// <summary>
		/// Registers the default state and makes it current. A name that is already registered
		/// returns false, so a second call with the same name fails, while a call with a new name
		/// registers it and replaces both the default and the current state.
		/// </summary>
		public bool stateDefault(string defaultState)
		{
			if( stateIsInLibrary( defaultState ) ) {
				return false;
			}
			else {
				m_statesLibrary.Add( defaultState );
				m_stateDefault = defaultState;
				m_stateCurrent = defaultState;
				m_historyStatePrev = String.Copy( defaultState );
			}

			return true;
		}

		public string stateDefault()
		{
			return m_stateDefault;
		}

		public bool stateNew(string state)
		{
			if( m_stateDefault == null ) {
				return false;
			}

			if( stateIsInLibrary( state ) ) {
				return false;
			}
			else {
				m_statesLibrary.Add( state );
			}

			return true;
		}

		/// <summary>
		/// Forces the current state to any registered state without checking paths or conditions.
		/// If a path is running, its path timer and pending condition timers are cancelled and
		/// clear() drops the run without sending its end event.
		/// </summary>
		public bool stateCurrent(string state)
		{
			if( m_stateDefault == null ) {
				return false;
			}

			if( !stateIsInLibrary( state ) ) {
				return false;
			}
			else {
				m_historyStateFrom = String.Copy( m_stateCurrent );
				m_historyStateTo = String.Copy( state );
				m_historyStatePrev = String.Copy( m_stateCurrent );
				m_historyStateFailed = null;
				m_historyConditionFailed = null;
				m_historyConditionError = 0;
				m_historyPathPrev = null;
				m_historyPathFailed = null;

				if( m_pathCurrent != null ) {
					string name = string.Format(
						"{0}_{1}_{2}_path_timeout",
						m_name,
						m_stateMachineId,
						m_pathCurrent.m_name
					);

					eventUnsign( name, pathTimeout );
					eventUnschedule( name );
					conditionsUnschedule();
				}

				m_stateCurrent = state;
				clear();
			}

			return true;
		}

		public bool stateIsCurrent(string state)
		{
			if( m_stateDefault == null ) {
				return false;
			}

			if( !stateIsInLibrary( state ) ) {
				return false;
			}

			return m_stateCurrent.Equals( state );
		}

		public string stateCurrent()
		{
			if( m_stateDefault == null ) {
				return null;
			}

			return m_stateCurrent;
		}

		/// <summary>
		/// pathBegin only starts a path whose stateTo for the current state is non-null, and a run
		/// ends before the current state changes, so state_ is set here.
		/// </summary>
		public bool stateIsNext(string state)
		{
			if( !pathIsRun() ) {
				return false;
			}

			if( !stateIsInLibrary( state ) ) {
				return false;
			}

			if( m_stateCurrent == null ) {
				return false;
			}

			string state_ = m_pathCurrent.stateTo( m_stateCurrent );

			return state_.Equals( state );
		}

		public string stateNext()
		{
			if( !pathIsRun() ) {
				return null;
			}

			if( m_stateCurrent == null ) {
				return null;
			}

			return m_pathCurrent.stateTo( m_stateCurrent );
		}

		/// <summary>
		/// True only when the running path maps the current state to itself and that state is the
		/// argument. A transition to a different state never gives true, because pathEnd clears the
		/// run as it moves.
		/// </summary>
		public bool stateIsDone(string state)
		{
			if( !pathIsRun() ) {
				return false;
			}

			if( !stateIsInLibrary( state ) ) {
				return false;
			}

			if( m_stateCurrent == null ) {
				return false;
			}

			string state_ = m_pathCurrent.stateTo( m_stateCurrent );

			if( !state_.Equals( m_stateCurrent ) ) {
				return false;
			}

			return m_stateCurrent.Equals( state );
		}

		/// <summary>
		/// Set by pathStepBack to the state the machine stayed in when a run failed; cleared when a
		/// new run starts or one succeeds.
		/// </summary>
		public string historyStateFailed()
		{
			if( m_stateDefault == null ) {
				return null;
			}

			return m_historyStateFailed;
		}

		/// <summary>
		/// After a failed run, historyStateTo still holds the target that was not reached.
		/// </summary>
		public string historyStateFrom()
		{
			if( m_stateDefault == null ) {
				return null;
			}

			return m_historyStateFrom;
		}

		public string historyStateTo()
		{
			if( m_stateDefault == null ) {
				return null;
			}

			return m_historyStateTo;
		}

		/// <summary>
		/// Updated only by stateDefault, a completed move in pathEnd and a forced jump in
		/// stateCurrent, so it holds the state left by the last successful change. Failures do not
		/// touch it.
		/// </summary>
		public string historyStatePrev()
		{
			if( m_stateDefault == null ) {
				return null;
			}

			return m_historyStatePrev;
		}

		bool conditionIsInLibrary(string condition)
		{
			foreach(LGCondition condition_ in m_conditionsLibrary) {
				if(condition_.m_name.Equals(condition)) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Searches the per-run copies made by pathBegin, not the library, so status changes affect
		/// only the current run. If a name appears in several groups, the copy in the earliest
		/// group is returned.
		/// </summary>
		LGCondition conditionInPathCurrent(string condition)
		{
			foreach(List<LGCondition> handlers in m_conditionsInPathCurrent) {
				foreach(LGCondition handler in handlers) {
					if(handler.m_name.Equals(condition)) {
						return handler;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// An empty eventName becomes "{machine}_{id}_{condition}": machine "door" with id 3 and
		/// condition "lock" gives "door_3_lock". A null eventName stays null, so conditionRun sends
		/// nothing for it. The Constructor source keeps defaultTimeout from changing the given
		/// timeout; a negative timeout schedules no timer.
		/// </summary>
		public bool conditionNew(string condition, string eventName, int timeout)
		{
			if( conditionIsInLibrary( condition ) ) {
				return false;
			}

			if( eventName != null && eventName.Length == 0 ) {
				eventName = string.Format(
					"{0}_{1}_{2}",
					m_name,
					m_stateMachineId,
					condition
				);
			}

			LGCondition condition_ = new LGCondition(
				condition,
				eventName,
				timeout
			);
			condition_.m_timeOutSource = LGConditionTimeoutSource.LGConditionTimeoutSourceConstructor;

			m_conditionsLibrary.Add( condition_ );

			return true;
		}

		/// <summary>
		/// Like the overload above, but the condition takes the machine's current default timeout.
		/// </summary>
		public bool conditionNew(string condition, string eventName)
		{
			if( conditionIsInLibrary( condition ) ) {
				return false;
			}

			if( eventName != null && eventName.Length == 0 ) {
				eventName = string.Format(
					"{0}_{1}_{2}",
					m_name,
					m_stateMachineId,
					condition
				);
			}

			LGCondition condition_ = new LGCondition(
				condition,
				eventName,
				m_timeOut
			);
			// The Default source lets a later call to defaultTimeout replace this m_timeOut. Until
			// defaultTimeout is called, the value is -1, so no timer is set.
			condition_.m_timeOutSource = LGConditionTimeoutSource.LGConditionTimeoutSourceDefault;

			m_conditionsLibrary.Add( condition_ );

			return true;
		}

		/// <summary>
		/// string.Empty asks for the generated event name.
		/// </summary>
		public bool conditionNew(string condition, int timeout)
		{
			return conditionNew( condition, string.Empty, timeout );
		}

		public bool conditionNew(string condition)
		{
			return conditionNew( condition, string.Empty );
		}

		/// <summary>
		/// After registering, signs the receiver's method with the global event manager under the
		/// event name stored in the library, which is the generated one when eventName was empty. A
		/// null eventName or a failed registration signs nothing.
		/// </summary>
		public bool conditionNew(string condition, string eventName, object receiver, Action<LGEvent> method, int timeout)
		{
			if( !conditionNew( condition, eventName, timeout ) ) {
				return false;
			}

			if( eventName != null ) {
				LGEventManager.manager().eventSign( receiver, conditionEvent( condition ), method );
			}

			return true;
		}

		public bool conditionNew(string condition, string eventName, object receiver, Action<LGEvent> method)
		{
			if( !conditionNew( condition, eventName ) ) {
				return false;
			}

			if( eventName != null ) {
				LGEventManager.manager().eventSign( receiver, conditionEvent( condition ), method );
			}

			return true;
		}

		public bool conditionNew(string condition, object receiver, Action<LGEvent> method, int timeout)
		{
			return conditionNew( condition, string.Empty, receiver, method, timeout );
		}

		public bool conditionNew(string condition, object receiver, Action<LGEvent> method)
		{
			return conditionNew( condition, string.Empty, receiver, method );
		}

		/// <summary>
		/// Reads the library, so it works with or without a running path. It returns null both for
		/// an unknown name and for a condition registered without an event.
		/// </summary>
		public string conditionEvent(string condition)
		{
			foreach(LGCondition condition_ in m_conditionsLibrary) {
				if(condition_.m_name.Equals(condition)) {
					return condition_.m_event;
				}
			}

			return null;
		}

		/// <summary>
		/// m_attempts is the retry limit that conditionFail compares against; an unknown name gives
		/// 0.
		/// </summary>
		public int conditionAttempts(string condition)
		{
			foreach(LGCondition condition_ in m_conditionsLibrary) {
				if(condition_.m_name.Equals(condition)) {
					return condition_.m_attempts;
				}
			}

			return 0;
		}

		/// <summary>
		/// Marks a per-run copy as running and sends its event with the path data. Only the first
		/// attempt (m_attemptsCurrent going from 0 to 1) schedules the timeout, so a retry after
		/// conditionFail resends the event while the first timer keeps running and bounds all
		/// attempts together.
		/// </summary>
		public void conditionRun(LGCondition condition)
		{
			condition.m_status = LGConditionStatus.LGConditionStatusRun;

			if(condition.m_attemptsCurrent == 0) {
				condition.m_attemptsCurrent = 1;

				if(condition.m_timeOut >= 0) {
					string name = string.Format(
						"{0}_{1}_{2}_condition_timeout",
						m_name,
						m_stateMachineId,
						condition.m_name
					);

					// The timer name is built from the machine name, this machine's id and the
					// condition name. conditionDone and conditionFail rebuild the same string to
					// cancel it.
					eventSign( name, conditionTimeout );
					// The condition object is the payload of the scheduled event; conditionTimeout
					// reads it back from data.m_data.
					eventSchedule( name, 1, condition.m_timeOut, 0, condition );
				}
			}

			if(condition.m_event != null) {
				eventSend( condition.m_event, m_data );
			}
		}

		/// <summary>
		/// Moves a copy from Run to Work. conditionDone and conditionFail both require Work, so
		/// outside code must call this first. Any other status, an unknown name or a condition
		/// outside the running path gives false.
		/// </summary>
		public bool conditionWork(string condition)
		{
			if( !pathIsRun() ) {
				return false;
			}

			if( !conditionIsInLibrary( condition ) ) {
				return false;
			}

			LGCondition condition_ = conditionInPathCurrent( condition );

			if( condition_ == null ) {
				return false;
			}

			LGConditionStatus status = condition_.m_status;

			if( status != LGConditionStatus.LGConditionStatusRun ) {
				return false;
			}

			condition_.m_status = LGConditionStatus.LGConditionStatusWork;

			return true;
		}

		/// <summary>
		/// Cancels the condition's timer, marks it Done and returns pathStepNext's answer on
		/// whether this completion counts in the current group.
		/// </summary>
		public bool conditionDone(string condition)
		{
			if( !pathIsRun() ) {
				return false;
			}

			if( !conditionIsInLibrary( condition ) ) {
				return false;
			}

			LGCondition condition_ = conditionInPathCurrent( condition );

			if( condition_ == null ) {
				return false;
			}

			LGConditionStatus status = condition_.m_status;

			if( status != LGConditionStatus.LGConditionStatusWork ) {
				return false;
			}

			string name = string.Format(
				"{0}_{1}_{2}_condition_timeout",
				m_name,
				m_stateMachineId,
				condition_.m_name
			);

			eventUnsign( name, conditionTimeout );
			eventUnschedule( name );

			condition_.m_status = LGConditionStatus.LGConditionStatusDone;

			return pathStepNext( condition_ );
		}

		/// <summary>
		/// Counts a failed attempt. With m_attempts 2, the first run leaves m_attemptsCurrent at 1;
		/// a failure makes it 2, not above 2, so the copy goes back to None and pathStepNext(null)
		/// runs it again. A second failure makes it 3, the timer is cancelled, the copy becomes
		/// Fail and pathStepBack ends the whole path with the given error.
		/// </summary>
		public bool conditionFail(string condition, int error)
		{
			if( !pathIsRun() ) {
				return false;
			}

			if( !conditionIsInLibrary( condition ) ) {
				return false;
			}

			LGCondition condition_ = conditionInPathCurrent( condition );

			if( condition_ == null ) {
				return false;
			}

			LGConditionStatus status = condition_.m_status;

			if( status != LGConditionStatus.LGConditionStatusWork ) {
				return false;
			}

			condition_.m_attemptsCurrent++;

			if( condition_.m_attemptsCurrent > condition_.m_attempts ) {
				string name = string.Format(
					"{0}_{1}_{2}_condition_timeout",
					m_name,
					m_stateMachineId,
					condition_.m_name
				);

				eventUnsign( name, conditionTimeout );
				eventUnschedule( name );

				condition_.m_status = LGConditionStatus.LGConditionStatusFail;

				pathStepBack( condition_, error );
			}
			else {
				condition_.m_status = LGConditionStatus.LGConditionStatusNone;

				pathStepNext( null );
			}

			return true;
		}

		/// <summary>
		/// These status queries read only the running path's copies; once a run ends, clear() drops
		/// them and they answer false.
		/// </summary>
		public bool conditionIsRun(string condition)
		{
			if( !pathIsRun() ) {
				return false;
			}

			if( !conditionIsInLibrary( condition ) ) {
				return false;
			}

			LGCondition condition_ = conditionInPathCurrent( condition );

			if( condition_ == null ) {
				return false;
			}

			return condition_.m_status == LGConditionStatus.LGConditionStatusRun;
		}

		public bool conditionIsWork(string condition)
		{
			if( !pathIsRun() ) {
				return false;
			}

			if( !conditionIsInLibrary( condition ) ) {
				return false;
			}

			LGCondition condition_ = conditionInPathCurrent( condition );

			if( condition_ == null ) {
				return false;
			}

			return condition_.m_status == LGConditionStatus.LGConditionStatusWork;
		}

		public bool conditionIsDone(string condition)
		{
			if( !pathIsRun() ) {
				return false;
			}

			if( !conditionIsInLibrary( condition ) ) {
				return false;
			}

			LGCondition condition_ = conditionInPathCurrent( condition );

			if( condition_ == null ) {
				return false;
			}

			return condition_.m_status == LGConditionStatus.LGConditionStatusDone;
		}

		/// <summary>
		/// 0 before the condition first runs, then 1 plus the failures counted so far.
		/// </summary>
		public int conditionAttemptsCurrent(string condition)
		{
			if( !pathIsRun() ) {
				return 0;
			}

			if( !conditionIsInLibrary( condition ) ) {
				return 0;
			}

			LGCondition condition_ = conditionInPathCurrent( condition );

			if( condition_ == null ) {
				return 0;
			}

			return condition_.m_attemptsCurrent;
		}

		public bool conditionIsTimeout(string condition)
		{
			if( !pathIsRun() ) {
				return false;
			}

			if( !conditionIsInLibrary( condition ) ) {
				return false;
			}

			LGCondition condition_ = conditionInPathCurrent( condition );

			if( condition_ == null ) {
				return false;
			}

			return condition_.m_status == LGConditionStatus.LGConditionStatusTimeout;
		}

		public string historyConditionFailed()
		{
			if( m_stateDefault == null ) {
				return null;
			}

			return m_historyConditionFailed;
		}

		/// <summary>
		/// Holds the error passed to pathStepBack for the last failed run, from a condition or from
		/// pathFail; 0 after success or a jump.
		/// </summary>
		public int historyConditionError()
		{
			if( m_stateDefault == null ) {
				return 0;
			}

			return m_historyConditionError;
		}

		/// <summary>
		/// A path timeout stores the same error but leaves m_historyConditionFailed null, so this
		/// returns a name only when a condition's own timer fired.
		/// </summary>
		public string historyConditionTimeout()
		{
			if( m_stateDefault == null ) {
				return null;
			}

			if( m_historyConditionError != (int)LGMError.errorStateMachineTimeout ) {
				return null;
			}

			return m_historyConditionFailed;
		}

		/// <summary>
		/// Timer handler for a condition: cancels its own timer, marks the copy Timeout and fails
		/// the whole path. Remaining attempts are not used on a timeout.
		/// </summary>
		void conditionTimeout(LGEvent data)
		{
			if( data.m_name != null ) {
				eventUnsign( data.m_name, conditionTimeout );
				eventUnschedule( data.m_name );
			}

			LGCondition condition = (LGCondition)data.m_data;

			condition.m_status = LGConditionStatus.LGConditionStatusTimeout;

			pathStepBack( condition, (int)LGMError.errorStateMachineTimeout );
		}

		LGPath pathInLibrary(string path)
		{
			foreach(LGPath path_ in m_pathsLibrary) {
				if(path_.m_name.Equals(path)) {
					return path_;
				}
			}

			return null;
		}

		/// <summary>
		/// Needs a default state and a unique name. Empty begin/end names become
		/// "{machine}_{id}_{path}_begin" and "{machine}_{id}_{path}_end"; null means that event is
		/// never sent. Transitions are added afterwards with pathAdd.
		/// </summary>
		public bool pathNew(string path, string conditions, string eventBegin, string eventEnd, int timeout)
		{
			if( m_stateDefault == null ) {
				return false;
			}

			LGPath path_ = pathInLibrary( path );

			if( path_ != null ) {
				return false;
			}

			if( eventBegin != null && eventBegin.Length == 0 ) {
				eventBegin = string.Format(
					"{0}_{1}_{2}_begin",
					m_name,
					m_stateMachineId,
					path
				);
			}

			if( eventEnd != null && eventEnd.Length == 0 ) {
				eventEnd = string.Format(
					"{0}_{1}_{2}_end",
					m_name,
					m_stateMachineId,
					path
				);
			}

			path_ = new LGPath(
				path,
				conditions,
				eventBegin,
				eventEnd,
				timeout
			);
			path_.m_timeOutSource = LGPathTimeoutSource.LGPathTimeoutSourceConstructor;

			if( !pathParseConditions( path_, conditions ) ) {
				return false;
			}

			m_pathsLibrary.Add( path_ );

			return true;
		}

		/// <summary>
		/// Like the overload above, but the path takes the default timeout and follows later
		/// defaultTimeout calls.
		/// </summary>
		public bool pathNew(string path, string conditions, string eventBegin, string eventEnd)
		{
			if( m_stateDefault == null ) {
				return false;
			}

			LGPath path_ = pathInLibrary( path );

			if( path_ != null ) {
				return false;
			}

			if( eventBegin != null && eventBegin.Length == 0 ) {
				eventBegin = string.Format(
					"{0}_{1}_{2}_begin",
					m_name,
					m_stateMachineId,
					path
				);
			}

			if( eventEnd != null && eventEnd.Length == 0 ) {
				eventEnd = string.Format(
					"{0}_{1}_{2}_end",
					m_name,
					m_stateMachineId,
					path
				);
			}

			path_ = new LGPath(
				path,
				conditions,
				eventBegin,
				eventEnd,
				m_timeOut
			);
			path_.m_timeOutSource = LGPathTimeoutSource.LGPathTimeoutSourceDefault;

			if( !pathParseConditions( path_, conditions ) ) {
				return false;
			}

			m_pathsLibrary.Add( path_ );

			return true;
		}

		public bool pathNew(string path, string conditions, int timeout)
		{
			return pathNew( path, conditions, string.Empty, string.Empty, timeout );
		}

		public bool pathNew(string path, string conditions)
		{
			return pathNew( path, conditions, string.Empty, string.Empty );
		}

		/// <summary>
		/// Signs the handlers under the event names stored on the path, so generated names are used
		/// when empty strings were given. The end handler hears both success and failure, as
		/// pathEnd and pathStepBack send the same event.
		/// </summary>
		public bool pathNew(string path, string conditions, string eventBegin, string eventEnd, object receiverBegin, Action<LGEvent> methodBegin, object receiverEnd, Action<LGEvent> methodEnd, int timeout)
		{
			if( !pathNew( path, conditions, eventBegin, eventEnd, timeout ) ) {
				return false;
			}

			if( eventBegin != null ) {
				LGEventManager.manager().eventSign( receiverBegin, pathEventBegin( path ), methodBegin );
			}

			if( eventEnd != null ) {
				LGEventManager.manager().eventSign( receiverEnd, pathEventEnd( path ), methodEnd );
			}

			return true;
		}

		public bool pathNew(string path, string conditions, string eventBegin, string eventEnd, object receiverBegin, Action<LGEvent> methodBegin, object receiverEnd, Action<LGEvent> methodEnd)
		{
			if( !pathNew( path, conditions, eventBegin, eventEnd ) ) {
				return false;
			}

			if( eventBegin != null ) {
				LGEventManager.manager().eventSign( receiverBegin, pathEventBegin( path ), methodBegin );
			}

			if( eventEnd != null ) {
				LGEventManager.manager().eventSign( receiverEnd, pathEventEnd( path ), methodEnd );
			}

			return true;
		}

		public bool pathNew(string path, string conditions, object receiverBegin, Action<LGEvent> methodBegin, object receiverEnd, Action<LGEvent> methodEnd, int timeout)
		{
			return pathNew( path, conditions, string.Empty, string.Empty, receiverBegin, methodBegin, receiverEnd, methodEnd, timeout );
		}

		public bool pathNew(string path, string conditions, object receiverBegin, Action<LGEvent> methodBegin, object receiverEnd, Action<LGEvent> methodEnd)
		{
			return pathNew( path, conditions, string.Empty, string.Empty, receiverBegin, methodBegin, receiverEnd, methodEnd );
		}

		bool pathParseConditions(LGPath path, string conditions)
		{
			if( conditions == null ) {
				return true;
			}

			return true;
		}

		string conditionParseForAttemptsAndTimes(string condition, int attempts, int times)
		{
			return string.Empty;
		}

		/// <summary>
		/// Both states must already be registered; the result comes from LGPath.stateAdd.
		/// </summary>
		public bool pathAdd(string path, string state1, string state2)
		{
			if( m_stateDefault == null ) {
				return false;
			}

			LGPath path_ = pathInLibrary( path );

			if( path_ == null ) {
				return false;
			}

			if( !stateIsInLibrary( state1 ) ) {
				return false;
			}

			if( !stateIsInLibrary( state2 ) ) {
				return false;
			}

			return path_.stateAdd( state1, state2 );
		}

		public object pathData()
		{
			return m_data;
		}

		public string pathEventBegin(string path)
		{
			if( m_stateDefault == null ) {
				return null;
			}

			LGPath path_ = pathInLibrary( path );

			if( path_ == null ) {
				return null;
			}

			return path_.m_eventBegin;
		}

		public string pathEventEnd(string path)
		{
			if( m_stateDefault == null ) {
				return null;
			}

			LGPath path_ = pathInLibrary( path );

			if( path_ == null ) {
				return null;
			}

			return path_.m_eventEnd;
		}

		/// <summary>
		/// m_data is non-null only while a path runs, and pathBegin refuses to start then, so a
		/// path started through this overload gets null data.
		/// </summary>
		public bool pathBegin(string path)
		{
			return pathBegin( path, m_data );
		}

		/// <summary>
		/// Starts only when no path runs and the path has a transition from the current state.
		/// Failure history is reset, while m_historyStatePrev and m_historyPathPrev keep the
		/// previous result.
		/// </summary>
		public bool pathBegin(string path, object data)
		{
			if( pathIsRun() ) {
				return false;
			}

			if( m_stateCurrent == null ) {
				return false;
			}

			LGPath path_ = pathInLibrary( path );

			if( path_ == null ) {
				return false;
			}

			if( path_.stateTo( m_stateCurrent ) == null ) {
				return false;
			}

			m_data = data;

			m_historyStateFrom = String.Copy( m_stateCurrent );
			m_historyStateTo = String.Copy( path_.stateTo( m_stateCurrent ) );
			m_historyStateFailed = null;
			m_historyConditionFailed = null;
			m_historyConditionError = 0;
			m_historyPathFailed = null;

			m_conditionIndex = 0;
			m_pathCurrent = path_;
			// Each library condition is copied into a fresh object carrying name, event, timeout
			// and attempt limit, so per-run status stays out of the library and out of the next
			// run.
			m_conditionsInPathCurrent = new List<List<LGCondition>>();
			foreach(List<LGCondition> handlers in path_.m_conditionsLibrary) {
				List<LGCondition> handlersInPath = new List<LGCondition>();
				foreach(LGCondition handler in handlers) {
					LGCondition handlerInPath = new LGCondition(
						handler.m_name,
						handler.m_event,
						handler.m_timeOut
					);
					handlerInPath.m_attempts = handler.m_attempts;
					handlersInPath.Add( handlerInPath );
				}
				m_conditionsInPathCurrent.Add( handlersInPath );
			}

			if(path_.m_timeOut >= 0) {
				string name = string.Format(
					"{0}_{1}_{2}_path_timeout",
					m_name,
					m_stateMachineId,
					path_.m_name
				);

				eventSign( name, pathTimeout );
				eventSchedule( name, 1, path_.m_timeOut, 0, path_ );
			}

			if(path_.m_eventBegin != null) {
				eventSend( path_.m_eventBegin, m_data );
			}

			// The begin event goes out before the first group runs. With no condition groups,
			// pathStepNext ends the path at once.
			return pathStepNext( null );
		}

		/// <summary>
		/// Moves back to the default state through a temporary path that is not in the library and
		/// has no conditions and no timeout. From "open" with default "idle" it is named
		/// "open_idle", with events "{machine}_{id}_open_idle_begin" and "_end". pathEnd completes
		/// the move immediately, so end handlers see the new state.
		/// </summary>
		public bool pathBeginToDefault()
		{
			if( pathIsRun() ) {
				return false;
			}

			if( m_stateCurrent == null ) {
				return false;
			}

			m_historyStateFrom = String.Copy( m_stateCurrent );
			m_historyStateTo = String.Copy( m_stateDefault );
			m_historyStateFailed = null;
			m_historyConditionFailed = null;
			m_historyConditionError = 0;
			m_historyPathFailed = null;

			m_data = null;

			m_conditionIndex = 0;
			string pathName = string.Format(
				"{0}_{1}",
				m_stateCurrent,
				m_stateDefault
			);
			string pathEventBeginName = string.Format(
				"{0}_{1}_{2}_begin",
				m_name,
				m_stateMachineId,
				pathName
			);
			string pathEventEndName = string.Format(
				"{0}_{1}_{2}_end",
				m_name,
				m_stateMachineId,
				pathName
			);

			m_pathCurrent = new LGPath(
				pathName,
				null,
				pathEventBeginName,
				pathEventEndName,
				-1
			);

			m_pathCurrent.stateAdd( m_stateCurrent, m_stateDefault );

			eventSend( pathEventBeginName, m_data );
			pathEnd();

			return true;
		}

		/// <summary>
		/// Aborts the running path through pathStepBack; no condition is recorded as failed.
		/// </summary>
		public bool pathFail(int error)
		{
			if( !pathIsRun() ) {
				return false;
			}

			if( m_stateCurrent == null ) {
				return false;
			}

			pathStepBack( null, error );

			return true;
		}

		public bool pathFail(string path, int error)
		{
			if( !pathIsRun() ) {
				return false;
			}

			if( m_stateCurrent == null ) {
				return false;
			}

			if( pathInLibrary( path ) == null ) {
				return false;
			}

			if( !m_pathCurrent.m_name.Equals( path ) ) {
				return false;
			}

			pathStepBack( null, error );

			return true;
		}

		/// <summary>
		/// Walks the condition groups in order, m_conditionIndex marking the current one. Each call
		/// runs handlers still at None, counts Done ones and, when all are Done, advances and
		/// recurses, so empty groups pass at once. With groups [[A,B],[C]]: pathBegin runs A and B;
		/// conditionDone(A) counts 1 of 2; conditionDone(B) counts 2, moves to index 1 and runs C;
		/// conditionDone(C) finds the last group finished and calls pathEnd.
		/// </summary>
		bool pathStepNext(LGCondition condition)
		{
			if( !pathIsRun() ) {
				return true;
			}

			// condition == null: pathBegin / conditionFail
			// condition != null: conditionDone

			if(
				m_conditionsInPathCurrent.Count == 0 ||
				( ( m_conditionIndex == m_conditionsInPathCurrent.Count - 1 ) && pathStepIsEnd() )
			) {
				pathEnd();
				return true;
			}

			List<LGCondition> conditions = m_conditionsInPathCurrent[ m_conditionIndex ];
			int handlersDone = 0;
			bool conditionIsDone = false;

			if( condition == null ) {
				conditionIsDone = true;
			}

			foreach(LGCondition handler in conditions) {
				if( handler.m_status == LGConditionStatus.LGConditionStatusNone ) {
					conditionRun( handler );
				}
				else if( handler.m_status == LGConditionStatus.LGConditionStatusDone ) {
					if( condition != null ) {
						if( condition.m_name.Equals( handler.m_name ) ) {
							conditionIsDone = true;
						}
					}

					handlersDone++;
				}
			}

			// A call from conditionDone counts only if that condition is Done in the current
			// group; otherwise nothing advances and false is returned.
			if( !conditionIsDone ) {
				return false;
			}

			if( handlersDone == conditions.Count ) {
				m_conditionIndex++;
				return pathStepNext( null );
			}
			else if(
				m_conditionsInPathCurrent.Count == 0 ||
				( ( m_conditionIndex == m_conditionsInPathCurrent.Count - 1 ) && pathStepIsEnd())
			) {
				pathEnd();
			}

			return true;
		}

		/// <summary>
		/// Ends a failed run without changing m_stateCurrent. History, the end event name and the
		/// payload are taken before clear() nulls m_pathCurrent and m_data. The end event, now
		/// carrying the error, is sent last, so its handlers find no path running and may start
		/// another.
		/// </summary>
		void pathStepBack(LGCondition condition, int error)
		{
			if( !pathIsRun() ) {
				return;
			}

			m_historyStateFrom = String.Copy( m_stateCurrent );
			m_historyStateTo = String.Copy( m_pathCurrent.stateTo( m_stateCurrent ) );
			m_historyStateFailed = String.Copy( m_stateCurrent );
			m_historyConditionFailed = null;
			if( condition != null ) {
				m_historyConditionFailed = String.Copy( condition.m_name );
			}
			m_historyConditionError = error;
			m_historyPathPrev = String.Copy( m_pathCurrent.m_name );
			m_historyPathFailed = String.Copy( m_pathCurrent.m_name );

			string event_ = null;
			if( m_pathCurrent.m_eventEnd != null ) {
				event_ = String.Copy( m_pathCurrent.m_eventEnd );
			}

			object data = m_data;

			string name = string.Format(
				"{0}_{1}_{2}_path_timeout",
				m_name,
				m_stateMachineId,
				m_pathCurrent.m_name
			);

			eventUnsign( name, pathTimeout );
			eventUnschedule( name );
			conditionsUnschedule();

			clear();

			if( event_ != null ) {
				eventSend( event_, data, error );
			}
		}

		/// <summary>
		/// Cancels timers only for copies that may still hold one: a non-negative timeout and
		/// status Run or Work. Done, Fail and Timeout copies cancelled theirs already, and None
		/// copies in later groups never scheduled one.
		/// </summary>
		private void conditionsUnschedule()
		{
			foreach(List<LGCondition> handlers in m_conditionsInPathCurrent) {
				foreach(LGCondition handler in handlers) {
					if( handler.m_timeOut >= 0 && (
						handler.m_status == LGConditionStatus.LGConditionStatusRun ||
						handler.m_status == LGConditionStatus.LGConditionStatusWork ) ) {
						string name = string.Format(
							"{0}_{1}_{2}_condition_timeout",
							m_name,
							m_stateMachineId,
							handler.m_name
						);

						eventUnsign( name, conditionTimeout );
						eventUnschedule( name );
					}
				}
			}
		}

		/// <summary>
		/// An empty group counts as finished. The index must be in range; pathStepNext only calls
		/// this once it has checked m_conditionIndex against the group count.
		/// </summary>
		bool pathStepIsEnd()
		{
			List<LGCondition> conditions = m_conditionsInPathCurrent[ m_conditionIndex ];
			int handlersDone = 0;

			foreach(LGCondition handler in conditions) {
				if( handler.m_status == LGConditionStatus.LGConditionStatusDone ) {
					handlersDone++;
				}
			}

			return handlersDone == conditions.Count;
		}

		/// <summary>
		/// Records history, sets m_stateCurrent to the path's target for the old state, cancels the
		/// path timer, clears the run and then sends the end event without an error. pathStepNext
		/// reaches this only after every group is Done, whose conditions cancelled their own timers
		/// in conditionDone.
		/// </summary>
		void pathEnd()
		{
			if( !pathIsRun() ) {
				return;
			}

			m_historyStateFrom = String.Copy( m_stateCurrent );
			m_historyStateTo = String.Copy( m_pathCurrent.stateTo( m_stateCurrent ) );
			m_historyStatePrev = String.Copy( m_stateCurrent );
			m_historyStateFailed = null;
			m_historyConditionFailed = null;
			m_historyConditionError = 0;
			m_historyPathPrev = String.Copy( m_pathCurrent.m_name );
			m_historyPathFailed = null;

			m_stateCurrent = String.Copy( m_historyStateTo );

			string event_ = null;
			if( m_pathCurrent.m_eventEnd != null ) {
				event_ = String.Copy( m_pathCurrent.m_eventEnd );
			}

			object data = m_data;

			string name = string.Format(
				"{0}_{1}_{2}_path_timeout",
				m_name,
				m_stateMachineId,
				m_pathCurrent.m_name
			);

			eventUnsign( name, pathTimeout );
			eventUnschedule( name );

			clear();

			if( event_ != null ) {
				eventSend( event_, data );
			}
		}

		/// <summary>
		/// Timer handler for the whole path: fails the run with the timeout error and no failed
		/// condition, so historyPathIsTimeout becomes true while historyConditionTimeout stays
		/// null.
		/// </summary>
		void pathTimeout(LGEvent data)
		{
			if( data.m_name != null ) {
				eventUnsign( data.m_name, pathTimeout );
				eventUnschedule( data.m_name );
			}

			pathStepBack( null, (int)LGMError.errorStateMachineTimeout );
		}

		public string pathCurrent()
		{
			if( !pathIsRun() ) {
				return null;
			}

			return m_pathCurrent.m_name;
		}

		public bool pathIsRun(string path)
		{
			if( !pathIsRun() ) {
				return false;
			}

			if( pathInLibrary( path ) == null ) {
				return false;
			}

			return m_pathCurrent.m_name.Equals( path );
		}

		public bool pathIsRun()
		{
			if( m_stateDefault == null ) {
				return false;
			}

			if( m_pathCurrent == null ) {
				return false;
			}

			return true;
		}

		public string historyPathPrev()
		{
			if( m_stateDefault == null ) {
				return null;
			}

			return m_historyPathPrev;
		}

		/// <summary>
		/// True when the name matches m_historyPathPrev but not m_historyPathFailed. pathEnd sets
		/// only the former and pathStepBack sets both, so right after a run ends this tells whether
		/// that path reached its target.
		/// </summary>
		public bool historyPathIsDone(string path)
		{
			if( m_stateDefault == null ) {
				return false;
			}

			if( pathInLibrary( path ) == null ) {
				return false;
			}

			if( path.Equals( m_historyPathFailed ) ) {
				return false;
			}

			if( path.Equals( m_historyPathPrev ) ) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// True when no path runs and the last run did not fail, including before any path has run.
		/// </summary>
		public bool historyPathIsDone()
		{
			if( m_stateDefault == null ) {
				return false;
			}

			if( m_pathCurrent != null ) {
				return false;
			}

			if( m_historyPathFailed != null ) {
				return false;
			}

			return true;
		}

		public bool historyPathIsFailed()
		{
			if( m_stateDefault == null ) {
				return false;
			}

			return m_historyPathFailed != null;
		}

		public string historyPathFailed()
		{
			if( m_stateDefault == null ) {
				return null;
			}

			return m_historyPathFailed;
		}

		/// <summary>
		/// Path and condition timeouts both store the timeout error, so this covers either.
		/// </summary>
		public bool historyPathIsTimeout()
		{
			if( m_stateDefault == null ) {
				return false;
			}

			if( m_historyPathFailed == null ) {
				return false;
			}

			return m_historyConditionError == (int)LGMError.errorStateMachineTimeout;
		}

		public int historyPathError()
		{
			if( m_stateDefault == null ) {
				return 0;
			}

			return m_historyConditionError;
		}

		static private int g_stateMachineId = 0;

		private int m_stateMachineId;
		private string m_name;
		/// <summary>
		/// -1 means no timeout; only values &gt;= 0 schedule timers. Items created without an
		/// explicit timeout receive this value.
		/// </summary>
		private int m_timeOut = -1;
		private string m_stateDefault;
		private List<string> m_statesLibrary = new List<string>();
		private List<LGCondition> m_conditionsLibrary = new List<LGCondition>();
		private List<LGPath> m_pathsLibrary = new List<LGPath>();
		private object m_data;
		private string m_stateCurrent;
		/// <summary>
		/// Per-run copies of the current path's condition groups, in order; m_conditionIndex is the
		/// group being worked.
		/// </summary>
		private List<List<LGCondition>> m_conditionsInPathCurrent = new List<List<LGCondition>>();
		private int m_conditionIndex;
		private LGPath m_pathCurrent;
		private string m_historyStateFrom;
		private string m_historyStateTo;
		private string m_historyStatePrev;
		private string m_historyStateFailed;
		private string m_historyConditionFailed;
		private int m_historyConditionError;
		private string m_historyPathPrev;
		/// <summary>
		/// Non-null only after a failed run, until the next pathBegin, pathBeginToDefault, pathEnd,
		/// stateCurrent or reset.
		/// </summary>
		private string m_historyPathFailed;
	}
}
