/*
 * Reads a group node into an id, a list of position numbers parsed from a comma-separated
 * attribute and an optional bet. The bet defaults to 0 when absent, so isBet() is true only for a
 * positive bet.
 */
using System;

namespace SELSALIO.Game.Slots {
		public class SlotGroup {
			private SELSALIO.Common.LGData m_data;
			private int m_id;
			private System.Collections.Generic.List<int> m_positions;
			private int m_bet;

			public SlotGroup (SELSALIO.Common.LGData data)
			{
				m_data = data;
				m_id = m_data.attrInt ("id");
				m_positions = new System.Collections.Generic.List<int> ();
				string[] pos = m_data.attrStr ("positions").Split (',');
				foreach (var i in pos) {
					m_positions.Add (int.Parse (i));
				}
				if (data.isAttr ("bet")) {
					m_bet = data.attrInt ("bet");
				} else {
					m_bet = 0;
				}
			}

			public System.Collections.Generic.List<int> positions ()
			{
				return m_positions;
			}
	
			public int id ()
			{
				return m_id;
			}

			public bool isBet ()
			{
				return m_bet > 0;
			}
			
			public int bet ()
			{
				return m_bet;
			}
	}
}
