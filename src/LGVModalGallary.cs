/*
 * Lets the user pick a photo from the Android gallery and passes it on as a square sprite.
 * Enabling the dialog calls a Java binder with the current activity to open the gallery.
 * OnPhotoPick receives the chosen file path, LoadImage loads and crops the image, and
 * onAcceptButtonPress sends the sprite with LGVModalCamera.cameraTakeEvent and then closes the
 * dialog.
 */
using UnityEngine;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;
using UnityEngine.UI;
using System.IO;
using System.Collections;

// LGVModalGallary

public class LGVModalGallary : LGVModal
{
    [SerializeField] protected Button closeButton = null;
    protected Sprite capturedSprite = null;

    void OnEnable()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = new AndroidJavaObject("com.company.gallery.UnityBinder");
        jo.CallStatic("OpenGallery", jc.GetStatic<AndroidJavaObject>("currentActivity"));
    }

    public void OnPhotoPick(string path)
    {
        StartCoroutine(LoadImage(path));
    }

    IEnumerator LoadImage(string url)
    {
        WWW www = new WWW("file://" + url);
        yield return www;

        Texture2D tex = www.texture;

        // An image narrower than 16 pixels is dropped, nothing is sent and the dialog stays open.
        if (tex.width < 16)
        {
            yield break;
        }
        
        int minSize = Mathf.Min(tex.width, tex.height);
        // Crops the centred square: a 1200x800 image gives minSize 800 and a rect starting at
        // (200, 0).
        capturedSprite = Sprite.Create(tex, new Rect((tex.width - minSize) / 2, (tex.height - minSize) / 2, minSize, minSize), Vector2.zero);

        onAcceptButtonPress();
    }

    public void onCloseButtonPress()
    {
        LGApplication.app().modalmanager().modalHide(typeof(LGVModalGallary), true);
    }

    public void onAcceptButtonPress()
    {
        eventSend(LGVModalCamera.cameraTakeEvent, capturedSprite, 0);
        onCloseButtonPress();
    }
}
