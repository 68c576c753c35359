/*
 * Shows one table as a cell inside a table collection and forwards its touches, with the table, to
 * the owning LGVTableCollection. setTable builds a seat layout prefab matched to the seat count,
 * and state switches between the empty, destroyed and places panels. setTableParam fills the
 * seats, bet, time and custom label, and picks which action button appears. setTable has to come
 * before the Places state for content to show, because setTableParam does nothing without a table
 * and a matching layout.
 */
using UnityEngine.UI;
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Modules;
using SELSALIO.Models;

public class LGVTableTableCell : LGVObject
{
	/// <summary>
	/// Each value turns on one of m_empty, m_destroyed or m_places.
	/// </summary>
	public enum TableCellState
	{
		Empty,
		Destroyed,
		Places
	};

	protected LGMTable m_tab;
	protected LGVTableCollection m_coll;

	[SerializeField]
	protected LGVObject[] placesPrefab;
	[SerializeField]
	protected Text m_betLabel;
	[SerializeField]
	protected Text m_timeLabel;
	[SerializeField]
	protected Text m_customLabel;
	[SerializeField]
	protected GameObject m_empty;
	[SerializeField]
	protected GameObject m_destroyed;
	[SerializeField]
	protected GameObject m_places;
	[SerializeField]
	protected Image BackShine;
	[SerializeField]
	protected Image BackHighlightDestroyed;
	[SerializeField]
	protected Image BackHighlightPlaces;
	[SerializeField]
	protected GameObject m_ButtonPlay;
	[SerializeField]
	protected GameObject m_ButtonPlayPass;
	[SerializeField]
	protected GameObject m_ButtonWatch;
	[SerializeField]
	protected GameObject m_ButtonWatchPass;
	[SerializeField]
	protected GameObject m_ButtonLock;

	/// <summary>
	/// Applied by the state setter and again in onStart.
	/// </summary>
	protected TableCellState m_state;
	protected LGVQuickUserPlace[] m_cellPlaces;
	/// <summary>
	/// The current seat layout instance, destroyed when places builds a new one.
	/// </summary>
	private GameObject m_placesLayout;

	public void setTable(LGMTable tab)
	{
		// The layout is built before m_tab is set; a null table keeps the old layout but clears
		// m_tab, so later refreshes do nothing.
		if(tab != null)
			places(transform, tab.m_places.Count);
		m_tab = tab;
	}

	public void setCollection(LGVTableCollection col)
	{
		m_coll = col;
	}

	protected void setState(TableCellState sts)
	{
		if (sts == TableCellState.Empty)
		{
			if(m_empty) m_empty.SetActive(true);
			if(m_destroyed) m_destroyed.SetActive(false);
			if(m_places) m_places.SetActive(false);
		}
		else if (sts == TableCellState.Destroyed)
		{
			if(m_empty) m_empty.SetActive(false);
			if(m_destroyed) m_destroyed.SetActive(true);
			if(m_places) m_places.SetActive(false);
		}
		else if (sts == TableCellState.Places)
		{
			if(m_empty) m_empty.SetActive(false);
			if(m_destroyed) m_destroyed.SetActive(false);
			if(m_places) m_places.SetActive(true);
			setTableParam();
		}
	}

	/// <summary>
	/// A code from 1 to 5 shows exactly one of play, play-pass, watch, watch-pass or lock; any
	/// other value hides all of them.
	/// </summary>
	protected void setPlayButton(int i)
	{
		if(m_ButtonPlay)
			m_ButtonPlay.gameObject.SetActive (i == 1);
		if(m_ButtonPlayPass)
			m_ButtonPlayPass.gameObject.SetActive (i == 2);
		if(m_ButtonWatch)
			m_ButtonWatch.gameObject.SetActive (i == 3);
		if(m_ButtonWatchPass)
			m_ButtonWatchPass.gameObject.SetActive (i == 4);
		if(m_ButtonLock)
			m_ButtonLock.gameObject.SetActive (i == 5);
	}

	protected void setTableParam()
	{
		if(m_tab == null) return;
		int count = m_tab.m_places.Count;
		// Nothing is refreshed, labels included, when the layout's seat count differs from the
		// table's, for example 4 seats in the model against a two-seat layout.
		if(m_cellPlaces != null && m_cellPlaces.Length == count)
		{
			for(int i = 0; i < m_tab.m_places.Count; i++)
			{
				m_cellPlaces[i].setUser(m_tab.m_places[i].m_user, true);
			}

			if(m_betLabel)
				m_betLabel.text = LGCommon.moneyFormatted(m_tab.m_bet / 100);
			if(m_timeLabel)
				m_timeLabel.text = LGCommon.timeFormatted(m_tab.m_gameTime);
			if(m_customLabel)
				m_customLabel.text = m_tab.m_expandCustom;

			// All buttons are hidden first, so exactly the choice below remains.
			if(m_ButtonPlay)
				m_ButtonPlay.gameObject.SetActive(false);
			if(m_ButtonPlayPass)
				m_ButtonPlayPass.gameObject.SetActive(false);
			if(m_ButtonWatch)
				m_ButtonWatch.gameObject.SetActive(false);
			if(m_ButtonWatchPass)
				m_ButtonWatchPass.gameObject.SetActive(false);
			if(m_ButtonLock)
				m_ButtonLock.gameObject.SetActive(false);

			// Play shows only with a free seat and a bet within the balance. For example, a bet of
			// 5000 against a balance of 3000 hides play and shows watch if the table allows
			// observing, or lock otherwise. Private tables follow the same rule with the pass
			// variants.
			if(m_tab.m_private == false)
			{
				if(m_ButtonPlay)
					m_ButtonPlay.gameObject.SetActive(true);
				if(m_tab.m_placeFree == 0 || m_tab.m_bet > LGApplication.app().session().balance())
				{
					if(m_ButtonPlay)
						m_ButtonPlay.gameObject.SetActive(false);
					if(m_ButtonWatch)
						m_ButtonWatch.gameObject.SetActive(m_tab.m_observe);
					if(m_ButtonLock)
						m_ButtonLock.gameObject.SetActive(!m_tab.m_observe);
				}
			}
			else
			{
				if(m_ButtonPlayPass)
					m_ButtonPlayPass.gameObject.SetActive(true);
				if(m_tab.m_placeFree == 0 || m_tab.m_bet > LGApplication.app().session().balance())
				{
					if(m_ButtonPlayPass)
						m_ButtonPlayPass.gameObject.SetActive(false);
					if(m_ButtonWatchPass)
						m_ButtonWatchPass.gameObject.SetActive(m_tab.m_observe);
					if(m_ButtonLock)
						m_ButtonLock.gameObject.SetActive(!m_tab.m_observe);
				}
			}
		}
	}

	public TableCellState state
	{
		get
		{
			return m_state;
		}

		set
		{
			m_state = value;
			setState(m_state);
		}
	}

	public void turnOffHighlight()
	{
		if(BackHighlightDestroyed)
			BackHighlightDestroyed.CrossFadeAlpha(0, 0.2f, true);
		if(BackHighlightPlaces)
			BackHighlightPlaces.CrossFadeAlpha(0, 0.2f, true);
	}

	public void onCellTouch()
	{
		// Destroyed cells ignore touches. The highlight appears at once, and turnOffHighlight
		// fades it out over 0.2 seconds.
		if(m_state == TableCellState.Destroyed) return;
		logMsg("LGVQuickTableCell: onCellTouch");
		m_coll.onCellTouch(m_tab);
		if(BackHighlightDestroyed)
			BackHighlightDestroyed.CrossFadeAlpha(1, 0, true);
		if(BackHighlightPlaces)
			BackHighlightPlaces.CrossFadeAlpha(1, 0, true);
	}

	public void onPlayTouch()
	{
		logMsg("LGVQuickTableCell: onPlayTouch");
		// The watch intent is stored on the table model before the collection is told.
		m_tab.m_wantToWatch = false;
		m_coll.onCellPlayTouch(m_tab);
	}

	public void onPlayPassTouch()
	{
		logMsg("LGVQuickTableCell: onPlayPassTouch");
		m_tab.m_wantToWatch = false;
		m_coll.onCellPlayPassTouch(m_tab);
	}

	public void onWatchTouch()
	{
		logMsg("LGVTableTableCell: onWatchTouch");
		m_tab.m_wantToWatch = true;
		m_coll.onCellWatchTouch(m_tab);
	}

	public void onWatchPassTouch()
	{
		logMsg("LGVQuickTableCell: onWatchPassTouch");
		m_tab.m_wantToWatch = true;
		m_coll.onCellWatchPassTouch(m_tab);
	}

	public void onLockTouch()
	{
		logMsg("LGVQuickTableCell: onLockTouch");
		m_coll.onCellLockTouch(m_tab);
	}

	public void places(Transform parent, int num)
	{
		// Needs at least two prefabs; seat counts from 2 to Length+1 are accepted, so a Length of
		// 3 allows 2, 3 or 4. Other counts leave no layout and m_cellPlaces null.
		if(placesPrefab.Length < 2) return;
		if(m_placesLayout != null)
		{
			GameObject.Destroy(m_placesLayout);
			m_placesLayout = null;
			m_cellPlaces = null;
		}
		if(num > 1 && num < placesPrefab.Length + 2)
		{
			// Each call replaces the previous layout child, and m_cellPlaces then points only at
			// the place views of the new one.
			GameObject obj = placesPrefab[num - 2].instantiate();
			m_placesLayout = obj;
			obj.transform.SetParent(parent, false);
			(obj.transform as RectTransform).anchorMin = Vector2.zero;
			(obj.transform as RectTransform).anchorMax = Vector2.one;
			(obj.transform as RectTransform).sizeDelta = Vector2.zero;
			(obj.transform as RectTransform).anchoredPosition = Vector2.zero;
			m_cellPlaces = obj.GetComponentsInChildren<LGVQuickUserPlace>();
		}
	}

	public void update()
	{
		// Refreshes only when a places panel is assigned.
		if(m_places == null) return;
		setTableParam();
	}

	public override void onStart()
	{
		base.onStart();
		// Reapplies a state set before start so the panels match it.
		setState(m_state);
	}
}
