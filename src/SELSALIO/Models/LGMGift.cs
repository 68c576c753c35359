using SELSALIO.Common;
using SELSALIO.Modules;
using SELSALIO.Modules.Storage;

namespace SELSALIO.Models
{
	/// <summary>
	/// Gift model, an item of the gift catalogue. Its name and icon are derived from the id; the
	/// storage fills the availability and unit fields from "/gift/info".
	/// </summary>
	public class LGMGift : LGMObject
	{
		public LGMGift()
		{
			m_unitMin = 0;
			m_unitMax = 0;
			m_unitDef = 1;
		}
		
		public static LGMGift gift()
		{
			LGMGift g = new LGMGift();
			g.m_storage = LGApplication.app().storage();
			return g;
		}
		
		public static LGMGift gift(int gid)
		{
			LGMGift g = LGMGift.gift();
			g.m_id = gid;
			return g;
		}
		
		/// <summary>
		/// Queries are skipped within 30000 ms (30 s) of the last info; a gift never informed is
		/// always queried.
		/// </summary>
		public bool skipQuery()
		{
			long updateLimit = 30000L;
			long tnow = LGCommon.now();
			return m_lastUpdate > 0 && m_lastUpdate + updateLimit >= tnow;
		}
		
		/// <summary>
		/// Derived fields follow every new id, whether set through gift(int) or directly. For id 5
		/// the localization key is "gifts.g5title".
		/// </summary>
		protected override void onIndexChange()
		{
			if (m_id > 0)
			{
				m_name = localizable("gifts.g" + m_id + "title", "Title");
				m_icon = LGApplication.app().urlGift(m_id);
			}
		}
		
		public string eventInfoName() { return "/gift/info/" + m_id; }
		
		public int m_avlUser
		{
			get { return _m_avlUser; }
			set { _m_avlUser = value; m_lastUpdate = LGCommon.now(); }
		}
		
		public LGStorage m_storage;
		
		public string m_name;
		
		public string m_icon;
		
		public int m_order;
		
		private long m_lastUpdate;
		
		private int _m_avlUser;
		
		public int m_avlFrom;
		
		public int m_avlTill;
		
		public int m_exsFrom;
		
		public int m_exsTill;
		
		public int m_unit;
		
		public int m_unitPrice;
		
		public int m_unitMin;
		
		public int m_unitMax;
		
		public int m_unitDef;
	}
}
