/*
 * Controls an animation child of a slot symbol. Awake registers the object with game and caches
 * the parent's Symbol and SpriteRenderer. animStart activates the object and hides the parent
 * sprite 0.4 s later. animStop, or a spin transition, cancels pending invokes, shows the sprite
 * again and deactivates the object. OnDestroy unregisters it from game.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots
{
	public class AnimPlayer : MonoBehaviour
	{
		protected Symbol         m_symbol;
		protected SpriteRenderer m_spriteParent;

		public AnimPlayer()
		{

		}

		void Awake()
		{
			game.addAnim(gameObject);

			GameObject parent = gameObject.transform.parent.gameObject;

			m_symbol       = parent.GetComponent<Symbol>();
			m_spriteParent = parent.GetComponent<SpriteRenderer>();
		}

		void Update()
		{
			if(game.isTransitionSpin())
			{
				CancelInvoke();

				if(m_spriteParent != null)
				{
					 m_spriteParent.enabled = true;
				}
				gameObject.SetActive(false);
				return;
			}

			if(game.isTransitionActive())
			{
			}
		}

		void OnDestroy()
		{
			game.delAnim(gameObject);
		}

		public void animStartDelay(float delay = 0.0f)
		{
			// A zero delay starts at once instead of scheduling through Invoke.
			if(delay == 0)
			{
				animStart();
				return;
			}

			Invoke("animStart", delay);
		}

		public void animStart()
		{
			gameObject.SetActive(true);
			Invoke("spriteParentDisable",0.4f);
		}

		public void spriteParentDisable()
		{
			if(m_spriteParent != null)
			{
				m_spriteParent.enabled = false;
			}
		}

		public void animStop()
		{
			CancelInvoke();

			if(m_spriteParent != null)
			{
				m_spriteParent.enabled = true;
			}
			gameObject.SetActive(false);
		}

		public int id()
		{
			return m_symbol.id;
		}
	}
}
