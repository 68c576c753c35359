/*
 * Provides yes/no vote dialogs on top of the game modal base. The base class keeps each caption in
 * a field and writes it to its label only when that label exists, so captions set before the view
 * starts are applied again in onStart. The Ok and Cancel touch handlers route to the virtual
 * onButtonOk and onButtonCancel, and on timeout the base cancels. Each subclass calls base.onStart
 * first, then loads and applies its own localized title and button texts. It maps the two answers
 * to owner calls such as accepting, dropping, proposing a draw or surrendering.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;

namespace SELSALIO.Game.Common.Modal
{
	public class LGVGameVote : LGVGameModal
	{
		//member variables
		[SerializeField]
		protected Text	buttonOkLabel = null;
		[SerializeField]
		protected Text	buttonCancelLabel = null;
		[SerializeField]
		protected Text	titleLabel = null;
		protected string m_buttonOkCaption;
		protected string m_buttonCancelCaption;
		protected string m_titleCaption;
		protected string m_timerCaption;
		
		//members
		public virtual void onCloseTouch()
		{}
		
		public void onButtonOkTouch()
		{
			onButtonOk();
		}
		
		public virtual void onButtonOk()
		{}
		
		public void onButtonCancelTouch()
		{
			onButtonCancel();
		}
		
		public virtual void onButtonCancel()
		{}
		
		public void setButtonOkCaption(string ttt)
		{
			m_buttonOkCaption = ttt;
			// The Unity object test skips the label when it is unassigned or destroyed, while the
			// caption is still kept for onStart.
			if (buttonOkLabel)
			{
				buttonOkLabel.text = m_buttonOkCaption;
			}
		}

		public void setButtonCancelCaption(string ttt)
		{
			m_buttonCancelCaption = ttt;
			if (buttonCancelLabel)
			{
				buttonCancelLabel.text = m_buttonCancelCaption;
			}
		}

		public void setTimerCaption(string ttt)
		{
			// m_timerCaption changes only here, so each subclass's onStart re-applies whatever was
			// last set.
			m_timerCaption = ttt;
			if (timerLabel)
			{
				timerLabel.text = m_timerCaption;
			}
		}

		public void setTitleCaption(string ttt)
		{
			m_titleCaption = ttt;
			if (titleLabel)
			{
				titleLabel.text = ttt;
			}
		}

		public override void onStart()
		{
			base.onStart ();
			setTitleCaption(m_titleCaption);
			setTimerCaption(m_timerCaption);
			setButtonCancelCaption(m_buttonCancelCaption);
			setButtonOkCaption(m_buttonOkCaption);
		}
		
		public override void onUpdate()
		{
			base.onUpdate ();
		}
		
		#region private methods
		/// <summary>
		/// Timeout counts as a No answer unless a subclass overrides it.
		/// </summary>
		protected override void onTimer()
		{
			onButtonCancel();
		}
		#endregion
	}

	/// <summary>
	/// Start-of-game vote: Yes sends gameAccept, Exit sends gameDrop, and the inherited timeout
	/// also drops.
	/// </summary>
	public class LGVGameVoteBegin : LGVGameVote
	{
		#region virtual methods
		protected override void onAwake()
		{
			base.onAwake ();
		}

		public override void onStart()
		{
			// base.onStart applies the old captions first; the localized ones set next replace
			// them.
			base.onStart ();
			
			m_buttonOkCaption = localizable("game.game_yes", "Yes");
			m_buttonCancelCaption = localizable("game.game_exit", "Exit");
			m_titleCaption = localizable("game.game_voting_start", string.Empty);
			setTitleCaption (m_titleCaption);
			setTimerCaption (m_timerCaption);
			setButtonCancelCaption (m_buttonCancelCaption);
			setButtonOkCaption (m_buttonOkCaption);
		}
		
		public override void onCloseTouch()
		{}
		
		public override void onButtonOk()
		{
			hide ();
			m_owner.gameAccept ();
		}

		public override void onButtonCancel()
		{
			hide ();
			m_owner.gameDrop ();
		}
		#endregion
	}

	/// <summary>
	/// Draw-offer dialog: Yes sends gameVotingDraw, while Cancel, the back button and the timeout
	/// only hide it.
	/// </summary>
	public class LGVGameVoteDraw : LGVGameVote
	{
		#region virtual methods
		public override void onStart()
		{
			base.onStart ();
			
			m_buttonOkCaption = localizable("game.game_yes", "Yes");
			m_buttonCancelCaption = localizable("game.game_cancel", "Exit");
			m_titleCaption = localizable("game.game_voting_draw_offer", string.Empty);
			setTitleCaption (m_titleCaption);
			setTimerCaption (m_timerCaption);
			setButtonCancelCaption (m_buttonCancelCaption);
			setButtonOkCaption (m_buttonOkCaption);
		}
		
		public override void onButtonOk()
		{
			hide ();
			m_owner.gameVotingDraw ();
		}
		
		public override void onButtonCancel()
		{
			hide ();
		}
		
		public override void onHardBackButtonPress()
		{
			hide ();
		}
		#endregion
	}

	/// <summary>
	/// Draw-accept dialog: Yes sends gameDrawAccept, and Cancel and the timeout send
	/// gameDrawDecline.
	/// </summary>
	public class LGVGameVoteDrawAccept : LGVGameVote
	{
		#region virtual methods
		public override void onStart()
		{
			base.onStart ();
			
			m_buttonOkCaption = localizable("game.game_yes", "Yes");
			m_buttonCancelCaption = localizable("game.game_cancel", "Exit");
			m_titleCaption = localizable("game.game_voting_draw_accept", string.Empty);
			setTitleCaption (m_titleCaption);
			setTimerCaption (m_timerCaption);
			setButtonCancelCaption (m_buttonCancelCaption);
			setButtonOkCaption (m_buttonOkCaption);
		}
		
		public override void onButtonOk()
		{
			hide ();
			m_owner.gameDrawAccept ();
		}

		public override void onButtonCancel()
		{
			hide ();
			m_owner.gameDrawDecline ();
		}
		#endregion
	}

	/// <summary>
	/// Exit confirmation: Yes drops the game, and Cancel, the back button and the timeout call
	/// decline.
	/// </summary>
	public class LGVGameVoteExit : LGVGameVote
	{
		#region virtual methods
		public override void onStart()
		{
			base.onStart ();
			
			m_buttonOkCaption = localizable("game.game_yes", "Yes");
			m_buttonCancelCaption = localizable("game.game_cancel", "Exit");
			m_titleCaption = localizable("game.game_voting_exit", string.Empty);
			setTitleCaption (m_titleCaption);
			setTimerCaption (m_timerCaption);
			setButtonCancelCaption (m_buttonCancelCaption);
			setButtonOkCaption (m_buttonOkCaption);
		}

		public override void onButtonOk()
		{
			hide ();
			m_owner.gameDrop ();
		}
		
		public override void onButtonCancel()
		{
			hide ();
			m_owner.decline ();
		}

		public override void onHardBackButtonPress()
		{
			hide ();
			m_owner.decline ();
		}
		#endregion
	}

	/// <summary>
	/// Round vote: here the timeout answers Yes and accepts the next round, while Exit leaves
	/// through owner.exit.
	/// </summary>
	public class LGVGameVoteRound : LGVGameVote
	{
		#region virtual methods
		public override void onStart()
		{
			base.onStart ();
			
			m_buttonOkCaption = localizable("game.game_yes", "Yes");
			m_buttonCancelCaption = localizable("game.game_exit", "Exit");
			m_titleCaption = localizable("game.game_round_voting_start", string.Empty);
			setTitleCaption (m_titleCaption);
			setTimerCaption (m_timerCaption);
			setButtonCancelCaption (m_buttonCancelCaption);
			setButtonOkCaption (m_buttonOkCaption);
		}
		
		public override void onButtonOk()
		{
			hide ();
			m_owner.gameRoundAccept ();
		}
		
		public override void onButtonCancel()
		{
			hide ();
			m_owner.exit ();
		}
		
		#region private methods
		protected override void onTimer()
		{
			onButtonOk();
		}
		#endregion
		#endregion
	}

	/// <summary>
	/// Surrender dialog: Yes sends gameVotingSurrender, and Cancel, the back button and the timeout
	/// only hide it.
	/// </summary>
	public class LGVGameVoteSurrender : LGVGameVote
	{
		#region virtual methods
		public override void onStart()
		{
			base.onStart ();
			
			m_buttonOkCaption = localizable("game.game_yes", "Yes");
			m_buttonCancelCaption = localizable("game.game_cancel", "Exit");
			m_titleCaption = localizable("game.game_voting_surrender", string.Empty);
			setTitleCaption (m_titleCaption);
			setTimerCaption (m_timerCaption);
			setButtonCancelCaption (m_buttonCancelCaption);
			setButtonOkCaption (m_buttonOkCaption);
		}
		
		public override void onButtonOk()
		{
			hide ();
			m_owner.gameVotingSurrender ();
		}
		
		public override void onButtonCancel()
		{
			hide ();
		}
		
		public override void onHardBackButtonPress()
		{
			hide ();
		}
		#endregion
	}
}
