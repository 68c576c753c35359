/*
 * Describes one drawable line from its data node: its id, an optional color, a cap style and a set
 * of points stored as attributes t_1, t_2 and so on. Each point is "x,y", and point(i) reads it
 * with a fixed z of -10.
 */
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game.Slots
{
	public class SlotLine
	{
		protected LGData m_data;
		protected float m_z;
		protected int m_points;
		protected Color m_color;
		protected int m_id;
		protected string m_cap;

		public SlotLine (LGData data)
		{
			m_data = data;
			m_id = m_data.attrInt ("id");
			m_z = -10.0f;
			if (m_data.isAttr ("color")) {
				string col = m_data.attrStr ("color");
				// The color is read as "0xRRGGBB" with the two-character prefix skipped, so
				// "0xFF8000" gives red 1, green about 0.502 and blue 0.
				float a = int.Parse (col.Substring (2, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
				float b = int.Parse (col.Substring (4, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
				float c = int.Parse (col.Substring (6, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
				m_color = new Color (a, b, c);
			}
			m_points = 0;
			// The point count is the highest t_N index present, not the number of point
			// attributes: t_1 to t_5 give 5, and so would t_1 plus t_5 alone.
			for (int i = 0; i < data.attrCount(); i++) {
				string attr = data.attr (i);
				int index;
				if ((attr.Substring (0, 2)) == "t_") {
					index = int.Parse (attr.Substring (2));
					if (index > m_points) {
						m_points = index;
					}
				}
			}
			m_cap = m_data.attrStr ("cap");
		}//ctor
		
		public bool isColor ()
		{
			// With no color attribute the field stays at its default (0, 0, 0, 0), which equals
			// Color.clear, so this is false; a parsed color has alpha 1 and is true.
			return m_color != Color.clear;
		}//isColored
		
		public int id ()
		{
			return m_id;
		}

		public bool isLeft ()
		{
			return m_cap == "left";
		}
		/// <summary>
		/// Points this instance inverted
		/// </summary>
		/// <returns>The A corrdinate of index line</returns>
		/// <param name="i">I.</param>
		public Vector3 point (int i)
		{
			// The index is zero-based, so point(0) reads t_1; an index at or past pointCount()
			// reads an attribute that does not exist.
			string coord = m_data.attr ("t_" + (i + 1));
			return new Vector3 (float.Parse (coord.Split (',') [0]), float.Parse (coord.Split (',') [1]), m_z);
		}

		public int pointCount ()
		{
			return m_points;
		}
		
		public Color color ()
		{
			return m_color;
		}
	}
}
