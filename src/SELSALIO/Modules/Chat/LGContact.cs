using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Modules.Chat
{
    /// <summary>
    /// The contact list of the signed-in user and its message channel. The application reopens it
    /// for the user of each session that opens, asks for its info and closes it with the session.
    /// Listeners sign on eventName() and get an LGContactMessage as the event's data; info()
    /// answers with a typeInfo message, after which m_usersContact holds the contacts.
    /// </summary>
    public class LGContact : LGObjectUpdate
    {
        public List<LGMUser> m_usersContact = new List<LGMUser>();

        protected int m_userId = 0;
        protected bool m_open = false;

        public LGContact()
        {
            m_uniqueName = "contact";
        }

        public static int relationNobody() { return LGMUser.relationNobody; }

        public static int relationNeutral() { return LGMUser.relationNeutral; }

        public static int relationFriend() { return LGMUser.relationFriend; }

        public static int relationEnemy() { return LGMUser.relationEnemy; }

        protected override void onDestroy()
        {
            close();
            m_usersContact.Clear();
        }

        public string eventName()
        {
            return "/event/contact";
        }

        public bool isOpen()
        {
            return m_open;
        }

        /// <summary>
        /// Opens the channel for userId; clean drops the contacts kept from before.
        /// </summary>
        public void reopen(int userId, bool clean)
        {
            close();
            if (clean)
            {
                m_usersContact.Clear();
            }
            m_userId = userId;
            m_open = true;
            logMsg("open for user " + userId);
        }

        public void info()
        {
            if (!m_open)
            {
                return;
            }
            eventSend(eventName(), LGContactMessage.message(LGContactMessage.typeInfo()));
        }

        public void close()
        {
            m_open = false;
        }
    }
}
