/*
 * Shows the round-end score table with continue, exit and close buttons. start stores the results
 * and sets up the buttons through update. It then ranks the result indexes by round score, highest
 * first, and fills one row per seat in that order with round and game scores. update shows
 * continue and exit to a player and close to anyone else, and moves the timer label to the height
 * of the visible button. When the timer fires, a player continues to the next round and anyone
 * else only closes the modal.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using SELSALIO.Game.Common.Data;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;

namespace SELSALIO.Game.Common.Modal
{
	public class LGVGameRoundResult : LGVGameModal
	{
		//member variables
		protected LGMGameRoundResult m_results;
	
		//members382
		[SerializeField]
		protected Text RoundResultsLabel = null;
		[SerializeField]
		protected Text PlayerLabel = null;
		[SerializeField]
		protected Text RoundLabel = null;
		[SerializeField]
		protected Text GameLabel = null;
		[SerializeField]
		protected Button exitButton = null;
		[SerializeField]
		protected Button closeButton = null;
		[SerializeField]
		protected Button continueButton = null;
		[SerializeField]
		protected Text exitButtonLabel = null;
		[SerializeField]
		protected Text closeButtonLabel = null;
		[SerializeField]
		protected Text continueButtonLabel = null;
		/// <summary>
		/// One row per seat; onCreate hides rows past placeCount and start writes every row up to
		/// index five.
		/// </summary>
		[SerializeField]
		protected LGVGameRoundResultElement[] Player = null;

		/// <summary>
		/// Seat indexes in the shown row order, one per result.
		/// </summary>
		protected int[]	m_order = new int[6];
		
		//members
		
		protected override void onCreate()
		{
			RoundResultsLabel.text = localizable ("game.game_round_end_title", string.Empty);
			PlayerLabel.text = localizable ("game.game_results_player", string.Empty);
			RoundLabel.text = localizable ("game.game_results_round", string.Empty);
			GameLabel.text = localizable ("game.game_results_game", string.Empty);
			
			int places = m_owner.m_model.placeCount ();
			for( int j = 0; j < Player.Length; ++j )
			{
				Player[j].gameObject.SetActive( j < places );
			}
		}
		
		public void start(LGMGameRoundResult results, Dictionary<int, string> players)
		{
			int places = m_owner.m_model.placeCount ();
			m_results = results;
			// The buttons depend only on the join type, so update can run before the rows are
			// filled.
			update();
			
			//money
			int i = 0;
			// roundScore is read the same way in both branches.
			int[]	cashes = new int[results.count()];
			int[]	places2 = new int[results.count()];
			for (; i < results.count(); ++i)
			{
				places2[ i ] = i;
				if (results.m_isIntermediate)
				{
					cashes[ i ] = results.roundScore(i);
				}
				else
				{
					cashes[ i ] = results.roundScore(i);
				}
			}
			
			//swap
			int cash = 0;
			i = 0;
			// Descending bubble sort with places2 moved in step; round scores 3, 7, 7 give places2
			// 1, 2, 0, so ties keep their first order.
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
				if (i >= results.count())
				{
					Player[i].Nick.text = "-";
					Player[i].RoundScore.text = "-";
					Player[i].RoundResult.text = localizable ("game.game_result_leave", string.Empty);
					Player[i].GameScore.text = "-";
					Player[i].GameResult.text = string.Empty;
				}
				else
				{
					place = places2[i];
					int userid = results.user (place).m_id;
					if (players.ContainsKey (userid ))
					{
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
						// In an intermediate result a positive round score is a win, the others
						// are still playing, and no game score is shown.
						if( results.roundScore(place) > 0 )
						{
							// Scores are shown as plain integers, with no division into
							// hundredths.
							Player[i].RoundScore.text = results.roundScore (place).ToString();
							Player[i].RoundResult.text = localizable ("game.game_result_win", string.Empty);
						}
						else
						{
							Player[i].RoundScore.text = "-";
							Player[i].RoundResult.text = localizable ("game.game_result_playing", string.Empty);
						}
						Player[i].GameScore.text = "-";
						Player[i].GameResult.text = string.Empty;
					}
					else
					{
						Player[i].RoundScore.text = results.roundScore (place).ToString();
						// In a final result the round and game result texts come from keys
						// returned by roundResult and gameResult, passed through localizable.
						Player[i].RoundResult.text = localizable (results.roundResult (place), string.Empty);
						Player[i].GameScore.text = results.gameScore(place).ToString();
						Player[i].GameResult.text = localizable (results.gameResult (place), string.Empty);
					}
				}
			}
			// Clears every remaining row from the seat count up to index five.
			for (; i < 6; ++i)
			{
				Player[i].Nick.text = string.Empty;
				
				Player[i].RoundScore.text = string.Empty;
				Player[i].RoundResult.text = string.Empty;
				Player[i].GameScore.text = string.Empty;
				Player[i].GameResult.text = string.Empty;
			}
		}

		/// <summary>
		/// Exactly one of continue and close becomes active, since they test the same join type
		/// with opposite outcomes; exit follows continue.
		/// </summary>
		public void update()
		{
			continueButtonLabel.text = localizable ("game.game_continue_button", string.Empty);
			exitButtonLabel.text = localizable ("game.game_exit_button", string.Empty);
			closeButtonLabel.text = localizable ("game.game_close", string.Empty);
			
			continueButton.gameObject.SetActive(m_owner.m_adapterHelper.m_joinType == LGAdapterHelper.JoinAction.PLAYER);
			exitButton.gameObject.SetActive (m_owner.m_adapterHelper.m_joinType == LGAdapterHelper.JoinAction.PLAYER);
			closeButton.gameObject.SetActive(m_owner.m_adapterHelper.m_joinType != LGAdapterHelper.JoinAction.PLAYER);

			// Only the y of the timer label changes, so it lines up with the active button while
			// keeping its x and z.
			Vector3 posTimer = timerLabel.transform.localPosition;
			if (continueButton.gameObject.activeSelf)
			{
				posTimer.y = continueButton.transform.localPosition.y;
			}
			else if (closeButton.gameObject.activeSelf)
			{
				posTimer.y = closeButton.transform.localPosition.y;
			}
			else
			{
				timerLabel.gameObject.SetActive (false);
			}
			timerLabel.transform.localPosition = posTimer;
		}
		
		public void onCloseTouch()
		{}

		public void onButtonContinueTouch()
		{
			hide();
			m_owner.gameRoundAccept();
		}
		
		public void onButtonExitTouch()
		{
			hide();
			m_owner.exit();
		}
		
		public void onButtonCloseTouch()
		{
			hide ();
		}
		
		/// <summary>
		/// At timeout a player accepts the next round through onButtonContinueTouch, and any other
		/// join type only hides the modal.
		/// </summary>
		protected override void onTimer()
		{
			if (m_owner.m_adapterHelper.m_joinType == LGAdapterHelper.JoinAction.PLAYER)
			{
				onButtonContinueTouch();
			}
			else
			{
				onButtonCloseTouch();
			}
		}
	}
	
	/// <summary>
	/// Text fields for one player's row in the round table, filled by LGVGameRoundResult.start.
	/// </summary>
	public class LGVGameRoundResultElement : MonoBehaviour
	{
		//members
		public Text Nick = null;
		public Text RoundScore = null;
		public Text RoundResult = null;
		public Text GameScore = null;
		public Text GameResult = null;
	}
}
