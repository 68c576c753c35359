/*
 * Static helpers that turn camera and gallery actions into event-manager events: takePhoto sends
 * the camera-open event, imageUploaded sends the camera-take event with the picked sprite, and
 * Close sends the close event, while uploadPhoto hands off to the OpenGallery singleton.
 */
using UnityEngine;
using UnityEngine.UI;


using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Common.Media
{
    public class LGMedia : LGObject
    {
		public static string eventCameraOpen = "/event/user/camera/open";
		/// <summary>
		/// Same string as LGVCameraPhone.cameraTakeEvent.
		/// </summary>
		public static string eventCameraTake = "/event/user/camera/take";
		public static string eventCameraClose = "/event/user/camera/close";

		public LGMedia()
		{
		}

		public static void takePhoto()
		{
			LGEventManager.manager().eventSend(LGEventManager.manager(), eventCameraOpen, null);
		}

		public static void uploadPhoto()
		{
			OpenGallery.Instance.ButtonOpenGallery();
		}

		public static void imageUploaded(Sprite capturedSprite)
		{
			((LGObject)LGEventManager.manager()).eventSend(eventCameraTake, capturedSprite, 0);
		}

		public static void Close()
		{
			((LGObject)LGEventManager.manager()).eventSend(eventCameraClose, null, 0);
		}
    }
}
