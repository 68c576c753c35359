/*
 * Static helpers that lock the screen to portrait, lock it to landscape, or let it rotate freely;
 * each sets Screen.orientation and all four autorotation flags together, so no flag is left over
 * from an earlier mode.
 */
using UnityEngine;

namespace SELSALIO.Game.Slots
{
	public class SlotOrientation
	{
        //устанавливает режим интерфейса в портретной ориентации
        public static void setOrientationPortraitOnly()
        {
            // An upside-down portrait screen is kept as it is; any other orientation is forced to
            // Portrait, and the flags below then allow turns only between the two portrait
            // variants.
            if (Screen.orientation != ScreenOrientation.Portrait && Screen.orientation != ScreenOrientation.PortraitUpsideDown)
            {
                Screen.orientation = ScreenOrientation.Portrait;
            }
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
        }

        //устанавливает режим интерфейса в пейзажной ориентации
        public static void setOrientationLandscapeOnly()
        {
            // A screen already in either landscape side is left alone; the flags below then allow
            // turns only between the two landscape sides.
            if (Screen.orientation != ScreenOrientation.Landscape && Screen.orientation != ScreenOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeRight)
            {
                Screen.orientation = ScreenOrientation.Landscape;
            }
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
        }

        //разрешает сплошную ориентацию интерфейса, с поворотом на голове, пейзажем и т.д.
        public static void setOrientationFree()
        {
            // AutoRotation lets the device follow its sensor, limited to the orientations whose
            // autorotate flag is true.
            Screen.orientation = ScreenOrientation.AutoRotation;
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
        }
    }
}
