/*
 * Drives the screen where a player sets up a new table before creating it. onCreate builds an
 * LGMBuraConvention model with default values and copies them into the labels, the privacy toggle,
 * the password field and the game icon. Each setting has a touch handler and a change callback.
 * The touch handler opens a string picker with the current choice highlighted. The callback
 * updates the label and, for places, bet, time, privacy and password, writes the value into
 * m_model. onCreateTouch passes that model to the adapter, so the handlers rely on onCreate having
 * assigned m_model.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Bura.Convention;
using SELSALIO.Modules.Modal;

public class LGVBuraConvention : LGVGameConvention {
	// ui being managed
	[SerializeField] protected Text BetLabel;
	[SerializeField] protected Text CreateButtonLabel;
	[SerializeField] protected Text GameNameLabel;
	[SerializeField] protected Text GameTypeLabel;
	[SerializeField] protected Text NeighboursLabel;
	[SerializeField] protected Text PlaceCountLabel;
	[SerializeField] protected Text PriorityLabel;
	[SerializeField] protected Text PrivateLabel;
	[SerializeField] protected Text TimeGameLabel;
	[SerializeField] protected Text TimeTurnLabel;
	[SerializeField] protected Image GameIcon;
	[SerializeField] protected LGVToggle ChangePasswordToggle;
	[SerializeField] protected InputField PasswordInputField;
	[SerializeField] protected Text PasswordPlaceHolderLabel;
	[SerializeField] protected Sprite Durak2PodkidnoySprite;
	[SerializeField] protected Sprite Durak2PerevodnoySprite;
	[SerializeField] protected Sprite Durak2DozavalaSprite;
	[SerializeField] protected Sprite Durak2TeamsSprite;
	[SerializeField] protected Sprite Durak2TeamsPSprite;
	// member state
	protected string m_betSelected = "25";
	protected string m_placesSelected = "25";
	protected string m_timeSelected = "Superblitz";
	protected string m_gameTypeSelected = "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx";
	protected string m_prioritySelected = "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx";
	protected string m_neighboursSelected = "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx";
	//==================================================================================
	// inherited
	protected override void onCreate()
	{
		// The adapter is attached before loadDefault runs, and the labels below read the values
		// that loadDefault fills in.
		m_model = new LGMBuraConvention();
		m_model.m_adapter = m_adapter;
		m_model.loadDefault();
		// The cast gives access to the Bura-specific fields, while m_model keeps the base type
		// used by the handlers.
		LGMBuraConvention buraModel = m_model as LGMBuraConvention;
		// title
		m_adapter.window.setNavBarCaption(localizable("games." + m_adapter.gameHandle(), string.Empty));
		// game name
		if (buraModel.m_gameType == 1){
			// Types 1, 2 and 3 each choose a name key; any other type leaves GameNameLabel
			// unchanged.
			GameNameLabel.text = localizable("durak.durak_game_podkidnoy", string.Empty);
		}else if (buraModel.m_gameType == 2){
			GameNameLabel.text = localizable("durak.durak_game_perevodnoy", string.Empty);
		}else if (buraModel.m_gameType == 3){
			GameNameLabel.text = localizable("durak.durak_game_dozavallo", string.Empty);
		}
		// buttons
		CreateButtonLabel.text = localizable("durak.durak_convention_create", string.Empty);
		// bet
		BetLabel.text = (buraModel.m_bet / 100).ToString();
		// time
		TimeTurnLabel.text = (buraModel.m_timeTurn/60).ToString()+":"+(buraModel.m_timeTurn%60).ToString("00");
		// Times are shown as minutes:seconds with unpadded minutes, so a 100-second turn reads
		// 1:40 here, while onTimeChange pads it to 01:40.
		TimeGameLabel.text = (buraModel.m_timeGame/60).ToString()+":"+(buraModel.m_timeGame%60).ToString("00");
		// private
		PriorityLabel.setAlpha(0.50f);
		NeighboursLabel.setAlpha(0.50f);
		
		PrivateLabel.text = localizable("durak.durak_convention_private", string.Empty);
		// The toggle and the password field's interactability mirror m_private, and the stored
		// password is filled in only for a private table.
		ChangePasswordToggle.boolValue = buraModel.m_private;
		PasswordPlaceHolderLabel.text = localizable("durak.durak_convention_password", string.Empty);
		PasswordInputField.interactable = buraModel.m_private;
		// password
		if (buraModel.m_private) {
			PasswordInputField.text = buraModel.m_password;
		}

		// icon
		if(m_adapter.gameHandle() == "durak2_podkidnoy" || m_adapter.gameHandle() == "durak2_offline") {
			// The online and offline handles of each variant share one sprite; a handle outside
			// these five pairs leaves GameIcon's sprite as it is.
			GameIcon.overrideSprite = Durak2PodkidnoySprite;
		} else if(m_adapter.gameHandle() == "durak2_perevodnoy" || m_adapter.gameHandle() == "durak2_perevodnoy_offline") {
			GameIcon.overrideSprite = Durak2PerevodnoySprite;
		} else if(m_adapter.gameHandle() == "durak2_dozavala" || m_adapter.gameHandle() == "durak2_dozavala_offline") {
			GameIcon.overrideSprite = Durak2DozavalaSprite;
		} else if(m_adapter.gameHandle() == "durak2_teams" || m_adapter.gameHandle() == "durak2_teams_offline") {
			GameIcon.overrideSprite = Durak2TeamsSprite;
		} else if(m_adapter.gameHandle() == "durak2_teams_p" || m_adapter.gameHandle() == "durak2_teams_p_offline") {
			GameIcon.overrideSprite = Durak2TeamsPSprite;
		}
	}
	//==================================================================================
	// place
	public void onPlacesChange(string value, string num)
	{
		// value is the displayed text and num is the picker key; the key is parsed into the
		// model's place count, which later limits the game type and neighbours pickers.
		PlaceCountLabel.text = value;
		m_placesSelected = num;
		m_model.m_placeCount = num.stringToInt();
	}
	public void onPlacesTouch()
	{
		// showing modal
		LGVSinglePicker modal = LGVModalManager.StringPickerShow("LGVPickerString", 
			new Dictionary<string, string>(){
				{"2","2"},{"3","3"},{"4","4"},{"5","5"},{"6","6"}
			}, 
			onPlacesChange);
		// The highlighted key is re-derived from the model, so the highlight follows the model
		// rather than the last picker choice.
		m_placesSelected = m_model.m_placeCount.ToString();
		modal.selectedItem = m_placesSelected;
	}
	// bet
	public void onBetChange(string value, string num)
	{
		BetLabel.text = value;
		m_betSelected = num;
		// Bets are stored as the shown amount times 100, so picking 500 gives m_bet 50000, and the
		// chip price is set to the same value.
		m_model.m_bet = num.stringToInt()*100;
		m_model.m_chipPrice = m_model.m_bet;
	}
	public void onBetTouch()
	{
		// showing modal
		LGVSinglePicker modal = LGVModalManager.StringPickerShow("LGVPickerString", 
			new Dictionary<string, string>(){
				{"25","25"},{"100","100"},{"200","200"},{"500","500"},
				{"1000","1000"},{"5000","5000"},{"25000","25000"},
				{"100000","100000"},{"250000","250000"},{"500000","500000"}
			}, 
			onBetChange);
		// Dividing by 100 turns the model bet back into a picker key; for example, 2500 becomes
		// "25".
		m_betSelected = (m_model.m_bet/100).ToString();
		modal.selectedItem = m_betSelected;
	}
	// time
	public void onTimeChange(string value, string num){
		m_timeSelected = num;
		// Each speed sets both a turn time and a game time; an unrecognised key keeps the previous
		// times but is still stored as the selection.
		if(num == "Normal")
		{
			m_model.m_timeTurn = 100;
			m_model.m_timeGame = 300;
		}
		else if(num == "Blitz")
		{
			m_model.m_timeTurn = 60;
			m_model.m_timeGame = 180;
		}
		else if(num == "Superblitz")
		{
			m_model.m_timeTurn = 20;
			m_model.m_timeGame = 60;	
		}
		// Both minutes and seconds are zero-padded here, so Blitz shows 01:00 for the turn and
		// 03:00 for the game.
		TimeTurnLabel.text = (m_model.m_timeTurn/60).ToString("00")+":"+(m_model.m_timeTurn%60).ToString("00");
		TimeGameLabel.text = (m_model.m_timeGame/60).ToString("00")+":"+(m_model.m_timeGame%60).ToString("00");
	}
	public void onTimeTurnTouch()
	{
		LGVSinglePicker modal = LGVModalManager.StringPickerShow("LGVPickerString",
			new Dictionary<string, string>(){
				{"Normal",localizable("game.game_speed_normal", "Normal")},{"Blitz",localizable("game.game_speed_blitz", "Blitz")},{"Superblitz",localizable("game.game_speed_superblitz", "Superblitz")}
			},
			onTimeChange);
		// Maps the model's turn time back to a speed key; a turn time other than 100, 60 or 20
		// keeps the previous key.
		m_timeSelected = m_model.m_timeTurn == 100 ? "Normal" : m_model.m_timeTurn == 60 ? "Blitz" : m_model.m_timeTurn == 20 ? "Superblitz" : m_timeSelected;
		modal.selectedItem = m_timeSelected;
	}
	public void onTimeGameTouch()
	{
		// Turn time and game time come from the same speed choice, so both labels open the same
		// picker.
		onTimeTurnTouch();
	}
	// gametype
	public void onGameTypeChange(string value, string num){
		GameTypeLabel.text = value;
		m_gameTypeSelected = num;
	}
	public void onGameTypeTouch() 
	{
		// showing modal
		Dictionary<string,string> dict = new Dictionary<string, string>() {
			{"1", localizable("durak.durak_game_36", string.Empty)}							
		};
		// The offered types depend on the place count: 2 places give types 1 and 2, 4 places give
		// all three, and 6 places give 1 and 3.
		if (m_model.m_placeCount < 5){
			dict.Add("2", localizable("durak.durak_game_24", string.Empty));			
		}
		if (m_model.m_placeCount > 3){
			dict.Add("3", localizable("durak.durak_game_52", string.Empty));			
		}
		LGVSinglePicker modal = LGVModalManager.StringPickerShow("LGVPickerString", 
			dict, 
			onGameTypeChange);
		modal.selectedItem = m_gameTypeSelected;
	}
	// priority
	public void onPriorityChange(string value, string num){
		PriorityLabel.text = value;
		m_prioritySelected = num;
	}
	public void onPriorityTouch() 
	{
		// showing modal
		LGVSinglePicker modal = LGVModalManager.StringPickerShow("LGVPickerString", 
			new Dictionary<string, string>(){
				{"1",localizable("durak.durak_game_prio_off", string.Empty)},{"2",localizable("durak.durak_game_prio_on", string.Empty)}
			}, 
			onPriorityChange);
		modal.selectedItem = m_prioritySelected;
	}
	// neighbours
	public void onNeighboursChange(string value, string num){
		NeighboursLabel.text = value;
		m_neighboursSelected = num;
	}
	public void onNeighboursTouch() 
	{
		// The neighbours option opens only for four or more places; with fewer, the touch does
		// nothing.
		if (m_model.m_placeCount < 4){
			return;
		}
		// showing modal
		LGVSinglePicker modal = LGVModalManager.StringPickerShow("LGVPickerString", 
			new Dictionary<string, string>(){
				{"1",localizable("durak.durak_game_add_off", string.Empty)},{"2",localizable("durak.durak_game_add_on", string.Empty)}
			}, 
			onNeighboursChange);
		modal.selectedItem = m_neighboursSelected;
	}
	// private
	public void onPrivateChange(bool val) 
	{
        // temp check
        if (m_model == null) {
            return;
        }
        // Reads the toggle itself rather than val; turning privacy off also empties the password
        // field.
        m_model.m_private = ChangePasswordToggle.boolValue;
		PasswordInputField.interactable = m_model.m_private;
		if (!m_model.m_private) {
			PasswordInputField.text = string.Empty;
		}
	}
	// password
	public void onPasswordChange(string val)
	{
		// Both this callback and onPasswordEnd copy the field's current text rather than val, so
		// the model password follows each edit.
		m_model.m_password = PasswordInputField.text;
	}
	public void onPasswordBegin()
	{
	}
	public void onPasswordEnd(string val)
	{
		m_model.m_password = PasswordInputField.text;
	}
	// create
	public void onCreateTouch()
	{
		// Hands the model, holding the values written by the callbacks above, to the adapter.
		m_adapter.gameApplyConvention(m_model);
	}
}
