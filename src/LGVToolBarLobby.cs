/*
 * Fills the lobby toolbar with the current user's nickname, balance, country flag and avatar, and
 * turns toolbar button presses into navigation messages. Awake builds the avatar and flag views
 * from prefabs and blanks the texts. OnEnable, once the session is open, copies the current user
 * data and subscribes to balance, profile and avatar events. OnDisable drops those subscriptions.
 * Unity runs Awake before the first OnEnable, so m_avatar, m_flag and m_userMe are set when
 * OnEnable uses them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Models;
using SELSALIO.Modules.Session;
using SELSALIO.Modules.Navigator;

public class LGVToolBarLobby : LGVToolBarBase
{
    [SerializeField]
    protected RectTransform AvatarPlace;
    [SerializeField]
    protected RectTransform FlagPlace;
    [SerializeField]
    protected Image Coin1;
    [SerializeField]
    protected Image Coin2;
    [SerializeField]
    protected Image Coin3;
    [SerializeField]
    protected Image Star1;
    [SerializeField]
    protected Image Star2;
    [SerializeField]
    protected Image Star3;
    [SerializeField]
    protected Image icon;
    [SerializeField]
    protected Text nickText;
    [SerializeField]
    protected Text cashText;
    [SerializeField]
    protected Button profileButton;
    [SerializeField]
    protected Button helpButton;
    [SerializeField]
    protected Button bankButton;
    [SerializeField]
    protected Button ratingButton;
    [SerializeField]
    protected Button richButton;
    [SerializeField]
    protected LGVObject AvatarPrefab;
    [SerializeField]
    protected LGVObject FlagPrefab;
    protected LGVAvatar m_avatar;
    protected LGVFlag m_flag;
    protected LGMUser m_userMe;
    public LGVToolBarLobby()
        : base()
    {
    }

    public virtual void onProfileButtonPress()
    {
        this.sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.profileToolbarButtonPress));
    }

    public virtual void onBankButtonPress()
    {
        this.sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.bankToolbarButtonPress));
    }

    public virtual void onInfoButtonPress()
    {
        this.sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.infoToolbarButtonPress));
    }

    public virtual void onRatingButtonPress()
    {
    }

    public virtual void onRichButtonPress()
    {
    }

    public string GetNickname()
    {
        if (nickText != null)
        {
            return (nickText.text);
        }
        return (String.Empty);
    }

    public void SetNickname(string s)
    {
        if (nickText != null)
        {
            nickText.text = s;
        }
    }

    public string GetCash()
    {
        return (cashText.text);
    }

    /// <summary>
    /// Treats the value as hundredths. For example, 12345 becomes "123" + "." + "45", giving
    /// "123.45", and 7 becomes "0.07" because {0:00} pads to two digits. Any negative value blanks
    /// the text, which Awake uses through SetCash(-1) before the balance is known.
    /// </summary>
    public void SetCash(Int64 s)
    {
        if (s < 0)
        {
            cashText.text = String.Empty;
            return;
        }
        cashText.text = (s / 100).ToString() + "." + String.Format("{0:00}", s % 100);
    }

    public void SetRating(int r)
    {
    }

    public void SetMoneyRating(int r)
    {
    }

    /// <summary>
    /// Sets the downloaded image, then unsubscribes from eventAvatarDownloaded so each download
    /// request updates the view once. The eventAvatarUploaded subscription made in OnEnable also
    /// routes here and is kept.
    /// </summary>
    private void onAvatarDownload(LGEvent e){
		m_avatar.setImage(m_userMe.m_avatarImage.image());
		eventUnsign(m_userMe.eventAvatarDownloaded, onAvatarDownload);
	}
    protected void onBalance(LGEvent e)
    {
        this.SetCash(LGApplication.app().session().balance());
    }

    /// <summary>
    /// Refreshes the nickname, balance and flag after a profile or profile-save event. It then
    /// starts a fresh avatar download, with the indicator showing until onAvatarDownload replaces
    /// it. The handler stays subscribed to the session events, because its eventUnsign call targets
    /// only eventMinimal.
    /// </summary>
    protected virtual void onUpdateInfo(LGEvent e)
    {
        logMsg("<color=red>onUpdate " + e.m_name + " " + e.m_data.ToString() + "</color>");
        eventUnsign(m_userMe.eventMinimal, onUpdateInfo);
        this.SetNickname(m_userMe.m_nick);
        this.SetCash(LGApplication.app().session().balance());
        m_flag.setFlag(m_userMe.m_countryGeo);
        eventSign(m_userMe.eventAvatarDownloaded, onAvatarDownload);
        m_avatar.showIndicator();
        m_userMe.avatarDownload();
    }

    void Awake()
    {

        GameObject avOb = AvatarPrefab.instantiate();
        avOb.transform.SetParent(AvatarPlace, false);
        m_avatar = avOb.GetComponent<LGVAvatar>();

        GameObject flagOb = this.FlagPrefab.instantiate();
        flagOb.transform.SetParent(FlagPlace, false);
        m_flag = flagOb.GetComponent<LGVFlag>();
        m_userMe = LGMUser.lgMe();
        this.SetNickname(String.Empty);
        this.SetCash(-1);
    }

    void OnEnable()
    {
        // With no open session, nothing is filled or subscribed, and the texts keep their earlier
        // content until the next enable.
        if (LGApplication.app().session().isOpen() == false)
            return;
        this.SetNickname(m_userMe.m_nick);
        this.SetCash(LGApplication.app().session().balance());
        m_flag.setFlag(m_userMe.m_countryGeo);
        // A cached avatar image is shown at once. Otherwise a download is requested, and the
        // indicator shows until onAvatarDownload fires.
        if (m_userMe.m_avatarImage != null)
        {
            m_avatar.setImage(LGMUser.lgMe().m_avatarImage.image());
        }
        else
        {
            eventSign(m_userMe.eventAvatarDownloaded, onAvatarDownload);
            m_avatar.showIndicator();
            m_userMe.avatarDownload();
        }
        eventSign(LGSession.eventBalance, onBalance);
        eventSign(LGSession.eventProfileSave, onUpdateInfo);
        eventSign(LGSession.eventProfile, onUpdateInfo);
        eventSign(m_userMe.eventAvatarUploaded, onAvatarDownload);
    }

    void OnDisable()
    {
        eventUnsignAll();
    }
}
