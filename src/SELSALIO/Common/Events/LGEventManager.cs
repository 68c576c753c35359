/*
 * Keeps one process-wide registry that maps each named event to a list of subscriber callbacks,
 * plus a set of schedules that fire events over time. Callers subscribe with eventSign, publish
 * with eventSend (at once) or eventDelay (queued), and register timers with eventSchedule. Each
 * onUpdate tick first dispatches the queued delayed events, then fires every schedule whose delay
 * and period have passed, and removes a schedule once its count is used up. All four collections
 * share m_lock, and manager() returns null until the first instance is constructed.
 */
using System;
using System.Collections;
using SELSALIO.Common.Events;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using SELSALIO.Common;

namespace SELSALIO.Common.Events
{
	public class LGEventManager : LGObjectUpdate
	{
		/// <summary>
		/// Names used by rootWake and rootSleep; subscribers listen on these exact strings.
		/// </summary>
		public static string eventWake = "/event/application/wake";
		public static string eventSleep = "/event/application/sleep";
		
		/// <summary>
		/// Set by the first constructed instance; constructing a second instance throws, so
		/// manager() always returns the first one.
		/// </summary>
		protected static LGEventManager m_manager;
		protected static long m_eventCount;
		/// <summary>
		/// Shared counter that makes generated schedule names distinct across calls; it is read and
		/// incremented under m_lock.
		/// </summary>
		protected static long m_sheduleCount;
		
		/// <summary>
		/// Maps an event name to an ArrayList of LGCallback subscribers; eventUnsign and
		/// eventUnsignAll drop a name once its list is empty.
		/// </summary>
		protected Hashtable m_event;
		/// <summary>
		/// Delayed events waiting for the next onUpdate, in the order they were queued.
		/// </summary>
		protected ArrayList m_eventOrder;
		/// <summary>
		/// Maps a schedule name, which is also its event name, to its LGEventSchedule;
		/// m_scheduleOrder holds the same objects in the order they were registered, and every
		/// method here changes both together.
		/// </summary>
		protected Hashtable m_schedule;
		protected ArrayList m_scheduleOrder;
		
		#region basic
		
		public LGEventManager()
		{
			m_uniqueName = "event manager";
			m_lock = new System.Object();
			
			m_event = new Hashtable();
			m_eventOrder = new ArrayList();
			m_schedule = new Hashtable();
			m_scheduleOrder = new ArrayList();
			
			// Singleton rule: only the first instance registers itself.
			if (m_manager == null) m_manager = this;
			else throw new Exception();
		}
		
		public static LGEventManager manager()
		{
			return m_manager;
		}
		
		//override if you want custom create
		protected override bool onCreate()
		{
			if (!base.onCreate()) return false;
			lock (m_lock)
			{
			}
			return true;
		}
		
		//override if you want custom destroy
		protected override void onDestroy()
		{
			lock (m_lock)
			{
				// Drops every schedule and every subscription before the base destroy runs.
				if (m_schedule != null) m_schedule.Clear();
				if (m_event != null) m_event.Clear();
				if (m_scheduleOrder != null) m_scheduleOrder.Clear();
			}
			
			base.onDestroy();
		}
		
		//override if you want cudtom logic
		protected override void onUpdate(long now)
		{
			//send first eventDelay
			LGEventSchedule shdl = null;
			ArrayList events = null;
			ArrayList schedulers = null;
			
			if (m_eventOrder.Count > 0)
			{
				lock (m_lock)
				{
					// The queue is copied and cleared before dispatch, so events that callbacks
					// delay during this loop wait for the next tick instead of extending this one.
					events = new ArrayList(m_eventOrder);
					m_eventOrder.Clear();
					foreach (LGEvent e in events)
					{
						// Clearing the flag makes eventSend call subscribers now instead of
						// queueing the event again. The callbacks run while m_lock is held; a C#
						// lock can be re-entered on the same thread, so they may still sign,
						// unsign or send.
						e.m_delay = false;
						eventSend(e);
					}
				}
			}
			
			//send schedule event
			if (m_scheduleOrder.Count > 0)
			{
				lock (m_lock)
				{
					// Iterates a copy because expiring schedules are removed from m_scheduleOrder
					// inside the loop.
					schedulers = new ArrayList(m_scheduleOrder);
					foreach (LGEventSchedule s in schedulers)
					{
						shdl = s;
						
						// There are three gates: the period since the last fire, the schedule
						// still being registered under its name (it may have been replaced or
						// unscheduled), and the first delay counted from m_build. While m_last is
						// 0, the period gate passes once now reaches m_period.
						if (shdl.m_last + shdl.m_period > now) continue;
						if (m_schedule[shdl.m_event.m_name] == null) continue;
						if (shdl.m_build + shdl.m_delay > now) continue;
						
						// A m_countAll below 1 means repeat without limit; otherwise the schedule
						// fires while m_count is below m_countAll. Example: countAll 3, period
						// 100, delay 50, built at 1000 fires on the first tick at or after 1050,
						// then every 100 after its last fire, and the third fire removes it.
						if (shdl.m_countAll < 1 || (shdl.m_count < shdl.m_countAll && shdl.m_countAll > 0))
						{
							// m_first keeps the time of the first fire of the current run;
							// eventSchedule resets m_count to 0, so the next fire starts a new
							// run.
							shdl.m_first = (shdl.m_count > 0) ? shdl.m_first : now;
							shdl.m_last = now;
							shdl.m_count = shdl.m_count + 1;
							
							//expire schedule
							if (shdl.m_count >= shdl.m_countAll && shdl.m_countAll > 0)
							{
								if (shdl.m_countAll > 0) logMsg("LGEventManager::update "+shdl.m_event.m_name+" expire");
								m_schedule.Remove(shdl.m_event.m_name);
								m_scheduleOrder.Remove(shdl);
							}
							
							if (shdl.m_countAll > 0) logMsg("LGEventManager::update "+shdl.m_event.m_name+" exec");
							eventSend(shdl.m_event);
						}
					}
				}
			}
		}
		
		#endregion
		
		#region event scheduling
		
		/// <summary>
		/// Builds the name from the shared counter, so the first call yields "shedule1"; each call
		/// therefore creates a new schedule that carries no data.
		/// </summary>
		public LGEventSchedule eventSchedule(System.Object sender, long count, long period, long delay)
		{
			string str = null;
			lock (m_lock)
			{
				str = String.Concat("shedule", (m_sheduleCount = m_sheduleCount + 1));
			}
			return eventSchedule(sender, str, count, period, delay, null);
		}
		
		public LGEventSchedule eventSchedule(System.Object sender, string name, long count, long period, long delay)
		{
			return eventSchedule(sender, name, count, period, delay, null);
		}
		
		/// <summary>
		/// Registers a new schedule or reconfigures the one named name. Only the sender that
		/// created an existing schedule may change it; any other sender gets null. Reconfiguring
		/// restarts the count and the first delay from now but keeps m_last, so the period still
		/// counts from the previous fire.
		/// </summary>
		public LGEventSchedule eventSchedule(System.Object sender, string name, long count, long period, long delay, System.Object data)
		{
			if (name == null) return null;
			
			logMsg("LGEventManager::eventSchedule "+name);
			
			LGEventSchedule shdl = null;
			lock (m_lock)
			{
				shdl = (LGEventSchedule)m_schedule[name];
				if (shdl != null)
				{
					if (shdl.m_event.m_sender != sender) return null;
					
					shdl.m_countAll = count;
					shdl.m_count = 0;
					shdl.m_period = period;
					shdl.m_build = LGCommon.now();
					shdl.m_delay = delay;
					shdl.m_event.m_data = data;
					shdl.m_event.m_info = shdl;
				}
				else
				{
					// A new schedule wraps a fresh event with error 0, and the schedule
					// constructor points that event's m_info back at the schedule.
					shdl = LGEventSchedule.lgEventSchedule( 
						LGEvent.lgEvent(name, 0,  sender, data, null), count, period, delay);
					
					// Hashtable.Add throws on a duplicate key; the lookup above has already ruled
					// that out.
					m_schedule.Add(shdl.m_event.m_name, shdl);
					m_scheduleOrder.Add(shdl);
				}
			}
			
			return shdl;
		}
		
		/// <summary>
		/// Removes the schedule from both collections and returns true even when no schedule had
		/// that name.
		/// </summary>
		public bool eventUnschedule(System.Object sender, string name)
		{
			if (name == null) return false;
			
			logMsg("LGEventManager::eventUnschedule");
			
			lock (m_lock)
			{
				LGEventSchedule shdl = (LGEventSchedule)m_schedule[name];
				if (shdl != null)
				{
					m_schedule.Remove(name);
					m_scheduleOrder.Remove(shdl);
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Removes every schedule whose event was created by this sender, compared by reference,
		/// and returns how many were removed. The keys are copied first so the table can change
		/// inside the loop.
		/// </summary>
		public long eventUnscheduleAll(System.Object sender)
		{
			long count = 0;
			
			logMsg("LGEventManager::eventUnschedule");
			
			LGEventSchedule shdl = null;
			lock (m_lock)
			{
				ArrayList keys = new ArrayList(m_schedule.Keys);
				foreach (string key in keys)
				{
					logMsg("LGEventManager::eventUnschedule " + keys);
					shdl = (LGEventSchedule)m_schedule[key];
					if (shdl.m_event.m_sender != sender) continue;
					logMsg("LGEventManager::eventUnschedule " + shdl.m_event.m_name);
					
					m_schedule.Remove(shdl.m_event.m_name);
					m_scheduleOrder.Remove(shdl);
					++count;
				}
			}
			
			return count;
		}
		
		/// <summary>
		/// Lookup only; returns null when no schedule has that name.
		/// </summary>
		public LGEventSchedule schedule(string name)
		{
			LGEventSchedule shdl = null;
			lock (m_lock)
			{
				shdl = (LGEventSchedule)m_schedule[name];
			}
			return shdl;
		}
		
		/// <summary>
		/// Returns the number of subscribers to the schedule's event, not how often it has fired;
		/// returns 0 when no schedule exists.
		/// </summary>
		public long eventScheduleCount(string name)
		{
			LGEventSchedule shdl = schedule(name);
			if (shdl == null) return 0;
			
			return eventSignCount(shdl.m_event.m_name);
		}
		#endregion
		
		#region event sign
		
		/// <summary>
		/// True when this exact receiver and action pair is subscribed to name.
		/// </summary>
		public bool eventIsSign(object receiver, string name, Action<LGEvent> action)
		{
			if (name == null) return false;
			
			ArrayList list = (ArrayList)m_event[name];
			if (list == null) return false;
			
			for (int i = 0; i < list.Count; ++i)
			{
				LGCallback cb = (LGCallback)list[i];
				if (cb.m_receiver == receiver && cb.m_action == action) return true;
			}
			return false;
		}
		
		
		/// <summary>
		/// Matches on the receiver alone, so any subscription by that receiver to name counts.
		/// </summary>
		public bool eventIsSign(object receiver, string name)
		{
			if (name == null) return false;
			
			ArrayList list = (ArrayList)m_event[name];
			if (list == null) return false;
			
			for (int i = 0; i < list.Count; ++i)
			{
				LGCallback cb = (LGCallback)list[i];
				if (cb.m_receiver == receiver) return true;
			}
			return false;
		}
		
		/// <summary>
		/// Subscribes cb when s is true and removes the matching receiver and action pair when s is
		/// false. Subscribing a pair that is already present returns true without adding a copy.
		/// Unsubscribing from an unknown name returns false, while an unmatched pair under a known
		/// name still returns true. Unlike eventUnsign, this path leaves an emptied list in
		/// m_event.
		/// </summary>
		public bool eventSign(string name, bool s, LGCallback cb)
		{
			if (name == null) return false;
			
			lock (m_lock)
			{
				ArrayList list = (ArrayList)m_event[name];
				if (list == null)
				{
					if (!s) return false;
					list = new ArrayList();
					m_event.Add(name, list);
				}
				for (int i = 0; i < list.Count; ++i)
				{
					LGCallback check = (LGCallback)list[i];
					if (check.m_receiver == cb.m_receiver && check.m_action == cb.m_action)
					{
						if (s) return true;
						
						list.RemoveAt(i);
						return true;
					}
				}
				if (s) list.Add(cb);
			}
			
			return true;
		}
		
		/// <summary>
		/// A receiver and action pair that is already present is not added again, so one eventSend
		/// calls it only once.
		/// </summary>
		public bool eventSign(object receiver, string name, Action<LGEvent> action)
		{
			if (name == null) return false;
			
			lock (m_lock)
			{
				ArrayList list = (ArrayList)m_event[name];
				if (list == null)
				{
					list = new ArrayList();
					m_event.Add(name, list);
				}
				for (int i = 0; i < list.Count; ++i)
				{
					LGCallback check = (LGCallback)list[i];
					if (check.m_receiver == receiver && check.m_action == action) return true;
				}
				list.Add(LGCallback.lgCallback(receiver, action));
			}
			
			return true;
		}
		
		/// <summary>
		/// Removes the first matching pair and drops the name once its list is empty; returns false
		/// when the name or the pair is not found.
		/// </summary>
		public bool eventUnsign(object receiver, string name, Action<LGEvent> action)
		{
			if (name == null) return false;
			
			lock (m_lock)
			{
				ArrayList list = (ArrayList)m_event[name];
				if (list == null) return false;
				for (int i = 0; i < list.Count; ++i)
				{
					LGCallback check = (LGCallback)list[i];
					
					if (check.m_receiver == receiver && check.m_action == action)
					{
						list.RemoveAt(i);
						if (list.Count < 1) m_event.Remove(name);
						
						return true;
					}
				}
			}
			return false;
		}
		
		public long eventUnsignAll(object receiver)
		{
			long count = 0;
			
			lock (m_lock)
			{
				ArrayList keys = new ArrayList(m_event.Keys);
				for (int j = 0; j < keys.Count; ++j)
				{
					string name = (string)keys[j];
					ArrayList list = (ArrayList)m_event[name];
					// After RemoveAt the next item shifts into index i, so i is stepped back to
					// check it. Example: for receiver A, [A, B, A] removes index 0, rechecks B at
					// 0, then removes the A now at index 1, leaving [B] and adding 2 to count.
					for (int i = 0; i < list.Count; ++i)
					{
						LGCallback check = (LGCallback)list[i];
						if (check.m_receiver != receiver) continue;
						
						list.RemoveAt(i);
						++count;
						--i;
					}
					if (list.Count < 1) m_event.Remove(name);
				}
			}
			
			return count;
		}
		
		/// <summary>
		/// Drops all subscribers of name at once, whatever their receiver.
		/// </summary>
		public void eventUnsignName(string name)
		{
			if (name == null) return;
			
			lock (m_lock)
			{
				m_event.Remove(name);
			}
		}
		
		public long eventSignCount(string name)
		{
			int count = 0;
			
			lock (m_lock) {
				ArrayList list = (ArrayList)m_event[name];
				if (list == null) return 0;
				
				count = list.Count;
			}
			return count;
		}
		
		#endregion
		
		#region event send
		
		/// <summary>
		/// A delayed event is only queued here, with its flag cleared, and then returned; onUpdate
		/// sends it on the next tick. Otherwise the subscriber list is copied under the lock and
		/// each callback runs from the copy, so callbacks that sign or unsign do not change this
		/// dispatch. Returns null when no one is subscribed to the name.
		/// </summary>
		public LGEvent eventSend(LGEvent e)
		{
			if (e.m_delay)
			{
				e.m_delay = false;
				lock (m_lock)
				{
					m_eventOrder.Add(e);
				}
				return e;
			}
			
			ArrayList list = null;
			lock (m_lock)
			{
				list = (ArrayList)m_event[e.m_name];
			}
			if (list == null) return null;
			
			ArrayList backup = null;
			lock (m_lock)
			{
				backup = new ArrayList(list);
			}
			
			for (int i = 0; i < backup.Count; ++i)
			{
				LGCallback cb = (LGCallback)backup[i];
				
				cb.execute(e.m_name, e, false);
			}
			
			return e;
		}
		
		/// <summary>
		/// Sends at once with error code 0.
		/// </summary>
		public LGEvent eventSend(System.Object sender, string name, System.Object data)
		{
			if (name == null) return null;
			
			LGEvent evnt = LGEvent.lgEvent(name, 0, sender, data);
			
			return eventSend(evnt);
		}
		
		public LGEvent eventSend(System.Object sender, string name, System.Object data, long error)
		{
			if (name == null) return null;
			
			LGEvent evnt = LGEvent.lgEvent(name, error, sender, data);
			
			return eventSend(evnt);
		}
		
		/// <summary>
		/// Marks the event as delayed, so eventSend queues it for the next onUpdate instead of
		/// calling subscribers now.
		/// </summary>
		public LGEvent eventDelay(System.Object sender, string name, System.Object data)
		{
			if (name == null) return null;
			
			LGEvent evnt = LGEvent.lgEvent(name, 0, sender, data);
			evnt.m_delay = true;
			
			return eventSend(evnt);
		}
		
		public LGEvent eventDelay(System.Object sender, string name, System.Object data, long error)
		{
			if (name == null) return null;
			
			LGEvent evnt = LGEvent.lgEvent(name, error, sender, data);
			evnt.m_delay = true;
			
			return eventSend(evnt);
		}
		#endregion
		
		/// <summary>
		/// Both broadcasts use the manager itself as sender and data.
		/// </summary>
		public void rootSleep()
		{
			eventSend(LGEvent.lgEvent(eventSleep, 0, this, this));
		}
		public void rootWake()
		{
			eventSend(LGEvent.lgEvent(eventWake, 0, this, this));
		}
		public void rootCreate()
		{
		}
		public void rootUpdate()
		{
		}
	}	
	
	//class that use while events shedule 
	public class LGEventSchedule : LGObject {
		public LGEvent m_event; 	//associated event
		public long m_countAll; 	//max count of events
		public long m_count; 		//current count of events
		public long m_period; 		//schedule period
		public long m_first; 		//first event
		public long m_last; 		//last event
		public long m_build; 		//schedule build
		public long m_delay; 		//first delay
		
		/// <summary>
		/// Points the event's m_info back at this schedule unless it already has one. m_build is
		/// stamped with the current time for the first delay, and m_first and m_last start at 0, so
		/// the first period check passes once now is at least m_period.
		/// </summary>
		protected LGEventSchedule(LGEvent evnt, long count, long period, long delay) {
			m_event = evnt;
			if (m_event != null && m_event.m_info == null) m_event.m_info = this;
			
			m_countAll = count;
			m_count = 0;
			m_period = period;
			m_first = 0;
			m_last = 0;
			m_build = LGCommon.now();
			m_delay = delay;
		}
		
		/// <summary>
		/// Public factory for the protected constructor.
		/// </summary>
		public static LGEventSchedule  lgEventSchedule(LGEvent evnt, long count, long period, long delay) {
			return new LGEventSchedule(evnt, count, period, delay);
		}
	}
}
