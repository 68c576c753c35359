/*
 * Stores a target component, a method name and an optional argument, and play() fires them through
 * Unity's SendMessage; with no target, play() does nothing.
 */
using UnityEngine;

namespace SELSALIO.Game.Slots
{
	public class Anim
	{
		protected MonoBehaviour m_object;
		protected string        m_method;
		protected object        m_value;
		
		public Anim(MonoBehaviour obj = null, string method = "GetType", object value = null)
		{
			m_object = obj;
			m_method = method;
			m_value  = value;
		}
		
		public void play()
		{
			if(m_object != null)
			{
				m_object.SendMessage(m_method, m_value);
			}
		}
	}

}
