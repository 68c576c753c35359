/*
 * Draws one board cell: a stack of piece views mirrored from the model's pieces, a count label on
 * the top piece, and a highlight skin when the cell is active and the board holds a current piece.
 * onUpdate rebuilds piece views only when the model's piece ids change, then places the highlight
 * using shashkaRect and row. Touching a highlighted cell steps the board to it, and touching an
 * inactive cell drops the board's path. hitTest uses touchRect, which widens the hit area for
 * cells 1, 12, 13 and 24.
 */
using System.Collections;
using SELSALIO.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Modules.Prefab;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Nardi
{

public class LGVNardiCell : LGVBoardCell
{
	[SerializeField] protected DeviceSpecificPrefabBase shashkaPrefab;
	protected Text	m_text;

	protected override void onCreate()
	{
		m_name = "nardi_cell";
		
		// Three states, with each active state tied to a skin found by child name, so stateChange
		// alone toggles the highlight.
		stateAdd("none");
		stateAdd("active_white");
		stateAdd("active_black");

        skinFind("skin_active_white", "XWhite");
        skinFind("skin_active_black", "XRed");
        skinAdd("skin_active_white", "active_white");
        skinAdd("skin_active_black", "active_black");
        
		m_text = find<Text>();
		m_text.text = string.Empty;
        stateChange("none");
	}

	public override void onUpdate()
	{
	if (m_shashkas!=null && m_model.m_shashkas!=null)
		logMsg("<color=brown><b>onUpdate "+GetType().ToString()+"</b></color> id = "+m_model.m_id+" m_model.m_shashkas.Count = "+m_model.m_shashkas.Count+" m_shashkas.Count = "+m_shashkas.Count);

		// Piece views are rebuilt only when the counts differ or an id differs at some index; an
		// empty model clears every view.
		if (m_shashkas == null) m_shashkas = new ArrayList();
		if (m_model.m_shashkas == null || m_model.m_shashkas.Count == 0 )
		{			
			foreach (LGVNardiShashka s in m_shashkas)
				s.destroy();
			m_shashkas.Clear();
		}
		else
		{
			bool equals = m_model.m_shashkas.Count == m_shashkas.Count;
			// Counts are compared first because equalsTwoShashkasArray indexes the model list by
			// the view list's length.
			if (equals) equals = equalsTwoShashkasArray();

			logMsg("<color=brown><b>onUpdate "+GetType().ToString()+"</b></color> id = "+m_model.m_id+" equals = "+equals);
			
			if (!equals)
			{
				foreach (LGVNardiShashka s in m_shashkas)
					s.destroy();
				m_shashkas.Clear();

				for (int j = 0; j < m_model.m_shashkas.Count; j++)
				{
					LGMNardiShashka ms			= m_model.m_shashkas[j] as LGMNardiShashka;
					LGVNardiShashka s			= LGVShashka.shashka(shashkaPrefab, m_owner) as LGVNardiShashka;
					s.m_model					= ms;
					// Adding before moveTo matters: shashkaRect reads m_shashkas.Count, so piece j
					// lands j steps from the cell's end.
					m_shashkas.Add(s);
					RectTransform st			= s.transform as RectTransform;
					st.SetParent(this.transform as RectTransform);
					st.sizeDelta				= Vector2.zero;
					s.moveTo(shashkaRect().x, y() + shashkaRect().y);

				}
			}

			int count = m_model.m_shashkas.Count;
			LGMNardiShashka lstms = m_model.shashka() as LGMNardiShashka;
			
			LGVNardiShashka lstvs = lstms.m_view as LGVNardiShashka;

			// Only the top piece carries the count, in black on white pieces and in white
			// otherwise; with three or more, the piece below the top has its label cleared.
			if (count >= 2)
			{
				lstvs.m_text.text = count.ToString();
				if(lstms.isWhite() )
				{
					lstvs.m_text.color = Color.black;
				}
				else
				{
					lstvs.m_text.color = Color.white;
				}
				if(m_model.m_board.m_view.m_rotate)
				{
					logMsg("!!!!!!!!!!ROTATE!!!!!!!!!!!!");
					
					lstvs.rotateTo(0);
				}
				
				if (count >= 3)
				{
					lstms = m_model.prevShashka() as LGMNardiShashka;
					lstvs = lstms.m_view as LGVNardiShashka;
					lstvs.m_text.text = string.Empty;
				}
			}
			else
			{
				lstvs.m_text.text = string.Empty;
			}

		}

		LGMNardiShashka sh = m_model.m_board.m_shashka as LGMNardiShashka;

		// Without a current piece on the board there is no highlight, whatever m_active says.
		if (sh == null)
		{
			stateChange("none");
			return;
		}

		if (m_model.m_active)
		{
			if (sh.isWhite())
			{
				stateChange("active_white");
			}
			else if (sh.isBlack())
			{
				stateChange("active_black");
			}
			else 
			{
				stateChange("none");
			}
			
			// The highlight starts at the top piece's slot from shashkaRect. On a stacked ordinary
			// cell it moves one cell width further along the stack, up for row 1 and down for row
			// 0; a stacked bear-off cell moves it down one width.
			Vector3 p;
			p = shashkaRect();
			if (m_model.m_shashkas != null && m_model.m_shashkas.Count > 0)
			{
				LGMNardiCell mb = m_model as LGMNardiCell;
				if (mb.isBearOff())
				{
					float tile = this.find<RectTransform>().rect.width;
					if (bearOffColumn() > 0)
					{
						p.y -= tile;
					}
					else
					{
						p.y += -tile;	
					}
                }
                else
                {
					float size = this.find<RectTransform>().rect.width;
					if (row() != 0)
                	{
						p.y += size;
                	}
					else
                	{
						p.y -= size;
                	}
					
				}
			}
            else
            {
				LGMNardiCell mb = m_model as LGMNardiCell;
				if (mb.isBearOff())
				{
					logMsg("FIRST BEAR OFF");
					float size = 0;
					if (bearOffColumn() > 0)
					{
						p.y -= size;
					}
					else
                	{
						p.x += size * (m_model.m_board.m_view.m_rotate?-1:1);
                	}
					
				}
            }

			if (sh.isWhite())
			{
				fitSkin("skin_active_white", p);
			}
			else if (sh.isBlack())
			{
				fitSkin("skin_active_black", p);
			}
		}
		else
		{
			stateChange("none");
		}
	}

	bool equalsTwoShashkasArray()
	{
		// Compares piece ids slot by slot, so the same pieces in another order count as different.
		for (int i = 0; i < m_shashkas.Count; i++)
		{
			LGVShashka vb = m_shashkas[i] as LGVShashka;
			LGMShashka mb = m_model.m_shashkas[i] as LGMShashka;
			if (vb.m_model.m_id != mb.m_id) return false;
		}

		return true;
	}


	public override void stateChange(string name)
	{
		base.stateChange(name);

		// Pieces are brought to the front after each state change so the highlight skin stays
		// behind them, and the owner is asked to reorder.
		if (m_shashkas != null && m_shashkas.Count > 0)
		{
			foreach (LGVNardiShashka s in m_shashkas)
				s.bringToFront();
			m_owner.setNeedReorder();
		}
	}

	protected override void onTouch()
	{
		if (! m_model.m_active)
		{
			m_model.m_board.dropPath();
			return;
		}

		// A touch acts only in a highlighted state: the board steps to this cell's id and ends the
		// step.
		if (stateCurrent() == "active_white" || stateCurrent() == "active_black")
		{
			m_model.m_board.stepNextCell(m_model.m_id);
			m_model.m_board.stepEnd();
		}
	}

	int bearOffColumn()
	{
		LGMNardiCell mb = m_model as LGMNardiCell;
		// Returns 1 only for the bear-off cell of the colour opposite the board, black's on a
		// white board and white's otherwise; every other cell gives 0.
		if (!mb.isBearOff()) return 0;
		if (mb.m_board.isWhite())
		{
			return mb.isBlackBearOff() ? 1 : 0;
		}

		return mb.isWhiteBearOff() ? 1 : 0;
	}

	public override Vector3 shashkaRect()
	{
		Vector3 p = new Vector3();
		float y = p.y;
        float height = this.find<RectTransform>().rect.height;
        float width = this.find<RectTransform>().rect.width;
        // For a 40 x 300 cell, height becomes 260 and each step is (260 - 40) / 14 ≈ 15.7. In row
        // 1, three pieces put the top at -130 + 2 × 15.7 ≈ -98.6; row 0 mirrors this from +130
        // downward.
        height -= width;
		float size = width;
		
        size = (height-width) / 14; //7+7
        
        float x = p.x;
        //  округлять здесь нельзя, смещает на несколько пикселей!
        int row = this.row();
        if (row != 0)
        {
            y = -height / 2f;
            if (m_shashkas.Count > 1 ) y += (m_shashkas.Count-1) * size;
        }
        else
        {
            y = height / 2f;
            if (m_shashkas.Count > 1 ) y -= (m_shashkas.Count-1) * size;
        }
        Vector3 result = new Vector3(x, y, 0);
        return result;
	}

	public int row()
	{
		// Ids up to half the playable length are row 1. If m_length were 28, a long game would
		// split at 13 and a short one at 12. Bear-off cells and the white bar are forced to row 0,
		// and the black bar to row 1.
		int length = m_model.m_board.m_length - 2;
		if (!((LGMNardi)m_model.m_board.m_model).isLong()) length-= 2;
		int i = m_model.m_id;
		int row = 0;
		if (i <= length/2) row = 1;
	
		if (((LGMNardiCell)m_model).isBearOff()) row = 0;
		if (((LGMNardiCell)m_model).isWhiteBar()) row = 0;
		if (((LGMNardiCell)m_model).isBlackBar()) row = 1;

		return row;
	}

	public override bool hitTest(Vector3 pos)
	{
		if (!m_active) {return false;}

		RectTransform rt = GetComponent<RectTransform>();
		if (rt == null) {return false;}

		// The touch is scaled by the root scale before going into local space, then offset by
		// touchRect's xMin and yMin and tested against plus or minus its width and height.
		Vector3 p		= transform.worldToLocalMatrix.MultiplyPoint(pos*LGVRoot.current.scale);
		
		Rect touch		= touchRect();
		float width		= touch.width;
		float height	= touch.height;
		
		p.x				+= touch.xMin;
		p.y				+= touch.yMin;

		if (p.x >= -width && p.x <= width &&	p.y >= -height && p.y <= height) 
		{
			return true;		
		}

		return false;
	}

	Rect touchRect()
	{
		RectTransform	rt	= GetComponent<RectTransform>();
		Rect general		= new Rect(0,0, rt.rect.width / 2, rt.rect.height /2);
		Rect area			= new Rect(0,0, rt.rect.width / 2, rt.rect.height /2);

		if (((LGMNardiCell)m_model).isBearOff()) return general;

		// Rect.xMin keeps xMax fixed. For an 80-wide cell (half width 40), cells 1 and 24 end with
		// xMin 10 and width 50, accepting local x from -60 to 40; cells 12 and 13 get xMin -10 and
		// width 70, accepting -60 to 80. Every non-bear-off cell takes 1.06 of the half height.
		general.height		= area.height * 1.06f;
		if (m_model.m_id == 1  || m_model.m_id == 24 )
		{
			general.width	= area.width * 1.5f;
			general.xMin		+= (general.width - area.width)/ 2;
		}else if ( m_model.m_id == 12 || m_model.m_id == 13 )
		{
			general.width	= area.width * 1.5f;
			general.xMin	-= (general.width - area.width)/ 2;
		}


	
    	return general;
	}
}
}
