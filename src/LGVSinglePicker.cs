/*
 * Single-wheel picker over a key-to-value dictionary. The keys are stored in the dictionary's
 * enumeration order, and a wheel index selects a key by that order. Cells are built once, either
 * in setItems or in onStart, whichever happens after both the items and the start exist. The wheel
 * then moves to the selected key, or to the first row if there is none. Listeners receive the
 * display value first and then the key.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;

public class LGVSinglePicker : LGVPickerBase
{
	public delegate void OnSelectItemDelegate(string value, string num);

	[SerializeField]
	protected Picker picker;

	[SerializeField]
	protected RectTransform place;

	[SerializeField]
	protected LGVObject CellHolderPrefab;

	[SerializeField]
	protected LGVObject CellPrefab;

	protected Dictionary<string, string> m_elems;

	protected List<string> m_elemsList;

	protected bool m_seted;

	public string m_selectedItem;

	public event OnSelectItemDelegate onSelectItem;

	public event OnSelectItemDelegate onSelectStopItem;

	public string selectedItem
	{
		get
		{
			return m_selectedItem;
		}
		set
		{
			// After start and once items exist, setting the value also moves the wheel; before
			// that, fill applies it.
			m_selectedItem = value;
			if (m_started && m_elemsList != null)
			{
				preSelectItem();
			}
		}
	}

	public void onPickerItemStop(int n)
	{
		// Out-of-range indexes are ignored, and listeners are passed the display value and then
		// the key.
		if (n >= 0 && n < m_elemsList.Count && m_elems.ContainsKey(m_elemsList[n]) && this.onSelectStopItem != null)
		{
			this.onSelectStopItem(m_elems[m_elemsList[n]], m_elemsList[n]);
		}
	}

	public void onPickerItemChanged(int n)
	{
		if (n >= 0 && n < m_elemsList.Count && m_elems.ContainsKey(m_elemsList[n]) && this.onSelectItem != null)
		{
			this.onSelectItem(m_elems[m_elemsList[n]], m_elemsList[n]);
		}
	}

	protected void preSelectItem()
	{
		// A null or unknown key selects the first row.
		if (selectedItem != null && m_elemsList.Contains(selectedItem))
		{
			picker.SetElementImmediate(m_elemsList.IndexOf(selectedItem));
		}
		else
		{
			picker.SetElementImmediate(0);
		}
	}

	protected void fill()
	{
		for (int i = 0; i < m_elemsList.Count; i++)
		{
			GameObject gameObject = CellHolderPrefab.instantiate();
			gameObject.transform.SetParent(place, false);
			LGVScrollCellHolder component = gameObject.GetComponent<LGVScrollCellHolder>();
			component.Prefab = CellPrefab;
			component.setItem(new KeyValuePair<string, string>(m_elemsList[i], m_elems[m_elemsList[i]]));
		}
		preSelectItem();
	}

	public void setItems(Dictionary<string, string> el)
	{
		// Items can be set only once; a second call logs an error and changes nothing.
		if (m_elemsList != null)
		{
			Debug.LogError("Items already exist");
			return;
		}
		m_elems = el;
		m_elemsList = new List<string>();
		foreach (KeyValuePair<string, string> item in el)
		{
			m_elemsList.Add(item.Key);
		}
		// Before start, building waits for onStart, which calls fill itself.
		if (m_started)
		{
			fill();
		}
	}

	public override void onStart()
	{
		base.onStart();
		if (m_elemsList != null)
		{
			fill();
		}
	}
}
