/*
 * Holds one coin option read from a data node: an id, a price and a list of counts, exposed
 * through plain accessors.
 */
namespace SELSALIO.Game.Slots {
	public class SlotCoin
	{
		private int m_id;
		private string m_code;
		private int m_price;
		private System.Collections.Generic.List<int> m_count;

		public SlotCoin (SELSALIO.Common.LGData data)
		{
			m_id = data.attrInt ("id");
			m_price = data.attrInt ("price");
			// Each comma-separated piece goes through int.Parse, so "1,5,10" gives [1, 5, 10] and
			// an empty or non-numeric piece throws.
			string[] count = data.attrStr ("count").Split (',');
			m_count = new System.Collections.Generic.List<int> ();
			for (int i = 0; i < count.Length; i++) {
				m_count.Add (int.Parse (count [i]));
			}
		}

		public int id ()
		{
			return m_id;
		}

		public int price ()
		{
			return m_price;
		}

		public System.Collections.Generic.List<int> count ()
		{
			return m_count;
		}

		public string toString ()
		{
			return "Coin id:" + m_id.ToString () + " price:" + m_price.ToString () + " count:" + m_count.ToString ();
		}

	}
}
