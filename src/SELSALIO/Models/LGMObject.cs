using SELSALIO.Common;

namespace SELSALIO.Models
{
	/// <summary>
	/// Base of the models. m_id is the model's number; m_index follows it and is the key the
	/// models are kept under. A new number calls onIndexChange, e.g. for a request numbered
	/// after it was built.
	/// </summary>
	public class LGMObject : LGObject
	{
		private int m_idValue;

		public int m_index;

		public LGMObject()
		{
			m_idValue = 0;
			m_index = 0;
		}

		public LGMObject(int id)
		{
			m_idValue = id;
			m_index = id;
		}

		public int m_id
		{
			get
			{
				return m_idValue;
			}
			set
			{
				if (m_idValue == value) return;

				m_idValue = value;
				m_index = value;
				onIndexChange();
			}
		}

		//override if the model must follow a new number
		protected virtual void onIndexChange()
		{
		}
	}
}
