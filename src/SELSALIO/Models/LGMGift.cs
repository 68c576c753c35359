using SELSALIO.Common;
using SELSALIO.Modules;

namespace SELSALIO.Models
{
	/// <summary>
	/// Gift of the catalogue, as LGMAward is for awards: name and icon follow the id, the
	/// availability and unit fields come from "/gift/info".
	/// </summary>
	public class LGMGift : LGMObject
	{
		public string m_name;
		public string m_icon;
		public int m_order;

		public int m_avlFrom;
		public int m_avlTill;
		public int m_exsFrom;
		public int m_exsTill;
		public int m_unit;
		public int m_unitPrice;
		public int m_unitMin;
		public int m_unitMax;
		public int m_unitDef;

		private int m_avlUserValue;
		private long m_lastUpdate;

		protected LGMGift()
		{
			m_unitMin = 0;
			m_unitMax = 0;
			m_unitDef = 1;
			m_lastUpdate = 0;
		}

		public static LGMGift gift()
		{
			return new LGMGift();
		}

		public static LGMGift gift(int gid)
		{
			LGMGift g = gift();
			g.m_id = gid;
			return g;
		}

		/// <summary>
		/// Set from each info reply, so it marks the info as fresh.
		/// </summary>
		public int m_avlUser
		{
			get
			{
				return m_avlUserValue;
			}
			set
			{
				m_avlUserValue = value;
				m_lastUpdate = LGCommon.now();
			}
		}

		/// <summary>
		/// Info younger than 30 s is not asked again.
		/// </summary>
		public bool skipQuery()
		{
			return m_lastUpdate > 0 && m_lastUpdate + 30000L >= LGCommon.now();
		}

		public string eventInfoName()
		{
			return "/gift/info/" + m_id;
		}

		protected override void onIndexChange()
		{
			if (m_id > 0)
			{
				m_name = localizable("gifts.g" + m_id + "title", "Title");
				m_icon = LGApplication.app().urlGift(m_id);
			}
		}
	}
}
