/*
 * On a true check, makes id the current coin, applies and sounds the bet, and hides the bet group
 * 0.4 s later; a false check is ignored.
 */
using UnityEngine;

namespace SELSALIO.Game.Slots
{
	public class BetSelect : MonoBehaviour
	{
		public int id;
		
		public BetSelect()
		{

		}
		
		void Start()
		{
			
		}
		
		public void check(bool b)
		{
			if(b)
			{
				game.model().coinCurrentSet(id);
				
				game.betSelect();

				game.sounds().playBet();

				Invoke("groupBetHide", 0.4f);
			}
		}

		protected void groupBetHide()
		{
			game.controls().m_betGroup.SetActive(false);
		}
	}
}
