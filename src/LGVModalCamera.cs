/*
 * Shows a live webcam preview inside a modal, lets the user switch between cameras, capture a
 * square photo, retake it, and then accept or close. Opening the modal resets the buttons through
 * ButtonAgain, picks the first device and starts streaming into cameraImage, and closing it stops
 * the stream. Capturing copies the centre square of the current frame into a new texture, undoing
 * the device's video rotation, and shows it as a sprite. Accepting sends that sprite with
 * cameraTakeEvent and hides the modal, and Update keeps the preview rotated each frame.
 */
using UnityEngine;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;
using UnityEngine.UI;
using SELSALIO.Modules.Navigator;
using SELSALIO.Common.Events;
using System.IO;
using System.Collections;

// LGVModalCamera

public class LGVModalCamera : LGVModal
{
    /// <summary>
    /// Event path sent with the captured sprite when the user accepts the photo.
    /// </summary>
    public static string cameraTakeEvent = "/event/user/camera/take";

    [SerializeField] protected RawImage       cameraImage = null;
    [SerializeField] protected AspectRatioFitter cameraFitter = null;
    [SerializeField] protected Image          capturedImage = null;

    [SerializeField] protected Button         takePhotoButton = null;
    [SerializeField] protected Button         againButton = null;
    [SerializeField] protected Button         closeButton = null;
    [SerializeField] protected Button         acceptButton = null;

    [SerializeField] protected Button         changeCameraButton = null;

    protected WebCamTexture webcamTexture = null;

    protected Sprite capturedSprite = null;
    /// <summary>
    /// Index into WebCamTexture.devices; -1 means no device is in use.
    /// </summary>
    protected int currentCameraNumber = -1;

    void OnEnable()
    {
        // Each time the modal opens it starts in live-preview mode, with any earlier capture
        // hidden.
        ButtonAgain();

        WebCamDevice[] devices = WebCamTexture.devices;
        
        if (devices.Length > 1)
        {
            changeCameraButton.gameObject.SetActive(true);
        }
        else if (devices.Length > 0)
        {
            changeCameraButton.gameObject.SetActive(false);
        }
        else
        {
            // With no devices, no new texture is created and taking a photo is disabled.
            currentCameraNumber = -1;
            takePhotoButton.interactable = false;
            changeCameraButton.gameObject.SetActive(false);

            return;
        }
        
        currentCameraNumber = 0;

        // Width, height and frame rate are only requested; the device may deliver other
        // dimensions.
        webcamTexture = new WebCamTexture(devices[currentCameraNumber].name, 256, 256, 12);
        cameraImage.material.mainTexture = webcamTexture;
        webcamTexture.Play();

        // Uses the texture's actual size, so a 640x480 stream gives a ratio of about 1.333.
        cameraFitter.aspectRatio = (float)webcamTexture.width / (float)webcamTexture.height;
    }

    void OnDisable()
    {
        if (webcamTexture != null)
        {
            webcamTexture.Stop();
        }
    }

    public void ButtonAgain()
    {
        capturedImage.gameObject.SetActive(false);
        takePhotoButton.gameObject.SetActive(true);
        againButton.gameObject.SetActive(false);
        acceptButton.gameObject.SetActive(false);

        WebCamDevice[] devices = WebCamTexture.devices;
        
        if (devices.Length > 1)
        {
            changeCameraButton.gameObject.SetActive(true);
        }
        else
        {
            changeCameraButton.gameObject.SetActive(false);
        }
    }

    public void onChangeCameraPress()
    {
        StartCoroutine(ChangeCamera());
    }

    IEnumerator ChangeCamera()
    {
        // Needs webcamTexture to exist; the change button is shown only when there is more than
        // one device.
        webcamTexture.Stop();

        yield return new WaitForEndOfFrame();
        
        // Cycles through the devices; with two devices the index goes 0, 1, then wraps to 0.
        ++currentCameraNumber;
        WebCamDevice[] devices = WebCamTexture.devices;

        if (currentCameraNumber >= devices.Length)
        {
            currentCameraNumber = 0;
        }

        webcamTexture.deviceName = devices[currentCameraNumber].name;
        webcamTexture.Play();

        // Waits a frame after Play so the width and height reflect the new device.
        yield return new WaitForEndOfFrame();
        cameraFitter.aspectRatio = (float)webcamTexture.width / (float)webcamTexture.height;
    }

    public void onTakePhotoPress()
    {
        StartCoroutine(SaveScreenshot());
    }

    public void onCloseButtonPress()
    {
        LGApplication.app().modalmanager().modalHide(typeof(LGVModalCamera), true);
    }

    public void onAcceptButtonPress()
    {
        eventSend(cameraTakeEvent, capturedSprite, 0);
        onCloseButtonPress();
    }

    IEnumerator SaveScreenshot()
    {
        // Reads pixels only after the frame has finished rendering.
        yield return new WaitForEndOfFrame();
        
        // Crops the centre square; 640x480 gives newSize 480, newOffsetW 80 and newOffsetH 0.
        int newSize = Mathf.Min(webcamTexture.width, webcamTexture.height);
        int newOffsetW = (webcamTexture.width - newSize) / 2;
        int newOffsetH = (webcamTexture.height - newSize) / 2;

        Texture2D tex = new Texture2D(newSize, newSize, TextureFormat.RGB24, false);

        // Brings the negated rotation into 0..360, so a rotation angle of 90 becomes 270.
        int rotAngle = -webcamTexture.videoRotationAngle;

        while (rotAngle < 0)
        {
            rotAngle += 360;
        }

        while (rotAngle > 360)
        {
            rotAngle -= 360;
        }

        // For 180, each source row is reversed and written to the mirrored row.
        if (rotAngle == 180)
        {
            for (int i = 0; i < newSize; ++i)
            {
                Color[] c = webcamTexture.GetPixels(newOffsetW, newOffsetH + i, newSize, 1);
                System.Array.Reverse(c);
                tex.SetPixels(0, newSize - 1 - i, newSize, 1, c);
            }
        }
        else if (rotAngle == 270)
        {
            // For 270, source column i becomes destination row newSize-1-i.
            for (int i = 0; i < newSize; ++i)
            {
                Color[] c = webcamTexture.GetPixels(newOffsetW + i, newOffsetH, 1, newSize);
                tex.SetPixels(0, newSize - 1 - i, newSize, 1, c);
            }
        }
        else if (rotAngle == 90)
        {
            // For 90, source row i becomes destination column newSize-1-i.
            for (int i = 0; i < newSize; ++i)
            {
                Color[] c = webcamTexture.GetPixels(newOffsetW, newOffsetH + i, newSize, 1);
                tex.SetPixels(newSize - 1 - i, 0, 1, newSize, c);
            }
        }
        else
        {
            Color[] c = webcamTexture.GetPixels(newOffsetW, newOffsetH, newSize, newSize);
            tex.SetPixels(c);
        }

        // Uploads the SetPixels changes so the sprite shows them.
        tex.Apply();

        int minSize = tex.height;
        // The texture is square, so the rect starts at x 0 and covers the whole texture.
        capturedSprite = Sprite.Create(tex, new Rect((tex.width - tex.height) / 2, 0, minSize, minSize), Vector2.zero);

        capturedImage.overrideSprite = capturedSprite;

        // Switches to review mode: only retake and accept are offered, and switching cameras is
        // hidden.
        capturedImage.gameObject.SetActive(true);
        takePhotoButton.gameObject.SetActive(false);
        againButton.gameObject.SetActive(true);
        acceptButton.gameObject.SetActive(true);
        changeCameraButton.gameObject.SetActive(false);
    }

    void Update()
    {
        if (webcamTexture != null)
        {
            // Rotates the preview by the same normalized angle the capture uses, so the preview
            // and the photo match.
            int angle = -webcamTexture.videoRotationAngle;
        
            while (angle < 0)
            {
                angle += 360;
            }
        
            while (angle > 360)
            {
                angle -= 360;
            }
        
            Quaternion rotation = Quaternion.Euler(0, 0, angle);
            cameraImage.transform.rotation = rotation;
        }
    }
}
