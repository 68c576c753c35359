/*
 * Slides a screen out to the left by one width of its parent's RectTransform. With a blueprint it
 * moves mainContentPlace and, if present, BG from x 0, keeping their y and z. Without one it moves
 * this object's own transform from the origin. onLgStart fixes both ends and snaps to the start,
 * onLgUpdate interpolates, and onLgStop snaps to the end.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Modules.Navigator
{
	public class LGVAnimFromCenterToLeft : LGVAnimBase
	{
        
        protected Vector3 startPosition;
        protected Vector3 endPosition;
        
        protected Vector3 startBGPosition;
        protected Vector3 endBGPosition;

        protected override void onLgStart()
        {
            if (this.bluePrint != null)
            {
                startPosition = new Vector3(0, this.bluePrint.mainContentPlace.localPosition.y,
                                                this.bluePrint.mainContentPlace.localPosition.z);
                // Width 800 and y 10 give a start of (0, 10, z) and an end of (-800, 10, z). The
                // parent must carry a RectTransform.
                endPosition = startPosition - Vector3.right* this.transform.parent.GetComponent<RectTransform>().rect.width;
                this.bluePrint.mainContentPlace.localPosition = startPosition;

                if (this.bluePrint.BG != null)
                {
                    startBGPosition = new Vector3(0, this.bluePrint.BG.localPosition.y,
                        this.bluePrint.BG.localPosition.z);
                    // BG gets its own endpoints, offset by the same width so it moves in step with
                    // the content.
                    endBGPosition = startBGPosition - Vector3.right * this.transform.parent.GetComponent<RectTransform>().rect.width;
                    this.bluePrint.BG.localPosition = startBGPosition;
                }
            }
            else
            {
                startPosition = Vector3.zero;
                endPosition = -Vector3.right* this.transform.parent.GetComponent<RectTransform>().rect.width;
                this.transform.localPosition = startPosition;
            }
        }
	    
        protected override void onLgStop()
        {
            if (this.bluePrint != null)
            {
                this.bluePrint.mainContentPlace.localPosition = endPosition;

                if (this.bluePrint.BG != null)
                {
                    this.bluePrint.BG.localPosition = endBGPosition;
                }
            }
            else
            {
                this.transform.localPosition = endPosition;
            }
        }
        
        protected override void onLgUpdate(float t)
        {
            if (this.bluePrint != null)
            {

                // Vector3.Lerp clamps t to [0, 1], so an overshooting last step still lands on the
                // end. At t 0.5 the example sits at x -400.
                this.bluePrint.mainContentPlace.localPosition = Vector3.Lerp(startPosition, endPosition, t);

                if (this.bluePrint.BG != null)
                {
                    this.bluePrint.BG.localPosition = Vector3.Lerp(startBGPosition, endBGPosition,t);
                }
            }
            else
            {
                this.transform.localPosition = Vector3.Lerp(startPosition, endPosition, t);
            }
        }
        
        
	}
}
