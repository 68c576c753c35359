using SELSALIO.Models;

namespace SELSALIO.Modules.Chat
{
	/// <summary>
	/// One chat line: who wrote what, and of which kind.
	/// </summary>
	public class LGChatMessage
	{
		/// <summary>
		/// A line written at the table.
		/// </summary>
		public const int typeRoomMessage = 1;

		public int m_type;
		public LGMUser m_user;
		public string m_text;

		public LGChatMessage(int type, LGMUser user, string text)
		{
			m_type = type;
			m_user = user;
			m_text = text;
		}
	}
}
