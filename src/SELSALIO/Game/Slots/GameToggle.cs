/*
 * Toggle wrapper that works like GameButton: enable sets interactable and, when enabling, cycles
 * the component off and on; onPointerExit cycles it unconditionally, and onCheck and
 * onPointerEnter do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots
{
	public class GameToggle : MonoBehaviour
	{
		public Toggle m_tgl; 
		public int    id;
		
		public GameToggle()
		{
			
		}

		void Awake()
		{
			
		}
		
		public void enable(bool b)
		{
			m_tgl.interactable = b;
			
			if(b)
			{			
				m_tgl.enabled = false;
				m_tgl.enabled = true;
			}
		}
		
		public void onCheck(bool b)
		{
			
		}

		public void onPointerEnter()
		{
			
		}
		
		public void onPointerExit()
		{
			 m_tgl.enabled = false;
			 m_tgl.enabled = true;
		}
	}
}
