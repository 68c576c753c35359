/*
 * Runs the lobby navigation bar. Each button press becomes a navigation message, and incoming
 * messages show, hide, enable or disable the bar's buttons. The hide and show messages for gifts,
 * awards and contacts do not toggle those buttons directly. They set eligibility flags, and
 * showNotification then chooses which single notification button is visible. The static m_*Notify
 * flags record that a contact event arrived. The m_need*Notify fields gate both raising those
 * flags and showing them. OnEnable subscribes to contact events when the contact module is open
 * and then refreshes the buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Chat;


public class LGVNavBarLobby : LGVNavBarBase
{
    /// <summary>
    /// Any button field may be left unassigned in the Inspector, so every handler in this class
    /// checks the field before touching it.
    /// </summary>
    public Button profileButton;
    public Button optionButton;
    public Button bankButton;
    public Button GiftsButton;
    public Button awardsButton;
    public Button contactsButton;
    /// <summary>
    /// Plain contacts button. It is the fallback shown when no notification button is visible, and
    /// the contacts enable and disable messages reach it too.
    /// </summary>
    public Button contactsButtonSimple;
    public Button infoButton;
    /// <summary>
    /// These flags are static, so a contact event caught by one bar instance lights the matching
    /// button on every lobby or game bar. They are set by onContactEvent and read by
    /// showNotification.
    /// </summary>
    public static bool m_GiftNotify = false;
    public static bool m_AwardNotify = false;
    public static bool m_MailNotify = false;
    /// <summary>
    /// Per-instance switches flipped by the turnOn and turnOff messages. While one is false,
    /// onContactEvent does not raise the matching static flag and showNotification ignores it.
    /// </summary>
    public bool m_needGiftNotify = true;
    public bool m_needAwardNotify = true;
    public bool m_needMailNotify = true;
    /// <summary>
    /// Set by the hide and show messages for gifts, awards and contacts, and read by
    /// showNotification in place of direct visibility changes. ContactsButtonActive also gates the
    /// contactsButtonSimple fallback.
    /// </summary>
    protected bool GiftsButtonActive = true;
    protected bool AwardsButtonActive = true;
    protected bool ContactsButtonActive = true;

    public LGVNavBarLobby()
        : base()
    {
    }

    public virtual void onProfileButtonPress()
    {
        this.sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.profileButtonPress));
    }

    public virtual void onOptionButtonPress()
    {
        this.sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.option1ButtonPress));
    }

    public virtual void onBankButtonPress()
    {
        this.sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.bankButtonPress));
    }

    public virtual void onGiftsButtonPress()
    {
        this.sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.giftButtonPress));
    }

    public virtual void onAwardsButtonPress()
    {
        this.sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.awardButtonPress));
    }

    /// <summary>
    /// A contacts press is reported as messageButtonPress, the same family of names used by the
    /// MessageButton hide, show, enable and disable types below.
    /// </summary>
    public virtual void onContactsButtonPress()
    {
        this.sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.messageButtonPress));
    }

    public virtual void onInfoButtonPress()
    {
        this.sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.infoButtonPress));
    }

    public override void onNavigationMessage(LGVNavigationMessage message)
    {
        // The base class handles back-button and caption messages first. This switch then handles
        // the lobby buttons, and any type it does not list falls to default untouched.
        base.onNavigationMessage(message);

        switch (message.type)
        {
            // Option, profile, bank and info buttons are shown, hidden, enabled or disabled
            // directly.
            case LGVNavigationMessage.NavigationMessageType.hideOption1Button:
                {
                    if (optionButton)
                    {
                        optionButton.gameObject.SetActive(false);
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.showOption1Button:
                {
                    if (optionButton)
                    {
                        optionButton.gameObject.SetActive(true);
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.disableOption1Button:
                {
                    if (optionButton)
                    {
                        optionButton.interactable = false;
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.enableOption1Button:
                {
                    if (optionButton)
                    {
                        optionButton.interactable = true;
                    }
                    break;
                }

            case LGVNavigationMessage.NavigationMessageType.hideProfileButton:
                {
                    if (profileButton)
                    {
                        profileButton.gameObject.SetActive(false);
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.showProfileButton:
                {
                    if (profileButton)
                    {
                        profileButton.gameObject.SetActive(true);
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.disableProfileButton:
                {
                    if (profileButton)
                    {
                        profileButton.interactable = false;
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.enableProfileButton:
                {
                    if (profileButton)
                    {
                        profileButton.interactable = true;
                    }
                    break;
                }
            // For gift, message and award buttons, hide and show only change the eligibility flag
            // and rerun showNotification, so visibility always comes from that method. The flag
            // stays unchanged when the button field is not assigned.
            case LGVNavigationMessage.NavigationMessageType.hideGiftButton:
                {
                    if (GiftsButton)
                    {
                        GiftsButtonActive = false;
                        showNotification();
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.showGiftButton:
                {
                    if (GiftsButton)
                    {
                        GiftsButtonActive = true;
                        showNotification();
                    }
                    break;
                }
            // Enable and disable change only interactable, so a disabled notification button can
            // still be made visible by showNotification.
            case LGVNavigationMessage.NavigationMessageType.disableGiftButton:
                {
                    if (GiftsButton)
                    {
                        GiftsButton.interactable = false;
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.enableGiftButton:
                {
                    if (GiftsButton)
                    {
                        GiftsButton.interactable = true;
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.hideMessageButton:
                {
                    if (contactsButton)
                    {
                        ContactsButtonActive = false;
                        showNotification();
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.showMessageButton:
                {
                    if (contactsButton)
                    {
                        ContactsButtonActive = true;
                        showNotification();
                    }
                    break;
                }
            // Contacts enable and disable reach both contacts buttons, and each button is checked
            // separately.
            case LGVNavigationMessage.NavigationMessageType.disableMessageButton:
                {
                    if (contactsButton)
                    {
                        contactsButton.interactable = false;
                    }
                    if (contactsButtonSimple)
                    {
                        contactsButtonSimple.interactable = false;
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.enableMessageButton:
                {
                    if (contactsButton)
                    {
                        contactsButton.interactable = true;
                    }
                    if (contactsButtonSimple)
                    {
                        contactsButtonSimple.interactable = true;
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.hideAwardButton:
                {
                    if (awardsButton)
                    {
                        AwardsButtonActive = false;
                        showNotification();
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.showAwardButton:
                {
                    if (awardsButton)
                    {
                        AwardsButtonActive = true;
                        showNotification();
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.disableAwardButton:
                {
                    if (awardsButton)
                    {
                        awardsButton.interactable = false;
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.enableAwardButton:
                {
                    if (awardsButton)
                    {
                        awardsButton.interactable = true;
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.hideBankButton:
                {
                    if (bankButton)
                    {
                        bankButton.gameObject.SetActive(false);
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.showBankButton:
                {
                    if (bankButton)
                    {
                        bankButton.gameObject.SetActive(true);
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.disableBankButton:
                {
                    if (bankButton)
                    {
                        bankButton.interactable = false;
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.enableBankButton:
                {
                    if (bankButton)
                    {
                        bankButton.interactable = true;
                    }
                    break;
                }

            case LGVNavigationMessage.NavigationMessageType.hideInfoButton:
                {
                    if (infoButton)
                    {
                        infoButton.gameObject.SetActive(false);
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.showInfoButton:
                {
                    if (infoButton)
                    {
                        infoButton.gameObject.SetActive(true);
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.disableInfoButton:
                {
                    if (infoButton)
                    {
                        infoButton.interactable = false;
                    }
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.enableInfoButton:
                {
                    if (infoButton)
                    {
                        infoButton.interactable = true;
                    }
                    break;
                }
            // These six cases only flip the m_need* fields and re-show nothing. Visibility changes
            // at the next showNotification call, which comes from a contact event, a hide or show
            // message, or OnEnable.
            case LGVNavigationMessage.NavigationMessageType.turnOnAwardNotification:
                {
                    m_needAwardNotify = true;
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.turnOnGiftNotification:
                {
                    m_needGiftNotify = true;
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.turnOnMessageNotification:
                {
                    m_needMailNotify = true;
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.turnOffAwardNotification:
                {
                    m_needAwardNotify = false;
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.turnOffGiftNotification:
                {
                    m_needGiftNotify = false;
                    break;
                }
            case LGVNavigationMessage.NavigationMessageType.turnOffMessageNotification:
                {
                    m_needMailNotify = false;
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Hides all four contact-related buttons, then shows at most one of awards, gifts or contacts,
    /// in that priority. The else-if chain stops at the first condition that holds, even when that
    /// button is unassigned. Example: an award and a gift are both pending and allowed, and all
    /// buttons are eligible. Only awardsButton shows, f becomes true, and contactsButtonSimple
    /// stays hidden. With nothing pending, f stays false and contactsButtonSimple appears if
    /// contacts are eligible.
    /// </summary>
    public void showNotification()
    {
        if (awardsButton)
            awardsButton.gameObject.SetActive(false);
        if (GiftsButton)
            GiftsButton.gameObject.SetActive(false);
        if (contactsButton)
            contactsButton.gameObject.SetActive(false);
        if (contactsButtonSimple)
            contactsButtonSimple.gameObject.SetActive(false);
        // f records whether a notification button was actually shown. It stays false when the
        // winning branch finds its button unassigned, which lets the simple contacts button
        // appear.
        Boolean f = false;
        if (m_needAwardNotify && m_AwardNotify && AwardsButtonActive)
        {
            if (awardsButton)
            {
                f = true;
                awardsButton.gameObject.SetActive(true);
            }
        }
        else if (m_needGiftNotify && m_GiftNotify && GiftsButtonActive)
        {
            if (GiftsButton)
            {
                f = true;
                GiftsButton.gameObject.SetActive(true);
            }
        }
        else if (m_needMailNotify && m_MailNotify && ContactsButtonActive)
        {
            if (contactsButton)
            {
                f = true;
                contactsButton.gameObject.SetActive(true);
            }
        }
        if (f == false && ContactsButtonActive && contactsButtonSimple)
            contactsButtonSimple.gameObject.SetActive(true);
    }

    /// <summary>
    /// Raises at most one static flag per event, checking user message, then award, then gift, each
    /// only if its m_need flag allows it. A gift whose sender has m_ignore set raises nothing.
    /// showNotification runs afterwards for every event type, so the bar refreshes on each contact
    /// event.
    /// </summary>
    protected void onContactEvent(LGEvent e)
    {
        LGContactMessage ms = e.m_data as LGContactMessage;
        if (m_needMailNotify && ms.m_type == LGContactMessage.typeUserMessage())
        {
            m_MailNotify = true;
        }
        else if (m_needAwardNotify && ms.m_type == LGContactMessage.typeUserAward())
        {
            m_AwardNotify = true;
        }
        else if (m_needGiftNotify && ms.m_type == LGContactMessage.typeUserGift())
        {
            if (ms.m_sender.m_ignore == false)
            {
                m_GiftNotify = true;
            }
        }
        showNotification();
    }

    /// <summary>
    /// Subscribes only when the app exists, has a contact module and that module reports open.
    /// Otherwise the bar hears no new contact events until it is enabled again.
    /// </summary>
    void OnEnable()
    {
        if ((LGApplication.app() != null) && (LGApplication.app().contact() != null) && LGApplication.app().contact().isOpen())
        {
            eventSign(LGApplication.app().contact().eventName(), onContactEvent);
        }
        // Runs even when no subscription was made, so the buttons reflect flags raised while this
        // bar was disabled, possibly by another instance.
        showNotification();
    }

    /// <summary>
    /// Pairs with the eventSign in OnEnable, so handlers are released while the bar is inactive and
    /// are signed again on the next enable.
    /// </summary>
    void OnDisable()
    {
        eventUnsignAll();
    }
}
