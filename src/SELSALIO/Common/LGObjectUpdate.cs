/*
 * Runs a periodic timer on top of LGObject's create and destroy steps. start records a start time,
 * a delay and a period, and each later call to update fires onUpdate at most once per period once
 * the delay has passed. All stamps come from LGCommon.now() and use 0 as "not set", so the running
 * and paused status comes from which stamps are non-zero. pause and resume act only in the
 * matching state and call their hooks, and stop ends a run until start is called again.
 */
namespace SELSALIO.Common
{
	public class LGObjectUpdate : LGObject
	{
		protected object m_lock;
		protected long m_timeCreate;
		protected long m_timeDestroy;
		protected long m_timeDelay;
		protected long m_timePeriod;
		protected long m_timeStart;
		protected long m_timeStop;
		protected long m_timePause;
		protected long m_timeLast;
		
		public LGObjectUpdate()
		{
			m_uniqueName = "object update";
			m_lock		 = null;
			
			m_timeCreate  = 0;
			m_timeDestroy = 0;
			m_timeDelay   = 0;
			m_timePeriod  = 0;
			m_timeStart   = 0;
			m_timePause   = 0;
			m_timeStop    = 0;
			m_timeLast    = 0;
		}
		
		public override bool create()
		{
			base.create ();
		
			m_timeCreate = LGCommon.now();
			m_timeDestroy = 0;
			
			return true;
		}
		
		protected override bool onCreate()
		{
			return true;
		}
		
		public override void destroy()
		{
			base.destroy ();
		
			m_timeDestroy = LGCommon.now();
		}
		
		protected override void onDestroy()
		{
		}
		
		public bool isRun()
		{
			// Running means started, not stopped and not paused; any stamp of 0 or below counts as
			// unset.
			if(m_timeStart > 0 && m_timeStop < 1 && m_timePause < 1)
				return true;

			return false;
		}

		public bool isPause()
		{
			if(m_timeStart > 0 && m_timeStop < 1 && m_timePause > 0)
				return true;
			
			return false;
		}

		public virtual bool start(long period)
		{
			return start(period, 0);
		}

		public virtual bool start(long period, long delay)
		{
			m_timeStart = LGCommon.now();
			m_timePause = 0;
			m_timeStop  = 0;
			// Setting the last tick to the start time makes the first onUpdate wait one full
			// period. Example: a start at 1000 with period 50 and delay 0 first fires at 1050;
			// with delay 200 it fires at 1200.
			m_timeLast  = m_timeStart;
			
			m_timeDelay  = delay;
			m_timePeriod = period;
			
			return true;
		}
		
		public virtual void stop()
		{
			m_timePause = 0;
			m_timeStop  = LGCommon.now();
		}

		public virtual void pause()
		{
			if(!isRun())
				return;

			m_timePause = LGCommon.now();
			
			onPause();
		}
		
		protected virtual void onPause()
		{
		}
		
		public virtual void resume()
		{
			if(!isPause())
				return;
			
			// onResume runs while m_timePause still holds the pause stamp, so an override can read
			// when the pause began.
			onResume();
			
			m_timePause = 0;
		}
		
		protected virtual void onResume()
		{
		}
		
		public virtual void update()
		{
			long now = LGCommon.now ();
			
			bool bCookUpdate = m_timeStart > 0 && m_timeStop < 1 && m_timePause < 1 ? true : false;
			if(!bCookUpdate)
				return;
			
			if (m_timeStart + m_timeDelay  > now)
				return;
			
			if(m_timeLast > 0 && m_timeLast + m_timePeriod > now)
				return;
			
			onUpdate(now);
			
			// The stamp is taken after onUpdate, so the next period counts from this tick and
			// missed periods are not made up.
			m_timeLast = now;
		}
		
		protected virtual void onUpdate(long now)
		{
		}
	};
}
