using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Models;

/// <summary>
/// Small view of one user: avatar and nick. The avatar can work as a button, calling back either
/// plainly or with the user shown.
/// </summary>
public class LGVUser : LGVObject
{
	[SerializeField] protected LGVAvatar m_avatar;
	[SerializeField] protected Text m_nickLabel;
	[SerializeField] protected GameObject m_background;

	/// <summary>
	/// The game the user is shown for, set by the table that seats him.
	/// </summary>
	public int m_gameId;

	protected LGMUser m_user;
	protected System.Action<LGMUser> m_onUserTouch;

	/// <summary>
	/// Whether the plate behind avatar and nick shows (a game seat hides it).
	/// </summary>
	public bool showBG
	{
		get { return m_background != null && m_background.activeSelf; }
		set { if (m_background != null) m_background.SetActive(value); }
	}

	/// <summary>
	/// Shows the user; null clears the view. With download set an avatar not yet loaded is fetched,
	/// otherwise only an avatar already loaded is shown.
	/// </summary>
	public void setUser(LGMUser user, bool download)
	{
		reset();
		m_user = user;
		if (m_user == null)
			return;
		// A user whose data has not come yet has no nick: it is asked for and shown when it comes.
		showNick();
		if (m_user.m_nick == null)
		{
			eventSign(m_user.eventShort, onUserShort);
			m_user.queryShort();
		}
		if (m_user.m_avatarImage != null)
		{
			m_avatar.setImage(m_user.m_avatarImage.image());
		}
		else if (download)
		{
			eventSign(m_user.eventAvatarDownloaded, onAvatarDownload);
			m_avatar.showIndicator();
			m_user.avatarDownload();
		}
	}

	private void showNick()
	{
		m_nickLabel.text = m_user.m_nick == null ? string.Empty : m_user.m_nick.Replace("#", string.Empty);
	}

	private void onUserShort(LGEvent e)
	{
		eventUnsign(m_user.eventShort, onUserShort);
		showNick();
	}

	private void onAvatarDownload(LGEvent e)
	{
		eventUnsign(m_user.eventAvatarDownloaded, onAvatarDownload);
		m_avatar.setImage(m_user.m_avatarImage == null ? null : m_user.m_avatarImage.image());
	}

	/// <summary>
	/// Empty view: no user, no nick, no avatar.
	/// </summary>
	public void reset()
	{
		if (m_user != null)
		{
			eventUnsign(m_user.eventAvatarDownloaded, onAvatarDownload);
			eventUnsign(m_user.eventShort, onUserShort);
		}
		m_user = null;
		m_nickLabel.text = string.Empty;
		m_avatar.setImage(null);
	}

	public void setAvatarButtonSprites(Sprite normal, Sprite hover, Sprite pressed, Sprite disabled)
	{
		m_avatar.setButtonSprites(normal, hover, pressed, disabled);
	}

	public void turnOnButton(bool on)
	{
		m_avatar.showButton(on);
	}

	public void setAvatarButtonDelegate(LGVAvatar.OnButtonTouchDelegate d)
	{
		m_avatar.onAvatarButtonTouch = d;
	}

	/// <summary>
	/// The callback gets the user shown at the time of the touch.
	/// </summary>
	public void setAvatarButtonDelegateUser(System.Action<LGMUser> d)
	{
		m_onUserTouch = d;
		m_avatar.onAvatarButtonTouch = onUserTouch;
	}

	private void onUserTouch()
	{
		if (m_onUserTouch != null)
			m_onUserTouch(m_user);
	}
}
