/*
 * Forwards onAttackMiddle, onAttackEnd and onBlockEnd to the SlotBonusZmei in m_bonus, which must
 * be assigned before any of them fires; Start only writes a log line.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots
{
	public class AnimIlya : MonoBehaviour
	{
		public SlotBonusZmei	 m_bonus;				
		public GameObject        m_attack;
		public GameObject        m_block;
		public GameObject        m_dead;
		public GameObject        m_stby;

		public AnimIlya()
		{

		}

		void Start()
		{
			Debug.Log("AnimIlya Start");
		}

		public void onAttackMiddle()
		{
			m_bonus.onAttackMiddle();
		}

		public void onAttackEnd()
		{
			m_bonus.onAttackEnd();
		}

		public void onBlockEnd()
		{
			m_bonus.onBlockEnd();
		}
	}
}
