/*
 * Builds numbered line-cap buttons for the current slot group. Start caches the canvases, model
 * and lines, and on every frame in which game.isTransitionLineSelect() is true, showCaps rebuilds
 * the caps from scratch. Each rebuild destroys the previous holder, creates a new one under the
 * caps canvas at the lines' start point, places one cap per group position, and then moves the
 * holder to the main canvas.
 */
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots
{
	public class Caps : MonoBehaviour
	{
		public Button        capLeft;
		public Button        capRight;

		protected SlotModel  m_model;
		protected SlotLines  m_lines;	

		protected Vector3    m_vectorBegin;
		protected GameObject m_canvasCaps;
		protected GameObject m_canvas;
		protected GameObject m_parent;
		protected GameObject m_interface;

		public Caps()
		{

		}

		void Start()
		{

			m_interface	  = game.controls().m_interface;	
			m_canvasCaps  = game.controls().m_canvasCaps;

			Canvas canvas = m_canvasCaps.GetComponent<Canvas>();

			canvas.gameObject.SetActive(true);

			m_canvas      = game.controls().m_canvas;

			m_model	      = game.model();
			m_lines       = game.model().lines();	
			m_vectorBegin = m_lines.begin();
		}

		void Update()
		{
			if(game.isTransitionLineSelect())
			{
				showCaps();
			}
		}

		public void delCaps()
		{
			if(m_parent)
			{
				GameObject.Destroy(m_parent);
			}
			
			game.showLines(false);
		}
		
		public void showCaps()
		{
			this.delCaps();

			game.showLines(true);
			
			m_parent = new GameObject();
			
			m_parent.transform.parent = m_canvasCaps.transform;
			m_parent.transform.position = m_vectorBegin;
			m_parent.transform.localScale = new UnityEngine.Vector3(1.8f, 1.8f, 1.8f);
			m_parent.name = "caps";
			
			SlotGroup      group = m_model.group(m_model.groupCurrent());
			
			for(int i = 0; i < group.positions().Count;i++)
			{
				int      p = group.positions()[i];
				
				SlotLine l = m_lines.line(p);
				
				Button   obj;
				
				if(l.isLeft())
				{
					// A left-sided line gets its cap at its first point, and other lines at their
					// last point; each cap is shifted forward by i/150 along z, so the third cap
					// (i=2) moves by about 0.0133.
					Vector3   v = l.point(0) + Vector3.forward*(float)i/150.0f;
					
					obj         = Instantiate(capLeft);
					
					obj.transform.SetParent(m_parent.transform, false);
					
					obj.transform.localPosition = v;
				}
				else
				{      
					Vector3   v = l.point(l.pointCount()-1) + Vector3.forward*(float)i/150.0f;
					
					obj         = Instantiate(capRight);
					
					obj.transform.SetParent(m_parent.transform, false);
					
					obj.transform.localPosition = v;
				}     
				
				// Caps of both kinds take capLeft's scale.
				obj.transform.localScale = new Vector3(capLeft.transform.localScale.x, capLeft.transform.localScale.y, capLeft.transform.localScale.z);
				
				obj.GetComponent<LineCapOver>().idSet(p);
				
				obj.GetComponentInChildren<Text>().text = p.ToString();
			}
			
			// After building, the holder moves to m_canvas and is placed directly after the
			// interface object in sibling order, so it draws above the interface.
			m_parent.transform.parent = m_canvas.transform;

			
			int index = m_interface.transform.GetSiblingIndex();
			
			m_parent.transform.SetSiblingIndex(index+1);
		}
	}
}
