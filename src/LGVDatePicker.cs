/*
 * Date picker modal built from three scroll wheels for year, month and day, each filled with one
 * cell per value when the modal starts. The selection is kept as 1-based integers. Each wheel
 * callback turns its zero-based index into a value and clamps it. After a month or year change,
 * day rows past the end of the new month are hidden and the day is pulled back into range.
 * Listeners get a display string plus the month, day and year as separate strings, both while a
 * wheel moves and once it settles.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;

public class LGVDatePicker : LGVPickerBase
{
	/// <summary>
	/// Arguments are a display text, then the month, day and year as number strings.
	/// </summary>
	public delegate void OnSelectItemDelegate(string value, string num1, string num2, string num3);

	[SerializeField]
	protected Picker pickerMonth;

	[SerializeField]
	protected Picker pickerDay;

	[SerializeField]
	protected Picker pickerYear;

	[SerializeField]
	protected RectTransform placeMonth;

	[SerializeField]
	protected RectTransform placeDay;

	[SerializeField]
	protected RectTransform placeYear;

	[SerializeField]
	protected LGVObject CellHolderPrefab;

	[SerializeField]
	protected LGVObject CellPrefab;

	/// <summary>
	/// The year range matches the 201 cells made by fillYears, so a wheel index is the year minus
	/// 1900.
	/// </summary>
	public const int minYear = 1900;

	public const int maxYear = 2100;

	protected bool m_seted;

	protected int m_selectedMonthInt = 1;

	protected int m_selectedDayInt = 1;

	protected int m_selectedYearInt = 1900;

	public event OnSelectItemDelegate onSelectItem;

	public event OnSelectItemDelegate onSelectStopItem;

	public string selectedMonth
	{
		set
		{
			// Null or empty input counts as month 1. Before start the value is only stored, and
			// fill applies it later.
			string text = ((value == null || value.Length <= 0) ? "1" : value);
			m_selectedMonthInt = SELSALIO.Common.LGCommon.stringToInt(text);
			if (m_started)
			{
				preSelectItemMonth();
				RecalcDays(m_selectedMonthInt, m_selectedYearInt);
			}
		}
	}

	public string selectedDay
	{
		set
		{
			string text = ((value == null || value.Length <= 0) ? "1" : value);
			m_selectedDayInt = SELSALIO.Common.LGCommon.stringToInt(text);
			// The day is clamped against the current month and year: "31" with month 4 becomes 30,
			// and "0" becomes 1.
			int num = daysInMonth(m_selectedMonthInt, m_selectedYearInt);
			if (m_selectedDayInt < 1)
			{
				m_selectedDayInt = 1;
			}
			else if (m_selectedDayInt > num)
			{
				m_selectedDayInt = num;
			}
			if (m_started)
			{
				RecalcDays(num);
				preSelectItemDay();
			}
		}
	}

	public string selectedYear
	{
		set
		{
			// Null or empty input counts as 1900, and any result is clamped into 1900–2100.
			string text = ((value == null || value.Length <= 0) ? "1900" : value);
			m_selectedYearInt = SELSALIO.Common.LGCommon.stringToInt(text);
			m_selectedYearInt = Mathf.Clamp(m_selectedYearInt, 1900, 2100);
			if (m_started)
			{
				preSelectItemYear();
				RecalcDays(m_selectedMonthInt, m_selectedYearInt);
			}
		}
	}

	protected void sendOnSelectStopItem()
	{
		if (this.onSelectStopItem != null)
		{
			// For month 2, day 29 and year 2000 the first argument is MonthById("2") + " 29 2000".
			this.onSelectStopItem(SELSALIO.Common.LGCommon.MonthById(m_selectedMonthInt.ToString()) + " " + m_selectedDayInt.ToString() + " " + m_selectedYearInt.ToString(), m_selectedMonthInt.ToString(), m_selectedDayInt.ToString(), m_selectedYearInt.ToString());
		}
	}

	protected void sendOnSelectItem()
	{
		if (this.onSelectItem != null)
		{
			this.onSelectItem(SELSALIO.Common.LGCommon.MonthById(m_selectedMonthInt.ToString()) + " " + m_selectedDayInt.ToString() + " " + m_selectedYearInt.ToString(), m_selectedMonthInt.ToString(), m_selectedDayInt.ToString(), m_selectedYearInt.ToString());
		}
	}

	public void onPickerItemStopDay(int n)
	{
		// n is the zero-based wheel index, so index 0 is day 1, capped at the current month's
		// length.
		m_selectedDayInt = Mathf.Clamp(n + 1, 1, daysInMonth(m_selectedMonthInt, m_selectedYearInt));
		sendOnSelectStopItem();
	}

	public void onPickerItemChangedDay(int n)
	{
		m_selectedDayInt = Mathf.Clamp(n + 1, 1, daysInMonth(m_selectedMonthInt, m_selectedYearInt));
		sendOnSelectItem();
	}

	public void onPickerItemStopMonth(int n)
	{
		m_selectedMonthInt = Mathf.Clamp(n + 1, 1, 12);
		// Days are recalculated before listeners are told, so a day that no longer fits (31 after
		// moving to April) is already reduced to 30.
		RecalcDays(m_selectedMonthInt, m_selectedYearInt);
		sendOnSelectStopItem();
	}

	public void onPickerItemChangedMonth(int n)
	{
		m_selectedMonthInt = Mathf.Clamp(n + 1, 1, 12);
		RecalcDays(m_selectedMonthInt, m_selectedYearInt);
		sendOnSelectItem();
	}

	public void onPickerItemStopYear(int n)
	{
		// Year index 0 maps to 1900 and index 200 to 2100.
		m_selectedYearInt = Mathf.Clamp(n + 1900, 1900, 2100);
		RecalcDays(m_selectedMonthInt, m_selectedYearInt);
		sendOnSelectStopItem();
	}

	public void onPickerItemChangedYear(int n)
	{
		m_selectedYearInt = Mathf.Clamp(n + 1900, 1900, 2100);
		RecalcDays(m_selectedMonthInt, m_selectedYearInt);
		sendOnSelectItem();
	}

	protected void preSelectItemMonth()
	{
		m_selectedMonthInt = Mathf.Clamp(m_selectedMonthInt, 1, 12);
		int n = m_selectedMonthInt - 1;
		pickerMonth.SetElementImmediate(n);
	}

	protected void preSelectItemDay()
	{
		m_selectedDayInt = Mathf.Clamp(m_selectedDayInt, 1, daysInMonth(m_selectedMonthInt, m_selectedYearInt));
		int n = m_selectedDayInt - 1;
		pickerDay.SetElementImmediate(n);
	}

	/// <summary>
	/// Same as preSelectItemDay, but the wheel scrolls to the row over time instead of jumping.
	/// </summary>
	protected void preSelectItemDaySmooth()
	{
		m_selectedDayInt = Mathf.Clamp(m_selectedDayInt, 1, daysInMonth(m_selectedMonthInt, m_selectedYearInt));
		int n = m_selectedDayInt - 1;
		pickerDay.SetElement(n);
	}

	protected void preSelectItemYear()
	{
		m_selectedYearInt = Mathf.Clamp(m_selectedYearInt, 1900, 2100);
		int n = m_selectedYearInt - 1900;
		pickerYear.SetElementImmediate(n);
	}

	protected void fillMonth()
	{
		for (int i = 1; i <= 12; i++)
		{
			GameObject gameObject = CellHolderPrefab.instantiate();
			gameObject.transform.SetParent(placeMonth, false);
			LGVScrollCellHolder component = gameObject.GetComponent<LGVScrollCellHolder>();
			component.Prefab = CellPrefab;
			// Each month cell keeps the number as its key and shows the localized text for
			// "month.m1" to "month.m12".
			component.setItem(new KeyValuePair<string, string>(i.ToString(), localizable("month.m" + i.ToString())));
		}
	}

	protected void fillDays()
	{
		// All 31 day cells are always created, and RecalcDays later hides the ones the month
		// lacks.
		for (int i = 1; i <= 31; i++)
		{
			GameObject gameObject = CellHolderPrefab.instantiate();
			gameObject.transform.SetParent(placeDay, false);
			LGVScrollCellHolder component = gameObject.GetComponent<LGVScrollCellHolder>();
			component.Prefab = CellPrefab;
			component.setItem(new KeyValuePair<string, string>(i.ToString(), i.ToString()));
		}
	}

	protected void fillYears()
	{
		for (int i = 1900; i <= 2100; i++)
		{
			GameObject gameObject = CellHolderPrefab.instantiate();
			gameObject.transform.SetParent(placeYear, false);
			LGVScrollCellHolder component = gameObject.GetComponent<LGVScrollCellHolder>();
			component.Prefab = CellPrefab;
			component.setItem(new KeyValuePair<string, string>(i.ToString(), i.ToString()));
		}
	}

	protected int daysInMonth(int mon, int yea)
	{
		int result = 31;
		switch (mon)
		{
		case 2:
			// Gregorian leap years: 2024 and 2000 give 29 days, while 1900 and 2100 give 28.
			if (yea % 4 != 0 || (yea % 100 == 0 && yea % 400 != 0))
			{
				result = 28;
				break;
			}
			result = 29;
			break;
		case 4:
			result = 30;
			break;
		case 6:
			result = 30;
			break;
		case 9:
			result = 30;
			break;
		case 11:
			result = 30;
			break;
		}
		return result;
	}

	/// <summary>
	/// Relies on placeDay holding exactly 31 day cells in order. The first `days` cells are shown
	/// and the rest hidden. If the selected day is past the end, it is cut back and the wheel
	/// scrolls there, e.g. March 31 to April gives day 30.
	/// </summary>
	protected void RecalcDays(int days)
	{
		int num = days;
		for (int i = 1; i <= num; i++)
		{
			placeDay.GetChild(i - 1).gameObject.SetActive(true);
		}
		for (int j = num + 1; j <= 31; j++)
		{
			placeDay.GetChild(j - 1).gameObject.SetActive(false);
		}
		if (m_selectedDayInt > num)
		{
			m_selectedDayInt = num;
			preSelectItemDaySmooth();
		}
	}

	protected void RecalcDays(int mon, int yea)
	{
		RecalcDays(daysInMonth(mon, yea));
	}

	/// <summary>
	/// Cells are created before preselection, because the wheel clamps its target index to the
	/// number of children it has.
	/// </summary>
	protected void fill()
	{
		fillYears();
		fillMonth();
		fillDays();
		preSelectItemYear();
		preSelectItemMonth();
		preSelectItemDay();
		RecalcDays(m_selectedMonthInt, m_selectedYearInt);
	}

	public override void onStart()
	{
		base.onStart();
		fill();
	}
}
