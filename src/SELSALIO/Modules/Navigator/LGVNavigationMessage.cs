/*
 * Carries one navigation event, made of a type and an optional context object, between navigation
 * clients.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Modules.Navigator
{
    public class LGVNavigationMessage
    {
    
        /// <summary>
        /// Members take implicit integers from 0 in declaration order, so inserting or reordering
        /// members renumbers the later ones. Besides button presses, notification toggles and
        /// caption commands, it has hide, show, disable and enable commands for eight buttons:
        /// back, bank, info, award, gift, message, option1 and profile.
        /// </summary>
        public enum NavigationMessageType
        {
            backButtonPress,
            hardBackButtonPress,
            bankButtonPress,
            infoButtonPress,
            giftButtonPress,
            messageButtonPress,
            awardButtonPress,
            profileButtonPress,
            option1ButtonPress,
            turnOnAwardNotification,
            turnOffAwardNotification,
            turnOnGiftNotification,
            turnOffGiftNotification,
            turnOnMessageNotification,
            turnOffMessageNotification,
            setCaption,
            hideCaption,
            showCaption,
            hideBackButton,
            hideBankButton,
            hideInfoButton,
            hideAwardButton,
            hideGiftButton,
            hideMessageButton,
            hideOption1Button,
            hideProfileButton,
            showBackButton,
            showBankButton,
            showInfoButton,
            showAwardButton,
            showGiftButton,
            showMessageButton,
            showOption1Button,
            showProfileButton,
            disableBackButton,
            disableBankButton,
            disableInfoButton,
            disableAwardButton,
            disableGiftButton,
            disableMessageButton,
            disableOption1Button,
            disableProfileButton,
            enableBackButton,
            enableBankButton,
            enableInfoButton,
            enableAwardButton,
            enableGiftButton,
            enableMessageButton,
            enableOption1Button,
            enableProfileButton,
            profileToolbarButtonPress,
            infoToolbarButtonPress,
            bankToolbarButtonPress
        }

        
        public NavigationMessageType type;
        /// <summary>
        /// Untyped payload whose meaning depends on type. Receivers must cast it, and it stays null
        /// with the one-argument constructor.
        /// </summary>
        public object context;
        
        /// <summary>
        /// Leaves type at its default, backButtonPress, and context null; only subclasses can call
        /// it.
        /// </summary>
        protected LGVNavigationMessage()
        {
        }
        
        public LGVNavigationMessage(NavigationMessageType messageType)
        {
            type = messageType;
        }
        
        public LGVNavigationMessage(NavigationMessageType messageType, object messageContext)
        {
            type = messageType;
            context = messageContext;
        }
    }
}
