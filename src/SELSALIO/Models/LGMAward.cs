/*
 * Builds award records whose achievement key, localized title and description, and icon URL all
 * derive from a numeric id, and tracks when availability data was last refreshed. Instances come
 * from the static award factories, which attach the application's storage and then assign the id.
 * The constructor stamps the refresh time, so a new object counts as recently updated.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Modules;
using SELSALIO.Modules.Storage;

namespace SELSALIO.Models
{
	public class LGMAward : LGMObject
	{
		public LGMAward()
		{
			m_unitMin = 0;
			m_unitMax = 0;
			m_unitDef = 1;
            m_lastUpdate = LGCommon.now();
		}
		
		public static LGMAward award()
		{
			LGMAward seat = new LGMAward();
			seat.m_storage = LGApplication.app().storage();
			return seat;
		}
		
		public static LGMAward award(int aid)
		{
			LGMAward bc = LGMAward.award();
			bc.setM_id(aid);
			return bc;
		}
		
		/// <summary>
		/// True while the last refresh stamp plus 30000 is at or beyond LGCommon.now(). For
		/// example, a stamp of 1000 and a now of 31000 still skip, while a now of 31001 does not.
		/// </summary>
		private bool skipQuery()
		{
			long updateLimit = 30000L;
			long tnow = LGCommon.now();
			return m_lastUpdate + updateLimit >= tnow;
		}
        
        private void setM_id(int aid)
		{
			m_id = aid;
			// An id of zero or below only stores the id and leaves the name, description, icon and
			// achievement key unset.
			if (aid > 0)
			{
				m_achieve = "grp." + LGApplication.app().companyPrefix + ".award." + m_id;
                m_name = localizable("awards.a" + aid + "title", "Title");
                m_desc = localizable("awards.a" + aid + "desc", "Desc");
                m_icon = LGApplication.app().urlAward(aid);
			}
		}
		
		/// <summary>
		/// Setting the available-user value also refreshes m_lastUpdate, which restarts the
		/// skipQuery window.
		/// </summary>
		private void setM_avlUser(int _m_avlUser) { m_avlUser = _m_avlUser; m_lastUpdate = LGCommon.now(); }
		
		private string eventInfoName() { return "/award/info/" + m_id; }

		protected int donottouchthis() { return (m_achieve.Length == 0 ? (m_avlUser + m_unitMin + m_unitMax + m_unitDef) : 0); }

        public LGStorage m_storage;
		
		private string m_achieve;
		
		public string m_name;
		
		public string m_desc;
		
		public string m_icon;
		
		
		private int m_order;
		
		private long m_lastUpdate;
		
		private int m_avlUser;
		
		private int m_avlFrom;
		
		private int m_avlTill;
		
		private int m_exsFrom;
		
		private int m_exsTill;
		
		private int m_unit;
		
		private int m_unitPrice;
		
		private int m_unitMin;
		
		private int m_unitMax;
		
		private int m_unitDef;
	}
}
