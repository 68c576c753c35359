/*
 * Drives the settings screen for creating a Durak table. onCreate builds an LGMDurakConvention
 * model with its defaults and fills every label from it. Each setting then has a Touch handler and
 * a Change callback: the Touch handler opens a string picker preselected from the model, and the
 * Change callback writes the picked key back to the model and its label. Picker keys are strings
 * parsed with stringToInt, while labels receive the displayed value. Place count, deck and the
 * neighbours option constrain one another, and onCreateTouch passes the finished model to the
 * adapter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Modules.Modal;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Durak;
using SELSALIO.Game.Durak.Convention;

public class LGVDurakConvention : LGVGameConvention
{
    /// <summary>
    /// Last picker key for each setting; most Touch handlers refresh their own field from the model
    /// just before preselecting it.
    /// </summary>
    protected string m_betSelected = "25";
    protected string m_placesSelected = "25";
    protected string m_timeSelected = "Superblitz";
    protected string m_gameTypeSelected = "!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!";
    protected string m_prioritySelected = "!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!";
    protected string m_neighboursSelected = "!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!";
    [SerializeField] protected Text BetLabel = null;
    [SerializeField] protected Text CreateButtonLabel = null;
    [SerializeField] protected Text GameNameLabel = null;
    [SerializeField] protected Text GameTypeLabel = null;
    [SerializeField] protected Text NeighboursLabel = null;
    [SerializeField] protected Text PlaceCountLabel = null;
    [SerializeField] protected Text PriorityLabel = null;
    [SerializeField] protected Text PrivateLabel = null;
    [SerializeField] protected Text TimeGameLabel = null;
    [SerializeField] protected Text TimeTurnLabel = null;
    [SerializeField] protected Image GameIcon = null;
    [SerializeField] protected LGVToggle ChangePasswordToggle = null;
    [SerializeField] protected InputField PasswordInputField = null;
    [SerializeField] protected Text PasswordPlaceHolderLabel = null;
    /// <summary>
    /// Icons chosen in onCreate by game handle; an online handle and its offline counterpart share
    /// one sprite.
    /// </summary>
    [SerializeField] protected Sprite Durak2PodkidnoySprite = null;
    [SerializeField] protected Sprite Durak2PerevodnoySprite = null;
    [SerializeField] protected Sprite Durak2DozavalaSprite = null;
    [SerializeField] protected Sprite Durak2TeamsSprite = null;
    [SerializeField] protected Sprite Durak2TeamsPSprite = null;

    protected LGVDurakConvention()
    {
    }

    protected override void onCreate()
    {
        // The model must exist and carry the adapter before loadDefault runs; every later handler
        // reads m_model and casts it to LGMDurakConvention.
        m_model = new LGMDurakConvention(); m_model.m_adapter = m_adapter; m_model.loadDefault();
        LGMDurakConvention model = m_model as LGMDurakConvention;

        m_adapter.window.setNavBarCaption(localizable("games." + m_adapter.gameHandle(), ""));

        // Game type 1, 2 or 3 selects the title; any other value leaves GameNameLabel unchanged.
        if(model.m_gameType == 1) GameNameLabel.text = localizable("durak.durak_game_podkidnoy", "");
        if(model.m_gameType == 2) GameNameLabel.text = localizable("durak.durak_game_perevodnoy", "");
        if(model.m_gameType == 3) GameNameLabel.text = localizable("durak.durak_game_dozavallo", "");
        CreateButtonLabel.text = localizable("durak.durak_convention_create", "");
        // Team games seat four players in two pairs, so the count is forced to 4 and shown as 2 x
        // 2; onPlacesTouch then refuses to change it.
        if(model.m_team)
        {
            m_model.m_placeCount = 4; PlaceCountLabel.text = "2 x 2";
        }
        else
        {
            PlaceCountLabel.text = m_model.m_placeCount.ToString();
        }
        // Bets are stored in hundredths, so a model bet of 2500 shows as 25. Times are seconds
        // shown as m:ss, so a turn time of 100 shows as 1:40.
        BetLabel.text = (m_model.m_bet / 100).ToString();
        TimeTurnLabel.text = (m_model.m_timeTurn / 60).ToString() + ":" + (m_model.m_timeTurn % 60).ToString("00");
        TimeGameLabel.text = (m_model.m_timeGame / 60).ToString() + ":" + (m_model.m_timeGame % 60).ToString("00");
        // Deck codes 1, 2 and 3 map to the 36, 24 and 52 card labels; any other code is shown as
        // 36.
        if(model.m_deck == 1) GameTypeLabel.text = localizable("durak.durak_game_36");
        else if(model.m_deck == 2) GameTypeLabel.text = localizable("durak.durak_game_24");
        else if(model.m_deck == 3) GameTypeLabel.text = localizable("durak.durak_game_52");
        else GameTypeLabel.text = localizable("durak.durak_game_36");

        PriorityLabel.text = localizable("durak.durak_game_prio_" + ((m_model as LGMDurakConvention).m_priority ? "on" : "off"), "");
        NeighboursLabel.text = localizable("durak.durak_game_add_" + ((m_model as LGMDurakConvention).m_addnearonly ? "on" : "off"), "");
        // Priority and neighbours labels are drawn at half opacity.
        PriorityLabel.setAlpha(0.5f);
        NeighboursLabel.setAlpha(0.5f);
        PrivateLabel.text = localizable("durak.durak_convention_private", "");
        ChangePasswordToggle.boolValue = m_model.m_private;
        PasswordPlaceHolderLabel.text = localizable("durak.durak_convention_password", "");
        // The password field is editable, and its text restored, only for private tables.
        PasswordInputField.interactable = m_model.m_private;
        if(m_model.m_private) PasswordInputField.text = m_model.m_password;

        // Game handles not listed here leave the icon's sprite unchanged.
        if(m_adapter.gameHandle() == "durak2_podkidnoy" || m_adapter.gameHandle() == "durak2_offline"){
            GameIcon.overrideSprite = Durak2PodkidnoySprite;
        }else if(m_adapter.gameHandle() == "durak2_perevodnoy" || m_adapter.gameHandle() == "durak2_perevodnoy_offline"){
            GameIcon.overrideSprite = Durak2PerevodnoySprite;
        }else if(m_adapter.gameHandle() == "durak2_dozavala" || m_adapter.gameHandle() == "durak2_dozavala_offline"){
            GameIcon.overrideSprite = Durak2DozavalaSprite;

        }else if(m_adapter.gameHandle() == "durak2_teams" || m_adapter.gameHandle() == "durak2_teams_offline"){
            GameIcon.overrideSprite = Durak2TeamsSprite;
        }else if(m_adapter.gameHandle() == "durak2_teams_p" || m_adapter.gameHandle() == "durak2_teams_p_offline"){
            GameIcon.overrideSprite = Durak2TeamsPSprite;
        }
    }

    /// <summary>
    /// Picker callback: value is the displayed text, num the item key. The 24-card deck (code 2)
    /// allows at most four places and the 52-card deck (code 3) needs at least four. A choice that
    /// breaks this falls back to code 1, so deck 2 with 5 places becomes deck 1. Neighbours-only
    /// play is cleared below four places. These rules match the filtering in onGameTypeTouch and
    /// onNeighboursTouch.
    /// </summary>
    public void onPlacesChange(string value, string num)
    {
        PlaceCountLabel.text = value;
        m_placesSelected = num;
        m_model.m_placeCount = num.stringToInt();
        if((((m_model as LGMDurakConvention).m_deck == 2) && (m_model.m_placeCount) > 4) ||
           (((m_model as LGMDurakConvention).m_deck == 3) && (m_model.m_placeCount) < 4)){
            (m_model as LGMDurakConvention).m_deck = 1;
            GameTypeLabel.text = localizable("durak.durak_game_36");
        }
        if((m_model as LGMDurakConvention).m_addnearonly && m_model.m_placeCount < 4){
            (m_model as LGMDurakConvention).m_addnearonly = false;
            NeighboursLabel.text = localizable("durak.durak_game_add_off");
        }
    }

    public void onPlacesTouch()
    {
        // In team mode the count is fixed at four, so no picker opens.
        if((m_model as LGMDurakConvention).m_team) return;
        Dictionary<string, string> items = new Dictionary<string, string>();
            items.Add("2", "2");
            items.Add("3", "3");
            items.Add("4", "4");
            items.Add("5", "5");
            items.Add("6", "6");
        LGVSinglePicker picker = LGVModalManager.StringPickerShow("LGVPickerString", items, onPlacesChange);
        // Keys 2 to 6 equal the count's string form, so the current count preselects its own item.
        m_placesSelected = m_model.m_placeCount.ToString();
        picker.selectedItem = m_placesSelected;
    }

    public void onBetChange(string value, string num)
    {
        BetLabel.text = value;
        m_betSelected = num;
        // The picked key is in whole units and the model stores hundredths, so key 500 gives m_bet
        // 50000. The chip price is kept equal to the bet.
        m_model.m_bet = num.stringToInt() * 100;
        m_model.m_chipPrice = m_model.m_bet;
    }

    public void onBetTouch()
    {
        Dictionary<string, string> items = new Dictionary<string, string>();
            items.Add("25", "25");
            items.Add("100", "100");
            items.Add("200", "200");
            items.Add("500", "500");
            items.Add("1000", "1000");
            items.Add("5000", "5000");
            items.Add("25000", "25000");
            items.Add("100000", "100000");
            items.Add("250000", "250000");
            items.Add("500000", "500000");
        LGVSinglePicker picker = LGVModalManager.StringPickerShow("LGVPickerString", items, onBetChange);
        // Reverse of onBetChange: a bet of 50000 maps back to key 500.
        m_betSelected = (m_model.m_bet / 100).ToString();
        picker.selectedItem = m_betSelected;
    }

    public void onTimeChange(string value, string num)
    {
        m_timeSelected = num;
        // Each preset sets turn and game time together: Normal 100 and 300 seconds, Blitz 60 and
        // 180, Superblitz 20 and 60. An unknown key changes no times, but the labels are still
        // rewritten.
        if(num == "Normal") {m_model.m_timeTurn =  100; m_model.m_timeGame = 300;}
        if(num == "Blitz") {m_model.m_timeTurn = 60; m_model.m_timeGame = 180;}
        if(num == "Superblitz") {m_model.m_timeTurn = 20; m_model.m_timeGame = 60;}
        // Minutes are padded to two digits here, so Blitz shows 01:00 and 03:00.
        TimeTurnLabel.text = (m_model.m_timeTurn / 60).ToString("00") + ":" + (m_model.m_timeTurn % 60).ToString("00");
        TimeGameLabel.text = (m_model.m_timeGame / 60).ToString("00") + ":" + (m_model.m_timeGame % 60).ToString("00");
    }

    public void onTimeTurnTouch()
    {
        Dictionary<string, string> items = new Dictionary<string, string>();
            items.Add("Normal", localizable("game.game_speed_normal", "Normal"));
            items.Add("Blitz", localizable("game.game_speed_blitz", "Blitz"));
            items.Add("Superblitz", localizable("game.game_speed_superblitz", "Superblitz"));
        LGVSinglePicker picker = LGVModalManager.StringPickerShow("LGVPickerString", items, onTimeChange);
        // Maps the current turn time back to its preset key; a time that matches no preset keeps
        // the previous key.
        m_timeSelected = m_model.m_timeTurn == 100 ? "Normal" : m_model.m_timeTurn == 60 ? "Blitz" : m_model.m_timeTurn == 20 ? "Superblitz" : m_timeSelected;
        picker.selectedItem = m_timeSelected;
    }

    public void onTimeGameTouch()
    {
        // Turn and game time come from one preset, so both labels open the same picker.
        onTimeTurnTouch();
    }

    public void onGameTypeChange(string value, string num)
    {
        GameTypeLabel.text = value;
        m_gameTypeSelected = num;
        (m_model as LGMDurakConvention).m_deck = num.stringToInt();
    }

    public void onGameTypeTouch()
    {
        Dictionary<string, string> items = new Dictionary<string, string>();
            items.Add("1", localizable("durak.durak_game_36", ""));
            // A deck is offered only where onPlacesChange would keep it: 24 cards below five
            // places, 52 cards above three.
            if((m_model as LGMDurakConvention).m_placeCount < 5) items.Add("2", localizable("durak.durak_game_24", ""));
            if((m_model as LGMDurakConvention).m_placeCount > 3) items.Add("3", localizable("durak.durak_game_52", ""));
        LGVSinglePicker picker = LGVModalManager.StringPickerShow("LGVPickerString", items, onGameTypeChange);
        m_gameTypeSelected = (m_model as LGMDurakConvention).m_deck.ToString();
        picker.selectedItem = m_gameTypeSelected;
    }

    public void onPriorityChange(string value, string num)
    {
        PriorityLabel.text = value;
        // Key 2 turns priority on; any other key turns it off.
        m_prioritySelected = num;
        (m_model as LGMDurakConvention).m_priority = (num.stringToInt() == 2);
    }

    public void onPriorityTouch()
    {
        Dictionary<string, string> items = new Dictionary<string, string>();
            items.Add("1", localizable("durak.durak_game_prio_off", ""));
            items.Add("2", localizable("durak.durak_game_prio_on", ""));
        LGVSinglePicker picker = LGVModalManager.StringPickerShow("LGVPickerString", items, onPriorityChange);
        // Converts the model flag back to a key: on is 2, off is 1.
        m_prioritySelected = (m_model as LGMDurakConvention).m_priority ? "2" : "1";;
        picker.selectedItem = m_prioritySelected;
    }

    public void onNeighboursChange(string value, string num)
    {
        NeighboursLabel.text = value;
        // Key 2 turns neighbours-only play on; any other key turns it off.
        m_neighboursSelected = num;
        (m_model as LGMDurakConvention).m_addnearonly = (num.stringToInt() == 2);
    }

    public void onNeighboursTouch()
    {
        // The neighbours option applies only with four or more places, in line with the reset in
        // onPlacesChange.
        if((m_model as LGMDurakConvention).m_placeCount < 4) return;
        Dictionary<string, string> items = new Dictionary<string, string>();
            items.Add("1", localizable("durak.durak_game_add_off", ""));
            items.Add("2", localizable("durak.durak_game_add_on", ""));
        LGVSinglePicker picker = LGVModalManager.StringPickerShow("LGVPickerString", items, onNeighboursChange);
        m_neighboursSelected = (m_model as LGMDurakConvention).m_addnearonly ? "2" : "1";
        picker.selectedItem = m_neighboursSelected;
    }

    public void onPrivateChange(bool val)
    {
        // Returns early if onCreate has not built the model yet. The state is read from the toggle
        // rather than from val, and turning privacy off also clears the password field.
        if(m_model == null) return;
        m_model.m_private = ChangePasswordToggle.boolValue;
        PasswordInputField.interactable = m_model.m_private;
        if(!m_model.m_private) PasswordInputField.text = "";
    }

    public void onPasswordChange(string val)
    {
        // Reads the field rather than val, so the model holds the field's current text.
        m_model.m_password = PasswordInputField.text;
    }

    public void onPasswordBegin()
    {
    }

    public void onPasswordEnd(string val)
    {
        // Same as onPasswordChange, applied when editing ends.
        m_model.m_password = PasswordInputField.text;
    }

    public void onCreateTouch()
    {
        // Hands the model, as edited on this screen, to the adapter.
        m_adapter.gameApplyConvention(m_model);
    }
}
