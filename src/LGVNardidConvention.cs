/*
 * Drives the table-setup form: onCreate builds an LGMNardiConvention with defaults and fills the
 * labels, toggles and password field from it, then each picker or toggle handler writes its choice
 * back into that same model and refreshes the labels. Bet and mars changes recheck the stake
 * against the session balance to enable or disable CreateButton, and onCreateTouch hands the model
 * to the adapter.
 */
using UnityEngine;
using UnityEngine.SceneManagement; 
using UnityEngine.UI;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Nardi.Convention;
using SELSALIO.Game.Nardi.Place;
using SELSALIO.Game.Common.Place;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;


public class LGVNardidConvention : LGVNardiConvention 
{
	[SerializeField]
	protected Text  GameNameLabel;

	[SerializeField]
	protected Text  CreateButtonLabel;

	[SerializeField]
	protected Text  PlaceCountLabel;

	[SerializeField]
	protected Text  BetLabel;

	[SerializeField]
	protected Text  TimeTurnLabel;

	[SerializeField]
	protected Text  TimeGameLabel;

	[SerializeField]
	protected Text  VyborCvetaLabel;

	[SerializeField]
	protected Text  ChangeColorLabel;

	[SerializeField]
	protected Text  ChangeMarsLabel;

	[SerializeField]
	protected Text  PrivateLabel;

	[SerializeField]
	protected InputField PasswordInputField;

	[SerializeField]
	protected Text  PasswordPlaceHolderLabel;

	[SerializeField]
	protected Text  VyborCvetaCaptionLabel;

	[SerializeField]
	protected LGVToggle ChangeColorToggle;

	[SerializeField]
	protected LGVToggle ChangeMarsToggle;

	[SerializeField]
	protected LGVToggle ChangePasswordToggle;

	[SerializeField]
	protected Button    CreateButton;
	
	/// <summary>
	/// Picker key for the bet. It is reset from the model whenever the bet picker opens, and
	/// onChangeMarsChange replays it through onBetChange.
	/// </summary>
	protected string m_betSelected  = "25";
	/// <summary>
	/// Time preset key preselected in the picker; if the turn time matches no preset, the previous
	/// key stays.
	/// </summary>
	protected string m_timeSelected = "Superblitz";
	protected string m_colorSelected = "1";

	protected LGVNardidConvention() {}
	protected override void onCreate()
	{
		m_model 		    = new LGMNardiConvention();
		m_model.m_adapter   = m_adapter;
		m_model.loadDefault();		

		m_adapter.window.setNavBarCaption(localizable("nardi.nardid_convention_name", string.Empty));

		GameNameLabel.text     = localizable("game." + m_adapter.gameHandle(), string.Empty);
		CreateButtonLabel.text = localizable("nardi.nardi_convention_create",  string.Empty);
		
		PlaceCountLabel.text = m_model.m_placeCount.ToString();
		// The model stores the bet at 100 times the shown figure (onBetChange multiplies num by
		// 100), so a stored 2500 shows as 25.
		BetLabel.text        = (m_model.m_bet / 100).ToString();
		// Times print as value/60, a colon and a two-digit value%60: 100 gives 1:40, and 20 gives
		// 0:20.
		TimeTurnLabel.text   = (m_model.m_timeTurn / 60).ToString() + ":" + (m_model.m_timeTurn % 60).ToString("00");
		TimeGameLabel.text   = (m_model.m_timeGame / 60).ToString() + ":" + (m_model.m_timeGame % 60).ToString("00");
		// An m_color of 1 shows the white text; any other value shows black.
		VyborCvetaLabel.text = ((LGMNardiConvention)m_model).m_color == 1 ? localizable("nardi.nardi_convention_color_white", string.Empty) : localizable("nardi.nardi_convention_color_black", string.Empty);

		ChangeColorLabel.text = localizable("nardi.nardi_convention_color_change", string.Empty);
		ChangeMarsLabel.text  = localizable("nardi.nardid_convention_mars",   string.Empty);
		PrivateLabel.text     = localizable("nardi.nardi_convention_private", string.Empty);

		PasswordPlaceHolderLabel.text = localizable("nardi.nardi_convention_password", string.Empty);
		VyborCvetaCaptionLabel.text   = localizable("nardi.nardi_convention_color", string.Empty);

		ChangeColorToggle.boolValue     = ((LGMNardiConvention)m_model).m_colorChange;
		ChangeMarsToggle.boolValue      = ((LGMNardiConvention)m_model).m_mars;
		ChangePasswordToggle.boolValue = m_model.m_private;

		// The password field is editable only while the table is private, and a stored password is
		// copied in only then.
		PasswordInputField.interactable = m_model.m_private;

		if(m_model.m_private)
		{
			PasswordInputField.text         = m_model.m_password;
		}
	}

	/// <summary>
	/// Picker callback: the handlers treat num as the chosen dictionary key and value as its shown
	/// text.
	/// </summary>
	public void onBetChange(string value, string num)
	{
		m_betSelected = num;
		
		// With mars on, the label shows double the chosen figure (500 shows as 1000), while m_bet
		// stays 500*100 = 50000.
		BetLabel.text = (LGCommon.stringToInt(num)*(((LGMNardiConvention)m_model).m_mars  ? 2 : 1)).ToString();
		
		m_model.m_bet        = LGCommon.stringToInt(num)*100;
		m_model.m_chipPrice  = m_model.m_bet;
		
		// The required stake is the bet, doubled when mars is on; CreateButton is enabled only
		// when the session balance covers it, so 50000 with mars needs a balance of at least
		// 100000.
		if(m_model.m_bet + (((LGMNardiConvention)m_model).m_mars ? m_model.m_bet : 0) > LGApplication.app().session().balance())
		{
			CreateButton.interactable = false;
		}
		else {
			CreateButton.interactable = true;
		}
	}

	public void onBetTouch()
	{
		var dict = new Dictionary<string, string>();

		dict.Add("25",     "25");
		dict.Add("100",    "100");
		dict.Add("200",    "200");
		dict.Add("500",    "500");
		dict.Add("1000",   "1000");
		dict.Add("5000",   "5000");
		dict.Add("25000",  "25000");
		dict.Add("100000", "100000");
		dict.Add("250000", "250000");
		dict.Add("500000", "500000");
		
		var picker = LGVModalManager.StringPickerShow("LGVPickerString", dict, this.onBetChange);
		
		// Preselect the model's current bet rather than the last picked key.
		m_betSelected = (m_model.m_bet/100).ToString();
		
		picker.selectedItem = m_betSelected;
	}

	public void onTimeChange(string value, string num)
	{
		m_timeSelected = num;
		
		// Each preset sets both times; an unknown key leaves them unchanged but still refreshes
		// the labels.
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
		
		TimeTurnLabel.text = (m_model.m_timeTurn / 60).ToString() + ":" + (m_model.m_timeTurn % 60).ToString("00");
		TimeGameLabel.text = (m_model.m_timeGame / 60).ToString() + ":" + (m_model.m_timeGame % 60).ToString("00");
	}

	public void onTimeTurnTouch()
	{
		var dict = new Dictionary<string, string>();
		
		dict.Add("Normal",     localizable("game.game_speed_normal", "Normal"));
		dict.Add("Blitz",      localizable("game.game_speed_blitz", "Blitz"));
		dict.Add("Superblitz", localizable("game.game_speed_superblitz", "Superblitz"));
		
		var picker = LGVModalManager.StringPickerShow("LGVPickerString", dict, this.onTimeChange);
		
		// Maps the turn time back to its preset so the picker opens on the current choice.
		if(m_model.m_timeTurn == 100)
		{
			m_timeSelected = "Normal";
		}
		else if(m_model.m_timeTurn == 60)
		{
			m_timeSelected = "Blitz";
		}
		else if(m_model.m_timeTurn == 20)
		{
			m_timeSelected = "Superblitz";
		}
		
		picker.selectedItem = m_timeSelected;
	}

	public void onTimeGameTouch()
	{
		// Both times come from one preset, so the game-time field opens the same picker.
		this.onTimeTurnTouch();
	}

	public void onVyborCvetaChange(string value, string num)
	{
		VyborCvetaLabel.text = value;
		m_colorSelected      = num;

		((LGMNardiConvention)m_model).m_color  = LGCommon.stringToInt(num);
	}

	public void onVyborCvetaTouch()
	{
		var dict = new Dictionary<string, string>();
		
		dict.Add("1", localizable("nardi.nardi_convention_color_white", string.Empty));
		dict.Add("2", localizable("nardi.nardi_convention_color_black", string.Empty));
		
		var picker = LGVModalManager.StringPickerShow("LGVPickerString", dict, this.onVyborCvetaChange);
		
		m_colorSelected = ((LGMNardiConvention)m_model).m_color.ToString();
		
		
		picker.selectedItem = m_colorSelected;
	}

	public void onChangeColorChange(bool value)
	{
		// Returns early until onCreate has set m_model; the argument is ignored in favour of the
		// toggle's own boolValue.
		if(m_model == null)
		{ 
			return;
		}
		
		((LGMNardiConvention)m_model).m_colorChange = ChangeColorToggle.boolValue;
	}

	public void onChangeMarsChange(bool value)
	{
		if(m_model == null)
		{ 
			return;
		}
		
		((LGMNardiConvention)m_model).m_mars = ChangeMarsToggle.boolValue;
		
		// Only when isLong() holds does mars also set the chip count: 2 with mars, 1 without.
		if(((LGMNardiConvention)m_model).isLong())
		{
			((LGMNardiConvention)m_model).m_chipCount      = ((LGMNardiConvention)m_model).m_mars ? 2 : 1;
		}
		
		// Replays the last bet key so the label doubling and the balance check follow the new mars
		// setting.
		onBetChange (m_betSelected, m_betSelected);
	}

	public void onPrivateChange(bool value)
	{
		if(m_model == null)
		{ 
			return;
		}
		
		m_model.m_private = ChangePasswordToggle.boolValue;
		
		PasswordInputField.interactable = m_model.m_private;
		
		if(!m_model.m_private)
		{
			PasswordInputField.text         = string.Empty;
		}
	}

	public void onPasswordChange(string value)
	{
		m_model.m_password = value;
	}

	public void onPasswordBegin()
	{

	}

	public void onPasswordEnd(string value)
	{
		// The change and end callbacks both write the same field, so the model holds the latest
		// text.
		m_model.m_password = value;
	}

	public void onCreateTouch()
	{
		m_adapter.gameApplyConvention(m_model);				
	}	
}
