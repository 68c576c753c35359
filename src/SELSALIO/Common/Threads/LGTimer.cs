/*
 * Drives an LGObjectUpdate's update from a System.Threading.Timer instead of a dedicated thread.
 * start creates the timer with the delay and period in milliseconds, and each tick calls the
 * static proc on a thread-pool thread with this object as state; proc stamps m_timeLast and calls
 * update. stop disposes the timer and zeroes the time fields.
 */
using System.Threading;

namespace SELSALIO.Common.Threads {
    public class LGTimer : LGObjectUpdate {
        public Timer m_timer;
        public TimerCallback m_timerCB;

        public LGTimer(string name) {
            m_uniqueName = name;
            m_timer = null;
            m_timerCB = null;
        }

        public static void proc(object state) {
            LGTimer th = (LGTimer)state;
            th.m_timeLast = LGCommon.now();
            th.update();
        }

        public override bool start(long period, long delay) {
            if(m_timer != null)
                return false;
            if(!base.start(period, delay))
                return false;
            m_timeStart = LGCommon.now();
            m_timeLast = m_timeStart;
            m_timerCB = new TimerCallback(proc);
            m_timer = new Timer(m_timerCB, this, (int)delay, (int)period);
            return true;
        }

        public override void stop() {
            if(m_timer == null)
                return;
            m_timer.Dispose();
            m_timer = null;
            m_timerCB = null;
            m_timeStart = 0;
            m_timeLast = 0;
        }

        protected override void onUpdate(long now) { }
    }
}
