/*
 * Transition with no motion: onLgUpdate does nothing, so lgUpdate only counts time until length
 * has elapsed.
 */
using UnityEngine;
using UnityEngine.UI;
namespace SELSALIO.Modules.Navigator
{
	public class LGVAnimNoAnim : LGVAnimBase
	{
        
        protected Vector3 startPosition;
        protected Vector3 endPosition;

        protected override void onLgStart()
        {
            if (this.bluePrint != null)
            {
            }
            else
            {
                this.transform.localPosition = Vector3.zero;
            }
        }
	    
        protected override void onLgStop()
        {
            // Zeroes this object's own position even when a blueprint exists, whereas onLgStart
            // does so only when there is none.
            this.transform.localPosition = Vector3.zero;
            if (this.bluePrint != null)
            {
            }
            else
            {
                this.transform.localPosition = Vector3.zero;
            }
        }
        
        protected override void onLgUpdate(float t)
        {
        }
	}
}
