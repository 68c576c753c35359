/*
 * Wraps a Button: enable sets interactable and, when turning it on, disables and re-enables the
 * component, which makes the Selectable drop its current highlight or pressed state; onPointerExit
 * does the same while the button is interactable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots
{
	public class GameButton : MonoBehaviour
	{
		public Button  m_btn;
		
		public GameButton()
		{
			
		}
		
		void Awake()
		{
		}
		
		public void enable(bool b)
		{
			m_btn.interactable = b;
			
			if(b)
			{
				m_btn.enabled = false;
				m_btn.enabled = true;
			}
		}
		
		public void Update()
		{
		}
		
		public bool isEnable()
		{
			return m_btn.interactable;
		}
		
		public void onPointerExit()
		{
			if(m_btn.interactable)
			{
				m_btn.enabled = false;
				m_btn.enabled = true;
			}
		}
		
		public void setActive(bool b)
		{
			m_btn.gameObject.SetActive(b);
		}
	}
}
