using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;

namespace SELSALIO.Modules.Chat
{
	/// <summary>
	/// The lines of a chat and the field to write one, inside the chat modal.
	/// </summary>
	public class LGVChat : LGVObject
	{
		[SerializeField] protected Text m_lines;
		[SerializeField] protected InputField m_input;

		protected LGChat m_chat;

		public void connect_to_chat(LGChat chat)
		{
			eventUnsignAll();

			m_chat = chat;

			eventSign(m_chat.eventName(), new Action<LGEvent>(onChat));
		}

		/// <summary>
		/// Shows every line so far, "nick: text" each.
		/// </summary>
		public void UpdateChat()
		{
			string s = string.Empty;
			foreach (LGChatMessage m in m_chat.m_messages)
			{
				s += m.m_user.m_nick + ": " + m.m_text + "\n";
			}
			m_lines.text = s;
		}

		public void onSendTouch()
		{
			if (m_input.text.Length == 0) return;

			m_chat.send(m_input.text);
			m_input.text = string.Empty;
		}

		private void onChat(LGEvent e)
		{
			UpdateChat();
		}
	}
}
