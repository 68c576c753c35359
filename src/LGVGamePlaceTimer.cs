/*
 * Draws a countdown bar and a minutes:seconds label for an integer time, measured against an
 * initial value set by setTime. setCurrentTime, reset and onTimer redraw the view; start and stop
 * set the running flag that allows the label to show, and stop also stretches the bar to full
 * width.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;

public class LGVGamePlaceTimer : LGVObject
{
	[SerializeField] protected RectTransform m_back;
	[SerializeField] protected RectTransform m_color;
	[SerializeField] protected Text m_label;

	protected int m_initialTime = 0;
	protected int m_currentTime = 0;
	protected bool m_running = false;

	protected void updateView()
	{
		if (m_initialTime > 0)
		{
			// Bar width is proportional to the remaining time: a back width of 200 with initial
			// 120 and current 30 gives 50, and the label reads 00:30. When there is no initial
			// time the bar keeps its width.
			float w = m_back.sizeDelta.x * (m_currentTime / (float) m_initialTime);
			
			m_color.sizeDelta = new Vector2(w, m_back.sizeDelta.y);
		}
			
		m_label.text = (m_currentTime / 60).ToString("00") + ":" + (m_currentTime % 60).ToString("00");
		
		m_color.gameObject.SetActive(m_currentTime > 0);
		m_label.gameObject.SetActive(m_currentTime > 0);
			
		if (! m_running)
		{
			m_label.gameObject.SetActive(false);
		}
	}

	public void setTime(int time)
	{
		m_initialTime = time;
	}

	public void setCurrentTime(int time)
	{
		m_currentTime = time;
		updateView();
	}

	public void reset()
	{
		m_currentTime = m_initialTime;
		updateView();
	}
		
	public void start()
	{
		m_running = true;
	}
		
	public void stop()
	{
		m_running = false;
		m_color.sizeDelta = m_back.sizeDelta;
	}
		
	public void onTimer()
	{
		updateView();
	}
}
