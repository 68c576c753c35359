/*
 * Drives the profile avatar flow end to end with a harness and two peers. A PNG written to the
 * harness data folder is picked from the gallery, then rotated, then replaced by a camera capture.
 * Each result is checked inside h.runUntil: the server's copy of the photo, the local avatar.png,
 * and the other peer's view of the avatar attribute. pixel and image decode PNG bytes through a
 * 1×1 texture, which LoadImage resizes to the decoded image.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using SELSALIO.Common.Media;
using SELSALIO.Modules;

public class AvatarTests
{
	static readonly Color Red = new Color(1, 0, 0, 1);

	// the profile's take button, "select from album", the gallery plugin hands back a picture: it becomes the
	// avatar on the server (avatar 0, the user's own); rotate turns it a quarter and uploads it again; "take photo":
	// take the first camera's frame, again after changing the camera, accept: the second camera's frame, cropped
	// square, is the avatar
	[Fact]
	public void AvatarFromTheGalleryIsUploadedAndRotated()
	{
		using (Harness h = new Harness())
		using (Peer me = new Peer("face1", "pw", "Face"))
		using (Peer other = new Peer("look1", "pw", "Look"))
		{
			App.logon(h, "face1", "pw");
			LGVProfile profile = App.profile(h, "Face");

			Texture2D picture = new Texture2D(16, 16, TextureFormat.ARGB32, false);
			// The single red corner pixel is the marker later checks look for, to tell this
			// picture apart on the server.
			picture.SetPixel(0, 0, Red);
			string file = Path.Combine(h.data, "picked.png");
			File.WriteAllBytes(file, picture.EncodeToPNG());
			profile.onTakeTouch();
			LGApplication.app().modalmanager().getModal("LGVPicker2Buttons").GetComponent<LGVPicker2Buttons>().onButton2Touch();
			OpenGallery.Instance.OnPhotoPick(file);
			// The path is built from the user id, for example id 1234 gives
			// "/photos/34/001234.jpg".
			string url = "/photos/" + (me.id % 100).ToString("00") + "/" + me.id.ToString("000000") + ".jpg";
			Assert.True(h.runUntil(() => pixel(Peer.get(url), 0, 0) == Red && (string)other.proxy("/user/info/list", "<user id=\"" + other.id + "\" about=\"" + me.id + "\"/>")
				.Element("users").Element("user").Attribute("avatar") == "0"));

			profile.onRotateTouch();
			string saved = Path.Combine(h.data, "userData", "avatar.png");
			// In the 16×16 picture the red pixel set at (0,0) is expected at (0,15) after the
			// quarter turn, both on the server and in the saved file.
			Assert.True(h.runUntil(() => pixel(Peer.get(url), 0, 15) == Red && pixel(File.ReadAllBytes(saved), 0, 15) == Red));

			profile.onTakeTouch();
			LGApplication.app().modalmanager().getModal("LGVPicker2Buttons").GetComponent<LGVPicker2Buttons>().onButton1Touch();
			LGVModalCamera camera = LGApplication.app().modalmanager().getModal("LGVModalCamera").GetComponent<LGVModalCamera>();
			WebCamTexture frame = App.get<WebCamTexture>(camera, "webcamTexture");
			Image captured = App.get<Image>(camera, "capturedImage");
			Color first = frame.GetPixels(0, 0, 1, 1)[0];
			Assert.True(App.get<Button>(camera, "takePhotoButton").interactable);
			camera.onTakePhotoPress();
			Assert.True(h.runUntil(() => captured.gameObject.activeSelf && captured.overrideSprite.texture.GetPixel(0, 0) == first));
			camera.ButtonAgain();
			camera.onChangeCameraPress();
			Assert.True(h.runUntil(() => frame.isPlaying && frame.deviceName == WebCamTexture.devices[1].name));
			Color second = frame.GetPixels(0, 0, 1, 1)[0];
			// The two cameras must give different frames, or the final check could not tell which
			// capture was kept.
			Assert.NotEqual(first, second);
			camera.onTakePhotoPress();
			Assert.True(h.runUntil(() => captured.gameObject.activeSelf && captured.overrideSprite.texture.GetPixel(0, 0) == second));
			camera.onAcceptButtonPress();
			// The accepted image must be square with side equal to the frame height, and it must
			// carry the second camera's pixel.
			Assert.True(h.runUntil(() => image(Peer.get(url)) is Texture2D t && t.width == t.height && t.width == frame.height && t.GetPixel(0, 0) == second));
		}
	}

	static Color pixel(byte[] png, int x, int y)
	{
		return image(png).GetPixel(x, y);
	}

	static Texture2D image(byte[] png)
	{
		Texture2D t = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		t.LoadImage(png);
		return t;
	}
}
