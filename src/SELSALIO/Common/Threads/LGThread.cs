/*
 * Runs an LGObjectUpdate's update loop on its own thread. start creates a thread running proc,
 * which waits out the initial delay, then calls update every period until stop sets m_timeStop.
 * update runs either the callback given to the constructor or onUpdate. stop does not wait for the
 * thread, and isFinish turns true once proc's loop has ended.
 */
using System;
using System.Threading;

namespace SELSALIO.Common.Threads {
    public class LGThread : LGObjectUpdate {
        protected Thread m_thread;
        protected bool m_run;
        protected bool m_finish;

        protected Action<LGThread> m_cb;

        public LGThread(string name) {
            m_uniqueName = name;
            m_thread = null;
            m_run = false;
            m_cb = null;
        }

        public LGThread(string name, Action<LGThread> cb) {
            m_uniqueName = name;
            m_thread = null;
            m_run = false;
            m_cb = cb;
        }


        public void proc(object state) {
            LGThread th = this;
            long now = LGCommon.now();
            // The wait is measured from m_timeStart, so if m_timeStart + m_timeDelay is 30 ms
            // after now the thread sleeps 30 ms, and not at all once that time has passed.
            long delay = th.m_timeStart + th.m_timeDelay - now;
            if(delay > 0)
                Thread.Sleep((int)delay);
            while(th.m_timeStart > 0 && th.m_timeStop < 1) {
                now = LGCommon.now();
                // A nonzero m_timePause skips updates but keeps the loop and its sleep going.
                if(th.m_timePause < 1)
                    th.update();
                if(th.m_timePeriod > 0)
                    Thread.Sleep((int)th.m_timePeriod);
            }
            th.m_finish = true;
        }

        public override bool start(long period, long delay) {
            // A thread already exists, so starting again is refused until stop clears it.
            if(m_thread != null)
                return false;
            if(!base.start(period, delay))
                return false;
            m_thread = new Thread(new ParameterizedThreadStart(proc));
            m_thread.Start(this);
            return true;
        }

        public override void stop() {
            if(m_thread == null)
                return;
            m_thread = null;
            m_run = false;
            m_timePause = 0;
            m_timeStop = LGCommon.now();
        }

        public bool isFinish() {
            return m_finish;
        }

        public override void update() {
            long now = LGCommon.now();
            // callback
            if(m_cb != null) {
                m_cb(this);
            } else {
                // event
                onUpdate(now);
            }
            m_timeLast = now;
        }

        protected override void onUpdate(long now) { }
    }
}
