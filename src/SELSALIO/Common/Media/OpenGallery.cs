/*
 * Android gallery bridge. Each enabled instance becomes the static Instance and is kept across
 * scene loads. ButtonOpenGallery calls a static OpenGallery method on a Java binder class, passing
 * the current Unity activity. The picked file path comes back through OnPhotoPick, which starts
 * LoadImage to read the file, cut a centered square sprite and pass it to LGMedia.imageUploaded.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace SELSALIO.Common.Media
{
	public class OpenGallery : MonoBehaviour {

		public static OpenGallery Instance;

		void OnEnable()
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}

		public void ButtonOpenGallery ()
		{
			// AndroidJavaClass and AndroidJavaObject work only on Android.
			AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = new AndroidJavaObject("com.company.gallery.UnityBinder");
			jo.CallStatic("OpenGallery", ajc.GetStatic<AndroidJavaObject>("currentActivity"));
		}
		
		//Этот метод вызывается из класса JavaKotlin
		public void OnPhotoPick (string path)
		{
			Debug.LogWarning("OpenGallery.OnPhotoPick 1");
			StartCoroutine(LoadImage(path));
			Debug.LogWarning("OpenGallery.OnPhotoPick 2");
		}

		IEnumerator LoadImage(string url) {
			Debug.LogWarning("OpenGallery.LoadImage("+url+") 1");
			WWW www = new WWW("file://" + url);
			Debug.LogWarning("OpenGallery.LoadImage(url) 2");
			yield return www;
			Debug.LogWarning("OpenGallery.LoadImage(url) 3");
			
			Texture2D tex = www.texture;
			Debug.LogWarning("OpenGallery.LoadImage(url) 4");
			// A texture narrower than 16 pixels ends the coroutine with no event sent.
			if(tex.width < 16) yield break;
			Debug.LogWarning("OpenGallery.LoadImage(url) 5");
			
			int minSize = tex.height < tex.width ? tex.height : tex.width;
			Debug.LogWarning("OpenGallery.LoadImage(url) 6");
			// The square uses the shorter side, centered on the longer one: 1200x1600 gives the
			// rect (0, 200, 1200, 1200).
			Sprite capturedSprite = Sprite.Create(tex,
			                                      new Rect(minSize == tex.height ? (tex.width - tex.height) / 2 : 0, minSize == tex.width ? (tex.height - tex.width) / 2 : 0, minSize, minSize),
											      new Vector2(0.0f, 0.0f)
													);

			Debug.LogWarning("OpenGallery.LoadImage(url) 7");
			LGMedia.imageUploaded(capturedSprite);
			Debug.LogWarning("OpenGallery.LoadImage(url) 8");
		}
	}
}
