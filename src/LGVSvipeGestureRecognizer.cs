/*
 * Turns one finger's touch track into swipe calls on m_target. touchesBegan stores the start point
 * and time. touchesMoved and touchesEnded compare the current point with that start through
 * isSwipe, which returns 0 for no swipe, 1 for down, 2 for up, 3 for right and 4 for left.
 * m_isRound and m_isVertical choose the detection rule, and round mode wins when both are set.
 * Once touchesMoved reports a swipe, m_localSwipeActive makes every later check in that gesture
 * return 0, and touchesEnded clears it again.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Game.Common;
using SELSALIO.Common;

public class LGVSvipeGestureRecognizer : LGObject
{
	/// <summary>
	/// Minimum travel along the swipe axis, in touch units. isSwipe multiplies it by 1.5 when not
	/// on a phone.
	/// </summary>
	public static int SWIPE_DRAG_HORIZ_MIN = 60;	
	/// <summary>
	/// Largest drift allowed across the swipe axis in vertical and horizontal modes; round mode
	/// does not use it.
	/// </summary>
	public static int SWIPE_DRAG_VERT_MAX = 120;	
	
	public LGVObject m_owner;

    public LGVActiveObject m_target;
    /// <summary>
    /// While true, isSwipe always returns 0, so a swipe found mid-drag fires at most once per
    /// gesture.
    /// </summary>
    public bool m_localSwipeActive;
    /// <summary>
    /// Read by touchesMoved as a request to restart tracking, and cleared after every move.
    /// </summary>
    public bool m_newSwipe;
    public bool m_isVertical;
    /// <summary>
    /// Round mode uses straight-line distance in any direction and is checked before m_isVertical.
    /// </summary>
    public bool m_isRound;

	private Vector3 startTouchPosition1 = new Vector3 ();
	private Vector3 startTouchPosition2 = new Vector3 ();

	private Vector3 previousTouchPosition1 = new Vector3 ();
	private Vector3 previousTouchPosition2 = new Vector3 ();

	/// <summary>
	/// Taken from LGCommon.now(). The 400 and 700 limits in isSwipe are in the same units as
	/// differences of that value.
	/// </summary>
	private long startTouchTime;

	public LGVSvipeGestureRecognizer() { }

	public void touchesBegan (Vector3 touch)
	{
		// z carries the event time, and isSwipe reads only x and y.
		touch.z = LGCommon.now();
		startTouchPosition1 = touch;
		startTouchTime = LGCommon.now();
	}


	public void touchesMoved (Vector3 touch)
	{
		touch.z = LGCommon.now();
		// Checking during the drag lets the swipe fire before the finger lifts.
		int swipeDetected = isSwipe(touch);

		// test on swiping
        if (swipeDetected == 1) {
            if (m_target != null) {
                m_target.swipeDown();                
            }
            m_localSwipeActive = true;
        } 
        if (swipeDetected == 2) {
            if (m_target != null) {
                m_target.swipeUp();                
            }
            m_localSwipeActive = true;
        } 
        if (swipeDetected == 3) {
            if (m_target != null) {
                m_target.swipeRight();                
            }
            m_localSwipeActive = true;
        } 
        if (swipeDetected == 4) {
            if (m_target != null) {
                m_target.swipeLeft();                
            }
            m_localSwipeActive = true;
        }

        // after rotation startTouchPosition will be changed if we moved out of swipe area
		if(m_newSwipe && LGCommon.now() - startTouchTime > 700) {
			touchesBegan(touch);
		}
        m_newSwipe = false;
	}


	public void touchesEnded (Vector3 touch)
	{
		touch.z = LGCommon.now();
		// If touchesMoved already fired, m_localSwipeActive is still true here, so this returns 0
		// and no second call is made.
		int swipe = isSwipe(touch);
        if (swipe == 1) {
            // swipe down
            if (m_target != null) {
                m_target.swipeDown();                
            }
        } 
        if (swipe == 2) {
            // swipe up
            if (m_target != null) {
                m_target.swipeUp();                
            }
        } 
        if (swipe == 3) {
            // swipe right
            if (m_target != null) {
                m_target.swipeRight();                
            }
        } 
        if (swipe == 4) {
            // swipe left
            if (m_target != null) {
                m_target.swipeLeft();                
            }
        } 
        m_localSwipeActive = false;
		// A fresh start time exists only after touchesBegan runs again.
		startTouchTime = 0;
	}
	
	
	int isSwipe(Vector3 touch)
	{			
        // Non-phone devices need 1.5 times the travel, for example 60 becomes 90.
        var increaseDragHorizMin = LGVRoot.current.isPhone() ? 1 : 1.5f;
        Vector3 p = touch;

        if(m_isRound) {
            // Compares squared distance to avoid a square root. 60*60/2 = 1800 gives about 42.4
            // units on a phone, and 2700 gives about 52 otherwise. The time window here is 400
            // rather than 700.
            if ((startTouchPosition1.x - p.x) * (startTouchPosition1.x - p.x) + (startTouchPosition1.y - p.y) * (startTouchPosition1.y - p.y) >= 
            SWIPE_DRAG_HORIZ_MIN * SWIPE_DRAG_HORIZ_MIN / 2 * increaseDragHorizMin &&
             LGCommon.now() - startTouchTime < 400 && !m_localSwipeActive) {
                // The larger axis decides the direction, and a tie counts as vertical.
                if (Mathf.Abs(startTouchPosition1.x - p.x) > Mathf.Abs(startTouchPosition1.y - p.y)) {
                    if (startTouchPosition1.x < p.x) {
                        logMsg("swipe right");

                        return 3;
                    } else {
                        logMsg("swipe left");
                        return 4;

                    }                        
                    
                } else { 
                    // A fall in y counts as a swipe down.
                    if (startTouchPosition1.y > p.y) {
                        logMsg("swipe down");
                        return 1;
                    } else {
                        logMsg("swipe up");
                        return 2;
                    }
                }
            }
        } else if (m_isVertical)
        {
            
            // Example on a phone: start (100,200) and now (130,120) give dy 80 ≥ 60, dx 30 ≤ 120
            // and dy > dx, so this returns 1 (down) if within 700.
            if(Mathf.Abs(startTouchPosition1.y-p.y) >= SWIPE_DRAG_HORIZ_MIN * increaseDragHorizMin
                     && Mathf.Abs(startTouchPosition1.x-p.x) <= SWIPE_DRAG_VERT_MAX
                     && Mathf.Abs(startTouchPosition1.y-p.y) > Mathf.Abs(startTouchPosition1.x-p.x)
                     && LGCommon.now() - startTouchTime < 700 && !m_localSwipeActive)
                    {
                        
                        //it's an up or down swipe
                        if (startTouchPosition1.y>p.y)
                        {
                            logMsg("swipe down");
                            return 1;
                        } else {
                            logMsg("swipe up");
                            return 2;
                        }
            }
        } else {
                // Example on a phone: start x 100, now x 200, y drift 20 gives 100 ≥ 60, so this
                // returns 3 (right). On a tablet the travel would need to reach 90.
                if (Mathf.Abs(startTouchPosition1.x-p.x) >= SWIPE_DRAG_HORIZ_MIN * increaseDragHorizMin
                    && Mathf.Abs(startTouchPosition1.y-p.y) <= SWIPE_DRAG_VERT_MAX
                    && Mathf.Abs(startTouchPosition1.x-p.x) > Mathf.Abs(startTouchPosition1.y-p.y)
                        && LGCommon.now() - startTouchTime < 700 && !m_localSwipeActive)
                    {
                        
                        //it's a left or right swipe
                    if (startTouchPosition1.x < p.x)
                        {
                        logMsg("swipe right");

                        return 3;
                        //Swipe right detected
						} else {
                        logMsg("swipe left");
                        return 4;

                        //Swipe left detected
						}
			}
		}
        // not swipe detected
        return 0;
	}












}
