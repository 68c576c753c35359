/*
 * Models a user photo kept in the application storage by id. lgPhoto returns the stored instance
 * when userPhotoFind finds one and otherwise creates and registers a new photo. photoFromData
 * fills that instance from an LGData node and builds the full image address from the file name.
 * The title, url and user setters each stamp m_lastUpdate, and skipQuery treats the photo as fresh
 * within 30000 units while all three are non-null.
 */
using System;
using SELSALIO.Common;
using SELSALIO.Modules;
using SELSALIO.Modules.Session;
using SELSALIO.Modules.Storage;

namespace SELSALIO.Models
{
    public class LGMUserPhoto : LGMObject
    {
        public LGStorage		m_storage;
        public long				m_lastUpdate;
        
        protected string		_m_title;
        protected string		_m_url;
        protected LGMUser		_m_user;
        
        /// <summary>
        /// Leaves m_storage unset, unlike the parameterless constructor.
        /// </summary>
        protected LGMUserPhoto(int id, LGMUser user)
                : base(id)
            {
            // Goes through the property, so construction already stamps m_lastUpdate.
            m_user = user;
        }
        
        protected LGMUserPhoto():base()
            {
            m_storage = LGApplication.app().storage();
        }
        
        public string m_title 
        {
            get{return _m_title;} 
            set
            {
                m_lastUpdate = LGCommon.now();
                _m_title = value;
            }
        }
        
        public string m_url 
        {
            get{return _m_url;} 
            set
            {
                m_lastUpdate = LGCommon.now();
                _m_url = value;
            }
        }
    
        public LGMUser m_user 
        {
            get{return _m_user;} 
            set
            {
                m_lastUpdate = LGCommon.now();
                _m_user = value;
            }
        }
        
        /**
         * @return Нужно ли загружать с ПП
         */
        public bool skipQuery()
        {
            // A last update of 5000 stays fresh until now passes 35000.
            long timeout = 30000;
            long now = LGCommon.now();
            return ((m_lastUpdate + timeout >= now) && (m_user != null) && (m_url != null) && (m_title != null));
        }
        
        /**
         * @return Ставит префикс к ID
         */
        public string eventInfoName()
        {
            return "/user/info/photo_info/" + m_id;
        }
    
        /**
         * @param id ID фото
         * @param user Пользователь, для которого загружается фото
         * @return Фото
         */
        public static LGMUserPhoto lgPhoto(int id, LGMUser user)
        {
            LGMUserPhoto photo = LGApplication.app().storage().userPhotoFind(id);
            if (photo != null)
            {
                return photo;
            }
            // Registers through user.storage(), because an instance built by this constructor has
            // no m_storage of its own.
            photo = new LGMUserPhoto(id, user);
            user.storage().userPhotoAdd(photo);
            return photo;
        }
    
    /**
         * Загрузка фото с ID
         *
         * @param id ID фото
         * @return Фото
         */
        public static LGMUserPhoto lgPhoto(int id)
        {
            LGMUserPhoto photo = LGApplication.app().storage().userPhotoFind(id);
            if (photo != null)
            {
                return photo;
            }
            // The parameterless constructor supplies the m_storage that the registration below
            // uses.
            photo = new LGMUserPhoto();
            photo.m_id = id;
            photo.m_storage.userPhotoAdd(photo);
            return photo;
        }
        
        /**
         * Загрузка фото из шаблона
         * @param photo Данные для построения фото
         * @return Фото
         */
        public static LGMUserPhoto photoFromData(LGData photo)
        {
            int id = photo.attrInt("id");
            LGMUserPhoto picture = lgPhoto(id);
            picture.m_title = LGCommon.urlDecode(photo.attrStr("title"));
            picture.m_url = photo.attrStr("file");
            int substrLength = 2;
            // Uses the two characters just before the first underscore as a subfolder. For
            // "ab12_c.jpg" the underscore is at 4, so the substring is "12" and the url becomes
            // the prefix plus "12/ab12_c.jpg". If there is no underscore, or it sits before index
            // 2, the start is negative and Substring throws.
            int substrStart = picture.m_url.IndexOf('_')-2;
            
            picture.m_url = "http://img.photos.example/userpic/" + picture.m_url.Substring(substrStart, substrLength) + "/" + picture.m_url; 
            
            // This assignment and the two above each stamp m_lastUpdate.
            picture.m_user = LGMUser.lgUser(photo.attrInt("user"));
            return picture;
        }
       
        


    }
}
