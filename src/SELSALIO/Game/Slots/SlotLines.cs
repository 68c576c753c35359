/*
 * Parses the line layout into shared drawing styles and a list of SlotLine objects. Children of
 * the "view" node set the color, thickness and alpha for three styles: normal lines, active
 * winning lines and passive winning lines. The "coordinates" node gives an origin point, and each
 * of its children becomes one SlotLine. Callers then read the styles through accessors and fetch
 * individual lines by id.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SELSALIO.Common;

namespace SELSALIO.Game.Slots
{
	public class SlotLines
	{
		private LGData m_data;
		private List<SlotLine> m_lines;
		private Vector3 m_begin;
		private Color m_colorNormal;
		private Color m_colorActive;
		private Color m_colorPassive;
		private int m_thicknessNormal;
		private int m_thicknessActive;
		private int m_thicknessPassive;
		private int m_alphaNormal;
		private int m_alphaActive;
		private int m_alphaPassive;
		
		public SlotLines (LGData data)
		{
			
			m_data = data;
			LGData view = m_data.node ("view"); //view  and coordinates
			for (int i = 0; i < view.nodeCount (); i++) {
				LGData view_node = view.node (i);
				string col = view_node.attrStr ("color");
				Color c = colorConvert(col);
				int thi = view_node.attrInt ("thickness");
				int alf = view_node.attrInt ("alpha");
				// A view child with any other type is ignored, and a later child of the same type
				// overwrites an earlier one.
				if (view_node.attrStr ("type") == "line") {
					m_colorNormal = c;
					m_thicknessNormal = thi;
					m_alphaNormal = alf;
				}
				else if (view_node.attrStr ("type") == "lineWinActiv") {
					m_colorActive = c;
					m_thicknessActive = thi;
					m_alphaActive = alf;
				}
				else if (view_node.attrStr ("type") == "lineWinPassiv") {
					m_colorPassive = c;
					m_thicknessPassive = thi;
					m_alphaPassive = alf;
				}
			}
			m_lines = new List<SlotLine> ();
			LGData coordinates = m_data.node ("coordinates"); //view  and coordinates
			// The origin comes from the x, y and z attributes of the coordinates node itself,
			// separate from the per-line points in its children.
			float x = float.Parse (coordinates.attrStr ("x"));
			float y = float.Parse (coordinates.attrStr ("y"));
			float z = float.Parse (coordinates.attrStr ("z"));
			m_begin = new Vector3 (x, y, z);
			for (int i = 0; i < coordinates.nodeCount (); i++) {
				LGData line = coordinates.node (i);
				m_lines.Add (new SlotLine (line));
			}
		}

		/// <summary>
		/// Copies every line node, rewriting each t_ point's y as 3 - y, so "1,0.5" becomes
		/// "1,2.5"; other attributes are copied unchanged.
		/// </summary>
		protected void convertCoord (LGData coordinates)
		{
			LGData c = new LGData ("coordinates");
			for (int i = 0; i < coordinates.nodeCount (); i++) {
				LGData oldLine = coordinates.node (i);
				LGData newLine = new LGData ("line");
				for (int j = 0; j < oldLine.attrCount (); j++) {
					string attrName = oldLine.attr (j);
					string val = oldLine.attrStr (oldLine.attr (j));
					if (attrName.Split ('_') [0] == "t") { // координаты точки
						float old = float.Parse (val.Split (',') [1]);
						old = 3f - old;
						val = val.Split (',') [0] + "," + old.ToString (); 
						newLine.attrAddStr (oldLine.attr (j), val);
					} else {
						newLine.attrAddStr (attrName, val);
						Debug.Log ("&&&&& attr=" + oldLine.attr (j)); 

					}
				}
				c.nodeAdd (newLine);
			}
		}
		
		/// <summary>
		/// Converts the color.
		/// </summary>
		/// <returns>The convert.</returns>
		/// <param name="col">Col.</param>
		protected Color colorConvert(string col) {
			// Same "0xRRGGBB" layout as in SlotLine; alpha is always 1 here, and the alpha from
			// the view node is kept separately as an int.
			float a = int.Parse (col.Substring (2, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
			float b = int.Parse (col.Substring (4, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
			float c = int.Parse (col.Substring (6, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
			return new Color(a, b, c);
		}//colorConvert

		public SlotLine line (int id)
		{
			// Linear search by line id, returning null when no line has that id.
			for (int i = 0; i < m_lines.Count; i++) {
				if (m_lines [i].id () == id) {
					return m_lines [i];
				}
			}
			return null;
		}//line
		
		public int count ()
		{
			return m_lines.Count;
		}//count
		
		public Vector3 begin ()
		{
			return m_begin;
		}
		
		
		public Color colorNormal ()
		{
			return m_colorNormal;
		}
		
		public Color colorActive ()
		{
			return m_colorActive;
		}
		
		public Color colorPassive ()
		{
			return m_colorPassive;
		}
		
		public int thicknessNormal ()
		{
			return m_thicknessNormal;
		}
		
		public int thicknessActive ()
		{
			return m_thicknessActive;
		}
		
		public int thicknessPassive ()
		{
			return m_thicknessPassive;
		}
		
		public int alphaNormal ()
		{
			return m_alphaNormal;
		}
		
		public int alphaActive ()
		{
			return m_alphaActive;
		}
		
		public int alphaPassive ()
		{
			return m_alphaPassive;
		}
	}
}
