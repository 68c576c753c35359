/*
 * Shows the end-of-game results table and the buttons that follow it. start stores the results and
 * records whether the balance check fails. It then lays out the buttons through update, sorts the
 * result indexes by cash from highest to lowest, and fills one row per seat in that order. update
 * decides which of the two button slots, top and bottom, are visible and how they are labelled.
 * The choice depends on the result kind, the balance flag, the join type, whether the table is
 * full and whether an offer is active. onBalance reruns update when the balance passes again, and
 * the button handlers and onTimer hide the modal and pass the chosen action to the owner.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;


using SELSALIO.Game.Common.Data;
using SELSALIO.Modules;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Modal;
using SELSALIO.Modules.Session;

namespace SELSALIO.Game.Common.Modal
{
	/// <summary>
	/// Buttons come in pairs, a top and a bottom copy of each kind, so activeButtons can place any
	/// kind in either slot.
	/// </summary>
	public class LGVGameResult : LGVGameModal
	{
		//member variables
		protected enum ButtonsType
		{
			none, exitButton, playAgainButton, spectateButton
		};
		/// <summary>
		/// update reads m_isIntermediate from this, so start assigns it before calling update.
		/// </summary>
		protected LGMGameResult m_results;
		/// <summary>
		/// Set when the balance check fails at start; only onBalance clears it, and then it lays
		/// the buttons out again.
		/// </summary>
		protected bool m_notEnoughMoney = false;
		/// <summary>
		/// Last value passed to update; a change in it makes update call show(10).
		/// </summary>
		protected bool m_offer = false;
		/// <summary>
		/// Set once a player at a full table has been shown an offer; if a seat later empties, the
		/// next layout shows only close instead of watch and close.
		/// </summary>
		protected bool m_wasOffer = false;
		/// <summary>
		/// Set when the owner's player count differs from the seat count at any update; nothing
		/// here clears it, and it turns the replay label from again to play.
		/// </summary>
		protected bool m_joiner = false;

		//members382
		[SerializeField]
		protected Text GameResultsLabel = null;
		[SerializeField]
		protected Text PlayerLabel = null;
		[SerializeField]
		protected Text WinLabel = null;
		[SerializeField]
		protected Text RatingLabel = null;

		[SerializeField]
		protected Button exitButton1 = null;
		[SerializeField]
		protected Button spectateButton1 = null;
		[SerializeField]
		protected Button playAgainButton1 = null;

		[SerializeField]
		protected Button exitButton2 = null;
		[SerializeField]
		protected Button spectateButton2 = null;
		[SerializeField]
		protected Button playAgainButton2 = null;

		[SerializeField]
		protected Text exitButton1Label = null;
		[SerializeField]
		protected Text spectateButton1Label = null;
		[SerializeField]
		protected Text playAgainButton1Label = null;

		[SerializeField]
		protected Text exitButton2Label = null;
		[SerializeField]
		protected Text spectateButton2Label = null;
		[SerializeField]
		protected Text playAgainButton2Label = null;

		/// <summary>
		/// One row per seat; onCreate shows only the first placeCount rows, and start writes every
		/// row up to index five.
		/// </summary>
		[SerializeField]
		protected LGVGameResultElement[] Player = null;

		/// <summary>
		/// Seat indexes in the shown row order, one per result.
		/// </summary>
		protected int[]	m_order = new int[6];

		//members

		protected override void onCreate()
		{
			//actions
			eventSign (LGSession.eventBalance, new Action<LGEvent> (onBalance));

			GameResultsLabel.text = localizable("game.game_results_title", string.Empty);
			PlayerLabel.text = localizable ("game.game_results_player", string.Empty);
			WinLabel.text = localizable ("game.game_results_win", string.Empty);
			RatingLabel.text = localizable ("game.game_results_rating", string.Empty);

			int places = m_owner.m_model.placeCount ();
			for( int j = 0; j < Player.Length; ++j )
			{
				Player[j].gameObject.SetActive( j < places );
			}
		}

		public void start(LGMGameResult results, Dictionary<int, string> players)
		{
			int places = m_owner.m_model.placeCount ();
			m_results = results;

			//statuses
			if (!m_owner.m_model.m_convention.checkBalance())
			{
				// Set before update below so that the first layout already offers top-up.
				m_notEnoughMoney = true;
			}

			//update buttons
			update(false);

			//money
			int i = 0;
			// places2 starts as 0, 1, 2 and so on, so each entry remembers which result its cash
			// came from.
			int[]	cashes = new int[results.count()];
			int[]	places2 = new int[results.count()];
			for (; i < results.count(); ++i)
			{
				places2[ i ] = i;
				if (results.m_isIntermediate)
				{
					cashes[ i ] = results.cash(i);
				}
				else
				{
					cashes[ i ] = results.cash(i);
				}
			}
			
			//swap
			int cash = 0;
			i = 0;
			// Bubble sort by cash, highest first, moving places2 in step so that it ends as result
			// indexes from richest to poorest; the strict comparison keeps equal cashes in their
			// first order. Example: cashes 50, 200, -30 give places2 1, 0, 2.
			for (; i < cashes.Length - 1; ++i)
			{
				for (int j = 0; j < cashes.Length - 1 - i; ++j)
				{
					if (cashes[j] < cashes[j + 1])
					{
						cash = cashes[j];
						cashes[j] = cashes[j + 1];
						cashes[j + 1] = cash;

						cash = places2[j];
						places2[j] = places2[j + 1];
						places2[j + 1] = cash;
					}
				}
			}

			i = 0;
			m_order = new int[places2.Length];
			for (; i < places2.Length; ++i)
			{
				m_order[i] = places2[i];
			}

			//set data
			int place = 0;
			i = 0;
			for(; i < places; ++i)
			{
				// Seats with no result are shown as players who left.
				if (i >= results.count())
				{
					Player[i].Nick.text = "-";
					Player[i].CashWin.text = "-";
					Player[i].GameResult.text = localizable ("game.game_result_leave", string.Empty);
					Player[i].RatingChange.text = "-";
					Player[i].RatingFinal.text = string.Empty;
				}
				else
				{
					place = places2[i];
					int userid = results.user (place).m_id;
					if (players.ContainsKey (userid ))
					{
						// The player's own nick takes the colour of the same row's result text.
						if (results.user (place).isMe ())
						{
							Player[i].Nick.color = Player[i].GameResult.color;
						}
						Player[i].Nick.text = players[ userid ];
					}
					else
					{
						Player[i].Nick.text = "-";
					}
					if (results.m_isIntermediate)
					{
						// In an intermediate result only positive cash counts as a win; the rest
						// are still playing and show no rating.
						if( results.cash(place) > 0 )
						{
							// Cash is held in hundredths: 1250 shows as 12.50.
							Player[i].CashWin.text = (((float) results.cash (place)) / 100).ToString("0.00");
							Player[i].GameResult.text = localizable ("game.game_result_win", string.Empty);
						}
						else
						{
							Player[i].CashWin.text = "-";
							Player[i].GameResult.text = localizable ("game.game_result_playing", string.Empty);
						}
						Player[i].RatingChange.text = "-";
						Player[i].RatingFinal.text = string.Empty;
					}
					else
					{
						Player[i].CashWin.text = (((float) results.cash (place)) / 100).ToString("0.00");
						Player[i].GameResult.text = localizable (results.localizedResult (place), string.Empty);
						// Rating change is after minus before, e.g. 1500 to 1488 shows -12.
						Player[i].RatingChange.text = (results.rateAfter(place) - results.rateBefore(place)).ToString();
						Player[i].RatingFinal.text = results.rateAfter(place).ToString();
					}
				}
			}
			for (; i < 6; ++i)
			{
				Player[i].Nick.text = string.Empty;
				Player[i].CashWin.text = string.Empty;
				Player[i].GameResult.text = string.Empty;
				Player[i].RatingChange.text = string.Empty;
				Player[i].RatingFinal.text = string.Empty;
			}
		}
		
		/// <summary>
		/// Hides all six buttons first so each slot shows at most one, then shows the chosen kind
		/// in the top and bottom slots; none leaves a slot empty.
		/// </summary>
		protected void activeButtons(ButtonsType top, ButtonsType bottom)
		{
			exitButton1.gameObject.SetActive(false);
			exitButton2.gameObject.SetActive(false);
			playAgainButton1.gameObject.SetActive(false);
			playAgainButton2.gameObject.SetActive(false);
			spectateButton1.gameObject.SetActive(false);
			spectateButton2.gameObject.SetActive(false);
			if (top == ButtonsType.exitButton)
			{
				exitButton1.gameObject.SetActive(true);
			}
			else if (top == ButtonsType.playAgainButton)
			{
				playAgainButton1.gameObject.SetActive(true);
			}
			else if (top == ButtonsType.spectateButton)
			{
				spectateButton1.gameObject.SetActive(true);
			}
			if (bottom == ButtonsType.exitButton)
			{
				exitButton2.gameObject.SetActive(true);
			}
			else if (bottom == ButtonsType.playAgainButton)
			{
				playAgainButton2.gameObject.SetActive(true);
			}
			else if (bottom == ButtonsType.spectateButton)
			{
				spectateButton2.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Intermediate results give spectate above and close below. Without enough money, spectate
		/// becomes top-up, with exit below for a player and close below otherwise. Otherwise a
		/// player at a full table gets replay and exit during an offer and only close without one.
		/// A player at a table with a gap gets close, or watch and close if no offer was seen. A
		/// non-player gets close, plus join when a seat is free.
		/// </summary>
		public void update(bool offered)
		{
			if (m_offer != offered)
			{
				show(10);
			}
			if( m_owner.m_players.Count != m_owner.m_model.placeCount() )
			{
				m_joiner = true;
			}
			m_offer = offered;
			
			if (m_results.m_isIntermediate)
			{
				activeButtons(ButtonsType.spectateButton, ButtonsType.playAgainButton);
				playAgainButton1Label.text = localizable ("game.game_close_button", string.Empty);
				playAgainButton2Label.text = localizable ("game.game_close_button", string.Empty);
				
				if (m_notEnoughMoney)
				{
					spectateButton1Label.text = localizable ("game.game_topup", string.Empty);
					spectateButton2Label.text = localizable ("game.game_topup", string.Empty);
				}
				else
				{
					spectateButton1Label.text = localizable ("game.game_watch", string.Empty);
					spectateButton2Label.text = localizable ("game.game_watch", string.Empty);
				}
			}
			else if (m_notEnoughMoney)
			{
				spectateButton1Label.text = localizable ("game.game_topup", string.Empty);
				spectateButton2Label.text = localizable ("game.game_topup", string.Empty);
				if (m_owner.m_adapterHelper.m_joinType == LGAdapterHelper.JoinAction.PLAYER)
				{
					activeButtons(ButtonsType.spectateButton, ButtonsType.exitButton);
					exitButton1Label.text = localizable ("game.game_exit_button", string.Empty);
					exitButton2Label.text = localizable ("game.game_exit_button", string.Empty);
				}
				else
				{
					activeButtons(ButtonsType.spectateButton, ButtonsType.playAgainButton);
					playAgainButton1Label.text = localizable ("game.game_close", string.Empty);
					playAgainButton2Label.text = localizable ("game.game_close", string.Empty);
				}
			}
			else
			{
				if (m_owner.m_adapterHelper.m_joinType == LGAdapterHelper.JoinAction.PLAYER)
				{
					if (m_owner.m_players.Count == m_owner.m_model.placeCount())
					{
						if (m_offer)
						{
							m_wasOffer = true;
							exitButton1Label.text = localizable ("game.game_exit_button", string.Empty);
							exitButton2Label.text = localizable ("game.game_exit_button", string.Empty);
							activeButtons(ButtonsType.playAgainButton, ButtonsType.exitButton);

							// A player flagged as a joiner is offered play rather than again.
							if (m_joiner)
							{
								playAgainButton1Label.text = localizable ("game.game_play", string.Empty);
								playAgainButton2Label.text = localizable ("game.game_play", string.Empty);
							}
							else
							{
								playAgainButton1Label.text = localizable ("game.game_again", string.Empty);
								playAgainButton2Label.text = localizable ("game.game_again", string.Empty);
							}
						}
						else
						{
							show(10);
							activeButtons(ButtonsType.none, ButtonsType.playAgainButton);
							playAgainButton1Label.text = localizable ("game.game_close", string.Empty);
							playAgainButton2Label.text = localizable ("game.game_close", string.Empty);
						}
					}
					else if (m_wasOffer)
					{
						activeButtons(ButtonsType.none, ButtonsType.playAgainButton);
						playAgainButton1Label.text = localizable ("game.game_close", string.Empty);
						playAgainButton2Label.text = localizable ("game.game_close", string.Empty);
					}
					else
					{
						activeButtons(ButtonsType.spectateButton, ButtonsType.playAgainButton);		
						spectateButton1Label.text = localizable ("game.game_watch", string.Empty);
						spectateButton2Label.text = localizable ("game.game_watch", string.Empty);
						playAgainButton1Label.text = localizable ("game.game_close_button", string.Empty);
						playAgainButton2Label.text = localizable ("game.game_close_button", string.Empty);
					}
				}
				else
				{
					playAgainButton1Label.text = localizable ("game.game_close", string.Empty);
					playAgainButton2Label.text = localizable ("game.game_close", string.Empty);
					
					if (m_owner.m_players.Count == m_owner.m_model.placeCount())
					{
						activeButtons(ButtonsType.none, ButtonsType.playAgainButton);
					}
					else
					{
						activeButtons(ButtonsType.spectateButton, ButtonsType.playAgainButton);		
						spectateButton1Label.text = localizable ("game.game_join", string.Empty);		
						spectateButton2Label.text = localizable ("game.game_join", string.Empty);		
					}
				}
			}
		}

		public void onCloseTouch()
		{}

		/// <summary>
		/// On the top-up path the owner enters as watcher first and then opens the bank; otherwise
		/// a watcher asks gamePlayerEnterToPlace with -1 and a player becomes a watcher.
		/// </summary>
		public void onButtonSpectateTouch()
		{
			hide();
			
			if (m_notEnoughMoney)
			{
				m_owner.gameWatcherEnter();
				m_owner.m_adapterHelper.window.goToBank();
			}
			else
			{
				if (m_owner.m_adapterHelper.m_joinType == LGAdapterHelper.JoinAction.WATCHER)
				{
					m_owner.gamePlayerEnterToPlace (-1);
				}
				else
				{
					m_owner.gameWatcherEnter();
				}
			}
		}
		
		public void onButtonExitTouch()
		{
			hide();
			m_owner.gameDrop();
		}

		/// <summary>
		/// Also serves the buttons labelled close: watchers and a running game only hide the modal,
		/// and gameAccept is sent only by a player when no game is running.
		/// </summary>
		public void onButtonPlayAgainTouch()
		{
			hide();

			if (m_owner.m_adapterHelper.m_joinType == LGAdapterHelper.JoinAction.WATCHER)
			{
				return;
			}
			if (m_owner.m_adapterHelper.isGameRun() )
			{
				return;
			}
			
			m_owner.gameAccept();
		}

		/// <summary>
		/// Only a balance that now passes the check has an effect: the flag clears and the buttons
		/// are laid out again with the current offer state; a failing balance never sets the flag
		/// here.
		/// </summary>
		private void onBalance(LGEvent e)
		{
			if (m_owner.m_model.m_convention.checkBalance())
			{
				m_notEnoughMoney = false;
				update(m_offer);
			}
		}

		/// <summary>
		/// When the timer runs out with an exit button showing in either slot, it acts as pressing
		/// exit and drops the game; otherwise it only hides the modal.
		/// </summary>
		protected override void onTimer()
		{
			if (exitButton1.gameObject.activeSelf || exitButton2.gameObject.activeSelf)
			{
				onButtonExitTouch();
			}
			else
			{
				hide();
			}
		}
	}

	/// <summary>
	/// Text fields for one player's row in the result table, filled by LGVGameResult.start.
	/// </summary>
	public class LGVGameResultElement : MonoBehaviour
	{
		//members
		public Text Nick = null;
		public Text CashWin = null;
		public Text GameResult = null;
		public Text RatingChange = null;
		public Text RatingFinal = null;
	}
}
