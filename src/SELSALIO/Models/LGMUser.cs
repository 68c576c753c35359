/*
 * Models an app user as a cached record whose fields arrive from server data and are checked for
 * freshness. Each property setter stores its value and stamps m_update at the matching data index
 * with LGCommon.now(). isValid compares those stamps with per-index lifetimes in m_life to decide
 * whether a field, or a group of fields (short, minimal, common or personal), is still usable or
 * must be fetched again through the query methods, which hand the id to shared storage. The static
 * factories reuse the instance registered in storage for an id. Award, gift and photo lists, their
 * counts, the avatar image, local files and per-user event channels are kept in step.
 */
using SELSALIO.Common;
using SELSALIO.Common.File;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Storage;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace SELSALIO.Models
{
	public class LGMUser : LGMObject
	{
	/// <summary>
	/// Relation codes compared against m_relation by isNobody, isNeutral, isFriend and isEnemy; a
	/// new user starts with _m_relation 0, which equals relationNobody.
	/// </summary>
	public static int relationMe = 1;
	public static int relationNeutral = 2;
	public static int relationFriend = 3;
	public static int relationEnemy = 4;
	public static int relationNobody = 0;

	/// <summary>
	/// Each data constant is an index into m_life and m_update, so every value must stay below
	/// dataCount; the setters stamp these indexes and isValid reads them.
	/// </summary>
	public static int dataAvatar = 1;
	public static int dataAvatarImage = 2; 
	public static int dataAwardCount = 3; 
	public static int dataAwardList = 4;
	public static int dataBirthday = 5; 
	public static int dataCity = 6; 
	public static int dataCityGeo = 7; 
	public static int dataCredo = 8;
	public static int dataColor = 9; 
	public static int dataCountry = 10; 
	public static int dataCountryGeo = 11;
	public static int dataEnterFirst = 12;
	public static int dataEnterLast = 13;
	public static int dataGameCount = 14;
	public static int dataGameList = 15;
	public static int dataGender = 16;
	public static int dataGiftCount = 17;
	public static int dataGiftList = 18;
	public static int dataHobby = 19; 
	public static int dataLanguage = 20; 
	public static int dataLanguageGeo = 21; 
	public static int dataLocation = 22;
	public static int dataLogin = 23; 
	public static int dataMeet = 24;
	public static int dataName = 25; 
	public static int dataNick = 26; 
	public static int dataNotify = 27;
	public static int dataOnline = 28;
	public static int dataPassword = 29;
	public static int dataPhotoCount = 30;
	public static int dataPhotoList = 31;
	public static int dataPresentCount = 32;
	public static int dataPresentList = 33;
	public static int dataPriseCount = 34;
	public static int dataPriseList = 35;
	public static int dataProjectAuth = 36;
	public static int dataProjectReg = 37;
	public static int dataRating = 38;
	public static int dataRelation = 39;
	public static int dataStatCount = 40;
	public static int dataStatList = 41;
	public static int dataStatus = 42;
	/// <summary>
	/// The four values from dataShort to dataPersonal name field groups rather than single fields;
	/// isValid handles each one with its own list of indexes instead of reading a single slot.
	/// </summary>
	public static int dataShort = 43;
	public static int dataMinimal = 44;
	public static int dataCommon = 45;
	public static int dataPersonal = 46;
	/// <summary>
	/// Sizes m_life and m_update; the constructor fills indexes 0 to 46, so a new data index must
	/// stay below this value or the lists must grow.
	/// </summary>
	public static int dataCount = 47;

	/// <summary>
	/// Storage the factories attach to this user; lgUser() attaches it without registering the user
	/// there.
	/// </summary>
	protected LGStorage m_storage;
	/// <summary>
	/// Per-index lifetime, added to the m_update stamp to get the moment a field goes stale; it is
	/// in the same units as LGCommon.now().
	/// </summary>
	protected List<long> m_life;
	/// <summary>
	/// Per-index time of the last set; -1 marks a field that has never been set, and any value of
	/// zero or below makes isValid report the field as invalid.
	/// </summary>
	protected List<long> m_update;
	/// <summary>
	/// isValid reports the matching group as invalid while its flag is false, even for the session
	/// user, before it looks at any stamp.
	/// </summary>
	public bool firstShortLoaded = false;
	public bool firstMinimalLoaded = false;
	public bool firstCommonLoaded = false;
	public bool firstPersonalLoaded = false;

		//------------------------------------------------------------------------------
		public string eventAvatarDownloaded 
		{ get {return "/event/user/avatar/downloaded/" + m_id;} set{throw new System.Exception("try to set constant");} } 
		/// <summary>
		/// Each event property appends m_id to a fixed path, so every user gets its own channel;
		/// the setters throw, so these behave as read-only names for eventSend.
		/// </summary>
		public string eventAvatarUploaded 
		{ get {return "/event/user/avatar/uploaded/" + m_id;} set{throw new System.Exception("try to set constant");} } 
		//------------------------------------------------------------------------------
		public string eventUpdate 
		{ get {return "/event/user/update/" + m_id;} set{throw new System.Exception("try to set constant");} } 
		public string eventShort 
		{ get {return "/event/user/short/" + m_id;} set{throw new System.Exception("try to set constant");} } 
		public string eventMinimal 
		{ get {return "/event/user/minimal/" + m_id;} set{throw new System.Exception("try to set constant");} } 
		public string eventCommon 
		{ get {return "/event/user/common/" + m_id;} set{throw new System.Exception("try to set constant");} } 
		public string eventPersonal 
		{ get {return "/event/user/personal/" + m_id;} set{throw new System.Exception("try to set constant");} }
		public string eventLocation 
		{ get {return "/event/user/location/" + m_id;} set{throw new System.Exception("try to set constant");} } 
		public string eventRelation 
		{ get {return "/event/user/relation/" + m_id;} set{throw new System.Exception("try to set constant");} } 
		//------------------------------------------------------------------------------
		public string eventPresentList 
		{ get {return "/event/user/present/list/" + m_id;} set{throw new System.Exception("try to set constant");} } 
		public string eventPresent 
		{ get {return "/event/user/present/" + m_id;} set{throw new System.Exception("try to set constant");} }
		//------------------------------------------------------------------------------
		public string eventPriseList 
		{ get {return "/event/user/prise/list/" + m_id;} set{throw new System.Exception("try to set constant");} } 
		public string eventPrise 
		{ get {return "/event/user/prise/" + m_id;} set{throw new System.Exception("try to set constant");} }
		//------------------------------------------------------------------------------
		public string eventPhotoList 
		{ get {return "/event/user/photo/list/" + m_id;} set{throw new System.Exception("try to set constant");} } 
		public string eventPhoto 
		{ get {return "/event/user/photo/" + m_id;} set{throw new System.Exception("try to set constant");} }
		//------------------------------------------------------------------------------
		public string eventAwardList 
		{ get {return "/event/user/award/list/" + m_id;} set{throw new System.Exception("try to set constant");} } 
		public string eventAward 
		{ get {return "/event/user/award/" + m_id;} set{throw new System.Exception("try to set constant");} }
		//------------------------------------------------------------------------------
		public string eventGiftList 
		{ get {return "/event/user/gift/list/" + m_id;} set{throw new System.Exception("try to set constant");} } 
		public string eventGift 
		{ get {return "/event/user/gift/" + m_id;} set{throw new System.Exception("try to set constant");} }
		//------------------------------------------------------------------------------
		public string eventStatList 
		{ get {return "/event/user/stat/list/" + m_id;} set{throw new System.Exception("try to set constant");} } 
		public string eventStat 
		{ get {return "/event/user/stat/" + m_id;} set{throw new System.Exception("try to set constant");} }
		//------------------------------------------------------------------------------

		protected string _m_enterFirst = null;
		protected string _m_enterLast = null;
		protected string _m_login = null;
		protected string _m_password = null;
		protected string _m_nick = null;
		protected string _m_color = null;
		/// <summary>
		/// Zero means no stock avatar is chosen; the download URL setter then builds a photo path
		/// from m_id instead.
		/// </summary>
		protected int _m_avatar;
		protected string _m_avatarUrlDownload = null;
		protected string _m_avatarUrlUpload = null;
		/// <summary>
		/// Only read for the session user; other users' images are loaded from a file by the
		/// m_avatarImage getter.
		/// </summary>
		protected LGImage _m_avatarImage = null;
		/// <summary>
		/// Starts at relationNobody (0) until a relation is assigned.
		/// </summary>
		protected int _m_relation = 0;
		protected bool _m_ignore = false;
		protected bool _m_notify;
		protected int _m_status;
		protected bool _m_online;
		protected int _m_rating;
		protected int _m_level;
		protected int _m_levelNext;
		protected int _m_levelNextProgress;
		protected int _m_gender;
		protected string _m_birthday;
		protected int _m_language;
		protected int _m_languageGeo;
		protected int _m_country;
		protected int _m_countryGeo;
		protected int _m_cityGeo;
		protected string _m_cityGeoName;
		protected int _m_projectReg;
		protected int _m_projectAuth;
		protected int _m_awardCount;
		protected int _m_gameCount;
		protected int _m_giftCount;
		protected int _m_photoCount;
		protected int _m_statCount;
		protected string _m_name;
		protected string _m_city;
		protected string _m_hobby ;
		protected string _m_credo;
		protected string _m_meet;
		protected string _m_location;
		protected List<LGMUserAward> _m_awardList;
		protected List<LGMUserGift> _m_giftList;
		protected List<LGMGift> _m_presentList;
		protected List<LGMPrise> _m_priseList ;
		protected List<LGMUserPhoto> _m_photoList;
		protected Hashtable _m_statList;
		//------------------------------------------------------------------------------
		protected LGMUser(int id) : base(id)
		{
			//----------------------------------------------------------------------
			m_life = new List<long>(dataCount);
			// Fills every index with 0 first so the indexed assignments below have slots to write
			// into.
			for (int i = 0; i < dataCount; i++)
			{
				m_life.Add(0);
			}
			// isMe compares m_id with the session id, so it depends on base(id) having stored the
			// id. The session user gets a lifetime of 0 and every other user 300000, except
			// location, which gets 10000 and so goes stale sooner. Indexes not listed, such as
			// dataLogin, keep lifetime 0.
			m_life[dataAvatar] = isMe() ? 0 : 300000;
			m_life[dataAvatarImage] = isMe() ? 0 : 300000;
			m_life[dataAwardCount] = isMe() ? 0 : 300000;
			m_life[dataAwardList] = isMe() ? 0 : 300000;
			m_life[dataBirthday] = isMe() ? 0 : 300000;
			m_life[dataCity] = isMe() ? 0 : 300000;
			m_life[dataCityGeo] = isMe() ? 0 : 300000;
			m_life[dataCredo] = isMe() ? 0 : 300000;
			m_life[dataColor] = isMe() ? 0 : 300000;
			m_life[dataCountry] = isMe() ? 0 : 300000;
			m_life[dataCountryGeo] = isMe() ? 0 : 300000;
			m_life[dataEnterFirst] = isMe() ? 0 : 300000;
			m_life[dataEnterLast] = isMe() ? 0 : 300000;
			m_life[dataGameCount] = isMe() ? 0 : 300000;
			m_life[dataGameList] = isMe() ? 0 : 300000;
			m_life[dataHobby] = isMe() ? 0 : 300000;
			m_life[dataGender] = isMe() ? 0 : 300000;
			m_life[dataGiftCount] = isMe() ? 0 : 300000;
			m_life[dataGiftList] = isMe() ? 0 : 300000;
			m_life[dataHobby] = isMe() ? 0 : 300000;
			m_life[dataLanguage] = isMe() ? 0 : 300000;
			m_life[dataLanguageGeo] = isMe() ? 0 : 300000;
			m_life[dataLocation] = isMe() ? 0 : 10000;
			m_life[dataMeet] = isMe() ? 0 : 300000;
			m_life[dataName] = isMe() ? 0 : 300000;
			m_life[dataNick] = isMe() ? 0 : 300000;
			m_life[dataNotify] = isMe() ? 0 : 300000;
			m_life[dataOnline] = isMe() ? 0 : 300000;
			m_life[dataPassword] = isMe() ? 0 : 300000;
			m_life[dataPhotoCount] = isMe() ? 0 : 300000;
			m_life[dataPhotoList] = isMe() ? 0 : 300000;
			m_life[dataPresentCount] = isMe() ? 0 : 300000;
			m_life[dataPresentList] = isMe() ? 0 : 300000;
			m_life[dataPriseCount] = isMe() ? 0 : 300000;
			m_life[dataPriseList] = isMe() ? 0 : 300000;
			m_life[dataProjectAuth] = isMe() ? 0 : 300000;
			m_life[dataProjectReg] = isMe() ? 0 : 300000;
			m_life[dataRating] = isMe() ? 0 : 300000;
			m_life[dataRelation] = isMe() ? 0 : 300000;
			m_life[dataStatCount] = isMe() ? 0 : 300000;
			m_life[dataStatList] = isMe() ? 0 : 300000;
			m_life[dataStatus] = isMe() ? 0 : 300000;
			//----------------------------------------------------------------------
			m_update = new List<long>(dataCount);
			for (int i = 0; i < dataCount; i++)
			{
				m_update.Add(0);
			}
			// -1 marks a field as never loaded, so isValid fails it until a setter stamps it;
			// indexes not listed stay at 0, which isValid also treats as not loaded.
			m_update[dataAvatar] = -1;
			m_update[dataAvatarImage] = -1;
			m_update[dataAwardCount] = -1;
			m_update[dataAwardList] = -1;
			m_update[dataBirthday] = -1;
			m_update[dataCity] = -1;
			m_update[dataCityGeo] = -1;
			m_update[dataCredo] = -1;
			m_update[dataColor] = -1;
			m_update[dataCountry] = -1;
			m_update[dataCountryGeo] = -1;
			m_update[dataEnterFirst] = -1;
			m_update[dataEnterLast] = -1;
			m_update[dataGameCount] = -1;
			m_update[dataGameList] = -1;
			m_update[dataGender] = -1;
			m_update[dataGiftCount] = -1;
			m_update[dataGiftList] = -1;
			m_update[dataHobby] = -1;
			m_update[dataLanguage] = -1;
			m_update[dataLanguageGeo] = -1;
			m_update[dataLocation] = -1;
			m_update[dataMeet] = -1;
			m_update[dataName] = -1;
			m_update[dataNick] = -1;
			m_update[dataNotify] = -1;
			m_update[dataOnline] = -1;
			m_update[dataPassword] = -1;
			m_update[dataPhotoCount] = -1;
			m_update[dataPhotoList] = -1;
			m_update[dataPresentCount] = -1;
			m_update[dataPresentList] = -1;
			m_update[dataPriseCount] = -1;
			m_update[dataPriseList] = -1;
			m_update[dataProjectAuth] = -1;
			m_update[dataProjectReg] = -1;
			m_update[dataRating] = -1;
			m_update[dataRelation] = -1;
			m_update[dataStatCount] = -1;
			m_update[dataStatList] = -1;
			m_update[dataStatus] = -1;
			//----------------------------------------------------------------------
			this._m_enterFirst = null;
			this._m_enterLast = null;
			this._m_login = null;
			this._m_password = null;
			this._m_nick = null;
			this._m_avatarImage = null;
		}
//////////////////////////////////////////////////////////////////////////////
// Methods
//////////////////////////////////////////////////////////////////////////////
		public static LGMUser lgMe()
		{
			// Returns the session user from storage if it is registered; otherwise creates it,
			// attaches storage and registers it, so later calls get the same instance.
			LGMUser lgItem = LGApplication.app().storage().userFind(LGApplication.app().session().id());
			if (lgItem != null)
			{
				return lgItem;
			}

			lgItem = new LGMUser(LGApplication.app().session().id());
			lgItem.m_storage = LGApplication.app().storage();
			lgItem.m_storage.userAdd(lgItem);

			return lgItem;
		}

		public static LGMUser lgUser()
		{
			// Builds a user with id 0 and attaches storage but does not register it, so each call
			// returns a new, separate instance.
			LGMUser lg = new LGMUser(0);
			lg.m_storage = LGApplication.app().storage();
			return lg;
		}

		public static LGMUser lgUser(int id)
		{
			// Same find-or-create path as lgMe but for any id, so two calls with the same id share
			// one object and its cached fields.
			LGMUser lgItem = LGApplication.app().storage().userFind (id);
			if (lgItem != null) {
				return lgItem;
			}

			lgItem = new LGMUser (id);
			lgItem.m_storage = LGApplication.app().storage ();
			lgItem.m_storage.userAdd (lgItem);
			return lgItem;
		}

		public LGStorage storage()
		{
			return m_storage;
		}
		//------------------------------------------------------------------------------
		public bool isSelf()
		{
			// Compares object identity with the registered session user; calling lgMe here can
			// create and register that user. isMe compares ids instead.
			return (this == LGMUser.lgMe());
		}

		public bool isAdmin()
		{
			// Returns false for every user.
			return false;
		}

		public bool isNobody()
		{
			// These relation checks read the m_relation property, which defaults to
			// relationNobody.
			return m_relation == LGMUser.relationNobody;
		}

		public bool isMe()
		{
			return m_id == LGApplication.app().session().id();
		}

		public bool isNeutral()
		{
			return m_relation == LGMUser.relationNeutral;
		}

		public bool isFriend()
		{
			return m_relation == LGMUser.relationFriend;
		}

		public bool isEnemy()
		{
			return m_relation == LGMUser.relationEnemy;
		}

		public int level()
		{
			return m_level;
		}

		/// <summary>
		/// Maps the level from the rating table to 0 to 3 stars: levels 4 to 6 give 1, 7 to 9 give
		/// 2, 10 and up give 3; for example level 8 gives 2 and level 3 gives 0.
		/// </summary>
		public int levelStar()
		{
			int level = this.level();
			if (level >= 4 && level < 7) return 1;
			if (level >= 7 && level < 10) return 2;
			if (level >= 10) return 3;
			return 0;
		}

		public int rate(int gameId)
		{
			// stat returns null for ids below 1, so the id passed here must be positive or reading
			// m_rate throws a NullReferenceException.
			return stat(gameId).m_rate;
		}

		public int rateStar(int gameId)
		{
			// Game 67 uses larger thresholds (400, 6000, 12000) than the rest (50, 150, 350); for
			// example a rate of 200 gives 2 stars in another game but 0 in game 67.
			int rate = this.rate(gameId);
			if (gameId == 67)
			{
				if (rate >= 400 && rate < 6000) return 1;
				if (rate >= 6000 && rate < 12000) return 2;
				if (rate >= 12000) return 3;
			}
			else
			{
				if (rate >= 50 && rate < 150) return 1;
				if (rate >= 150 && rate < 350) return 2;
				if (rate >= 350) return 3;
			}
			return 0;
		}

		public LGMUserStat stat(int gameId)
		{
			// Ids below 1 return null without creating an entry.
			if (gameId < 1)
			{
				return null;
			}
			//--
			LGMUserStat lgStat;
			// Creates the stat on first request and caches it in m_statList, whose getter makes
			// the Hashtable when it is null, so later calls for the same game return the same
			// object.
			if (!m_statList.ContainsKey(gameId))
			{
				lgStat = LGMUserStat.lgStat(gameId);
				m_statList.Add(gameId, lgStat);
			}
			else
			{
				lgStat = (LGMUserStat)m_statList[gameId];
			}
			//--
			return lgStat;
		}

		public bool isValid(int data)
		{
			//----------------------------------------------------------------------
			if (data == dataShort)
			{
				// Short covers the nick plus the game, stat, photo, gift and award counts. An
				// unloaded group fails first; a loaded session user then passes without checking
				// any stamps.
				if (!firstShortLoaded)
				{
					return false;
				}
				// The lgMe comparison is by reference, so only the registered session instance
				// skips the checks; calling lgMe here can also register it.
				if (this == LGMUser.lgMe())
				{
					return true;
				}
				//--
				if (m_update[dataNick] <= 0)
				{
					// The first checks reject fields never stamped (-1 or 0); the later ones
					// reject fields whose stamp plus lifetime is already before now.
					return false;
				}
				//--
				if (m_update[dataGameCount] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataStatCount] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataPhotoCount] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataGiftCount] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataAwardCount] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataNick] + m_life[dataNick] < LGCommon.now())
				{
					// With the default 300000 lifetime, a nick stamped at 1000 stays valid while
					// now is at most 301000 and fails from 301001 on.
					return false;
				}
				//--
				if (m_update[dataGameCount] + m_life[dataGameCount] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataStatCount] + m_life[dataStatCount] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataPhotoCount] + m_life[dataPhotoCount] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataGiftCount] + m_life[dataGiftCount] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataAwardCount] + m_life[dataAwardCount] < LGCommon.now())
				{
					return false;
				}
				//--
				return true;
			}
			//----------------------------------------------------------------------
			else if (data == dataMinimal)
			{
				// Minimal needs the nick, status, avatar, gender, online flag, birthday, color,
				// country, language, project auth and rating, and their geo codes where they
				// exist, all stamped and fresh.
				if (!firstMinimalLoaded)
				{
					return false;
				}
				if (this == LGMUser.lgMe())
				{
					return true;
				}
				//--
				if (m_update[dataNick] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataStatus] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataAvatar] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataGender] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataOnline] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataBirthday] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataColor] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataCountry] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataCountryGeo] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataLanguage] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataLanguageGeo] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataProjectAuth] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataRating] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataNick] + m_life[dataNick] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataStatus] + m_life[dataStatus] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataAvatar] + m_life[dataAvatar] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataGender] + m_life[dataGender] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataOnline] + m_life[dataOnline] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataBirthday] + m_life[dataBirthday] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataColor] + m_life[dataColor] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataCountry] + m_life[dataCountry] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataCountryGeo] + m_life[dataCountryGeo] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataLanguage] + m_life[dataLanguage] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataLanguageGeo] + m_life[dataLanguageGeo] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataProjectAuth] + m_life[dataProjectAuth] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataRating] + m_life[dataRating] < LGCommon.now())
				{
					return false;
				}
				//--
				return true;
			}
			//----------------------------------------------------------------------
			else if (data == dataCommon)
			{
				// Common needs every minimal field plus city, city geo, relation and both enter
				// times.
				if (!firstCommonLoaded)
				{
					return false;
				}
				if (this == LGMUser.lgMe())
				{
					return true;
				}
				//--
				if (m_update[dataNick] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataStatus] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataAvatar] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataGender] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataOnline] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataBirthday] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataColor] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataCountry] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataCountryGeo] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataCity] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataCityGeo] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataLanguage] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataLanguageGeo] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataProjectAuth] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataRating] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataRelation] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataEnterFirst] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataEnterLast] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataNick] + m_life[dataNick] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataStatus] + m_life[dataStatus] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataAvatar] + m_life[dataAvatar] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataGender] + m_life[dataGender] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataOnline] + m_life[dataOnline] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataBirthday] + m_life[dataBirthday] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataColor] + m_life[dataColor] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataCountry] + m_life[dataCountry] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataCountryGeo] + m_life[dataCountryGeo] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataCity] + m_life[dataCity] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataCityGeo] + m_life[dataCityGeo] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataLanguage] + m_life[dataLanguage] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataLanguageGeo] + m_life[dataLanguageGeo] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataProjectAuth] + m_life[dataProjectAuth] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataRating] + m_life[dataRating] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataRelation] + m_life[dataRelation] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataEnterFirst] + m_life[dataEnterFirst] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataEnterLast] + m_life[dataEnterLast] < LGCommon.now())
				{
					return false;
				}
				//--
				return true;
			}
			//----------------------------------------------------------------------
			else if (data == dataPersonal)
			{
				// Personal covers only the name, hobby, credo and meet text fields.
				if (!firstPersonalLoaded)
				{
					return false;
				}
				if (this == LGMUser.lgMe())
				{
					return true;
				}
				//--
				if (m_update[dataName] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataHobby] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataCredo] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataMeet] <= 0)
				{
					return false;
				}
				//--
				if (m_update[dataName] + m_life[dataName] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataHobby] + m_life[dataHobby] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataCredo] + m_life[dataCredo] < LGCommon.now())
				{
					return false;
				}
				//--
				if (m_update[dataMeet] + m_life[dataMeet] < LGCommon.now())
				{
					return false;
				}
				//--
				return true;
			}
			//----------------------------------------------------------------------
			else
			{
				// Any other index is checked alone. It is valid only when it has been stamped and
				// its stamp plus lifetime is strictly later than now; an index outside 0 to 46
				// throws from the list indexer.
				long lastUpdated = m_update[data];
				long life = m_life[data];
				//--
				if (lastUpdated <= 0)
				{
					return false;
				}
				//--
				return lastUpdated + life > LGCommon.now();
			}
			//----------------------------------------------------------------------
		}
		//------------------------------------------------------------------------------
		public void priseAdd(LGMPrise p)
		{
		}

		/// <summary>
		/// The body is empty, so the present is not stored and no event is sent.
		/// </summary>
		public void presentAdd(LGMGift p)
		{
		}

		/// <summary>
		/// Inserts at position i, so i must lie between 0 and the list size or Insert throws. The
		/// list is created on first use through the property, which also stamps dataAwardList.
		/// Awards already in the list, as judged by Contains, are ignored.
		/// </summary>
		public void awardAdd(LGMUserAward award, int i, bool list)
		{
			award.m_userTo = this;
			if (this.m_awardList == null)
			{
				this.m_awardList = new List<LGMUserAward>();
			}
			if (!this.m_awardList.Contains(award))
			{
				this.m_awardList.Insert(i, award);
				// Outside bulk loading (list false), a server count larger than the list is raised
				// by one, for example 10 with 4 loaded becomes 11. Otherwise the count is set to
				// the list size; both paths stamp dataAwardCount.
				if (this.m_awardCount > this.m_awardList.Count && !list)
				{
					this.m_awardCount++;
				}
				else
				{
					this.m_awardCount = this.m_awardList.Count;
				}

				// During bulk loading (list true) no event is sent, so the caller must raise one
				// after the batch.
				if (!list)
				{
					this.eventSend(this.eventAwardList, this, 0);
				}
			}
		}

		/// <summary>
		/// Same as the indexed overload, but appends at the end, so no position check applies.
		/// </summary>
		public void awardAdd(LGMUserAward award, bool list)
		{
			award.m_userTo = this;
			if (this.m_awardList == null)
			{
				this.m_awardList = new List<LGMUserAward>();
			}
			if (!this.m_awardList.Contains(award))
			{
				this.m_awardList.Add(award);
				if (this.m_awardCount > m_awardList.Count && !list)
				{
					m_awardCount++;
				}
				else
				{
					this.m_awardCount = this.m_awardList.Count;
				}
				//--
				if (!list)
				{
					this.eventSend(this.eventAwardList, this, 0);
				}
			}
		}

		public void giftAdd(LGMUserGift g, int at, bool list)
		{
			// The back reference is set even when the method returns early below.
			g.m_userTo = this;

			// Unlike awards and photos, the gift list is not created here, so m_giftList must be
			// assigned first or the gift is dropped.
			if (this.m_giftList == null)
			{
				return;
			}
			if (!this.m_giftList.Contains(g))
			{
				this.m_giftList.Insert(at, g);
				//--
				if (this.m_giftCount > m_giftList.Count && !list)
				{
					m_giftCount++;
				}
				else
				{
					this.m_giftCount = this.m_giftList.Count;
				}
				//--
				if (!list)
				{
					this.eventSend(this.eventGiftList, this, 0);
				}
			}
		}

		/// <summary>
		/// Channel used by photoAdd and photoDel; it differs from eventPhotoList, so listeners for
		/// photo changes must subscribe to this name.
		/// </summary>
		public string eventAlbumName()
		{
			return "user/info/photo_list/" + m_id;
		}

		/// <summary>
		/// Appends the photo unless Contains finds it, creating the list on first use and updating
		/// m_photoCount by the same rule as awardAdd; it always returns the photo it was given.
		/// </summary>
		public LGMUserPhoto photoAdd(LGMUserPhoto photo, bool list)
		{
			photo.m_user = this;
			if (this.m_photoList == null)
			{
				this.m_photoList = new List<LGMUserPhoto>();
			}
			if (!this.m_photoList.Contains(photo))
			{
				this.m_photoList.Add(photo);
				if (this.m_photoCount > this.m_photoList.Count && !list)
				{
					this.m_photoCount++;
				}
				else
				{
					this.m_photoCount = this.m_photoList.Count;
				}
				if (!list)
				{
					this.eventSend(this.eventAlbumName(), this, 0);
				}
			}
			//--
			return photo;
		}


		/// <summary>
		/// Same as the appending overload but inserts at i, which must lie between 0 and the list
		/// size.
		/// </summary>
		public LGMUserPhoto photoAdd(LGMUserPhoto photo, int i, bool list)
		{
			photo.m_user = this;
			if (this.m_photoList == null)
			{
				this.m_photoList = new List<LGMUserPhoto>();
			}
			if (!this.m_photoList.Contains(photo))
			{
				this.m_photoList.Insert(i, photo);
				if (this.m_photoCount > this.m_photoList.Count && !list)
				{
					this.m_photoCount++;
				}
				else
				{
					this.m_photoCount = this.m_photoList.Count;
				}
				if (!list)
				{
					this.eventSend(this.eventAlbumName(), this, 0);
				}
			}
			//--
			return photo;
		}

		/// <summary>
		/// Removes the photo only if it is present and lowers the count by one without going below
		/// zero; the count is not re-synced with the list size. The photo is returned whether or
		/// not it was removed.
		/// </summary>
		public LGMUserPhoto photoDel(LGMUserPhoto photo, bool list)
		{
			if (this.m_photoList != null && this.m_photoList.Contains(photo))
			{
				this.m_photoList.Remove(photo);
				this.m_photoCount = this.m_photoCount > 0 ? this.m_photoCount - 1 : 0;
				if (!list)
				{
					this.eventSend(this.eventAlbumName(), this, 0);
				}
			}
			return photo;
		}
		//------------------------------------------------------------------------------
		public string m_enterFirst 
		{ 
			get {return this._m_enterFirst;} 
			// Stamps dataEnterFirst before storing; plain setters like this one do nothing else.
			set {this.m_update[dataEnterFirst] = LGCommon.now(); this._m_enterFirst = value;} 
		}

		public string m_enterLast 
		{ 
			get 
			{
				return this._m_enterLast;
			} 
        
        	set 
			{
            	// For the session user the value is also saved to the userData/last file; the id
            	// check calls lgMe, which can register the session user.
            	this.m_update[dataEnterLast] = LGCommon.now(); this._m_enterLast = value;
            
            	if (m_id == LGMUser.lgMe().m_id)
            	{
					LGFileString f = new LGFileString();
                	f.contentStringSet(_m_enterLast);
                	f.save("userData/last");
            	}
        	} 
    	}

		public string m_login 
		{ 
			get 
			{
				return _m_login;
			} 

			set 
			{
				// Stamps dataLogin, which isValid checks only through its single-index path, and
				// for the session user saves the value to userData/login.
				m_update[dataLogin] = LGCommon.now(); 
				_m_login = value;
				//--
                if (m_id == LGMUser.lgMe().m_id)
                {
                    LGFileString f = new LGFileString();
                    f.contentStringSet(_m_login);
                    f.save("userData/login");
                }
                //--
			} 
		}


		public string m_password 
		{ 
			get {return this._m_password;} 
			// Follows the same pattern: stamp, store, then save to userData/password for the
			// session user only.
			set {this.m_update[dataPassword] = LGCommon.now(); this._m_password = value; 
				if (m_id == LGMUser.lgMe().m_id)
		            	{
					LGFileString f = new LGFileString();
		                f.contentStringSet(_m_password);
		                f.save("userData/password");
				}
			} 
		}
		public string m_nick 
		{ 
			get 
			{
				return _m_nick;
			} 
			set 
			{
				// Stamps dataNick, which all three of the short, minimal and common groups check,
				// then saves the nick to userData/nick for the session user.
				m_update[dataNick] = LGCommon.now(); 
				this._m_nick = value;
				//--
                if (m_id == LGMUser.lgMe().m_id)
                {
                    LGFileString f = new LGFileString();
                    f.contentStringSet(_m_nick);
                    f.save("userData/nick");
                }
                //--
			} 
		}
		public string m_color 
		{ 
			get {return this._m_color;} 
			set {this.m_update[dataColor] = LGCommon.now(); this._m_color = value;} 
		}
		public int m_avatar 
		{ 
			get 
			{
				return this._m_avatar;
			} 
			set 
			{
				// The id is stored before the URL setters run, because they read m_avatar to build
				// their URLs.
				this.m_update[dataAvatar] = LGCommon.now(); 
				this._m_avatar = value;
				//--
				m_avatarUrlUpload = "" + (this._m_avatar);
				m_avatarUrlDownload = "" + (this._m_avatar);
				//--
			}
		}
		public string m_avatarUrlDownload 
		{ 
				get 
				{ 
					return this._m_avatarUrlDownload;
				} 
				// Stamps dataAvatar again and discards value. A non-zero avatar picks the phone or
				// tablet image through LGVRoot.current.isPhone(); zero falls back to a photo path
				// with folder m_id % 100 padded to two digits and file m_id padded to six, so id
				// 12345 gives folder 45 and file 012345.
				set 
				{
					m_update[dataAvatar] = LGCommon.now();
					string url = string.Empty;
					if (m_avatar != 0)
					{			
						url = LGVRoot.current.isPhone() ? "http://img.avatarcdn.example/apple/avatar/iphone@2x/a" + m_avatar + "@2x~iphone.png" : "http://img.avatarcdn.example/apple/avatar/ipad@2x/a" + m_avatar + "@2x~ipad.png"; 
					}
					else
					{
						int dir = m_id % 100;
						int fle = m_id;
						url = "http://img.avatarcdn.example/photos/" + dir.ToString("00") + "/" + fle.ToString("000000") + ".jpg";
					}
					this._m_avatarUrlDownload = url;
				}
			}
		
		public string m_avatarUrlUpload 
		{ 
			get {return this._m_avatarUrlUpload;} 
			// Ignores value and builds the upload URL only for the session user, putting in its
			// session key; every other user gets an empty string.
			set 
			{ 
				m_update[dataAvatar] = LGCommon.now();
				string url = string.Empty;
				if (isMe())
				{
					url = "http://img.avatarcdn.example/tools/photo.php?SetPhoto&key=" + LGApplication.app().session().key() + "&type=0";

				}
				else
				{
					url = string.Empty;
				}
				this._m_avatarUrlUpload = url;
			} 
		}
		public LGImage m_avatarImage 
		{ 
			// The session user gets the cached image. Other users get a new LGImage read from
			// avatars/avatar_<id>.png on each call, or null when that file cannot be loaded.
			get 
			{ 
				if (isMe())
				{
					return this._m_avatarImage;
				}
				LGFileImage file = new LGFileImage();
				if (file.load("avatars/avatar_" + m_id + ".png"))
				{
					LGImage img = new LGImage();
					img.imageSet(file.contentImage());
					return img;
				}
				else
				{
					return null;
				}
			} 
		}

		public void avatarDownload()
		{
				// The session user with an image already in memory gets the event at once, with no
				// request.
				if (isMe() && (m_avatarImage != null))
				{
					this.eventSend(this.eventAvatarDownloaded, this, 0);
				}
				else
				{
					// When the image was fetched at or after the last avatar change, the avatar
					// counts as already downloaded and the event fires without a request; the
					// stamps start at -1, so a user whose avatar was never set always goes to the
					// request.
					if ((m_update[dataAvatar] > 0) && (m_update[dataAvatar] <= m_update[dataAvatarImage]))
					{
						this.eventSend (this.eventAvatarDownloaded, this, 0);
						return;
					}
					LGImage s = new LGImage ();
					// Requests the image at 128 by 128 asynchronously; onAvatarDownload receives
					// the result.
					s.fromHttp (m_avatarUrlDownload, onAvatarDownload, new Vector2 (128, 128));
				}
		}

		void onAvatarDownload(LGEvent e)
		{	
			// Stamps the image time before checking for an error, so a failed download also
			// satisfies the check in avatarDownload until the avatar changes again.
			m_update[dataAvatarImage] = LGCommon.now();
			if (e.isError())
			{
				// On error the cache holds an empty image and the event carries the error code
				// instead of 0.
				_m_avatarImage = LGImage.imageEmpty();
				this.eventSend (this.eventAvatarDownloaded, this, e.m_error);
				return;
			}
			// The session user's image is kept in memory and saved to userData/avatar.png; other
			// users' images are only written to the per-id file that the m_avatarImage getter
			// reads.
			if (isMe())
			{
                _m_avatarImage = e.m_data as LGImage;
				LGFileImage f = new LGFileImage();
				f.contentImageSet(_m_avatarImage.image());
				f.save("userData/avatar.png");
			}
			else
			{
				LGImage i = e.m_data as LGImage;
				LGFileImage f = new LGFileImage();
				f.contentImageSet(i.image());
				f.save("avatars/avatar_" + m_id + ".png");
			}
			this.eventSend(this.eventAvatarDownloaded, this, 0);
		}
		
		public void avatarUpload(LGImage img)
		{
			// Replaces the cached image before uploading, so the new image stays in memory even if
			// the upload fails.
			_m_avatarImage = img as LGImage;

			if (_m_avatarImage == null)
			{
				// A null image sends the uploaded event with code 1 without a request.
				this.eventSend(this.eventAvatarUploaded, this, 1);
				return;
			}
			// Posts to the URL built by the upload setter, which is empty for anyone but the
			// session user; onAvatarUpload handles the reply.
			_m_avatarImage.toHttp(m_avatarUrlUpload, onAvatarUpload, true);
		}
		
		void onAvatarUpload(LGEvent e)
		{
			logMsg("LGMUSER ON TO HTTP !!!!!!!!!!!!!!!!!!");

			// Errors are passed on as the event code; the local file is written only after a
			// successful upload.
			if (e.isError ()) {
				this.eventSend (this.eventAvatarUploaded, this, e.m_error);
				return;
			}
			
			if(isMe())
			{
				LGFileImage f = new LGFileImage();
				f.contentImageSet(_m_avatarImage.image());
				f.save("userData/avatar.png");
			}

			this.eventSend(this.eventAvatarUploaded, this, 0);
		}

		public int m_relation 
		{ 
			get {return this._m_relation;} 
			set {this.m_update[dataRelation] = LGCommon.now(); this._m_relation = value;} 
		}
		public bool m_ignore 
		{ 
			get {return this._m_ignore;} 
			// Unlike most setters, this one and m_cityGeoName do not stamp m_update, since neither
			// has a data index.
			set {this._m_ignore = value;} 
		}
		public bool m_notify 
		{ 
			get {return this._m_notify;} 
			set {this.m_update[dataNotify] = LGCommon.now(); this._m_notify = value;} 
		}
		public int m_status 
		{ 
			get {return this._m_status;} 
			set {this.m_update[dataStatus] = LGCommon.now(); this._m_status = value;} 
		}

		public bool m_online 
		{ 
			get {return this._m_online;} 
			set {this.m_update[dataOnline] = LGCommon.now(); this._m_online = value;} 
		}

		public int m_rating 
		{ 
			get {return this._m_rating;} 
			set 
			{
				this.m_update[dataRating] = LGCommon.now(); this._m_rating = value;
				
				// The level fields are reset to 0, so a negative rating, which meets no threshold,
				// leaves level, next level and progress at 0.
				this.m_update[dataRating] = LGCommon.now(); this._m_level = 0;
				this.m_update[dataRating] = LGCommon.now(); this._m_levelNext = 0;
				this.m_update[dataRating] = LGCommon.now(); this._m_levelNextProgress = 0;
				// Thirty-one ascending thresholds; the index of the highest one not above the
				// rating is the level, 0 to 30.
				int[] k = new int[] {0, 30, 200, 500, 1000, 5000, 10000, 20000, 50000, 100000, 150000, 200000, 250000, 300000, 350000, 400000, 450000, 500000, 550000, 600000, 650000, 700000, 750000, 800000, 850000, 900000, 950000, 1000000, 1050000, 1100000, 1150000};
				for (int i = 30; i >= 0; i--) {
					if (_m_rating >= k[i]) {
						_m_level = i;
						_m_levelNext = _m_level < 30 ? _m_level + 1 : _m_level;
						if (i + 1 <= 30) {
							// Percent of the way from this threshold to the next, using integer
							// division; a rating of 700 gives level 3, next 4 and progress 100 -
							// 100*300/500 = 40. Level 30 keeps next at 30 with progress 0.
							_m_levelNextProgress = 100 - 100 * (k[i + 1] - _m_rating) / (k[i + 1] - k[i]);
						} else {
							_m_levelNextProgress = 0;
						}
						break;
					}
				}
			} 
		}
		public int m_level 
		{ 
			get {return this._m_level; } 
			// The level fields are derived from m_rating, so assignments here are ignored.
			set {} 
		}
		public int m_levelNext 
		{ 
			get {return this._m_levelNext; } 
			set {} 
		}
		public int m_levelNextProgress 
		{ 
			get {return this._m_levelNextProgress; } 
			set {} 
		}
		public int m_gender 
		{ 
			get {return this._m_gender;} 
			// Values outside 1 to 3 are stored as 3, so 0 or -1 becomes 3.
			set {this.m_update[dataGender] = LGCommon.now(); this._m_gender = value < 1 || value > 3 ? 3 : value;} 
		}
		public string m_birthday 
		{ 
			get {return this._m_birthday;} 
			set {this.m_update[dataBirthday] = LGCommon.now(); this._m_birthday = value;} 
		}
		public int m_language 
		{ 
			get {return this._m_language;} 
			set {this.m_update[dataLanguage] = LGCommon.now(); this._m_language = value;} 
		}
		public int m_languageGeo 
		{ 
			get {return this._m_languageGeo;} 
			set {this.m_update[dataLanguageGeo] = LGCommon.now(); this._m_languageGeo = value;} 
		}
		public int m_country 
		{ 
			get {return this._m_country;} 
			set {this.m_update[dataCountry] = LGCommon.now(); this._m_country = value;} 
		}
		public int m_countryGeo 
		{ 
			get {return this._m_countryGeo;} 
			set {this.m_update[dataCountryGeo] = LGCommon.now(); this._m_countryGeo = value;} 
		}
		public int m_cityGeo 
		{ 
			get {return this._m_cityGeo;} 
			set {this.m_update[dataCityGeo] = LGCommon.now(); this._m_cityGeo = value;} 
		}
		public string m_cityGeoName 
		{ 
			get {return this._m_cityGeoName;} 
			set {this._m_cityGeoName = value;} 
		}
		public int m_projectReg 
		{ 
			get {return this._m_projectReg;} 
			set {this.m_update[dataProjectReg] = LGCommon.now(); this._m_projectReg = value;} 
		}
		public int m_projectAuth 
		{ 
			get {return this._m_projectAuth;} 
			set {this.m_update[dataProjectAuth] = LGCommon.now(); this._m_projectAuth = value;} 
		}
		public int m_awardCount 
		{ 
			get {return this._m_awardCount;} 
			set {this.m_update[dataAwardCount] = LGCommon.now(); this._m_awardCount = value;} 
		}
		public int m_gameCount 
		{ 
			get {return this._m_gameCount;} 
			set {this.m_update[dataGameCount] = LGCommon.now(); this._m_gameCount = value;} 
		}
		public int m_giftCount 
		{ 
			get {return this._m_giftCount;} 
			set {this.m_update[dataGiftCount] = LGCommon.now(); this._m_giftCount = value;} 
		}
		public int m_photoCount 
		{ 
            get 
            {
                return this._m_photoCount;
            } 
            
            set 
            {
                // Stamps dataPhotoCount; the session-user branch below is empty, so that user gets
                // no extra handling.
                this.m_update[dataPhotoCount] = LGCommon.now(); this._m_photoCount = value;
                if (this == LGMUser.lgMe())
                {
                }
            } 
        }
		public int m_statCount 
		{ 
			get {return this._m_statCount;} 
			set {this.m_update[dataStatCount] = LGCommon.now(); this._m_statCount = value;} 
		}
		public string m_name 
		{ 
			get {return this._m_name;} 
			set {this.m_update[dataName] = LGCommon.now(); this._m_name = value;} 
		}
		public string m_city 
		{ 
			get {return this._m_city;} 
			set {this.m_update[dataCity] = LGCommon.now(); this._m_city = value;} 
		}
		public string m_hobby 
		{ 
			get {return this._m_hobby;} 
			set {this.m_update[dataHobby] = LGCommon.now(); this._m_hobby = value;} 
		}
		public string m_credo 
		{ 
			get {return this._m_credo;} 
			set {this.m_update[dataCredo] = LGCommon.now(); this._m_credo = value;} 
		}
		public string m_meet 
		{ 
			get {return this._m_meet;} 
			set {this.m_update[dataMeet] = LGCommon.now(); this._m_meet = value;} 
		}
		public string m_location 
		{ 
			get {return this._m_location;} 
			set {this.m_update[dataLocation] = LGCommon.now(); this._m_location = value;} 
		}
		public List<LGMUserAward> m_awardList 
		{ 
			get {return this._m_awardList;} 
			set {this.m_update[dataAwardList] = LGCommon.now(); this._m_awardList = value;} 
		}
		public List<LGMUserGift> m_giftList 
		{ 
			get {return this._m_giftList;} 
			set {this.m_update[dataGiftList] = LGCommon.now(); this._m_giftList = value;} 
		}
		public List<LGMGift> m_presentList 
		{ 
			get {return this._m_presentList;} 
			set {this.m_update[dataPresentList] = LGCommon.now(); this._m_presentList = value;} 
		}
		public List<LGMPrise> m_priseList 
		{ 
			get {return this._m_priseList;} 
			set {this.m_update[dataPriseList] = LGCommon.now(); this._m_priseList = value;} 
		}
		public List<LGMUserPhoto> m_photoList 
		{ 
			get {return this._m_photoList;} 
			set {this.m_update[dataPhotoList] = LGCommon.now(); this._m_photoList = value;} 
		}
		public Hashtable m_statList 
		{ 
			// Created lazily, so stat can always add to it; this path does not stamp dataStatList,
			// only assignment does.
			get 
			{
				if (this._m_statList == null)
				{
					this._m_statList = new Hashtable();
				}
				return this._m_statList;
			} 
			
			set 
			{
				this.m_update[dataStatList] = LGCommon.now();
                this._m_statList = value;
            } 
        }
    
        public void setRating(int rating)
        {
            // Goes through the m_rating setter, so the level, next level, progress and rating
            // stamp are all recomputed.
            m_rating = rating;
        }

        public void queryMinimal()
        {
            // These query methods pass only the id to shared storage; the fetched data reaches
            // this object through storage, not through a return value.
            LGApplication.app().storage().userMinimal(m_id);
        }

        public void queryShort()
        {
            LGApplication.app().storage().userShort(m_id);
        }

        public void queryCommon()
        {
            LGApplication.app().storage().userCommon(m_id);
        }

        public void queryStat()
        {
            LGApplication.app().storage().userStat(m_id);
        }
		//------------------------------------------------------------------------------
	}			
}
