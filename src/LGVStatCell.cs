/*
 * Fills one row of game statistics. setStat picks an icon by game id from the sprite storage and
 * writes win, draw, loss and rate as text, or shows dashes when given null. Every view reference
 * is checked first, so a row prefab may leave any of them unset.
 */
using UnityEngine;
using SELSALIO.Models;
using UnityEngine.UI;
using SELSALIO.Modules.Prefab;

public class LGVStatCell : LGVObject
{
	#region property
	protected LGMUserStat m_stat;

	[SerializeField] protected Image m_game;
	[SerializeField] protected Text m_win;
	[SerializeField] protected Text m_draw;
	[SerializeField] protected Text m_lose;
	[SerializeField] protected Text m_rate;
	#endregion

	public void setStat(LGMUserStat stat)
	{
		m_stat = stat;
		if(m_stat != null)
		{
			if(m_game != null)
			{
				// For example, game id 3 looks up the key stat_icon_3; an id with no entry leaves
				// the image fully transparent instead of showing a sprite.
				string iconName = "stat_icon_" + m_stat.m_gameId;
				if(LGVSpriteStorage.current.m_statIcons.ContainsKey(iconName))
				{
					m_game.overrideSprite = LGVSpriteStorage.current.m_statIcons[iconName].getSprite();
					m_game.color = Color.white;
				}
				else
				{
					m_game.overrideSprite = null;
					m_game.color = new Color(1.0f,1.0f,1.0f,0.0f);
				}
			}
			if(m_win)
				m_win.text = m_stat.m_win.ToString();
			if(m_draw)
				m_draw.text = m_stat.m_draw.ToString();
			if(m_lose)
				m_lose.text = m_stat.m_lose.ToString();
			if(m_rate)
				m_rate.text = m_stat.m_rate.ToString();
		}
		else
		{
			if(m_game)
				m_game.overrideSprite = null;
			if(m_win)
				m_win.text = "-";
			if(m_draw)
				m_draw.text = "-";
			if(m_lose)
				m_lose.text = "-";
			if(m_rate)
				m_rate.text = "-";
		}
	}
}
