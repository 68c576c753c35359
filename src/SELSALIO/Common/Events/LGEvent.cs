using UnityEngine;

namespace SELSALIO.Common.Events
{
	/// <summary>
	/// Объект содержит в себе всю информацию события.
	/// </summary>
	public class LGEvent : LGObject
	{
		/// <summary>
		/// Имя события.
		/// </summary>
		public string m_name;
		/// <summary>
		/// Код состояния события.
		/// </summary>
		public long m_error;
		/// <summary>
		/// Отправитель.
		/// </summary>
		public object m_sender;
		/// <summary>
		/// Данные события.
		/// </summary>
		public object m_data;
		/// <summary>
		/// Дополнительные данные.
		/// </summary>
		public object m_info;
		
		/// <summary>
		/// Always starts false, and none of the factories set it.
		/// </summary>
		public bool m_delay;
		
		/// <summary>
		/// Создает новое событие.
		/// </summary>
		/// <param name="name">Имя события.</param>
		/// <param name="error">Код состояния события.</param>
		/// <param name="sender">Отправитель.</param>
		/// <param name="data">Данные события.</param>
		/// <param name="info">Дополнительные данные.</param>
		protected LGEvent(string name, long error, object sender, object data, object info)
		{
			m_name		= name; 
			m_error 	= error; 
			m_sender 	= sender;
			m_data 		= data;
			m_info 		= info;
			m_delay		= false;
		}

		/// <summary>
		/// Создает новое событие.
		/// </summary>
		/// <param name="name">Имя события.</param>
		public static LGEvent lgEvent(string name)
		{
			// Missing arguments default to error 0 and a null sender, data and info.
			return lgEvent(name, 0, null, null, null);
		}
		
		/// <summary>
		/// Создает новое событие.
		/// </summary>
		/// <param name="name">Имя события.</param>
		/// <param name="error">Код состояния события.</param>
		public static LGEvent lgEvent(string name, long error)
		{
			return lgEvent(name, error, null, null, null);
		}
		
		/// <summary>
		/// Создает новое событие.
		/// </summary>
		/// <param name="name">Имя события.</param>
		/// <param name="error">Код состояния события.</param>
		/// <param name="sender">Отправитель.</param>
		public static LGEvent lgEvent(string name, long error, object sender)
		{
			return lgEvent(name, error, sender, null, null);
		}

		/// <summary>
		/// Создает новое событие.
		/// </summary>
		/// <param name="name">Имя события.</param>
		/// <param name="error">Код состояния события.</param>
		/// <param name="sender">Отправитель.</param>
		/// <param name="data">Данные события.</param>
		public static LGEvent lgEvent(string name, long error, object sender, object data)
		{
			return lgEvent(name, error, sender, data, null);
		}
		
		/// <summary>
		/// Создает новое событие.
		/// </summary>
		/// <param name="name">Имя события.</param>
		/// <param name="error">Код состояния события.</param>
		/// <param name="sender">Отправитель.</param>
		/// <param name="data">Данные события.</param>
		/// <param name="info">Дополнительные данные.</param>
		public static LGEvent lgEvent(string name, long error, object sender, object data, object info)
		{
			// Every factory ends here, so each call creates a new event object.
			return new LGEvent(name, error, sender, data, info);
		}
		
		/// <summary>
		/// Событие завершено удачно (код состояния = 0).
		/// </summary>
		/// <returns><c>true</c> если код события ноль, иначе <C>false</C>.</returns>
		public bool isOk()
		{
			// Zero is the only success code. Any other value, negative included, counts as an
			// error, so isOk and isError always disagree.
			return m_error == 0;
		}
		
		/// <summary>
		/// Событие состоялось с ошибкой (код состояния != 0).
		/// </summary>
		/// <returns><c>false</c> если код события ноль, иначе <C>true</C>.</returns>
		public bool isError()
		{
			return m_error != 0;
		}

		/// <summary>
		/// Это событие должно быть отложено, чтобы не предизвать рекурсии.
		/// </summary>
		/// <returns><c>true</c>, если событие нужно отложить, иначе <c>false</c>.</returns>
		public bool isDelay()
		{
			return m_delay;
		}
	}
}
