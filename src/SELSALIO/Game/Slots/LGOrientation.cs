/*
 * Static helpers that lock the screen to portrait, lock it to landscape, or let it rotate freely,
 * by setting Unity's Screen.orientation and its four autorotation flags; the class keeps no state.
 */
using UnityEngine;

namespace SELSALIO.Game.Slots {
	public class LGOrientation
	{
		public LGOrientation ()
		{
		}
		
		public static void setOrientationPortraitOnly() {
			// Forces Portrait only when the screen is in neither portrait pose, so a screen that
			// is already upside-down portrait stays as it is.
			if (Screen.orientation != ScreenOrientation.Portrait 
				&& Screen.orientation != ScreenOrientation.PortraitUpsideDown) 
				Screen.orientation = ScreenOrientation.Portrait;
			
			Screen.autorotateToLandscapeLeft = false;
			Screen.autorotateToLandscapeRight = false;
			Screen.autorotateToPortrait = true;
			Screen.autorotateToPortraitUpsideDown = true;
		}
		
		public static void setOrientationLandscapeOnly() {
			if (Screen.orientation != ScreenOrientation.Landscape
				&& Screen.orientation != ScreenOrientation.Landscape
				&& Screen.orientation != ScreenOrientation.LandscapeRight) 
				Screen.orientation = ScreenOrientation.Landscape;
			
			Screen.autorotateToLandscapeLeft = true;
			Screen.autorotateToLandscapeRight = true;
			Screen.autorotateToPortrait = false;
			Screen.autorotateToPortraitUpsideDown = false;
		}
		
		public static void setOrientationFree() {
			// AutoRotation hands orientation to the device, limited by the four flags set below.
			Screen.orientation = ScreenOrientation.AutoRotation;
			Screen.autorotateToLandscapeLeft = true;
			Screen.autorotateToLandscapeRight = true;
			Screen.autorotateToPortrait = true;
			Screen.autorotateToPortraitUpsideDown = true;
		}
	}
}
