/*
 * Builds the table's views when a player or watcher enters, and releases them on leave: the board,
 * two dice, the side panel and, when needed, a first-roll window. enter reads the left and right
 * seat models to restore dice already rolled or a pending first-roll value, then pushes seat
 * colours into the board and panel models. Seats are found among m_places[1] and m_places[2] by
 * their m_align code, and the left seat decides the board colour. onStart must run first, since
 * m_nardi comes from it. rollDices and the firstDiceWindow*Turn methods expect the dice or window
 * to exist already.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Prefab;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Modal;
using System.Reflection;
using SELSALIO.Game.Nardi.Place;

namespace SELSALIO.Game.Nardi
{
	public class LGVNardi : Common.LGVGame, ILGVNardi
	{
		/// <summary>
		/// Typed copy of m_model, set in onStart; enter, setColor and the first-roll routing read
		/// and write its board and panel models through it.
		/// </summary>
		public LGMNardi m_nardi;
		public LGVNardiBoard m_board;
		public LGVBoardDice m_dice1;
		public LGVBoardDice m_dice2;
		public LGVNardiPanel m_panel;
		/// <summary>
		/// Created lazily by createFirstDiceWindow and nulled in enter and onDestroy, so each entry
		/// starts without a window.
		/// </summary>
		public LGVNardiFirstDice m_firstDice;

		[SerializeField] protected DeviceSpecificPrefabBase boardPrefab;
		[SerializeField] protected DeviceSpecificPrefabBase dicePrefab;
		[SerializeField] protected DeviceSpecificPrefabBase panelPrefab;
		[SerializeField] protected DeviceSpecificPrefabBase modalNardiFirstDicePrefab;

		void enter()
		{
			m_firstDice		= null;
			// The board is built under the "Board" rect but then takes the anchors, position and
			// size of "BoardGroup", so its layout follows that group.
			m_board			= LGVBoard.board(boardPrefab, this, find<RectTransform>("Board")) as LGVNardiBoard;
			RectTransform g = find<RectTransform>("BoardGroup");
			RectTransform b = m_board.transform as RectTransform;
			b.anchorMin		= g.anchorMin;
			b.anchorMax		= g.anchorMax;
			b.anchoredPosition	= g.anchoredPosition;
			b.sizeDelta		= g.sizeDelta;
			m_board.m_model	= m_nardi.m_board;

 			// A seat model can be an LGMNardiPlace or an LGMNardiPlaceMy; both casts are kept, and
 			// the exact-type checks below pick the one to read.
 			LGMGamePlace lmp =  placeLeft().m_model;
			LGMNardiPlace lmpnp = lmp as LGMNardiPlace;
			LGMNardiPlaceMy lmpnpm = lmp as LGMNardiPlaceMy;

			LGMGamePlace rmp =  placeRight().m_model;
			LGMNardiPlace rmpnp = rmp as LGMNardiPlace;
			LGMNardiPlaceMy rmpnpm = rmp as LGMNardiPlaceMy;
			

			
			RectTransform d1 = find<RectTransform>("Dice1");
			RectTransform d2 = find<RectTransform>("Dice2");
			m_dice1			= LGVBoardDice.dice(dicePrefab, this, d1, 1);
			m_dice2			= LGVBoardDice.dice(dicePrefab, this, d2, 2);
			RectTransform tmpD1	= m_dice1.transform as RectTransform;
			RectTransform tmpD2	= m_dice2.transform as RectTransform;
			// Each die takes the pixel size of its anchor rect, then starts hidden until a value
			// is rolled.
			tmpD1.sizeDelta		= d1.rect.size;
			tmpD2.sizeDelta		= d2.rect.size;
			hideDices();
			int v11 = 0;
			int v12 = 0;
			if (lmp.GetType() == typeof(LGMNardiPlace))
			{
				v11 = lmpnp.m_dice1;
				v12 = lmpnp.m_dice2;
			}
			else 
			{
				v11 = lmpnpm.m_dice1;
				v12 = lmpnpm.m_dice2;
			}

			int v21 = 0;
			int v22 = 0;
			if (rmp.GetType() == typeof(LGMNardiPlace))
			{
				v21 = rmpnp.m_dice1;
				v22 = rmpnp.m_dice2;
			}
			else 
			{
				v21 = rmpnpm.m_dice1;
				v22 = rmpnpm.m_dice2;
			}

			// Dice already rolled win over a pending first roll: the left seat's pair first, then
			// the right seat's, and a 0 on either die means that seat has no pair. With left 0/0
			// and right 4/2 the dice show 4 and 2.
			if (v11 > 0 && v12 > 0)
			{
				m_dice1.rollTo(v11);
				m_dice2.rollTo(v12);
			}
			else if (v21 > 0 && v22 > 0)
			{
				m_dice1.rollTo(v21);
				m_dice2.rollTo(v22);
			}
			else 
			{
				int i1 = 0;
				if (lmp.GetType() == typeof(LGMNardiPlace))
				{
					i1 = (int)lmpnp.m_firstDice;
				}
				else 
				{
					i1 = (int)lmpnpm.m_firstDice;
				}

				int i2 = 0;
				if (rmp.GetType() == typeof(LGMNardiPlace))
				{
					i2 = (int)rmpnp.m_firstDice;
				}
				else 
				{
					i2 = (int)rmpnpm.m_firstDice;
				}

				// Both seats holding a first-roll value means no window is opened; with one value,
				// the window shows it in the left seat's high-priority slot or the right seat's
				// low-priority slot.
				if (i1 > 0 && i2 > 0) {}

				else if (i1 > 0)
				{
					if (m_firstDice == null) createFirstDiceWindow();
					m_firstDice.setHighPriorityDiceWithValue(i1, lmp);
				}
				else if (i2 > 0)
				{
					if (m_firstDice == null) createFirstDiceWindow();
					m_firstDice.setLowPriorityDiceWithValue(i2, rmp);
				}
			}

			// Colours are written into the models before the panel view is built and the board
			// updated, so both read the current seat colours.
			setColor();

			RectTransform p	= find<RectTransform>("Panel");
			m_panel = LGVNardiPanel.panel(panelPrefab, this, p);
			m_panel.m_model	= m_nardi.m_panel;
			m_board.update();

		}

		/// <summary>
		/// Entering as creator or waiter builds no views; leaving any role except creator goes
		/// through onDestroy.
		/// </summary>
		protected override sealed void onEnterAsCreator() {}
		protected override sealed void onLeaveAsCreator() {}
		protected override sealed void onEnterAsWaiter() {}
		protected override sealed void onLeaveAsWaiter() { onDestroy(); }

		protected override sealed void onEnterAsPlayer() { enter(); }
		protected override sealed void onLeaveAsPlayer() { onDestroy(); }
		protected override sealed void onEnterAsWatcher() {	enter(); }
		protected override sealed void onLeaveAsWatcher() {	onDestroy(); }
		/// <summary>
		/// Releases every view made in enter, and the window enterAs* made with its seat views; each
		/// field is nulled so a second call, or a later enter, starts clean.
		/// </summary>
		protected override sealed void onDestroy()
		{
			if (m_board != null) { m_board.destroy(); m_board = null; }
			if (m_firstDice != null){ m_firstDice.hide(); m_firstDice = null;}
			if (m_dice1 != null) { m_dice1.destroy(); m_dice1 = null; }
			if (m_dice2 != null) { m_dice2.destroy(); m_dice2 = null; }
			if (m_panel != null) { m_panel.destroy(); m_panel = null; }
			if (m_window != null) { DestroyImmediate(m_window); m_window = null; }
		}

		public void hideDices()
		{
			if (m_dice1 != null) m_dice1.Hide();
			if (m_dice2 != null) m_dice2.Hide();
		}

		/// <summary>
		/// Returns the seat whose m_align is "DL" or "MY", checking m_places[1] before m_places[2];
		/// index 0 is not looked at, and null means neither matched.
		/// </summary>
		LGVGamePlace placeLeft()
		{
			LGVGamePlace g = m_places[1];
			if (g.m_align.Equals("DL") || g.m_align.Equals("MY")) return g;
			LGVGamePlace h = m_places[2];
			if (h.m_align.Equals("DL") || h.m_align.Equals("MY")) return h;
			return null;
		}
		/// <summary>
		/// Same search as placeLeft, for the "DR" code.
		/// </summary>
		LGVGamePlace placeRight()
		{
			LGVGamePlace g = m_places[1];
			if (g.m_align.Equals("DR")) return g;
			LGVGamePlace h = m_places[2];
			if (h.m_align.Equals("DR")) return h;
			return null;
		}
		void setColor()
		{
			// The left seat's colour becomes both the board colour and the panel's left colour;
			// the right seat's model is read only as LGMNardiPlace.
			LGVGamePlace rmp = placeLeft();
			if (rmp != null)
			{
				LGMGamePlace mp = placeLeft().m_model;
				if (mp.GetType() == typeof(LGMNardiPlace)) {
					m_nardi.m_board.m_color = (mp as LGMNardiPlace).m_color;
				} else {
					m_nardi.m_board.m_color = (mp as LGMNardiPlaceMy).m_color;
				}
				m_nardi.m_panel.m_colorLeft = m_nardi.m_board.m_color;
			}
			LGVGamePlace lmp = placeRight();
			if (lmp != null)
			{
				LGMGamePlace mp = lmp.m_model;
				m_nardi.m_panel.m_colorRight = (mp as LGMNardiPlace).m_color;
			}

			logMsg("<color=green><b>"+MethodBase.GetCurrentMethod().Name+" "+GetType().ToString()+"</b></color> " +
			       "m_nardi.m_panel.m_colorLeft = " + m_nardi.m_panel.m_colorLeft + " m_nardi.m_panel.m_colorRight = " + m_nardi.m_panel.m_colorRight);
		}

		public sealed override void onStart()
		{
			base.onStart();
			// Caches the typed model that enter, setColor and the first-roll routing rely on.
			m_nardi = m_model as LGMNardi;
			m_doesShowToolbar = false;
		}

		protected override sealed void onRoundBegin(bool begin)
		{
			// Colours are refreshed only when a round starts, not when one stops.
			if (!begin)
				return;
			setColor();
		}

		protected override sealed void onTurnOffer(LGMGamePlace place) {}


		protected override sealed void onTurnMake(bool make, LGMGamePlace place) {}

		protected override sealed void onRoundEnd(LGMGameRoundResult result)
		{
			// The panel model is cleared and colours reapplied, so the next round starts from the
			// seats' current colours.
			m_nardi.m_panel.clean();
			setColor();
		}

		protected override sealed void onGameEnd(LGMGameResult result) {}

		void createFirstDiceWindow()
		{
			// Creates the modal, hands it the game model and shows it at once.
			m_firstDice				= modalCreate(modalNardiFirstDicePrefab, true) as LGVNardiFirstDice;
			m_firstDice.m_nardi		= m_nardi;
			m_firstDice.show();
		}

		public void firstDiceWindowOfferToThePlace(LGMNardiPlace place)
		{
			if (m_firstDice == null) createFirstDiceWindow();
			// With a seat of our own present, every other seat goes to the low-priority slot,
			// since firstDiceWindowOfferToTheMyPlace gives the high one to ours. When only
			// watching, the left seat takes the high slot.
			if (m_nardi.placeMy() != null)
			{
				m_firstDice.lowPriorityOffer(place);
			}
			else
			{
				LGMNardiPlace left = placeLeft().m_model as LGMNardiPlace;

				if (place == left)
					m_firstDice.highPriorityOffer(place);
				else
					m_firstDice.lowPriorityOffer(place);
			}
		}

		public void firstDiceWindowOfferToTheMyPlace(LGMNardiPlaceMy place)
		{
			if (m_firstDice==null) createFirstDiceWindow();
			m_firstDice.highPriorityOffer(place);			
		}

		/// <summary>
		/// Routes a first-roll result by the same rule as the offers. The window is not created
		/// here, so an offer or enter must have made it.
		/// </summary>
		public void firstDiceWindowTurn(int value, LGMNardiPlace place, bool retry)
		{
			if (m_nardi.placeMy() != null)
			{
				m_firstDice.lowPriorityTurnWithValue(value, retry, place);
			}
			else
			{
				LGMNardiPlace left = (LGMNardiPlace) placeLeft().m_model;

				if (place == left)
					m_firstDice.highPriorityTurnWithValue(value, retry, place);
				else
					m_firstDice.lowPriorityTurnWithValue(value, retry, place);
			}
		}
		public void firstDiceWindowMyTurn(int value, LGMNardiPlaceMy place, bool retry)
		{
			m_firstDice.highPriorityTurnWithValue(value, retry, place);			
		}

		public void rollDices(int dices)
		{
			// dices packs both dice as two decimal digits: 53 gives 5 for the first die and 3 for
			// the second.
			int d1 = dices / 10;
			int d2 = dices % 10;

			m_dice1.animationRollTo(d1);
			m_dice2.animationRollTo(d2);
		}
		
		public void showVoteWindowWithRequestDoubledStakesOrRollForPlace(LGMNardiPlaceMy place)
		{
		}

		public void showMessageWindowWithDoubledStakesAcceptDeclineFromPlace(int info, LGMNardiPlace place)
		{
		}

		public void showVoteWindowWithOfferDoubledStakesForPlace(List<System.Object> data)
		{
		}

		public void showMessageWindowWithDoubledStakesData(List<System.Object> data)
		{
		}

		protected override LGVGameModal modalRoundEnd(LGMGameRoundResult result)
		{
			return null;
		}
	}
}
