/*
 * Keeps client-side caches of users, awards, gifts, photos, user searches and catalogue gifts in
 * Hashtables keyed by id or search key, and batches server requests for them. Callers go through
 * public request methods such as userShort or giftInfo. Data already valid is announced at once
 * through eventSend; otherwise the id is queued, and for the user kinds and searches it is also
 * entered in a status table that blocks repeat requests. Each onUpdate tick drains every non-empty
 * queue: most kinds become one proxy request with a comma-joined id list, while searches become
 * one request each. The reply handlers read the ids back from the sent command, fill the model
 * objects, clear the status entries and send events, with an error for ids that failed or were
 * missing from the reply. onCreate must succeed before onUpdate does any work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules.Session;

namespace SELSALIO.Modules.Storage
{
	/// <summary>
	/// Relies on the base class LGObjectUpdate for the onCreate, onDestroy, onUpdate, start and
	/// stop hooks. Every reply handler below is registered with this instance as the target of
	/// sendProxy, so all state is read and written through these fields.
	/// </summary>
	public class LGStorage : LGObjectUpdate
	{
		//~storage - module for query objects and keeps it
		protected Hashtable m_prises		= null;
		/// <summary>
		/// Catalogue gifts keyed by gift id. They are filled by onGiftInfoEnd and onGiftListEnd and
		/// read by gift and giftFind.
		/// </summary>
		protected Hashtable m_presents		= null;
		/// <summary>
		/// Keyed by user id and written only through userAdd; user(id) neither reads nor fills this
		/// table.
		/// </summary>
		protected Hashtable m_users			= null;
		/// <summary>
		/// Awards keyed by award id, filled by userAward and userAwardAdd and consulted by the
		/// award info methods.
		/// </summary>
		protected Hashtable m_awards		= null;
		/// <summary>
		/// Gifts owned by users, keyed by gift id and consulted by the user gift info methods.
		/// </summary>
		protected Hashtable m_gifts			= null;
		/// <summary>
		/// Photos keyed by photo id; used by userPhoto(int, LGMUser), not by the index-based
		/// userPhoto overload.
		/// </summary>
		protected Hashtable m_photos		= null;
		/// <summary>
		/// Search result objects keyed by the string that LGMFindUser.makeKey builds from the
		/// search filters.
		/// </summary>
		protected Hashtable m_finds			= null;
		/// <summary>
		/// Photos keyed by the index that userPhotoInfo was called with, written by
		/// onUserPhotoInfoEnd.
		/// </summary>
		protected Hashtable m_userPhotos	= null;

		//storage queues
		protected ArrayList m_queuePriseList = null;
		/// <summary>
		/// Each of these queues holds LGMUser objects waiting for a batched request of one kind;
		/// its query method empties it into a single comma-joined id list.
		/// </summary>
		protected ArrayList m_queueAwardList = null;
		protected ArrayList m_queueGiftList = null;
		protected ArrayList m_queueShort = null;
		protected ArrayList m_queueMinimal = null;
		protected ArrayList m_queueCommon = null;
		protected ArrayList m_queueStat = null;
		protected ArrayList m_queuePersonal = null;
		protected ArrayList m_queuePhotoList = null;
		/// <summary>
		/// Holds LGMFindUser objects; each one is sent as its own request.
		/// </summary>
		protected ArrayList m_queueFind = null;
		
		/// <summary>
		/// These three hold plain int ids, boxed in the ArrayList, for award, user gift and
		/// catalogue gift info. They have no matching status table.
		/// </summary>
		protected ArrayList m_userAwardQueue = null;
		protected ArrayList m_userGiftQueue = null;
		protected ArrayList m_giftQueue = null;
		
		//query statuses
		protected Hashtable m_queryAwardList = null;
		/// <summary>
		/// Status tables keyed by user id (m_queryFind by search key) mark requests that are queued
		/// or in flight. An entry is added together with its queue entry and removed only in the
		/// matching reply handler, whether the id succeeded, failed or was absent from the reply.
		/// </summary>
		protected Hashtable m_queryGiftList = null;
		protected Hashtable m_queryShort = null;
		protected Hashtable m_queryMinimal = null;
		protected Hashtable m_queryCommon = null;
		protected Hashtable m_queryStat = null;
		protected Hashtable m_queryPersonal = null;
		protected Hashtable m_queryPhotoList = null;
		protected Hashtable m_queryFind = null;
		
		public LGStorage()
		{
			m_uniqueName = "storage";
		}
		
		/// <summary>
		/// The base must create first. Every table is then allocated before start is called,
		/// because onUpdate and the public request methods use them without null checks.
		/// </summary>
		protected override bool onCreate()
		{
			logMsg("create...");
			if (!base.onCreate())
			{
				logMsg("create failed");
				return false;
			}
			
			//create lists
			m_prises = new Hashtable();
			m_presents = new Hashtable();
			m_users = new Hashtable();
			m_awards = new Hashtable();
			m_gifts = new Hashtable();
			m_photos = new Hashtable();
			m_userPhotos = new Hashtable();
			m_finds = new Hashtable();
			
			//create queues
			m_queuePriseList = new ArrayList();
			m_queueAwardList = new ArrayList();
			m_queueGiftList = new ArrayList();
			m_queueShort = new ArrayList();
			m_queueMinimal = new ArrayList();
			m_queueCommon = new ArrayList();
			m_queueStat = new ArrayList();
			m_queuePersonal = new ArrayList();
			m_queuePhotoList = new ArrayList();
			m_queueFind = new ArrayList();
			m_userAwardQueue = new ArrayList();
			m_userGiftQueue = new ArrayList();
			m_giftQueue = new ArrayList();
			
			//create query statuses
			m_queryAwardList = new Hashtable();
			m_queryGiftList = new Hashtable();
			m_queryShort = new Hashtable();
			m_queryMinimal = new Hashtable();
			m_queryCommon = new Hashtable();
			m_queryStat = new Hashtable();
			m_queryPersonal = new Hashtable();
			m_queryPhotoList = new Hashtable();
			m_queryFind = new Hashtable();

			// The expression 1000/20 is integer arithmetic and passes 50. If start fails, creation
			// reports failure even though the tables are already allocated.
			if (!start(1000/20, 0))
			{
				logMsg("create failed");
				return false;
			}
			logMsg("create ok");
			return true;
		}
		
		/// <summary>
		/// stop is called before anything is emptied. The tables are cleared but stay allocated,
		/// and base.onDestroy runs only after this module's own state is cleared.
		/// </summary>
		protected override void onDestroy()
		{
			logMsg("destroy...");
			stop();
			
			//clear lists
			m_prises.Clear();
			m_presents.Clear();
			m_users.Clear();
			m_awards.Clear();
			m_gifts.Clear();
			m_photos.Clear();
			m_finds.Clear();
			
			//clear queues
			m_queuePriseList.Clear();
			m_queueAwardList.Clear();
			m_queueGiftList.Clear();
			m_queueShort.Clear();
			m_queueMinimal.Clear();
			m_queueCommon.Clear();
			m_queueStat.Clear();
			m_queuePersonal.Clear();
			m_queuePhotoList.Clear();
			m_queueFind.Clear();

			//clear query statuses
			m_queryAwardList.Clear();
			m_queryGiftList.Clear();
			m_queryShort.Clear();
			m_queryMinimal.Clear();
			m_queryCommon.Clear();
			m_queryStat.Clear();
			m_queryPersonal.Clear();
			m_queryPhotoList.Clear();
			m_queryFind.Clear();

			//clear other
			m_userAwardQueue.Clear();
			m_userGiftQueue.Clear();
			m_giftQueue.Clear();
			
			base.onDestroy();
			logMsg("destroy ok");
		}
		
		/// <summary>
		/// Pausing and resuming leave queues, caches and pending status entries untouched.
		/// </summary>
		protected override void onPause()
		{
		}
		
		protected override void onResume()
		{
		}
		
		/// <summary>
		/// Nothing runs until creation has finished. Each non-empty queue is flushed by its query
		/// method, which also empties it, so ids queued between two ticks go out together. The
		/// order of these lines sets the order in which requests are sent, not the order in which
		/// replies arrive.
		/// </summary>
		protected override void onUpdate(long now)
		{
			if (!isCreate())
			{
				return;
			}
			
			if (m_queueShort.Count > 0) queryUserShort();
			if (m_queueMinimal.Count > 0) queryUserMinimal();
			if (m_queueCommon.Count > 0) queryUserCommon();
			if (m_queueStat.Count > 0) queryUserStat();
			if (m_queuePersonal.Count > 0) queryUserPersonal();
			if (m_queuePhotoList.Count > 0) queryUserPhotoList();
			if (m_queueFind.Count > 0) queryFindUser();
			if (m_queueAwardList.Count > 0) queryUserAwardList();
			if (m_userAwardQueue.Count > 0) userAwardInfo();
			if (m_queueGiftList.Count > 0) queryUserGiftList();
			if (m_userGiftQueue.Count > 0) userGiftInfo();
			if (m_giftQueue.Count > 0) giftInfo();
			
		}
		
		//!-- get/set methods ----------------------------------------------------
		public LGMUser me()
		{
			// The batch query methods put this user's m_id into every request, so they need a
			// session id of 1 or more, since user returns null below that.
			return user(LGApplication.app().session().id());
		}
		
		//!-- function prototypes ------------------------------------------------
		public LGMUser user(int id)
		{
			// Ids below 1 give null without reaching LGMUser.lgUser. This method does not touch
			// m_users, so whether the same object comes back for the same id is decided by lgUser.
			if (id < 1) return null;
			LGMUser u = LGMUser.lgUser(id);
			return u;
		}
		
		public LGMUser userFind(int id)
		{
			// Lookup only: returns null for ids that never went through userAdd.
			return (LGMUser)m_users[id];
		}
		
		public LGMUser userAdd(LGMUser u)
		{
			// Insert-if-absent: when the id is already stored, the stored object is returned and
			// the argument is dropped, so callers must carry on with the return value. priseAdd,
			// userAwardAdd, userGiftAdd, userPhotoAdd and findAdd follow the same rule.
			if (m_users[u.m_id] == null) m_users.Add(u.m_id, u);
			else return (LGMUser)m_users[u.m_id];
			return u;
		}		
		
		/// <summary>
		/// Photos cached by index in m_userPhotos, filled by onUserPhotoInfoEnd; null when absent.
		/// </summary>
		public LGMUserPhoto userPhoto(int index)
		{
			if (m_userPhotos != null && m_userPhotos[index] != null) {
				return m_userPhotos[index] as LGMUserPhoto;
			}
			return null;
		}
		
		public LGMPrise prise(int id, LGMUser u)
		{
			// Get-or-create: ids below 1 give null, and a miss builds the prise through
			// LGMPrise.lgPrise and caches it. The owner u therefore only matters on the first call
			// for an id; later calls return the cached object whatever u is passed.
			if (id < 1) return null;
			LGMPrise p = priseFind(id);
			if (p == null)
			{
				p = LGMPrise.lgPrise(id, u);
				m_prises[id] = p;
			}
			return p;
		}
		
		public LGMPrise priseFind(int id)
		{
			return (LGMPrise)m_prises[id];
		}
		
		public LGMPrise priseAdd(LGMPrise p)
		{
			if (m_prises[p.m_id] == null) m_prises.Add(p.m_id, p);
			else return (LGMPrise)m_prises[p.m_id];
			return p;
		}
		
		public LGMUserAward userAward(int id, LGMUser u)
		{
			// Same get-or-create rule as prise, over m_awards: the owner is bound only when the
			// award is first created.
			if (id < 1) return null;
			LGMUserAward a = userAwardFind(id);
			if (a == null)
			{
				a = LGMUserAward.lgAward(id, u);
				m_awards[id] = a;
			}
			return a;
		}
		
		public LGMUserAward userAwardFind(int id)
		{
			return (LGMUserAward)m_awards[id];
		}
		
		public LGMUserAward userAwardAdd(LGMUserAward a)
		{
			if (m_awards[a.m_id] == null) m_awards.Add(a.m_id, a);
			else return (LGMUserAward)m_awards[a.m_id];
			return a;
		}
		
		public LGMUserGift userGift(int id, LGMUser u)
		{
			// Same get-or-create rule over m_gifts; an existing gift keeps the owner it was
			// created with.
			if (id < 1) return null;
			LGMUserGift g = userGiftFind(id);
			if (g == null)
			{
				g = LGMUserGift.lgGift(id, u);
				m_gifts[id] = g;
			}
			return g;
		}
		
		public LGMUserGift userGiftFind(int id)
		{
			return (LGMUserGift)m_gifts[id];
		}
		
		public LGMUserGift userGiftAdd(LGMUserGift g)
		{
			if (m_gifts[g.m_id] == null) m_gifts.Add(g.m_id, g);
			else return (LGMUserGift)m_gifts[g.m_id];
			return g;
		}
		
		/// <summary>
		/// Unlike userPhoto(int index), which only reads m_userPhotos, this overload works on
		/// m_photos keyed by photo id and creates missing entries.
		/// </summary>
		public LGMUserPhoto userPhoto(int id, LGMUser u)
		{
			if (id < 1) return null;
			LGMUserPhoto f = userPhotoFind(id);
			if (f == null)
			{
				f = LGMUserPhoto.lgPhoto(id, u);
				m_photos[id] = f;
			}
			return f;
		}
		
		public LGMUserPhoto userPhotoFind(int id)
		{
			return (LGMUserPhoto)m_photos[id];
		}
		
		public LGMUserPhoto userPhotoAdd(LGMUserPhoto p)
		{
			if (m_photos[p.m_id] == null) m_photos.Add(p.m_id, p);
			else return (LGMUserPhoto)m_photos[p.m_id];
			return p;
		}
		
		public LGMFindUser find(string key)
		{
			// An empty key returns null without touching m_finds. Otherwise one LGMFindUser is
			// created per key and kept, so repeated searches with the same filters share one
			// result object.
			if (key.Length < 1) return null;
			LGMFindUser l = findFind(key);
			if (l == null)
			{
				l = LGMFindUser.lgFind(key);
				m_finds[key] = l;
			}
			return l;
		}
		
		public LGMFindUser findFind(string key)
		{
			return (LGMFindUser)m_finds[key];
		}
		
		public LGMFindUser findAdd(LGMFindUser f)
		{
			if (m_finds[f.m_key] == null) m_finds.Add(f.m_key, f);
			else return (LGMFindUser)m_finds[f.m_key];
			return f;
		}
		
		/// <summary>
		/// userMinimal, userCommon, userStat, userPersonal, userAwardList, userGiftList and
		/// userPhotoList share this shape. Valid data fires the specific event and eventUpdate at
		/// once. Otherwise the user goes into the status table and the queue; a second call before
		/// the reply returns silently, and its listener is served by the events of the pending
		/// request.
		/// </summary>
		public void userShort(int userId)
		{
			LGMUser u = user(userId);
			if (u.isValid(LGMUser.dataShort))
			{
				eventSend(u.eventShort, u);
				eventSend(u.eventUpdate, u);
				return;
			}
			// Duplicate guard: the status entry lives from queueing until the reply handler
			// removes it, and the queue is only appended after this check, so the queue never
			// holds the same user twice.
			if (m_queryShort[u.m_id] != null) return;
			m_queryShort.Add(u.m_id, u);
			m_queueShort.Add(u);
		}
		
		/// <summary>
		/// Builds the id list; queued users 5, 12 and 7 give "5,12,7". The queue is emptied before
		/// sending, so calls made while the reply is pending are stopped by m_queryShort rather
		/// than queued again.
		/// </summary>
		protected void queryUserShort()
		{
			string uids = string.Empty;
			for (int i = 0; i < m_queueShort.Count; i++)
			{
				LGMUser u = (LGMUser)m_queueShort[i];
				if (uids.Length > 0) uids += ",";
				uids += u.m_id;
			}
			m_queueShort.Clear();
			
			LGData data = LGData.lgData("data");
			data.nodeAdd("user");
			// user.id carries the asking user and user.about carries the batch. onQueryUserShort
			// reads user.about back from the sent command, which is how a reply is matched to its
			// ids.
			data.attrAddInt("user.id", me().m_id);
			data.attrAddStr("user.about", uids);
			
			logMsg("user short " + data.ToString());
			LGApplication.app().session().sendProxy("/user/info/short", data, this, onQueryUserShort);
		}
		
		/// <summary>
		/// Runs with the finished LGSessionRequest as the event data, for both the success and the
		/// error outcome.
		/// </summary>
		protected void onQueryUserShort(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			// The requested ids come from the sent command rather than the reply body, so every
			// requested id can be answered even on error.
			string[] uids = r.cmd().attrStr("user.about").Split(new char[] {','});
			if (r.isError())
			{
				logMsg("short query failed, error = " + r.error());
				// On failure each requested id is released from m_queryShort, so a later call can
				// queue it again, and both events carry r.error().
				for (int i = 0; i < uids.Length; i++)
				{
					int id = LGCommon.stringToInt(uids[i]);
					m_queryShort.Remove(id);
					LGMUser u = user(id);
					eventSend(u.eventShort, u, r.error());
					eventSend(u.eventUpdate, u, r.error());
				}
				return;
			}
			
			// Starts as the full requested list, and each user found in the reply is removed from
			// it, so what is left are ids the server did not return. List.Remove matches by
			// equality, so a user from user(id) must compare equal to the one built earlier for
			// the same id.
			List<LGMUser> queue = new List<LGMUser>(uids.Length);
			for (int i = 0; i < uids.Length; i++)
			{
				int id = LGCommon.stringToInt(uids[i]);
				LGMUser u = user(id);
				queue.Add(u);
			}
			
			// Copies fields from each users node: the nick is URL-decoded and the counts are
			// stored as given.
			LGData data = r.msg().node("users");
			for (int i = 0; i < data.nodeCount(); i++)
			{
				LGData node = data.node(i);
				int id = node.attrInt("id");
				LGMUser u = user(id);
				u.m_nick = LGCommon.urlDecode(node.attrStr("nick"));
				u.m_awardCount = node.attrInt("award_count");
				u.m_giftCount = node.attrInt("gift_count");
				u.m_photoCount = node.attrInt("photo_count");
				u.m_gameCount = node.attrInt("game_count");
				u.m_statCount = node.attrInt("stat_count");
				queue.Remove(u);
				m_queryShort.Remove(u.m_id);
				// The flag records that short data has arrived at least once. The events follow
				// the field updates, so listeners read the new values.
				u.firstShortLoaded = true;
				eventSend(u.eventShort, u);
				eventSend(u.eventUpdate, u);
			}
			
			// Requested but missing users are released and answered with errorUnknown, so no
			// requested id is left without an answer.
			for (int i = 0; i < queue.Count; i++)
			{
				LGMUser u = queue[i];
				m_queryShort.Remove(u.m_id);
				eventSend(u.eventShort, u, LGMError.errorUnknown);
				eventSend(u.eventUpdate, u, LGMError.errorUnknown);
			}
		}
		
		/// <summary>
		/// Same flow as userShort, checked against LGMUser.dataMinimal and batched through
		/// m_queueMinimal.
		/// </summary>
		public void userMinimal(int userId)
		{
			LGMUser u = user(userId);
			if (u.isValid(LGMUser.dataMinimal))
			{
				eventSend(u.eventMinimal, u);
				eventSend(u.eventUpdate, u);
				return;
			}
			if (m_queryMinimal[u.m_id] != null) return;
			m_queryMinimal.Add(u.m_id, u);
			m_queueMinimal.Add(u);
		}
		
		/// <summary>
		/// Same batching as queryUserShort, sent to /user/info/list; the reply goes to
		/// onQueryUserMinimal.
		/// </summary>
		protected void queryUserMinimal()
		{
			string uids = string.Empty;
			for (int i = 0; i < m_queueMinimal.Count; i++)
			{
				LGMUser u = (LGMUser)m_queueMinimal[i];
				if (uids.Length > 0) uids += ",";
				uids += u.m_id;
			}
			m_queueMinimal.Clear();
			
			LGData data = LGData.lgData("data");
			data.nodeAdd("user");
			data.attrAddInt("user.id", me().m_id);
			data.attrAddStr("user.about", uids);
			
			logMsg("user minimal " + data.ToString());
			LGApplication.app().session().sendProxy("/user/info/list", data, this, onQueryUserMinimal);
		}
		
		/// <summary>
		/// Same structure as onQueryUserShort: error release, leftover list, field copy, then
		/// errorUnknown for missing ids.
		/// </summary>
		protected void onQueryUserMinimal(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			string[] uids = r.cmd().attrStr("user.about").Split(new char[] {','});
			if (r.isError())
			{
				logMsg("minimal query failed, error = " + r.error());
				for (int i = 0; i < uids.Length; i++)
				{
					int id = LGCommon.stringToInt(uids[i]);
					m_queryMinimal.Remove(id);
					LGMUser u = user(id);
					eventSend(u.eventMinimal, u, r.error());
					eventSend(u.eventUpdate, u, r.error());
				}
				return;
			}
			
			List<LGMUser> queue = new List<LGMUser>(uids.Length);
			for (int i = 0; i < uids.Length; i++)
			{
				int id = LGCommon.stringToInt(uids[i]);
				LGMUser u = user(id);
				queue.Add(u);
			}
			
			LGData data = r.msg().node("users");
			for (int i = 0; i < data.nodeCount(); i++)
			{
				LGData node = data.node(i);
				int id = node.attrInt("id");
				LGMUser u = user(id);
				u.m_nick = LGCommon.urlDecode(node.attrStr("nick"));
				// m_rating is read from the rating attribute here, while the common reply fills it
				// from rate_fun.
				u.m_avatar = node.attrInt("avatar");
				u.m_country = node.attrInt("country");
				u.m_countryGeo = node.attrInt("place_country");
				u.m_projectAuth = node.attrInt("auth_project");
				u.m_birthday = node.attrStr("birthday");
				u.m_gender = node.attrInt("gender");
				u.m_status = node.attrInt("status");
				// online is read as a boolean attribute; the other flags and codes are ints and
				// birthday stays a string.
				u.m_online = node.attrBool("online");
				u.m_rating = node.attrInt("rating");
				u.m_language = node.attrInt("language");
				u.m_languageGeo = node.attrInt("place_language");
				u.m_color = node.attrStr("color");
				queue.Remove(u);
				m_queryMinimal.Remove(u.m_id);
				u.firstMinimalLoaded = true;
				eventSend(u.eventMinimal, u);
				eventSend(u.eventUpdate, u);
			}
			
			for (int i = 0; i < queue.Count; i++)
			{
				LGMUser u = queue[i];
				m_queryMinimal.Remove(u.m_id);
				eventSend(u.eventMinimal, u, LGMError.errorUnknown);
				eventSend(u.eventUpdate, u, LGMError.errorUnknown);
			}
		}
		
		/// <summary>
		/// Same flow as userShort, checked against LGMUser.dataCommon and answered by
		/// onQueryUserCommon.
		/// </summary>
		public void userCommon(int userId)
		{
			LGMUser u = user(userId);
			if (u.isValid(LGMUser.dataCommon))
			{
				eventSend(u.eventCommon, u);
				eventSend(u.eventUpdate, u);
				return;
			}
			if (m_queryCommon[u.m_id] != null) return;
			m_queryCommon.Add(u.m_id, u);
			m_queueCommon.Add(u);
		}
		
		protected void queryUserCommon()
		{
			string uids = string.Empty;
			for (int i = 0; i < m_queueCommon.Count; i++)
			{
				LGMUser u = (LGMUser)m_queueCommon[i];
				if (uids.Length > 0) uids += ",";
				uids += u.m_id;
			}
			m_queueCommon.Clear();
			
			LGData data = LGData.lgData("data");
			data.nodeAdd("user");
			data.attrAddInt("user.id", me().m_id);
			data.attrAddStr("user.about", uids);
			
			logMsg("user common " + data.ToString());
			LGApplication.app().session().sendProxy("/user/info/common", data, this, onQueryUserCommon);
		}
		
		/// <summary>
		/// The common reply is the widest user record: it covers the minimal fields plus
		/// registration project, first and last entry and city.
		/// </summary>
		protected void onQueryUserCommon(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			string[] uids = r.cmd().attrStr("user.about").Split(new char[] {','});
			if (r.isError())
			{
				logMsg("common query failed, error = " + r.error());
				for (int i = 0; i < uids.Length; i++)
				{
					int id = LGCommon.stringToInt(uids[i]);
					m_queryCommon.Remove(id);
					LGMUser u = user(id);
					eventSend(u.eventCommon, u, r.error());
					eventSend(u.eventUpdate, u, r.error());
				}
				return;
			}
			
			List<LGMUser> queue = new List<LGMUser>(uids.Length);
			for (int i = 0; i < uids.Length; i++)
			{
				int id = LGCommon.stringToInt(uids[i]);
				LGMUser u = user(id);
				queue.Add(u);
			}
			
			LGData data = r.msg().node("users");
			for (int i = 0; i < data.nodeCount(); i++)
			{
				LGData node = data.node(i);
				int id = node.attrInt("id");
				LGMUser u = user(id);
				u.m_nick = LGCommon.urlDecode(node.attrStr("nick"));
				u.m_avatar = node.attrInt("avatar");
				u.m_birthday = node.attrStr("birthday");
				u.m_gender = node.attrInt("gender");
				u.m_status = node.attrInt("status");
				u.m_online = node.attrBool("online");
				u.m_rating = node.attrInt("rate_fun");
				u.m_country = node.attrInt("country");
				u.m_countryGeo = node.attrInt("place_country");
				u.m_language = node.attrInt("language");
				u.m_languageGeo = node.attrInt("place_language");
				u.m_rating = node.attrInt("rate_fun");
				u.m_color = node.attrStr("color");
				u.m_projectReg = node.attrInt("reg_project");
				u.m_projectAuth = node.attrInt("auth_project");
				u.m_enterFirst = node.attrStr("register");
				u.m_enterLast = node.attrStr("last_enter");
				u.m_cityGeo = node.attrInt("place_city");
				// The city name follows the interface language: place_city_ru when LGLocalizator
				// reports ru, otherwise place_city_en, URL-decoded either way.
				u.m_cityGeoName = (LGLocalizator.isLanguage("ru")) ? LGCommon.urlDecode(node.attrStr("place_city_ru")) : LGCommon.urlDecode(node.attrStr("place_city_en"));
				queue.Remove(u);
				m_queryCommon.Remove(u.m_id);
				u.firstCommonLoaded = true;
				eventSend(u.eventCommon, u);
				eventSend(u.eventUpdate, u);
			}
			
			for (int i = 0; i < queue.Count; i++)
			{
				LGMUser u = queue[i];
				m_queryCommon.Remove(u.m_id);
				eventSend(u.eventCommon, u, LGMError.errorUnknown);
				eventSend(u.eventUpdate, u, LGMError.errorUnknown);
			}
		}
		
		/// <summary>
		/// Treated as cached only when the stat flag is valid and m_statList is non-null; if either
		/// is missing, the user is queued.
		/// </summary>
		public void userStat(int userId)
		{
			LGMUser u = user(userId);
			if (u.isValid(LGMUser.dataStatList) && u.m_statList != null)
			{
				eventSend(u.eventStat, u);
				eventSend(u.eventUpdate, u);
				return;
			}
			if (m_queryStat[u.m_id] != null) return;
			m_queryStat.Add(u.m_id, u);
			m_queueStat.Add(u);
		}
		
		protected void queryUserStat()
		{
			string uids = string.Empty;
			for (int i = 0; i < m_queueStat.Count; i++)
			{
				LGMUser u = (LGMUser)m_queueStat[i];
				if (uids.Length > 0) uids += ",";
				uids += u.m_id;
			}
			m_queueStat.Clear();
			
			LGData data = LGData.lgData("data");
			data.nodeAdd("user");
			data.attrAddInt("user.id", me().m_id);
			data.attrAddStr("user.about", uids);
			
			logMsg("user stat " + data.ToString());
			LGApplication.app().session().sendProxy("/user/info/stat", data, this, onQueryUserStat);
		}
		
		protected void onQueryUserStat(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			string[] uids = r.cmd().attrStr("user.about").Split(new char[] {','});
			if (r.isError())
			{
				logMsg("stat query failed, error = " + r.error());
				for (int i = 0; i < uids.Length; i++)
				{
					int id = LGCommon.stringToInt(uids[i]);
					m_queryStat.Remove(id);
					LGMUser u = user(id);
					eventSend(u.eventStat, u, r.error());
					eventSend(u.eventUpdate, u, r.error());
				}
				return;
			}
			
			List<LGMUser> queue = new List<LGMUser>(uids.Length);
			for (int i = 0; i < uids.Length; i++)
			{
				int id = LGCommon.stringToInt(uids[i]);
				LGMUser u = user(id);
				queue.Add(u);
			}
			
			LGData data = r.msg().node("users");
			for (int i = 0; i < data.nodeCount(); i++)
			{
				LGData node = data.node(i);
				int id = node.attrInt("id");
				LGMUser u = user(id);
				
				LGData games = node.node("games");
				// A fresh table keyed by game id replaces m_statList as a whole. Hashtable.Add
				// throws if a game id repeats within one user's games node.
				Hashtable stats = new Hashtable();
				for (int j = 0; j < games.nodeCount(); j++)
				{
					LGData game = games.node(j);
					LGMUserStat st = LGMUserStat.lgStat(game.attrInt("id"));
					st.m_rate = game.attrInt("rate");
					st.m_win = game.attrInt("win");
					st.m_draw = game.attrInt("draw");
					// The loss attribute is stored in m_lose.
					st.m_lose = game.attrInt("loss");
					stats.Add(st.m_gameId, st);
				}
				u.m_statList = stats;
				queue.Remove(u);
				m_queryStat.Remove(u.m_id);
				eventSend(u.eventStat, u);
				eventSend(u.eventUpdate, u);
			}
			
			for (int i = 0; i < queue.Count; i++)
			{
				LGMUser u = queue[i];
				m_queryStat.Remove(u.m_id);
				eventSend(u.eventStat, u, LGMError.errorUnknown);
				eventSend(u.eventUpdate, u, LGMError.errorUnknown);
			}
		}
		
		/// <summary>
		/// Same flow as userShort, checked against LGMUser.dataPersonal and sent to
		/// /user/info/personal.
		/// </summary>
		public void userPersonal(int userId)
		{
			LGMUser u = user(userId);
			if (u.isValid(LGMUser.dataPersonal))
			{
				eventSend(u.eventPersonal, u);
				eventSend(u.eventUpdate, u);
				return;
			}
			if (m_queryPersonal[u.m_id] != null) return;
			m_queryPersonal.Add(u.m_id, u);
			m_queuePersonal.Add(u);
		}
		
		protected void queryUserPersonal()
		{
			string uids = string.Empty;
			for (int i = 0; i < m_queuePersonal.Count; i++)
			{
				LGMUser u = (LGMUser)m_queuePersonal[i];
				if (uids.Length > 0) uids += ",";
				uids += u.m_id;
			}
			m_queuePersonal.Clear();
			
			LGData data = LGData.lgData("data");
			data.nodeAdd("user");
			data.attrAddInt("user.id", me().m_id);
			data.attrAddStr("user.about", uids);
			
			logMsg("user common " + data.ToString());
			LGApplication.app().session().sendProxy("/user/info/personal", data, this, onQueryUserPersonal);
		}
		
		protected void onQueryUserPersonal(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			string[] uids = r.cmd().attrStr("user.about").Split(new char[] {','});
			if (r.isError())
			{
				logMsg("personal query failed, error = " + r.error());
				for (int i = 0; i < uids.Length; i++)
				{
					int id = LGCommon.stringToInt(uids[i]);
					m_queryPersonal.Remove(id);
					LGMUser u = user(id);
					eventSend(u.eventPersonal, u, r.error());
					eventSend(u.eventUpdate, u, r.error());
				}
				return;
			}
			
			List<LGMUser> queue = new List<LGMUser>(uids.Length);
			for (int i = 0; i < uids.Length; i++)
			{
				int id = LGCommon.stringToInt(uids[i]);
				LGMUser u = user(id);
				queue.Add(u);
			}
			
			LGData data = r.msg().node("users");
			for (int i = 0; i < data.nodeCount(); i++)
			{
				LGData node = data.node(i);
				int id = node.attrInt("id");
				LGMUser u = user(id);
				// All personal fields are URL-decoded; the address attribute is stored in m_city.
				u.m_name = LGCommon.urlDecode(node.attrStr("name"));
				u.m_city = LGCommon.urlDecode(node.attrStr("address"));
				u.m_hobby = LGCommon.urlDecode(node.attrStr("hobby"));
				u.m_credo = LGCommon.urlDecode(node.attrStr("credo"));
				u.m_meet = LGCommon.urlDecode(node.attrStr("meet"));
				queue.Remove(u);
				m_queryPersonal.Remove(u.m_id);
				u.firstPersonalLoaded = true;
				eventSend(u.eventPersonal, u);
				eventSend(u.eventUpdate, u);
			}
			
			for (int i = 0; i < queue.Count; i++)
			{
				LGMUser u = queue[i];
				m_queryPersonal.Remove(u.m_id);
				eventSend(u.eventPersonal, u, LGMError.errorUnknown);
				eventSend(u.eventUpdate, u, LGMError.errorUnknown);
			}
		}
		
		/// <summary>
		/// Like userStat, the cache check also needs the list object itself, here m_awardList, to
		/// be non-null.
		/// </summary>
		public void userAwardList(int userId)
		{
			LGMUser u = user(userId);
			if (u.isValid(LGMUser.dataAwardList) && u.m_awardList != null)
			{
				eventSend(u.eventAwardList, u);
				eventSend(u.eventUpdate, u);
				return;
			}
			if (m_queryAwardList[u.m_id] != null) return;
			m_queryAwardList.Add(u.m_id, u);
			m_queueAwardList.Add(u);
		}
		
		protected void queryUserAwardList()
		{
			string uids = string.Empty;
			for (int i = 0; i < m_queueAwardList.Count; i++)
			{
				LGMUser u = (LGMUser)m_queueAwardList[i];
				if (uids.Length > 0) uids += ",";
				uids += u.m_id;
			}
			m_queueAwardList.Clear();
			
			LGData data = LGData.lgData("data");
			// This request nests under users, using users.user for the asking user and users.about
			// for the ids. onQueryUserAwardList reads users.about, so the key names on both sides
			// must change together.
			data.nodeAdd("users");
			data.attrAddInt("users.user", me().m_id);
			data.attrAddStr("users.about", uids);
			
			logMsg("user common " + data.ToString());
			LGApplication.app().session().sendProxy("/user/award/list", data, this, onQueryUserAwardList);
		}
		
		protected void onQueryUserAwardList(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			string[] uids = r.cmd().attrStr("users.about").Split(new char[] {','});
			if (r.isError())
			{
				logMsg("award list query failed, error = " + r.error());
				for (int i = 0; i < uids.Length; i++)
				{
					int id = LGCommon.stringToInt(uids[i]);
					m_queryAwardList.Remove(id);
					LGMUser u = user(id);
					eventSend(u.eventAwardList, u, r.error());
					eventSend(u.eventUpdate, u, r.error());
				}
				return;
			}
			
			List<LGMUser> queue = new List<LGMUser>(uids.Length);
			for (int i = 0; i < uids.Length; i++)
			{
				int id = LGCommon.stringToInt(uids[i]);
				LGMUser u = user(id);
				queue.Add(u);
			}
			
			LGData data = r.msg().node("users");
			for (int i = 0; i < data.nodeCount(); i++)
			{
				LGData node = data.node(i);
				int id = node.attrInt("id");
				LGMUser u = user(id);
				
				LGData awards = node.node("awards");
				// Each award is built through LGMUserAward.lgAward with the owning user, and the
				// new list replaces m_awardList as a whole.
				List<LGMUserAward> awardList = new List<LGMUserAward>(awards.nodeCount());
				for (int j = 0; j < awards.nodeCount(); j++)
				{
					LGData award = awards.node(j);
					LGMUserAward ua = LGMUserAward.lgAward(award.attrInt("id"), u, true);
					awardList.Add(ua);
				}
				u.m_awardList = awardList;
				queue.Remove(u);

				m_queryAwardList.Remove(u.m_id);
				eventSend(u.eventAwardList, u);
				eventSend(u.eventUpdate, u);
			}
			
			for (int i = 0; i < queue.Count; i++)
			{
				LGMUser u = queue[i];
				m_queryAwardList.Remove(u.m_id);
				eventSend(u.eventAwardList, u, LGMError.errorUnknown);
				eventSend(u.eventUpdate, u, LGMError.errorUnknown);
			}
		}
		
		/// <summary>
		/// Same as userAwardList but for gifts; m_giftList must be non-null for the cached path.
		/// </summary>
		public void userGiftList(int userId)
		{
			LGMUser u = user(userId);
			if (u.isValid(LGMUser.dataGiftList) && u.m_giftList != null)
			{
				eventSend(u.eventGiftList, u);
				eventSend(u.eventUpdate, u);
				return;
			}
			if (m_queryGiftList[u.m_id] != null) return;
			m_queryGiftList.Add(u.m_id, u);
			m_queueGiftList.Add(u);
		}
		
		protected void queryUserGiftList()
		{
			string uids = string.Empty;
			for (int i = 0; i < m_queueGiftList.Count; i++)
			{
				LGMUser u = (LGMUser)m_queueGiftList[i];
				if (uids.Length > 0) uids += ",";
				uids += u.m_id;
			}
			m_queueGiftList.Clear();
			
			LGData data = LGData.lgData("data");
			data.nodeAdd("users");
			data.attrAddInt("users.user", me().m_id);
			data.attrAddStr("users.about", uids);
			
			logMsg("userGiftList " + data.ToString());
			LGApplication.app().session().sendProxy("/user/gift/list", data, this, onQueryUserGiftList);
		}
		
		protected void onQueryUserGiftList(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			string[] uids = r.cmd().attrStr("users.about").Split(new char[] {','});
			if (r.isError())
			{
				logMsg("gift list query failed, error = " + r.error());
				for (int i = 0; i < uids.Length; i++)
				{
					int id = LGCommon.stringToInt(uids[i]);
					m_queryGiftList.Remove(id);
					LGMUser u = user(id);
					eventSend(u.eventGiftList, u, r.error());
					eventSend(u.eventUpdate, u, r.error());
				}
				return;
			}
			
			List<LGMUser> queue = new List<LGMUser>(uids.Length);
			for (int i = 0; i < uids.Length; i++)
			{
				int id = LGCommon.stringToInt(uids[i]);
				LGMUser u = user(id);
				queue.Add(u);
			}
			
			LGData data = r.msg().node("users");
			for (int i = 0; i < data.nodeCount(); i++)
			{
				LGData node = data.node(i);
				int id = node.attrInt("id");
				LGMUser u = user(id);
				
				// Gift entries come from LGMUserGift.lgGift with the owning user, and the list
				// replaces m_giftList as a whole.
				LGData gifts = node.node("gifts");
				List<LGMUserGift> giftList = new List<LGMUserGift>(gifts.nodeCount());
				for (int j = 0; j < gifts.nodeCount(); j++)
				{
					LGData gift = gifts.node(j);
					LGMUserGift ug = LGMUserGift.lgGift(gift.attrInt("id"), u);
					giftList.Add(ug);
				}
				u.m_giftList = giftList;
				queue.Remove(u);

				m_queryGiftList.Remove(u.m_id);
				eventSend(u.eventGiftList, u);
				eventSend(u.eventUpdate, u);
			}
			
			for (int i = 0; i < queue.Count; i++)
			{
				LGMUser u = queue[i];
				m_queryGiftList.Remove(u.m_id);
				eventSend(u.eventGiftList, u, LGMError.errorUnknown);
				eventSend(u.eventUpdate, u, LGMError.errorUnknown);
			}
		}

		/// <summary>
		/// Unlike the award and gift lists, the cache check here is isValid only, with no test that
		/// m_photoList exists.
		/// </summary>
		public void userPhotoList(int userId)
		{
			LGMUser u = user(userId);
			if (u.isValid(LGMUser.dataPhotoList))
			{
				eventSend(u.eventPhotoList, u);
				eventSend(u.eventUpdate, u);
				return;
			}
			if (m_queryPhotoList[u.m_id] != null) return;
			m_queryPhotoList.Add(u.m_id, u);
			m_queuePhotoList.Add(u);
		}
		
		protected void queryUserPhotoList()
		{
			string uids = string.Empty;
			for (int i = 0; i < m_queuePhotoList.Count; i++)
			{
				LGMUser u = (LGMUser)m_queuePhotoList[i];
				if (uids.Length > 0) uids += ",";
				uids += u.m_id;
			}
			m_queuePhotoList.Clear();
			
			LGData data = LGData.lgData("data");
			data.nodeAdd("users");
			data.attrAddInt("users.user", me().m_id);
			data.attrAddStr("users.about", uids);
			
			logMsg("user photo list " + data.ToString());
			LGApplication.app().session().sendProxy("/user/photo/list", data, this, onQueryUserPhotoList);
		}
		
		protected void onQueryUserPhotoList(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			string[] uids = r.cmd().attrStr("users.about").Split(new char[] {','});
			if (r.isError())
			{
				logMsg("photo list query failed, error = " + r.error());
				for (int i = 0; i < uids.Length; i++)
				{
					int id = LGCommon.stringToInt(uids[i]);
					m_queryPhotoList.Remove(id);
					LGMUser u = user(id);
					eventSend(u.eventPhotoList, u, r.error());
					eventSend(u.eventUpdate, u, r.error());
				}
				return;
			}
			
			List<LGMUser> queue = new List<LGMUser>(uids.Length);
			for (int i = 0; i < uids.Length; i++)
			{
				int id = LGCommon.stringToInt(uids[i]);
				LGMUser u = user(id);
				queue.Add(u);
			}
			
			LGData data = r.msg().node("users");
			for (int i = 0; i < data.nodeCount(); i++)
			{
				LGData node = data.node(i);
				int id = node.attrInt("id");
				LGMUser u = user(id);
				
				// Photo entries come from LGMUserPhoto.lgPhoto with the owner, and the list
				// replaces m_photoList as a whole.
				LGData photos = node.node("photos");
				List<LGMUserPhoto> photoList = new List<LGMUserPhoto>(photos.nodeCount());
				for (int j = 0; j < photos.nodeCount(); j++)
				{
					LGData photo = photos.node(j);
					LGMUserPhoto ph = LGMUserPhoto.lgPhoto(photo.attrInt("id"), u);
					photoList.Add(ph);
				}
				u.m_photoList = photoList;
				queue.Remove(u);

				m_queryPhotoList.Remove(u.m_id);
				eventSend(u.eventPhotoList, u);
				eventSend(u.eventUpdate, u);
			}
			
			for (int i = 0; i < queue.Count; i++)
			{
				LGMUser u = queue[i];
				m_queryPhotoList.Remove(u.m_id);
				eventSend(u.eventPhotoList, u, LGMError.errorUnknown);
				eventSend(u.eventUpdate, u, LGMError.errorUnknown);
			}
		}
		
		/// <summary>
		/// Sent at once rather than queued: whenever no photo is cached under this index or its
		/// skipQuery is false, each call issues its own /user/photo/info request with the index as
		/// photos.about.
		/// </summary>
		public void userPhotoInfo(int index)
		{
			LGMUserPhoto u = userPhoto(index);
			
			if (u != null && u.skipQuery()) {
				eventSend(u.eventInfoName(), u);
				return;
			}
			
			LGData data = LGData.lgData("data");
			data.nodeAdd("photos");
			// The asking user comes from LGMUser.lgMe here, not from me().
			data.attrAddInt("photos.user", LGMUser.lgMe().m_id);
			data.attrAddInt("photos.about", index);
			LGApplication.app().session().sendProxy("/user/photo/info", data, this, onUserPhotoInfoEnd);
		}
		
		/// <summary>
		/// Reads the photo index back from the sent command. The error branch tests r.error() &gt;
		/// 0 and sends the error on the photo of that number when userPhoto(about) has none cached.
		/// </summary>
		protected void onUserPhotoInfoEnd(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			
			int about = r.cmd().attrInt("photos.about");
			LGMUserPhoto u = userPhoto(about);
			if (r.error() > 0) {
				if (u == null) u = LGMUserPhoto.lgPhoto(about);
				eventSend(u.eventInfoName(), u, r.error());
				return;
			}
			
			// Success builds a new object from photos.photo, adds it to its owner's photo list
			// through photoAdd, then caches it under the requested index rather than under the
			// photo's own id.
			LGData item = r.msg().node("photos.photo");
			u = LGMUserPhoto.photoFromData(item);
			u.m_user.photoAdd(u, false);
			m_userPhotos[about] = u;
			eventSend(u.eventInfoName(), u);
		}
		
		/// <summary>
		/// Results are cached per filter combination. The key from makeKey finds the LGMFindUser in
		/// m_finds and also guards m_queryFind, so identical searches in flight are merged into
		/// one.
		/// </summary>
		public void findUser(string nick, int gender, bool online, int country, int countryGeo)
		{
			string key = LGMFindUser.makeKey(nick, gender, online, country, countryGeo);
			LGMFindUser m = find(key);
			if (m.isValid())
			{
				eventSend(m.eventFindUser, m);
				return;
			}
			if (m_queryFind[m.m_key] != null) return;
			m_queryFind.Add(m.m_key, m);
			m_queueFind.Add(m);
		}
		
		/// <summary>
		/// Unlike the id batches, each queued search becomes its own /user/find request. Unset
		/// filters go out as empty strings: gender or countries of 0 or less, and online when
		/// false; the nick is URL-encoded.
		/// </summary>
		protected void queryFindUser()
		{
			for (int i = 0; i < m_queueFind.Count; i++)
			{
				LGMFindUser u = (LGMFindUser)m_queueFind[i];
			
				LGData data = LGData.lgData("data");
				data.nodeAdd("user");
				// user.fq echoes the search key so that onQueryFindUser can find the same
				// LGMFindUser again.
				data.attrAddStr("user.fq", u.m_key);
				data.attrAddStr("user.nick", LGCommon.urlEncode(u.m_nick));
				data.attrAddStr("user.gender", (u.m_gender > 0) ? u.m_gender.ToString() : string.Empty);
				data.attrAddStr("user.presense", (u.m_online) ? "1" : string.Empty);
				data.attrAddStr("user.country", (u.m_country > 0) ? u.m_country.ToString() : string.Empty);
				data.attrAddStr("user.place_country", (u.m_countryGeo > 0) ? u.m_countryGeo.ToString() : string.Empty);
			
				logMsg("user find " + data.ToString());
				LGApplication.app().session().sendProxy("/user/find", data, this, onQueryFindUser);
			}
			m_queueFind.Clear();
		}
		
		protected void onQueryFindUser(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			string key = r.cmd().attrStr("user.fq");
			// find(key) returns the cached object that was queued, since the key comes from the
			// sent command.
			LGMFindUser f = find(key);
			if (r.isError())
			{
				logMsg("user list query failed, error = " + r.error());
				m_queryFind.Remove(key);
				eventSend(f.eventFindUser, f, r.error());
				return;
			}

			// Result users keep the order of the reply. f.m_users is replaced only on success, so
			// an error leaves earlier results in place.
			List<LGMUser> users = new List<LGMUser>();
			LGData data = r.msg().node("users");
			for (int i = 0; i < data.nodeCount(); i++)
			{
				LGData node = data.node(i);
				int uid = node.attrInt("id");
				LGMUser u = user(uid);
				
				users.Add(u);
			}
			
			m_queryFind.Remove(key);
			f.m_users = users;
			eventSend(f.eventFindUser, f);
		}
		
		/// <summary>
		/// A cached award whose skipQuery is true is answered at once; any other id is appended to
		/// m_userAwardQueue for the parameterless overload that onUpdate calls.
		/// </summary>
		public void userAwardInfo(int index)
		{
			LGMUserAward a = userAwardFind(index);
			if (a != null && a.skipQuery()) {
				eventSend(a.eventInfoName(), a);
			} else {
				m_userAwardQueue.Add(index);
			}
		}
		
		/// <summary>
		/// Commas go only between items, so queued ids 3 and 8 give "3,8". The queue is emptied
		/// before the request is sent.
		/// </summary>
		private void userAwardInfo()
		{
			string about = string.Empty;
			for (int i = 0; i < m_userAwardQueue.Count; i++) {
				about += m_userAwardQueue[i].ToString();
				if (i < m_userAwardQueue.Count-1) about += ",";
			}
			m_userAwardQueue.Clear();
			
			LGData data = new LGData("data");
			data.nodeAdd("awards");
			data.attrAddInt("awards.user", LGMUser.lgMe().m_id);
			data.attrAdd("awards.about", about);
			LGApplication.app().session().sendProxy("/user/award/info", data, this, onUserAwardInfoEnd);
		}
		
		public void onUserAwardInfoEnd(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			List<string> ids = new List<string>(r.cmd().attrStr("awards.about").Split(new char[] { ',' }));
			// This handler tests e.m_error on the event, whereas the user handlers test
			// r.isError(). On failure only awards already in m_awards are notified.
			if (e.m_error > 0) {
				for (int i = 0; i < ids.Count; i++)
				{
					int id = LGCommon.stringToInt(ids[i]);
					LGMUserAward a = userAwardFind(id);
					if (a != null) eventSend(a.eventInfoName(), a, e.m_error);
				}
				return;
			}
			
			LGData data = r.msg();
			data = data.node("awards");
			for (int i = 0; i < data.nodeCount(); i++)
			{
				LGData node = data.node(i);
				LGMUserAward a = LGMUserAward.awardFromData(node);
				// Each parsed award removes its id string from the list. The strings match because
				// the request text was built from int ToString, and anything left over was not in
				// the reply.
				ids.Remove(a.m_id.ToString());
				eventSend(a.eventInfoName(), a);
			}
			
			for (int i = 0; i < ids.Count; i++)
			{
				int id = LGCommon.stringToInt(ids[i]);
				LGMUserAward a = userAwardFind(id);
				// Looked up in m_awards; an id never stored there yields null and is skipped.
				if (a != null) eventSend(a.eventInfoName(), a, LGMError.errorUnknown);
			}
		}
		
		/// <summary>
		/// Same flow as userAwardInfo, over m_gifts and m_userGiftQueue.
		/// </summary>
		public void userGiftInfo(int index)
		{
			LGMUserGift a = userGiftFind(index);
			if (a != null && a.skipQuery()) {
				eventSend(a.eventInfoName(), a);
			} else {
				m_userGiftQueue.Add(index);
			}
		}

		/// <summary>
		/// Same comma joining as the award flush, sent to /user/gift/info.
		/// </summary>
		private void userGiftInfo()
		{
			string about = string.Empty;
			for (int i = 0; i < m_userGiftQueue.Count; i++) {
				about += m_userGiftQueue[i].ToString();
				if (i < m_userGiftQueue.Count-1) about += ",";
			}
			m_userGiftQueue.Clear();
			
			LGData data = new LGData("data");
			data.nodeAdd("gifts");
			data.attrAddInt("gifts.user", LGMUser.lgMe().m_id);
			data.attrAdd("gifts.about", about);
			LGApplication.app().session().sendProxy("/user/gift/info", data, this, onUserGiftInfoEnd);
		}
		
		/// <summary>
		/// Mirrors onUserAwardInfoEnd: failures and missing ids are reported only for gifts already
		/// cached in m_gifts.
		/// </summary>
		public void onUserGiftInfoEnd(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			List<string> ids = new List<string>(r.cmd().attrStr("gifts.about").Split(new char[] { ',' }));
			if (e.m_error > 0) {
				for (int i = 0; i < ids.Count; i++)
				{
					int id = LGCommon.stringToInt(ids[i]);
					LGMUserGift a = userGiftFind(id);
					if (a != null) eventSend(a.eventInfoName(), a, e.m_error);
				}
				return;
			}
			
			LGData data = r.msg();
			data = data.node("gifts");
			for (int i = 0; i < data.nodeCount(); i++)
			{
				LGData node = data.node(i);
				LGMUserGift g = LGMUserGift.giftFromData(node);
				ids.Remove(g.m_id.ToString());
				eventSend(g.eventInfoName(), g);
			}
			
			for (int i = 0; i < ids.Count; i++)
			{
				int id = LGCommon.stringToInt(ids[i]);
				LGMUserGift a = userGiftFind(id);
				if (a != null) eventSend(a.eventInfoName(), a, LGMError.errorUnknown);
			}
		}
		
		/// <summary>
		/// Looks up m_presents with an as-cast, so a stored value of another type reads as null
		/// instead of throwing.
		/// </summary>
		LGMGift gift(int index)
		{
			return m_presents[index] as LGMGift;
		}
		
		/// <summary>
		/// Catalogue counterpart of the user gift flush, sent to /gift/info and answered by
		/// onGiftInfoEnd.
		/// </summary>
		private void giftInfo()
		{
			string about = string.Empty;
			for (int i = 0; i < m_giftQueue.Count; i++) {
				about += m_giftQueue[i].ToString();
				if (i < m_giftQueue.Count-1) about += ",";
			}
			m_giftQueue.Clear();
			
			LGData data = LGData.lgData("data");
			data.nodeAdd("gifts");
			data.attrAddInt("gifts.user", LGMUser.lgMe().m_id);
			data.attrAdd("gifts.about", about);
			LGApplication.app().session().sendProxy("/gift/info", data, this, onGiftInfoEnd);
		}
		
		/// <summary>
		/// A cached catalogue gift whose skipQuery is true is answered at once; otherwise the id
		/// waits for the next tick.
		/// </summary>
		public void giftInfo(int index)
		{
			LGMGift g = giftFind(index);
			if (g != null && g.skipQuery()) {
				eventSend(g.eventInfoName(), g);
			} else {
				m_giftQueue.Add(index);
			}
		}
		
		public LGMGift giftFind(int id)
		{
			// Direct cast, unlike gift, so a non-gift value under the key would throw.
			return (LGMGift)m_presents[id];
		}

		/// <summary>
		/// Catalogue gift info reply handler. Gifts the reply lists are created in m_presents if
		/// absent and refreshed; ids asked for but missing from the reply still get an event,
		/// carrying errorUnknown.
		/// </summary>
		public void onGiftInfoEnd(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			List<string> ids = new List<string>(r.cmd().attrStr("gifts.about").Split(new char[] { ',' }));
			if (e.m_error > 0) {
				for (int i = 0; i < ids.Count; i++)
				{
					int id = LGCommon.stringToInt(ids[i]);
					LGMGift g = giftFind(id);
					// On failure, a gift missing from m_presents is built only to carry the event
					// and is not stored.
					if (g == null) g = LGMGift.gift(id);
					eventSend(g.eventInfoName(), g, e.m_error);
				}
				return;
			}
			
			LGData data = r.msg();
			data = data.node("gifts");
			for (int i = 0; i < data.nodeCount(); i++)
			{
				LGData node = data.node(i);
				int id = node.attrInt("id");
				ids.Remove(id.ToString());
				LGMGift g = giftFind(id);
				if (g == null) {
					g = LGMGift.gift(node.attrInt("id"));
					// Keyed by g.m_id, as onGiftListEnd keys new gifts too.
					m_presents.Add(g.m_id, g);
				}
				g.m_avlFrom = node.attrInt("avl_from");
				g.m_avlUser = node.attrInt("avl_user");
				g.m_avlTill = node.attrInt("avl_till");
				g.m_exsFrom = node.attrInt("exs_from");
				g.m_exsTill = node.attrInt("exs_till");
				g.m_unit = node.attrInt("unit");
				g.m_unitDef = node.attrInt("unit_def");
				g.m_unitMax = node.attrInt("unit_max");
				g.m_unitMin = node.attrInt("unit_min");
				// unit_price is divided by 100 in integer arithmetic, so 1999 becomes 19 and the
				// remainder is dropped.
				g.m_unitPrice = node.attrInt("unit_price")/100;
				eventSend(g.eventInfoName(), g);
			}
			
			for (int i = 0; i < ids.Count; i++)
			{
				int id = LGCommon.stringToInt(ids[i]);
				// Here the lookup is by id in m_presents; an id never stored there gets a new,
				// uncached gift for the event.
				LGMGift g = gift(id);
				if (g == null) g = LGMGift.gift(id);
				eventSend(g.eventInfoName(), g, LGMError.errorUnknown);
			}
		}
		
		/// <summary>
		/// Sent at once for the user with this id, together with the application's project; the
		/// reply goes to onGiftListEnd.
		/// </summary>
		public void giftList(int index)
		{
			LGMUser u = user(index);
			
			LGData data = LGData.lgData("data");
			data.nodeAdd("gifts");
			data.attrAddInt("gifts.user", u.m_id);
			data.attrAdd("gifts.project", LGApplication.app().project());
			LGApplication.app().session().sendProxy("/gift/list", data, this, onGiftListEnd);
		}
		
		void onGiftListEnd(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			// The user is recovered from gifts.user in the sent command, the same id giftList put
			// there.
			int about = r.cmd().attrInt("gifts.user");
			LGMUser u = user(about);
			if (e.m_error > 0)
			{
				// Both events of this handler carry null as data, so listeners learn the result by
				// reading the user's m_presentList.
				eventSend(u.eventPresentList, null, e.m_error);
				return;
			}
			
			List<LGMGift> list = new List<LGMGift>();
			LGData data = r.msg();
			LGData gift = data.node("gifts");
			for (int index = 0; index < gift.nodeCount(); index++)
			{
				LGData gifts = gift.node(index);
				LGMGift g = giftFind(gifts.attrInt("id"));
				if (g == null)
				{
					g = LGMGift.gift();
					g.m_id = gifts.attrInt("id");
					// New gifts are stored under g.m_id, the key giftFind looks up.
					m_presents.Add(g.m_id, g);
				}
				list.Add(g);
				// m_order is the gift's position in this reply, so the third node gets 2. A gift
				// already cached keeps its other fields and only has m_order updated.
				g.m_order = index;
			}
			// The new list replaces m_presentList as a whole.
			u.m_presentList = list;
			eventSend(u.eventPresentList, null);
		}
		
	}
}
