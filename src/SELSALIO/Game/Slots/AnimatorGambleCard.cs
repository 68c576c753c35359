/*
 * Drives a card's Animator through eight bool parameters, one per STATE value. Every show method
 * first clears all eight via stop(), then sets its own bool and records the matching STATE in
 * m_state, so only one of them stays true. stateSet maps an int back to the same methods, and
 * Awake starts the card face-down black.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots
{
	public class AnimatorGambleCard : MonoBehaviour
	{
		public enum STATE
		{
			none     = 0,
			piki     = 1,
			kresti   = 2,
			bubi     = 3,
			chervi   = 4,
			black    = 5,
			red      = 6,
			anim     = 7
		}

		protected int       m_state;
		public Animator     m_animator;

		public AnimatorGambleCard()
		{

		}

		void Awake()
		{
			faceDownBlack();
		}
		
		public void animFaceDown()
		{
			stop();
			
			m_animator.SetBool("isBlackOrRed", true);
			
			// This method sets isBlackOrRed but records STATE.anim, so state() then reports 7.
			m_state = (int)STATE.anim;
		}
		
		public void faceDownBlack()
		{
			stop();
			
			m_animator.SetBool("isBlackFacedown", true);
			
			m_state = (int)STATE.black;
		}
		
		public void faceDownRed()
		{
			stop();
			
			m_animator.SetBool("isRedFacedown", true);
			
			m_state = (int)STATE.red;
		}
		
		public void piki()
		{
			stop();
			
			m_animator.SetBool("isPiki", true);
			
			m_state = (int)STATE.piki;
		}
		
		public void kresti()
		{
			stop();
			
			m_animator.SetBool("isKresti", true);
			
			m_state = (int)STATE.kresti;
		}
		
		public void bubi()
		{
			stop();
			
			m_animator.SetBool("isBubi", true);
			
			m_state = (int)STATE.bubi;
		}
		
		public void chervi()
		{
			stop();
			
			m_animator.SetBool("isChervi", true);
			
			m_state = (int)STATE.chervi;
		}
		
		public void none()
		{
			stop();
			
			m_animator.SetBool("isNone", true);
			
			m_state = (int)STATE.none;
		}
		
		/// <summary>
		/// Any value outside 0 to 7 falls through to none(); for example, stateSet(9) leaves isNone
		/// set and state() returning 0.
		/// </summary>
		public void stateSet(int st)
		{
			if(st == (int)STATE.anim)
			{
				animFaceDown();
			}
			else if(st == (int)STATE.black)
			{
				faceDownBlack();
			}
			else if(st == (int)STATE.red)
			{
				faceDownRed();
			}
			else if(st == (int)STATE.none)
			{
				none();
			}
			else if(st == (int)STATE.piki)
			{
				piki();
			}
			else if(st == (int)STATE.kresti)
			{
				kresti();
			}
			else if(st == (int)STATE.bubi)
			{
				bubi();
			}
			else if(st == (int)STATE.chervi)
			{
				chervi();
			}
			else {
				none();
			}
		}
		
		/// <summary>
		/// This method must list every bool the show methods set; a new state needs its bool added
		/// here, or two bools could stay true at once.
		/// </summary>
		public void stop()
		{
			m_animator.SetBool("isBlackFacedown", false);
			
			m_animator.SetBool("isRedFacedown", false);
			
			m_animator.SetBool("isBlackOrRed", false);
			
			m_animator.SetBool("isPiki", false);
			
			m_animator.SetBool("isKresti", false);
			
			m_animator.SetBool("isBubi", false);
			
			m_animator.SetBool("isChervi", false);
			
			m_animator.SetBool("isNone", false);
		}
		
		public int state()
		{
			return m_state;
		}
	}
}
