/*
 * Drives a chat button that opens or closes the game chat modal and plays a new-message animation
 * for a limited time. startButton wires the click and starts a repeating scheduled event under a
 * name unique to this instance. Each tick counts m_time down by one and, once it is no longer
 * positive, turns the animation flag off. show restarts the count, and stop hides the chat modal
 * and cancels all subscriptions and schedules.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;
using SELSALIO.Modules.Chat;

namespace SELSALIO.Game.Common.Modal
{
	public class LGVSlidingSubView : LGObject
	{
		const float TIME_START = 7f;
		const float TIME_MESSAGE = 4.5f;
		const float TIME_CLOSED = 2.1f;
		
		protected Button	m_button;
		protected LGChat	m_chat;
		protected LGVObject	m_chatModalViewPrefab;
		protected Animator	m_animator;
		float				m_time;
		protected int		m_direction;
		protected bool		m_unique;

		public LGVSlidingSubView(LGChat c, LGVObject ChatModalPrefab)
		{
			m_chat = c;
			m_chatModalViewPrefab = ChatModalPrefab;
		}
		
		public void startButton(Button button, int direction, bool unique)
		{
			m_button = button;
			m_unique = unique;
			m_direction = direction;
			
			// Adding the unique id to the event name keeps each instance's tick event separate.
			eventSign("LGVSlidingSubViewUpdate"+m_uniqueId, new Action<LGEvent>(onTimer));
			eventSchedule("LGVSlidingSubViewUpdate"+m_uniqueId, 0, 500, 500, this);
			
			m_button.onClick.AddListener(showSubview2);
			m_animator = m_button.GetComponent<Animator>();
		}

		protected void onTimer(LGEvent e)
		{
			// Counts in whole ticks: from 4.5 it goes 3.5, 2.5, 1.5, 0.5 and -0.5, and the sixth
			// tick turns the flag off.
			if (m_time > 0)
			{
				m_time--;
			}
			else if (m_animator && m_animator.isActiveAndEnabled)
			{
				m_animator.SetBool("NewMessage", false);
			}
		}

		public void showSubview2()
		{
			showSubview();
		}
		
		protected void showSubview()
		{
			// Toggle: an open chat modal is closed; otherwise a new one is shown from the prefab,
			// and its chat view is connected and refreshed.
			if (m_chat != null)
			{
				if (LGApplication.app().modalmanager().isModalShow(typeof(LGVGameChatModal)))
				{
					LGApplication.app().modalmanager().modalHide(typeof(LGVGameChatModal), true);
				}
				else
				{
					LGVModal modal = LGApplication.app().modalmanager().modalShow(m_chatModalViewPrefab, m_chat, false);
					LGVChat chat = modal.GetComponentInChildren<LGVChat>();
					chat.connect_to_chat(m_chat);
					chat.UpdateChat();
				}
			}
		}
		
		protected void hideSubview()
		{
			hideSubview(true);
		}
		
		private void hideSubview(bool show)
		{
			LGApplication.app().modalmanager().modalHide(typeof(LGVGameChatModal), true);
		}
		
		public void lightenPicker()
		{
			show();
		}
		
		public void stop()
		{
			LGApplication.app().modalmanager().modalHide(typeof(LGVGameChatModal), true);
			eventUnsignAll();
			eventUnscheduleAll();
		}
		
		protected void show()
		{
			m_time = TIME_MESSAGE;
			m_animator.SetBool("NewMessage", true);
		}
	}
}
