namespace SELSALIO.Models
{
    /// <summary>
    /// One seat of a table. m_id is the server's seat number, starting at 1. m_user is the
    /// seated player, or null for a free seat. The seat keeps two clocks: a base value
    /// (m_turnTime, m_gameTime) and the time left (m_currentTurnTime, m_currentGameTime), which
    /// the adapter's timer counts down while m_running is set.
    /// </summary>
    public class LGMPlace : LGMObject
    {
        public LGMPlace(int id) : base(id)
        {
            m_user = null;
            clearAllTimers();
        }

        public void setUpTurnTimerAndGameTimer(int turnTime, int gameTime)
        {
            m_turnTime = turnTime;
            m_gameTime = gameTime;
            setUpCurrentTurnTimerAndGameTimer(turnTime, gameTime);
        }

        public void setUpCurrentTurnTimerAndGameTimer(int turnTime, int gameTime)
        {
            m_currentTurnTime = turnTime;
            m_currentGameTime = gameTime;
        }

        /// <summary>
        /// The adapter's tick takes away the milliseconds passed, while the clocks are set and
        /// read in seconds. The time left never goes below 0, so a spent clock reads exactly 0.
        /// </summary>
        public void reduceCurrentTurnTimer(int time)
        {
            m_turnTimeLeft = System.Math.Max(0, m_turnTimeLeft - time);
        }

        public void reduceCurrentGameTimer(int time)
        {
            m_gameTimeLeft = System.Math.Max(0, m_gameTimeLeft - time);
        }

        public void clearAllTimers()
        {
            setUpTurnTimerAndGameTimer(0, 0);
            m_running = false;
        }

        public void clearCurrentTimers()
        {
            setUpCurrentTurnTimerAndGameTimer(0, 0);
            m_running = false;
        }

        public LGMUser m_user;

        public bool m_running;

        public int m_turnTime;

        public int m_gameTime;

        /// <summary>
        /// The seconds begun of the time left: 20 seconds read 20 until one has passed, and 0 only
        /// once all are spent.
        /// </summary>
        public int m_currentTurnTime
        {
            get { return (m_turnTimeLeft + 999) / 1000; }
            set { m_turnTimeLeft = value * 1000; }
        }

        public int m_currentGameTime
        {
            get { return (m_gameTimeLeft + 999) / 1000; }
            set { m_gameTimeLeft = value * 1000; }
        }

        // the time left in milliseconds
        private int m_turnTimeLeft;

        private int m_gameTimeLeft;
    }
}
