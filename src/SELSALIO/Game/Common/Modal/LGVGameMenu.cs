/*
 * In-game menu modal. onCreate fills the button labels with localized text, and each
 * setInteractable method toggles one button. Every touch handler first hides the menu through
 * LGVGameModal.hide. It then either navigates the window of m_owner's adapter helper or calls an
 * action on m_owner, so m_owner must be set before the menu is created or touched.
 */
using UnityEngine;

using SELSALIO.Modules;

using SELSALIO.Common;
using SELSALIO.Modules.Prefab;
using SELSALIO.Common.Events;
using NetSizeT = System.UInt32;

using UnityEngine.UI;


namespace SELSALIO.Game.Common.Modal {
	public class LGVGameMenu : LGVGameModal {

		[SerializeField]
		protected Text TableInfoButtonLabel;
		[SerializeField]
		protected Text ProfileButtonLabel;
		[SerializeField]
		protected Text OptionsButtonLabel;
		[SerializeField]
		protected Text HelpButtonLabel;
		[SerializeField]
		protected Text SurrenderButtonLabel;
		[SerializeField]
		protected Text DrawButtonLabel;
		[SerializeField]
		protected Text WatchButtonLabel;
		[SerializeField]
		protected Text ExitButtonLabel;
		
		[SerializeField]
		protected Button TableInfoButton;
		[SerializeField]
		protected Button ProfileButton;
		[SerializeField]
		protected Button OptionsButton;
		[SerializeField]
		protected Button HelpButton;
		[SerializeField]
		protected Button SurrenderButton;
		[SerializeField]
		protected Button DrawButton;
		[SerializeField]
		protected Button WatchButton;
		[SerializeField]
		protected Button ExitButton;

		protected override void onCreate () {
			// The table from the adapter helper follows the localized word after a space, e.g.
			// "Table" and "7" give "Table 7".
			TableInfoButtonLabel.text		= localizable( "game.game_table", string.Empty ) + " " + m_owner.m_adapterHelper.gameTable();
			ProfileButtonLabel.text			= localizable( "game.game_profile", string.Empty );
			// The options label is left empty rather than localized.
			OptionsButtonLabel.text			= string.Empty;
			HelpButtonLabel.text			= localizable( "game.game_help", string.Empty );
			SurrenderButtonLabel.text		= localizable( "game.game_surrender", string.Empty );
			DrawButtonLabel.text			= localizable( "game.game_draw", string.Empty );
			WatchButtonLabel.text			= localizable( "game.game_watch", string.Empty );
			ExitButtonLabel.text			= localizable( "game.game_exit", string.Empty );
		}
		
		/// <summary>
		/// Each setter only changes interactable; a non-interactable button stays visible but
		/// ignores touches.
		/// </summary>
		public void setInteractableTableInfoButton( bool act )
		{
			TableInfoButton.interactable	= act;
		}
		
		public void setInteractableProfileButton( bool act )
		{
			ProfileButton.interactable	= act;
		}
		
		public void setInteractableOptionsButton( bool act )
		{
			OptionsButton.interactable	= act;
		}
		
		public void setInteractableHelpButton( bool act )
		{
			HelpButton.interactable	= act;
		}
		
		public void setInteractableSurrenderButton( bool act )
		{
			SurrenderButton.interactable	= act;
		}
		
		public void setInteractableDrawButton( bool act )
		{
			DrawButton.interactable	= act;
		}
		
		public void setInteractableWatchButton( bool act )
		{
			WatchButton.interactable	= act;
		}
		
		public void setInteractableExitButton( bool act )
		{
			ExitButton.interactable	= act;
		}

		public void onCloseTouch() {
			hide();
		}

		/// <summary>
		/// Hiding first stops this modal's events and removes it from the modal manager before the
		/// window moves on.
		/// </summary>
		public void onButtonTableInfoTouch() {
			hide ( );
			m_owner.m_adapterHelper.window.goToTableInfo( );
		}

		public void onButtonProfileTouch() {
			hide ( );
			m_owner.m_adapterHelper.window.goToProfile( );
		}
		
		public void onButtonSurrenderTouch() {
			hide ( );
			// m_owner opens the surrender vote only after the menu has closed.
			m_owner.modalVotingSurrender();
		}

		public void onButtonDrawTouch() {
			hide ( );
			m_owner.modalVotingDraw();
		}

		public void onButtonWatchTouch() {
			hide ( );
			m_owner.gameWatcherEnter();
		}

		public void onButtonOptionsTouch() {
			hide ( );
			Debug.LogWarning("Not Realized");
		}

		public void onButtonHelpTouch() {
			hide ( );
			m_owner.m_adapterHelper.window.goToInfo( );
		}

		public void onButtonExitTouch() {
			hide ( );
			m_owner.exit();
		}
	}
}
