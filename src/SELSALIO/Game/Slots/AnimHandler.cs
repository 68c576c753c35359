/*
 * Queues Anim calls and timed pauses and drains them in Update. Each frame it first counts an
 * active pause down by the frame time in milliseconds, then plays queued calls in order until it
 * reaches an AnimPause, which becomes the new active pause and ends that frame. Awake must run
 * before add or pause, since it creates the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Game.Slots
{
	public class AnimHandler : MonoBehaviour
	{
		protected List<Anim>  m_listAnim;
		protected AnimPause   m_animPause;

		public AnimHandler()
		{
			
		}
		
		public void pause(int delay = 1)
		{
			m_listAnim.Add (new AnimPause(delay)); 
		}
		
		public void add(MonoBehaviour obj, string method, object value = null)
		{
			m_listAnim.Add(new Anim(obj, method, value));
		}
		
		public void clear()
		{
			m_listAnim.Clear();
			m_animPause = null;
		}
		
		private void Awake()
		{
			m_listAnim = new List<Anim>();
		}
		
		private void Update()
		{
			if(m_animPause != null)
			{
				m_animPause.minus(updateTime());
				
				if(m_animPause.pause() <= 0)
				{
					m_animPause = null;
				}
				else {
					return;
				}
			}
			
			if(m_listAnim.Count == 0)
			{
				return;
			}
			
			Anim    anim;
			
			do
			{
				anim    = next();
				
				if(anim is AnimPause)
				{
					m_animPause = anim as AnimPause;
					return;
				}
				
			}while(anim != null);
		}
		
		protected Anim next()
		{
			if(m_listAnim.Count == 0)
			{
				return null;
			}
			
			Anim anim = m_listAnim[0];
			
			// The entry is removed before it plays, so anything play adds lands behind the
			// remaining queue.
			m_listAnim.Remove(anim);
			anim.play();
			
			return anim;
		}

		
		protected int updateTime()
		{
			return (int)(Time.deltaTime * 1000);
		}
	}
}
