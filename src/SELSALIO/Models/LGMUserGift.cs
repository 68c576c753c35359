/*
 * Models one gift held by a user, kept in the application storage by id. lgGift and gift return
 * whatever userGiftFind yields and otherwise create and register a new gift. giftFromData fills
 * that instance from an LGData node, resolving sender and recipient through storage and the gift
 * type through LGMGift.gift. The sender and recipient setters stamp m_lastUpdate, which skipQuery
 * checks against a 300000 window. queryInfo asks storage for details, and queryDelete sends a drop
 * request through the session.
 */
using System;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Storage;
using SELSALIO.Modules.Session;

namespace SELSALIO.Models
{
    public class LGMUserGift : LGMObject
    {
        protected LGStorage			m_storage;
        /// <summary>
        /// Stays 0 until a sender or recipient is assigned; skipQuery measures freshness from it.
        /// </summary>
        private long				m_lastUpdate;
        public LGMGift				m_gift;
        private LGMUser				_m_userTo;
        private LGMUser				_m_userFrom;
        
        private int					m_actionId;
        private string				_m_ownFrom;
        protected string			_m_ownTill;
        /// <summary>
        /// Set by both ownership setters and never cleared in this class.
        /// </summary>
        private bool				m_avalable;
        private int					m_price;
        
        public string				m_info;
        
        protected LGMUser			m_user;
    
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
        /// Assigning either bound marks the gift available.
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
        protected LGMUserGift(int id, LGMUser user)
                : base(id)
            {
            // Sets m_id again after the base constructor and keeps the owning user.
            m_id = id;
            m_user = user;
            m_storage = LGApplication.app().storage();
        }
        protected LGMUserGift():base()
            {
            m_storage = LGApplication.app().storage();
        }
        
        /**
         * @param id ID подарка
         * @param user Пользователь, для которого загружается подарок
         * @return Подарок
         */
        public static LGMUserGift lgGift(int id, LGMUser user)
        {
            LGMUserGift gift = LGApplication.app().storage().userGiftFind(id);
            if (gift != null)
            {
                return gift;
            }
            // Unlike lgAward, nothing is added to the user itself; the new gift is registered only
            // through user.storage().
            gift = new LGMUserGift(id, user);
            user.storage().userGiftAdd(gift);
            return gift;
        }
    
        /**
         * @return Новый подарок
         */
        public static LGMUserGift gift()
        {
            // The initializer assigns m_storage again after the constructor has already set it
            // from the same source.
            return new LGMUserGift(){m_storage = LGApplication.app().storage()};
        }
    
        /**
         * Загрузка подарка с ID
         * @param gid ID подарка
         * @return Подарок
         */
        public static LGMUserGift gift(int gid)
        {
            LGMUserGift gift = LGApplication.app().storage().userGiftFind(gid);
            if (gift != null)
            {
                return gift;
            }
            gift = LGMUserGift.gift();
            // The id is set before registering, so userGiftAdd receives a gift that already
            // carries it.
            gift.m_id = gid;
            gift.m_storage.userGiftAdd(gift);
            return gift;
        }
    
        /**
         * Загрузка подарка из шаблона
         * @param gift Данные для построения подарка
         * @return Подарок
         */
        public static LGMUserGift giftFromData(LGData gift)
        {
            int gid = gift.attrInt("id");
            // Existing references to a stored gift see the overwritten fields.
            LGMUserGift ugift = LGMUserGift.gift(gid);
            
            // These assignments stamp m_lastUpdate.
            ugift.m_userTo = ugift.m_storage.user(gift.attrInt("user_id_to"));
            ugift.m_userFrom = ugift.m_storage.user(gift.attrInt("user_id_from"));
            ugift.m_actionId = gift.attrInt("action_id");
            // Only the text before the first space is kept, so "7 8" becomes "7". Both setters
            // mark the gift available.
            ugift.m_ownFrom = gift.attrStr("own_from").Split(' ')[0];
            ugift.m_ownTill = gift.attrStr("own_till").Split(' ')[0];
            ugift.m_price = gift.attrInt("price");
            ugift.m_info = LGCommon.urlDecode(gift.attrStr("info"));
            LGMGift lgift = LGMGift.gift(gift.attrInt("gift_id"));
            ugift.m_gift = lgift;
            return ugift;
        }
        
        /**
         * @return Нужно ли загружать с ПП
         */
        public bool skipQuery()
        {
            // A last update of 2000 stays fresh while now is at most 302000. The sender, recipient
            // and gift must also be non-null.
            long timeout = 300000;
            long now = LGCommon.now();
            return ((m_lastUpdate + timeout >= now) && (m_userTo != null) && (m_userFrom != null) && (m_gift != null));
        }
        
        /**
         * @return Ставит префикс к ID
         */
        public string eventInfoName()
        {
            // Gift id 9 gives "/user/info/gift_info/9".
            return "/user/info/gift_info/" + m_id;
        }
    
        /**
         * Запрос инфы с ПП
         */
        public void queryInfo()
        {
            // Resolves storage again if it is null, then requests info for m_id.
            if(m_storage == null)
            {
                m_storage = LGApplication.app().storage();
            }
            m_storage.userGiftInfo(m_id);
        }
    
        /**
         * Запрос с ПП об удалении
         */
        private void queryDelete()
        {
            // Requires m_userTo to be set, because its id goes into the request.
            LGData info = new LGData("data");
            info.nodeAdd("gift");
            info.attrAddInt("gift.id", m_id);
            info.attrAddInt("gift.user", m_userTo.m_id);
            LGApplication.app().session().sendProxy("/user/gift/drop", info, this, onDelete);
        }
    
        /// <summary>
        /// Response callback that ignores the event.
        /// </summary>
        private void onDelete(LGEvent rq)
        {
        }

        // HOOKS ---------------------------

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
            // Builds a string such as "3aFalse4" from price 3, info "a", unavailable and action 4.
            return this.m_price+this.m_info+this.m_avalable+this.m_actionId;
        }
    }
}
