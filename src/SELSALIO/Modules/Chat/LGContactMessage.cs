/*
 * Builds contact-list messages. Integer type codes 1 to 14 come from static accessors, and
 * factories fill sender, receiver, text, timestamp, and an optional gift or award with a period.
 * The parameterless message() sets every field to a neutral default: type 0, no users,
 * relationNobody, no ignore, empty text and time 0. The other factories start from it and
 * overwrite fields, and every factory that takes a type stamps m_time with LGCommon.now().
 */
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Modules.Chat
{
    /// <summary>
    /// Представляет сообщение связанное с работой списка контактов.
    /// </summary>
    public class LGContactMessage : LGObjectUpdate
    {
        ///
        /// Конструктор.
        ///
        public LGContactMessage()
        {
        }
        
        /// <summary>
        /// Генерирует тип сообщения: синхронизация статуса контакта.
        /// </summary>
        public static int typeOnline() { return 1; }
        
        /// <summary>
        /// Генерирует тип сообщения: синхронизация статуса контакта.
        /// </summary>
        public static int typeOffline() { return 2; }
        
        /// <summary>
        /// Генерирует тип сообщения: синхронизация статуса контакта.
        /// </summary>
        public static int typeInfo() { return 3; }
        
        /// <summary>
        /// Генерирует тип сообщения: сообщение контакту.
        /// </summary>
        public static int typeSend() { return 4; }
        
        /// <summary>
        /// Codes 5 to 14 continue the sequence with no gaps or repeats, so every accessor's value
        /// is distinct when compared against m_type.
        /// </summary>
        public static int typeUserContactAdd() { return 5; }
        
        public static int typeUserContactChange() { return 6; }
        
        public static int typeUserContactDel() { return 7; }
        
        public static int typeUserIgnoreAdd() { return 8; }
        
        public static int typeUserIgnoreDel() { return 9; }
        
        public static int typeUserOnline() { return 10; }
        
        public static int typeUserOffline() { return 11; }
        
        public static int typeUserMessage() { return 12; }
        
        public static int typeUserAward() { return 13; }
        
        public static int typeUserGift() { return 14; }
        
        public static LGContactMessage message()
        {
            LGContactMessage m = new LGContactMessage();
            m.m_type = 0;
            m.m_sender = null;
            m.m_receiver = null;
            m.m_relation = LGContact.relationNobody();
            m.m_ignore = false;
            m.m_text = string.Empty;
            m.m_time = 0L;
            m.m_award = 0;
            m.m_gift = 0;
            m.m_period = 0;
            return m;
        }
        
        /// <summary>
        /// Leaves sender and receiver null and the text empty but, unlike message(), stamps the
        /// current time.
        /// </summary>
        public static LGContactMessage message(int type)
        {
            return LGContactMessage.message(type, null, null, string.Empty);
        }
        
        /// <summary>
        /// The sender is filled with LGMUser.lgMe().
        /// </summary>
        public static LGContactMessage message(int type, LGMUser receiver, string text)
        {
            return LGContactMessage.message(type, LGMUser.lgMe(), receiver, text);
        }
        
        /// <summary>
        /// Relation and ignore are set again to the defaults message() already applied. Gift, award
        /// and period stay 0.
        /// </summary>
        public static LGContactMessage message(int type, LGMUser sender, LGMUser receiver, string text)
        {
            LGContactMessage m = LGContactMessage.message();
            m.m_type = type;
            m.m_sender = sender;
            m.m_receiver = receiver;
            m.m_relation = LGContact.relationNobody();
            m.m_ignore = false;
            m.m_text = text;
            m.m_time = LGCommon.now();
            return m;
        }
        
        /// <summary>
        /// Built through the four-argument factory, so the time is stamped, then the gift id and
        /// period are set. m_award stays 0.
        /// </summary>
        public static LGContactMessage messageGift(int type, LGMUser sender, LGMUser receiver, string text, int gift, int period)
        {
            LGContactMessage m = LGContactMessage.message(type, LGMUser.lgMe(), receiver, text);
            m.m_gift = gift;
            m.m_period = period;
            return m;
        }
        
        /// <summary>
        /// Same pattern with the award id and period; m_gift stays 0.
        /// </summary>
        public static LGContactMessage messageAward(int type, LGMUser sender, LGMUser receiver, string text, int award, int period)
        {
            LGContactMessage m = LGContactMessage.message(type, LGMUser.lgMe(), receiver, text);
            m.m_award = award;
            m.m_period = period;
            return m;
        }
        
        public int m_type;
        
        public LGMUser m_sender;
        
        public LGMUser m_receiver;
        
        /// <summary>
        /// An LGContact relation code, which starts as relationNobody.
        /// </summary>
        public int m_relation;
        
        public bool m_ignore;
        
        public string m_text;
        
        public int m_gift;
        
        public int m_award;
        
        public int m_period;
        
        /// <summary>
        /// Creation time from LGCommon.now(), or 0 for a message made by message() alone.
        /// </summary>
        public long m_time;
    }
}
