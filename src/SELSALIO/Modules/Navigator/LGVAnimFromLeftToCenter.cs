/*
 * Slides a screen in from the left until it reaches x 0, over one width of its parent's
 * RectTransform. With a blueprint it moves mainContentPlace and, if present, BG, keeping their y
 * and z. Without one it moves this object's own transform to the origin. onLgStart computes both
 * ends and snaps to the start, onLgUpdate interpolates, and onLgStop snaps to the end.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Modules.Navigator
{
	public class LGVAnimFromLeftToCenter : LGVAnimBase
	{
        
        protected Vector3 startPosition;
        protected Vector3 endPosition;

        protected Vector3 startBGPosition;
        protected Vector3 endBGPosition;

        protected override void onLgStart()
        {
            if (this.bluePrint != null)
            {
                endPosition = new Vector3(0, this.bluePrint.mainContentPlace.localPosition.y,
                                                this.bluePrint.mainContentPlace.localPosition.z);
                // Width 800 and y 10 give an end of (0, 10, z) and a start of (-800, 10, z). The
                // parent must carry a RectTransform.
                startPosition = endPosition - Vector3.right * this.transform.parent.GetComponent<RectTransform>().rect.width;
                this.bluePrint.mainContentPlace.localPosition = startPosition;

                if (this.bluePrint.BG != null)
                {
                    endBGPosition = new Vector3(0, this.bluePrint.BG.localPosition.y,
                        this.bluePrint.BG.localPosition.z);
                    // BG starts the same width off to the left, so it arrives together with the
                    // content.
                    startBGPosition = endBGPosition - Vector3.right * this.transform.parent.GetComponent<RectTransform>().rect.width;
                    this.bluePrint.BG.localPosition = startBGPosition;
                }
            }
            else
            {
                endPosition = Vector3.zero;
                startPosition = -Vector3.right*this.transform.parent.GetComponent<RectTransform>().rect.width;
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

                // Vector3.Lerp clamps t to [0, 1]. At t 0.25 the example sits at x -600.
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
