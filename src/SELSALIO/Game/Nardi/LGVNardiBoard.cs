/*
 * Lays out the board: one cell view per model cell, each stretched into its "Cell {id}" rect, plus
 * three marking overlays, of which showRazmetka shows one by board colour. onUpdate turns the
 * board to 180 degrees for black and back for white, and tracks the turn in m_rotate. The rotate
 * callbacks move the markings off the board during a turn and re-seat the bear-off cells
 * afterwards. A one-shot scheduled event refreshes every cell again after creation, and the
 * accessors at the end depend on m_cells keeping the model's cell order.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Board;
using System;
using UnityEngine;

namespace SELSALIO.Game.Nardi
{
public class LGVNardiBoard : LGVBoard
{
	[SerializeField] protected GameObject razmetka_1_12;
	[SerializeField] protected GameObject razmetka_13_24;
	[SerializeField] protected GameObject razmetka_24_13;
	[SerializeField] protected GameObject nardiCellPrefab;
	
	protected override void onCreate()
	{
		logMsg("<color=green><b>onCreate "+GetType().ToString()+"</b></color>");

		// Rotation hooks are attached before any cell view exists.
		onRotateBegin = doOnRotateBegin;
		onRotateEnd = doOnRotateEnd;
    	

    	showRazmetka();

		foreach (LGMNardiCell cell  in m_model.m_cells)
		{
			LGVNardiCell lvg = null;		
	
			
			
		   if ( cell.isWhiteBearOff() )
		   {
			lvg =  LGVBoardCell.cell(nardiCellPrefab, this,m_game) as LGVNardiCell;
		   }
			else if ( cell.isBlackBearOff() )
			{
				lvg = LGVBoardCell.cell(nardiCellPrefab, this,m_game) as LGVNardiCell;
			}
		   else
		   {
			   lvg = LGVBoardCell.cell(nardiCellPrefab, this,m_game) as LGVNardiCell;
		   }
		   
			// A prefab that does not yield an LGVNardiCell ends creation here, before the event
			// hookup below.
			if (lvg == null ) return;
			
            m_cells.Add(lvg);
            
			RectTransform t				    = find<RectTransform>(String.Format("Cell {0}", cell.m_id));
			
			// The cell is parented without keeping its world position; anchors 0..1 with zero size
			// delta and position then make it fill its slot exactly.
			lvg.transform.SetParent(t, false);
			(lvg.transform as RectTransform).anchorMin = Vector2.zero;
			(lvg.transform as RectTransform).anchorMax = Vector2.one;
			(lvg.transform as RectTransform).sizeDelta = Vector2.zero;
			(lvg.transform as RectTransform).anchoredPosition = Vector2.zero;
			lvg.m_model						= cell;

			lvg.update();

		}

		// Existing subscriptions are dropped first, so a repeated onCreate leaves only one
		// late-update handler.
		eventUnsignAll();

		eventSign("nardiBoardLateUpdate", doLateUpdate);
		eventSchedule("nardiBoardLateUpdate", 1L, 1L, 1L, this);
	}	

    protected override void onDestroy()
	{
		logMsg("<color=green><b>onDestroy "+GetType().ToString()+"</b></color>");

		eventUnsignAll();
	}

	void doLateUpdate(LGEvent e)
	{
		// Unsigning and unscheduling first makes this refresh run once per onCreate; each cell is
		// reached through its model cell's m_view.
		eventUnsign("nardiBoardLateUpdate", doLateUpdate);
		eventUnschedule("nardiBoardLateUpdate");

		foreach (LGMNardiCell cell in m_model.m_cells)
		{
			LGVNardiCell cl = cell.m_view as LGVNardiCell;
			cl.update();
		}
	}

	public override void showRazmetka()
	{
		logMsg("<color=green><b>showRazmetka "+GetType().ToString()+"</b></color>  m_model.m_color = "+m_model.m_color+" m_rotate = "+m_rotate);

		// Only one marking is shown: 13_24 for a white board, 1_12 otherwise. 24_13 is hidden in
		// both cases.
		if (m_model.isWhite())
		{	
			razmetka_1_12.SetActive(false);
			razmetka_13_24.SetActive(true);
			razmetka_24_13.SetActive(false);
		}
		else
		{
			razmetka_1_12.SetActive(true);
			razmetka_13_24.SetActive(false);
			razmetka_24_13.SetActive(false);		
			
		}
	}


	void doOnRotateBegin(LGVObject v)
	{
		if (m_game == null) return;
	  if ( blackBearOffCell() == null ) return;

		// During a turn the markings sit under the game's transform instead of the board;
		// doOnRotateEnd puts them back under "Desk".
		razmetka_1_12.transform.SetParent(m_game.transform);
		razmetka_13_24.transform.SetParent(m_game.transform);
		razmetka_24_13.transform.SetParent(m_game.transform);

	}

	void doOnRotateEnd(LGVObject v)
	{

	  if ( blackBearOffCell() == null ) return;

		Transform t = find<Transform>("Desk");
		razmetka_1_12.transform.SetParent(t);
		razmetka_13_24.transform.SetParent(t);
		razmetka_24_13.transform.SetParent(t);

		// A black board seats the bear-off cells in the "RevCell" slots, any other in the plain
		// "Cell" slots.
		if (m_model.isBlack()) 
		{
		 blackBearOffCell().transform.SetParent(find<RectTransform>("RevCell 25"), false);
		 whiteBearOffCell().transform.SetParent(find<RectTransform>("RevCell 0"), false);
		}
		else 
		{
		 blackBearOffCell().transform.SetParent(find<RectTransform>("Cell 25"), false);
		 whiteBearOffCell().transform.SetParent(find<RectTransform>("Cell 0"), false);
		}
		 

	}

	public override void onUpdate()
	{
		logMsg("<color=green><b>onUpdate "+GetType().ToString()+"</b></color>  m_rotate = "+m_rotate);

		// Nothing to do when the turn already matches the colour: turned for black, straight for
		// white.
		if ((m_rotate && m_model.isBlack()) || (!m_rotate && m_model.isWhite()))
			return;


		if (m_rotate)
		{
			// A non-zero m_partiya selects the three-argument rotateTo; otherwise the one-argument
			// form is used.
			if(((LGMNardi)m_model.m_model).m_partiya != 0)
				rotateTo(0.0f, 1.0f, 3.0f);
			else 	
				rotateTo(0.0f);

			showRazmetka();
			m_rotate = false;
		}

		if (m_model.isBlack() && !m_rotate)
		{
			if(((LGMNardi)m_model.m_model).m_partiya != 0)
				rotateTo(180.0f, 1.0f, 3.0f);
			else 	
				rotateTo(180.0f);

			for (int i = 0; i < m_cells.Count; i++)
			{
				LGVNardiCell cell = (m_cells[i] as LGVNardiCell);
				if ( ((!LGVRoot.current.isPhone() || LGVRoot.current.isLong()) && ((LGMNardiCell)cell.m_model).isBearOff() ) || ( (!LGVRoot.current.isPhone() || LGVRoot.current.isLong()) && ((LGMNardiCell)cell.m_model).isBearOff() ) ) continue;
			}

			showRazmetka();
			m_rotate = true;
		}

	}
	/// <summary>
	/// These read fixed indices 0, 25, 26 and 27 of m_cells, which match model cell positions
	/// because onCreate adds views in model order.
	/// </summary>
	public LGVNardiCell whiteBearOffCell() { return m_cells[0] as LGVNardiCell; }
	public LGVNardiCell blackBearOffCell() { return m_cells[25] as LGVNardiCell; }
	public LGVNardiCell whiteBarCell() { return m_cells[26] as LGVNardiCell; }
	public LGVNardiCell blackBarCell() { return m_cells[27] as LGVNardiCell; }

}
}
