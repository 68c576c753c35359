/*
 * Models one award that one user gave another, kept in the application storage by id. The lgAward
 * and award factories return whatever userAwardFind yields and otherwise construct and register a
 * new instance. awardFromData then overwrites that shared instance from an LGData node. Setting
 * the sender or recipient stamps m_lastUpdate, which skipQuery combines with non-null sender,
 * recipient and award to judge freshness. queryInfo asks storage for details, and queryDelete
 * sends a drop request through the session.
 */
using System;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Storage;
using SELSALIO.Modules.Session;

namespace SELSALIO.Models
{
    public class LGMUserAward : LGMObject
    {
        /// <summary>
        /// Resolved from the application in both constructors; queryInfo resolves it again if it is
        /// null.
        /// </summary>
        private LGStorage		m_storage;
        /// <summary>
        /// Stays 0 until a sender or recipient is assigned; skipQuery measures freshness from it.
        /// </summary>
        private long			m_lastUpdate;
        public LGMAward			m_award;
        protected LGMUser		_m_userTo;
        protected LGMUser		_m_userFrom;
        /// <summary>
        /// Set to true by the m_ownFrom and m_ownTill setters and never cleared in this class.
        /// </summary>
        private bool			m_avalable;
        private int				m_actionId;
        protected string		_m_ownFrom;
        protected string		_m_ownTill;
        private int				m_price;
        public string			m_info;
        protected LGMUser		m_user;
    
        /// <summary>
        /// Any assignment, including null, refreshes m_lastUpdate.
        /// </summary>
        public LGMUser m_userTo 
        {
            get{return _m_userTo;} 
            set
            {
                _m_userTo = value;
                m_lastUpdate = LGCommon.now();
            }
        }
        
        public LGMUser m_userFrom 
        {
            get{return _m_userFrom;} 
            set
            {
                _m_userFrom = value;
                m_lastUpdate = LGCommon.now();
            }
        }
        
        /// <summary>
        /// Assigning either ownership bound marks the award available.
        /// </summary>
        public string m_ownFrom 
        {
            get{return _m_ownFrom;} 
            set
            {
                _m_ownFrom = value;
                m_avalable = true;
            }
        }
        
        public string m_ownTill 
        {
            get{return _m_ownTill;} 
            set
            {
                _m_ownTill = value;
                m_avalable = true;
            }
        }
        
        
        //Конструкторы
        protected LGMUserAward()
            :base()
        {
            m_storage = LGApplication.app().storage();
        }
        protected LGMUserAward(int id, LGMUser user)
                : base(id)
            {
            // Assigns m_id again after the base constructor and keeps the owning user.
            m_id = id;
            m_user = user;
            m_storage = LGApplication.app().storage();
        }
        
        /**
         * @param id ID
         * @param user Пользователь
         * @return Award
         */
        public static LGMUserAward lgAward(int id, LGMUser user)
        {
            // The lookup goes to the application storage, but a new award is registered through
            // user.storage().
            LGMUserAward award = LGApplication.app().storage().userAwardFind(id);
            if (award != null)
            {
                return award;
            }
            award = new LGMUserAward(id, user);
            // Passes false as the flag that the three-argument overload documents as keeping the
            // award in the user's award list.
            user.awardAdd(award, 0, false);
            user.storage().userAwardAdd(award);
            return award;
        }
    
        
        /**
         * @param id ID
         * @param user Пользователь
         * @param list Сохранять ли в списке награды пользователя
         * @return Award
         */
        public static LGMUserAward lgAward(int id, LGMUser user, bool list)
        {
            // Same as the two-argument overload, except that list is forwarded to awardAdd.
            LGMUserAward award = LGApplication.app().storage().userAwardFind(id);
            if (award != null)
            {
                return award;
            }
            award = new LGMUserAward(id, user);
            user.awardAdd(award, 0, list);
            user.storage().userAwardAdd(award);
            return award;
        }
    
        /**
         * @return Award
         */
        protected static LGMUserAward award()
        {
            LGMUserAward result = new LGMUserAward();
            return result;
        }
    
        /**
         * @param aid ID
         * @return Award
         */
        protected static LGMUserAward award(int aid)
        {
            // Find-or-create without a user. A new instance comes from the parameterless
            // constructor, gets its id, and is then registered in its own m_storage.
            LGMUserAward award = LGApplication.app().storage().userAwardFind(aid);
            if (award != null)
            {
                return award;
            }
            award = LGMUserAward.award();
            award.m_id = aid;
            award.m_storage.userAwardAdd(award);
            return award;
        }
    
        /**
         * @param award Данные для построения Award
         * @return Award
         */
        public static LGMUserAward awardFromData(LGData award)
        {
            // Reuses or creates the stored award for this id and overwrites its fields, so
            // existing references to it see the new data.
            int aid = award.attrInt("id");
            LGMUserAward uaward = LGMUserAward.award(aid);
            // These two property assignments also stamp m_lastUpdate.
            uaward.m_userTo = uaward.m_storage.user(award.attrInt("user_id_to"));
            uaward.m_userFrom = uaward.m_storage.user(award.attrInt("user_id_from"));
            uaward.m_actionId = award.attrInt("action_id");
            // Keeps only the text before the first space, so "12 34" becomes "12". A string
            // without spaces is kept whole.
            uaward.m_ownFrom = award.attrStr("own_from").Split(' ')[0];
            uaward.m_ownTill = award.attrStr("own_till").Split(' ')[0];
            uaward.m_price = award.attrInt("price");
            // info arrives URL-encoded and is stored decoded.
            uaward.m_info = LGCommon.urlDecode(award.attrStr("info"));
            LGMAward lgaward = LGMAward.award(award.attrInt("award_id"));
            uaward.m_award = lgaward;
            return uaward;
        }
        
        /**
         * @return Нужно ли загружать с ПП
         */
        public bool skipQuery()
        {
            // Fresh for 300000 units of LGCommon.now(): with a last update of 1000, now 301000
            // gives true and now 301001 gives false.
            int timeout = 300000;
            long now = LGCommon.now();
            return ((m_lastUpdate + timeout >= now) && (m_userTo != null) && (m_userFrom != null) && (m_award != null));
        }

        /**
         * @return Ставит префикс к ID
         */
        public string eventInfoName()
        {
            // For id 42 this yields "/user/info/award_info/42".
            return "/user/info/award_info/" + m_id;
        }
    
        /**
         * Запрос инфы с ПП
         */
        public void queryInfo()
        {
            if(m_storage == null)
            {
                m_storage = LGApplication.app().storage();
            }
            m_storage.userAwardInfo(m_id);
        }
    
        /**
         * Запрос с ПП об удалении
         */
        public void queryDelete()
        {
            LGData info = new LGData("data");
            info.nodeAdd("award");
            info.attrAddInt("award.id", m_id);
            // Reads m_userTo.m_id, so the recipient must be set before this is called.
            info.attrAddInt("award.user", m_userTo.m_id);
            LGApplication.app().session().sendProxy("/user/award/drop", info, this, onDelete);
        }
    
        /// <summary>
        /// Response callback passed to sendProxy; it ignores the event.
        /// </summary>
        private void onDelete(LGEvent rq)
        {
        }
    
        // HOOKS -----------

        /**
         * @return Установлена ли инфа
         */
        private bool isInfoSet()
        {
            // Both hooks return skipQuery's result.
            return skipQuery();
        }
    
        /**
         * @return Валидна инфа?
         */
        private bool isInfoValid()
        {
            return skipQuery();
        }
        protected string donottouchthis()
        {
            // Concatenates everything as strings. Price 5, info "x", available true and action 7
            // give "5xTrue7", and a null info adds nothing.
            return this.m_price+this.m_info+this.m_avalable+this.m_actionId;
        }
    }
}
