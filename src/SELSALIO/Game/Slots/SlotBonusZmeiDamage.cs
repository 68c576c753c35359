/*
 * Shows Ilya's damage as a five-segment bar by setting a Fill or Empty trigger on each segment's
 * animator.
 */
using UnityEngine;

namespace SELSALIO.Game.Slots
{
    public class SlotBonusZmeiDamage : MonoBehaviour
    {
        public Animator m_anim1;
        public Animator m_anim2;
        public Animator m_anim3;
        public Animator m_anim4;
        public Animator m_anim5;

        /// <summary>
        /// Each full 20 percent above zero empties one segment from the end: for example 55 is
        /// above 40, so segments 1 to 3 fill and 4 and 5 empty; 80 exactly falls in the over-60
        /// branch with two filled segments, and 20 or less, zero and negative values fill all five.
        /// </summary>
        public void damage(int proc)
        {
            if (proc >= 100)
            {
                m_anim1.SetTrigger("Empty");
                m_anim2.SetTrigger("Empty");
                m_anim3.SetTrigger("Empty");
                m_anim4.SetTrigger("Empty");
                m_anim5.SetTrigger("Empty");
                return;
            }
            if (proc > 80)
            {
                m_anim1.SetTrigger("Fill");
                m_anim2.SetTrigger("Empty");
                m_anim3.SetTrigger("Empty");
                m_anim4.SetTrigger("Empty");
                m_anim5.SetTrigger("Empty");
                return;
            }
            if (proc > 60)
            {
                m_anim1.SetTrigger("Fill");
                m_anim2.SetTrigger("Fill");
                m_anim3.SetTrigger("Empty");
                m_anim4.SetTrigger("Empty");
                m_anim5.SetTrigger("Empty");
                return;
            }
            if (proc > 40)
            {
                m_anim1.SetTrigger("Fill");
                m_anim2.SetTrigger("Fill");
                m_anim3.SetTrigger("Fill");
                m_anim4.SetTrigger("Empty");
                m_anim5.SetTrigger("Empty");
                return;
            }
            if (proc > 20)
            {
                m_anim1.SetTrigger("Fill");
                m_anim2.SetTrigger("Fill");
                m_anim3.SetTrigger("Fill");
                m_anim4.SetTrigger("Fill");
                m_anim5.SetTrigger("Empty");
                return;
            }
            m_anim1.SetTrigger("Fill");
            m_anim2.SetTrigger("Fill");
            m_anim3.SetTrigger("Fill");
            m_anim4.SetTrigger("Fill");
            m_anim5.SetTrigger("Fill");
        }
    }
}
