/*
 * Targetless Anim carrying a countdown, in milliseconds of frame time, that AnimHandler reduces
 * each frame.
 */
namespace SELSALIO.Game.Slots
{
	public class AnimPause : Anim
	{
		protected int m_pause;
		
		public AnimPause(int delay = 1):base(null, "GetType", null)
		{
			m_pause = delay;
		}
		
		public int pause()
		{
			return m_pause;
		}
		
		public void minus(int value)
		{
			m_pause -= value;
		}
		
		public void nothing()
		{
			
		}
	}
}
