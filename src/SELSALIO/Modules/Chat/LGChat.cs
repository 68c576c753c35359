using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules.Session;

namespace SELSALIO.Modules.Chat
{
	/// <summary>
	/// The chat of the table being played (one at a time). Over the socket: "/chat/room_enter"
	/// and "/chat/room_info" with &lt;room id/&gt; (the info reply lists &lt;messages&gt;&lt;message
	/// room user nick text/&gt;...), "/chat/room_message" with &lt;message room text/&gt; to write; the
	/// server pushes every line written in the room, the writer's own too, as a
	/// "/chat/room_message" command with &lt;message room user nick text/&gt;. Each line is kept and
	/// sent as an LGChatMessage under eventName().
	/// </summary>
	public class LGChat : LGObject
	{
		private static LGChat m_chat = null;

		public int m_room;
		public List<LGChatMessage> m_messages;

		public LGChat()
		{
			m_room = 0;
			m_messages = new List<LGChatMessage>();
		}

		public static LGChat lgChat()
		{
			if (m_chat == null) m_chat = new LGChat();

			return m_chat;
		}

		public string eventName()
		{
			return "/event/chat/room/" + m_room;
		}

		/// <summary>
		/// Switches to the chat of table room; lines of the former one are dropped.
		/// </summary>
		public void open(int room)
		{
			eventUnsignAll();

			m_room = room;
			m_messages.Clear();

			eventSign("/chat/room_message", onMessage);
		}

		public void enter()
		{
			LGApplication.app().session().sendServer("/chat/room_enter", roomData(), null, null);
		}

		/// <summary>
		/// Asks for the lines written so far.
		/// </summary>
		public void info()
		{
			LGApplication.app().session().sendServer("/chat/room_info", roomData(), this, onInfo);
		}

		public void send(string text)
		{
			LGData data = new LGData("data");
			data.nodeAdd("message");
			data.attrAddInt("message.room", m_room);
			data.attrAddStr("message.text", text);

			LGApplication.app().session().sendServer("/chat/room_message", data, null, null);
		}

		private LGData roomData()
		{
			LGData data = new LGData("data");
			data.nodeAdd("room");
			data.attrAddInt("room.id", m_room);

			return data;
		}

		private void onInfo(LGEvent e)
		{
			LGSessionRequest r = e.m_data as LGSessionRequest;
			if (r.isError()) return;

			LGData messages = r.msg().node("messages");
			if (messages == null) return;

			for (int i = 0; i < messages.nodeCount(); i++)
			{
				add(messages.node(i));
			}
		}

		private void onMessage(LGEvent e)
		{
			LGSessionRequest r = e.m_data as LGSessionRequest;
			LGData cmd = r.cmd();
			if (!cmd.isName("cmd_stc")) return;

			LGData message = cmd.node("message");
			if (message == null || message.attrInt("room") != m_room) return;

			add(message);
		}

		private void add(LGData message)
		{
			LGMUser user = LGMUser.lgUser(message.attrInt("user"));
			user.m_nick = LGCommon.urlDecode(message.attrStr("nick"));
			LGChatMessage m = new LGChatMessage(LGChatMessage.typeRoomMessage, user, message.attrStr("text"));
			m_messages.Add(m);

			eventSend(eventName(), m);
		}
	}
}
