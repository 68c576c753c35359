/*
 * Binds a game user model to an LGVUser widget and keeps the game's place list in step with it.
 * setModel detaches the old model, attaches the new one, subscribes to its user's stat and update
 * events and runs onUpdate straight away. onUpdate reaches the game through m_place, so create
 * must set the place before a model is bound.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Game.Common.Place;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules;

namespace SELSALIO.Game.Common.Place
{
	public class LGVGameUser : LGVGameObject, ILGVGameUser
	{
		public LGMGameUser m_model = null;
		public ILGVGamePlace m_place = null;

		public LGVUser m_user;

		public void setModel(LGMGameUser model)
		{
			// Rebinding the same model returns early, so its listeners are not subscribed a second
			// time.
			if(m_model == model)
			{
				return;
			}

			reset();

			LGMGameUser oldModel = m_model;
			m_model = model;

			if(oldModel != null)
			{
				m_user.setUser(null, true);
				m_user.reset();

				eventUnsignAll();
				eventUnscheduleAll();

				oldModel.setView(null);
			}

			// A null model leaves the view unbound, with no event subscriptions.
			if (m_model == null)
			{
				eventUnsignAll();
				eventUnscheduleAll();
				return;
			}

			m_model.setView(this);

			eventSign(m_model.m_user.eventStat, new Action<LGEvent>(onUpdate));
			eventSign(m_model.m_user.eventUpdate, new Action<LGEvent>(onUpdate));

			onUpdate(null);

			if(m_user != null)
			{
				m_user.setUser(m_model.m_user, true);
				m_user.showBG = false;

				m_user.turnOnButton(true);
				m_user.setAvatarButtonDelegateUser(onUserInfo);
			}
		}

		void onUserInfo(LGMUser user)
		{
			LGApplication.app().navigator().gotoScene("LGSUserInfo", user);
		}
			
		public void create(LGVGamePlace place, GameObject window)
		{
			m_place = place;
			reset();
			onCreate();
		}

		public void onCreate()
		{
		}

		public void destroy()
		{
			reset();
			onDestroy();

			eventUnsignAll();
			eventUnscheduleAll();

			if (m_model != null)
			{
				m_model.setView(null);
			}

			m_model = null;
			m_place = null;
		}

		public void onDestroy()
		{
		}

		public void reset()
		{
			m_user.reset();
		}

		// internal events
		public void onUpdate(LGEvent e)
		{
			m_user.showBG = false;
			// Each stat or update event marks the game for reordering and passes the model back to
			// onAdd.
			m_place.m_game.setNeedReorder();
			m_place.m_game.onAdd(m_model);
		}
	}
}
