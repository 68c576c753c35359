using System;

namespace SELSALIO.Common.Events
{
	/// <summary>
	/// Объект содержит в себе вектор обработчика, контекст для его запуска и дополнительные данные.
	/// </summary>
	public class LGCallback : LGObject
	{
		/// <summary>
		/// Each constructor sets exactly one of m_method and m_action and leaves the other null.
		/// </summary>
		public object m_receiver;
		
		public Action<object> m_method;
		public Action<LGEvent> m_action;
		
		public object m_data;

		/// <summary>
		/// Инициирует обратный вызов.
		/// </summary>
		/// <param name="receiver">Получатель.</param>
		/// <param name="method">Метод обратного вызова.</param>
		/// <param name="data">Данные.</param>
		protected LGCallback(object receiver, Action<LGEvent> method, object data)
		{
			m_receiver	= receiver;
			m_method	= null;
			m_action	= method;
			m_data		= data;
		}

		/// <summary>
		/// Инициирует обратный вызов.
		/// </summary>
		/// <param name="receiver">Получатель.</param>
		/// <param name="method">Метод обратного вызова.</param>
		/// <param name="data">Данные.</param>
		protected LGCallback(object receiver, Action<object> method, object data)
		{
			m_receiver	= receiver;
			m_method	= method;
			m_action	= null;
			m_data		= data;
		}

		/// <summary>
		/// Создает новый объект вектора обратного вызова.
		/// </summary>
		/// <returns>Объект LGCallback.</returns>
		/// <param name="receiver">Получаетель события (контекст вызова метода обработчика).</param>
		/// <param name="method">Вектор обратного вызова вида void method(LGEvent evt).</param>
		public static LGCallback lgCallback(object receiver, Action<LGEvent> method)
		{
			return lgCallback(receiver, method, null);
		}
		
		/// <summary>
		/// Создает новый объект вектора обратного вызова.
		/// </summary>
		/// <returns>Объект LGCallback.</returns>
		/// <param name="receiver">Получатель события (контекст вызова метода обработчика, если null - контекст отсутствует, обработка только через статический метод).</param>
		/// <param name="method">Вектор обратного вызова вида void method(LGEvent evt).</param>
		/// <param name="data">Дополнительные данные обратного вызова (если требуется).</param>
		public static LGCallback lgCallback(object receiver, Action<LGEvent> method, object data)
		{
			return new LGCallback(receiver, method, data);
		}
		
		/// <summary>
		/// Создает новый объект вектора обратного вызова.
		/// </summary>
		/// <returns>Объект LGCallback.</returns>
		/// <param name="receiver">Получаетель события (контекст вызова метода обработчика).</param>
		/// <param name="method">Вектор обратного вызова вида void method(object data).</param>
		public static LGCallback lgCallback(object receiver, Action<object> method)
		{
			return lgCallback(receiver, method, null);
		}
		
		/// <summary>
		/// Создает новый объект вектора обратного вызова.
		/// </summary>
		/// <returns>Объект LGCallback.</returns>
		/// <param name="receiver">Получатель события (контекст вызова метода обработчика, если null - контекст отсутствует, обработка только через статический метод).</param>
		/// <param name="method">Вектор обратного вызова вида void method(object data).</param>
		/// <param name="data">Дополнительные данные обратного вызова (если требуется).</param>
		public static LGCallback lgCallback(object receiver, Action<object> method, object data)
		{
			return new LGCallback(receiver, method, data);
		}

		/// <summary>
		/// Запускает метод-обработчик. Данные берутся из объекта. Если данные не были установлены парамтерами, передадутся null.
		/// </summary>
		/// <returns>true - удачный запуск, false - метод не вызван.</returns>
		public bool execute()
		{
			// A null receiver does not block the call; false is returned only when no handler
			// is set.
			if(m_method == null && m_action == null)

			{
				return false;
			}
			
			// If both handlers were set, only m_method would run.
			if(m_method != null)
			{
				m_method(m_data);
			}
			else if(m_action != null)
			{
				// The stored data must be an LGEvent or null. Anything else makes the cast throw
				// InvalidCastException.
				m_action((LGEvent)m_data);
			}
			
			return true;
		}
		
		/// <summary>
		/// Запускает метод-обработчик. Данные берутся из параметра.
		/// </summary>
		/// <returns>true - удачный запуск, false - метод не вызван.</returns>
		/// <param name="data">Дополнительне данные обратного вызова (если требуются).</param>
		public bool execute(object data)
		{
			// Same rules as execute(), but the argument is passed instead of m_data, and m_data
			// stays unchanged.
			if(m_method == null && m_action == null)
			{
				return false;
			}
			
			if(m_method != null)
			{
				m_method(data);
			}
			else if(m_action != null)
			{
				m_action((LGEvent)data);
			}
			
			return true;
		}
		
		/// <summary>
		/// Запускает метод-обработчик. Данные берутся из параметра.
		/// </summary>
		/// <returns>true - удачный запуск, false - метод не вызван.</returns>
		/// <param name="data">Дополнительне данные обратного вызова (если требуются).</param>
		public bool execute(string name, object data, bool store)
		{
			if(m_method == null && m_action == null)
			{
				return false;
			}

			// With store true the data replaces m_data, so a later execute() without arguments
			// reuses it.
			if(store)
			{
				m_data = data;
			}
			
			if(m_method != null)
			{
				m_method(data);
			}
			else if(m_action != null)
			{
				// Here too the data must be an LGEvent or null for the cast to succeed.
				m_action((LGEvent)data);
			}
			
			return true;
		}
	}
}
