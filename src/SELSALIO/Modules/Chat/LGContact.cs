using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules.Session;

namespace SELSALIO.Modules.Chat
{
    /// <summary>
    /// The contact list of the signed-in user and its message channel, over the session's server
    /// socket. The application reopens it for the user of each session that opens, asks for its
    /// info and closes it with the session. info() asks the server for the list
    /// (/chat/contact_list); send() hands a relation change or a text to the server
    /// (/chat/contact_send); what other users do reaches us as the push /chat/contact_message.
    /// Listeners sign on eventName() and get an LGContactMessage as the event's data, whose sender
    /// is the user it concerns (typeInfo: none) and whose error is the server's.
    /// </summary>
    public class LGContact : LGObjectUpdate
    {
        public static string pathList = "/chat/contact_list";
        public static string pathSend = "/chat/contact_send";
        public static string pathMessage = "/chat/contact_message";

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
        /// Opens the channel for userId, who is "me" to every relation; clean drops the contacts
        /// kept from before and their relations.
        /// </summary>
        public void reopen(int userId, bool clean)
        {
            close();
            if (clean)
            {
                foreach (LGMUser u in m_usersContact)
                {
                    u.m_relation = relationNobody();
                    u.m_ignore = false;
                }
                m_usersContact.Clear();
            }
            m_userId = userId;
            m_open = true;
            LGMUser.lgUser(userId).m_relation = LGMUser.relationMe;
            eventSign(pathMessage, onMessage);
            logMsg("open for user " + userId);
        }

        public void info()
        {
            if (!m_open)
            {
                return;
            }
            LGData data = LGData.lgData("data");
            data.nodeAdd("user");
            data.attrAddInt("user.id", m_userId);
            LGApplication.app().session().sendServer(pathList, data, this, onInfo);
        }

        public void close()
        {
            m_open = false;
            eventUnsignAll();
        }

        /// <summary>
        /// Sends a relation change (typeUserContactAdd/Change/Del, typeUserIgnoreAdd/Del) or a text
        /// (typeSend) to the server about the message's receiver; once the server took it, the
        /// list follows and eventName() tells the listeners.
        /// </summary>
        public bool send(LGContactMessage message)
        {
            if (!m_open || message.m_receiver == null)
            {
                return false;
            }
            LGData data = LGData.lgData("data");
            data.nodeAdd("message");
            data.attrAddInt("message.type", message.m_type);
            data.attrAddInt("message.user", message.m_receiver.m_id);
            data.attrAddInt("message.relation", message.m_relation);
            data.attrAddInt("message.ignore", message.m_ignore ? 1 : 0);
            data.attrAddStr("message.text", LGCommon.urlEncode(message.m_text));
            return LGApplication.app().session().sendServer(pathSend, data, this, onSend);
        }

        /// <summary>
        /// contacts/user@id,relation,ignore: the list replaces the one kept.
        /// </summary>
        protected void onInfo(LGEvent e)
        {
            LGSessionRequest r = (LGSessionRequest)e.m_data;
            long error = r.msg().attrInt("error.code");
            if (error == 0)
            {
                foreach (LGMUser u in m_usersContact)
                {
                    u.m_relation = relationNobody();
                    u.m_ignore = false;
                }
                m_usersContact.Clear();
                LGData contacts = r.msg().node("contacts");
                for (int i = 0; contacts != null && i < contacts.nodeCount(); i++)
                {
                    LGData node = contacts.node(i);
                    contactSet(LGMUser.lgUser(node.attrInt("id")), node.attrInt("relation"), node.attrInt("ignore") != 0);
                }
            }
            eventSend(eventName(), LGContactMessage.message(LGContactMessage.typeInfo()), error);
        }

        /// <summary>
        /// The server took (or refused) what send() gave it; read back from the command sent.
        /// </summary>
        protected void onSend(LGEvent e)
        {
            LGSessionRequest r = (LGSessionRequest)e.m_data;
            LGData sent = r.cmd().node("message");
            LGMUser user = LGMUser.lgUser(sent.attrInt("user"));
            int type = sent.attrInt("type");
            long error = r.msg().attrInt("error.code");
            if (error == 0)
            {
                if (type == LGContactMessage.typeUserContactAdd() || type == LGContactMessage.typeUserContactChange())
                {
                    contactSet(user, sent.attrInt("relation"), user.m_ignore);
                }
                else if (type == LGContactMessage.typeUserContactDel())
                {
                    contactSet(user, relationNobody(), user.m_ignore);
                }
                else if (type == LGContactMessage.typeUserIgnoreAdd() || type == LGContactMessage.typeUserIgnoreDel())
                {
                    contactSet(user, user.m_relation, type == LGContactMessage.typeUserIgnoreAdd());
                }
            }
            LGContactMessage m = LGContactMessage.message(type, user, LGMUser.lgUser(m_userId), LGCommon.urlDecode(sent.attrStr("text")));
            m.m_relation = user.m_relation;
            m.m_ignore = user.m_ignore;
            eventSend(eventName(), m, error);
        }

        /// <summary>
        /// The push of another user's doing: message@type,sender,relation,ignore,text,award,gift,period
        /// (a text arrives as typeUserMessage). Our own list does not change.
        /// </summary>
        protected void onMessage(LGEvent e)
        {
            LGSessionRequest r = (LGSessionRequest)e.m_data;
            LGData node = r.cmd().node("message");
            if (node == null)
            {
                return;
            }
            LGContactMessage m = LGContactMessage.message(node.attrInt("type"), LGMUser.lgUser(node.attrInt("sender")), LGMUser.lgUser(m_userId), LGCommon.urlDecode(node.attrStr("text")));
            m.m_relation = node.attrInt("relation");
            m.m_ignore = node.attrInt("ignore") != 0;
            m.m_award = node.attrInt("award");
            m.m_gift = node.attrInt("gift");
            m.m_period = node.attrInt("period");
            eventSend(eventName(), m, r.error());
        }

        /// <summary>
        /// A user is in the list while it has a relation or is ignored.
        /// </summary>
        protected void contactSet(LGMUser user, int relation, bool ignore)
        {
            user.m_relation = relation;
            user.m_ignore = ignore;
            if (relation == relationNobody() && !ignore)
            {
                m_usersContact.Remove(user);
            }
            else if (!m_usersContact.Contains(user))
            {
                m_usersContact.Add(user);
            }
        }
    }
}
