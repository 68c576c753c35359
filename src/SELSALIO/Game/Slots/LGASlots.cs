/*
 * Slot-game adapter on LGGameCentralizedCasino: onCreate makes an LGMSlots model and loads the
 * game view, and onDestroy tears both down. Entering as creator applies a default
 * LGMSlotsConvention at once. Received conventions and contexts are rebuilt as LGMSlotsConvention
 * and LGMSlotsContext. Entering as player, turn offers and made turns are forwarded to game, while
 * most other enter and leave callbacks only log or do nothing.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Slots.Convention;
using SELSALIO.Game.Slots.Data;
using SELSALIO.Game.Slots.Place;

namespace SELSALIO.Game.Slots
{
	public class LGASlots:LGGameCentralizedCasino
	{
		public LGASlots()
		{

		}

		protected sealed override bool onCreate()
		{

			UnityEngine.Debug.Log("LGASlots::onCreate");

			m_model = new LGMSlots();
			m_view  = window.LoadGameView();

			return true;
		}

		protected sealed override void onDestroy()
		{
			// The null checks let onDestroy run more than once, and each reference is cleared
			// right after it is destroyed.
			if(m_model != null)
			{
				m_model.destroy();
				m_model = null;
			}

			if(m_view != null)
			{
				m_view.destroy();
				m_view = null;
			}
		}

		protected sealed override void onEnterAsCreator(LGMError error, LGMTable table, LGData data)
		{
			UnityEngine.Debug.Log("LGASlots::onEnterAsCreator");

			LGMSlotsConvention convention = new LGMSlotsConvention();

			convention.m_adapter = this;
			
			// The creator gets no choices here: the defaults (one place, a bet of 100) are applied
			// straight away.
			convention.loadDefault();
			gameApplyConvention(convention);
		}

		protected sealed override void onLeaveAsCreator(LGMError error)
		{

		}

		protected sealed override LGMGameConvention onConventionReceive(LGData data)
		{
			LGMGameConvention convention = new LGMSlotsConvention();

			convention.m_adapter = this;

			convention.loadConvention(data);

			return convention;
		}

		protected sealed override LGMGameContext onContextReceive(LGData data)
		{
			// No table is passed; LGMSlotsContext keeps only the data.game node.
			LGMGameContext context = new LGMSlotsContext(null, data);

			logMsg("<color=#ff0000><b>!!!! onContextReceive data=  !!!!</b></color>" + data.toString());
			
			return context;
		}

		protected sealed override void onEnterAsWaiter(LGMError error, LGMTable table, LGData data)
		{
			UnityEngine.Debug.Log("LGASlots onEnterAsWaiter");
		}

		protected sealed override void onLeaveAsWaiter(LGMError error)
		{
			UnityEngine.Debug.Log("LGASlots onLeaveAsWaiter");
		}

		protected sealed override void onEnterAsPlayer(LGMError error, LGMTable table, LGData data)
		{
			logMsg("<color=#fff000><b>!!!! onEnterAsPlayer data=  !!!!</b></color>" + data.toString());
			game.onEnterAsPlayer(data);
		}

		protected sealed override void onLeaveAsPlayer(LGMError error)
		{
			
		}

		protected sealed override void onEnterAsWatcher(LGMError error, LGMTable table, LGData data)
		{
			
		}

		protected sealed override void onLeaveAsWatcher(LGMError error)
		{

		}

		protected sealed override void onWaiterEnter(LGMError error, LGMUser user)
		{

		}

		protected sealed override void onWaiterLeave(LGMError error, LGMUser user)
		{
			
		}

		protected sealed override void onPlayerEnter(LGMError error, LGMUser user, LGMPlace place)
		{
			UnityEngine.Debug.Log("LGASlots onPlayerEnter");

		}

		protected sealed override void onPlayerLeave(LGMError error, LGMUser user, LGMPlace place)
		{
		}

		protected sealed override void onWatcherEnter(LGMError error, LGMUser user)
		{
			
		}

		protected sealed override void onWatcherLeave(LGMError error, LGMUser user)
		{
			
		}

		protected sealed override void onTurnOffer(LGMError error, LGData data, LGMPlace place)
		{
			
		}

		protected sealed override void onTurnOffers(LGMError error, LGData data, List<LGMPlace> places)
		{			
			logMsg("###########onTurnOffers##############");

			// An error skips the offer, so game.turnOffer sees only error-free data.
			if(error != null)
			{
				return;
			}
			game.turnOffer(data);
		}

		protected sealed override void onTurnOfferCancel(LGMError error, LGMPlace place)
		{

		}

		protected sealed override void onTurnMake(LGMError error, LGData data)
		{
			UnityEngine.Debug.Log("LGASlots onTurnMake");
		}

		protected sealed override void onTurnMake(LGMError error, LGData data, LGMPlace place)
		{
			// Finds the first user node whose place child has a turn node and passes that user
			// node to game.turnMake; other nodes are skipped, and later matches are ignored. For
			// example, with two user nodes where only the second has place/turn, the second is
			// forwarded.
			for(int i=0;i<data.nodeCount();i++)
			{
				LGData u = data.node(i);

				if(!u.isName("user"))
				{
					continue;
				}

				LGData p = u.node("place");

				if(!p.isNode("turn"))
				{
					continue;
				}

				game.turnMake(u);

				break;
			}
		}
	}
}
