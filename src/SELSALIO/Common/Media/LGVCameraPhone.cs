using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace SELSALIO.Common.Media
{
	public class LGVCameraPhone : MonoBehaviour 
	{
		[SerializeField]
		protected RawImage cameraImage; //Вывод потокового видео
		[SerializeField]
		protected AspectRatioFitter cameraFitter; //Управление соотошением экрана для камеры
		[SerializeField]
		protected Image capturedImage; //Нарисованный кадр
		[SerializeField]
		protected Button takePhotoButton; //Кнопка сделать фотографию
		[SerializeField]
		protected Button againButton; //Кнопка повтора
		[SerializeField]
		protected Button closeButton; //Кнопка закрытия экрана камеры
		[SerializeField]
		protected Button acceptButton; //Кнопка подтверждения выбора фото
		[SerializeField]
		protected Button changeCameraButton; //Кнопка переключения камер (передняя / задняя)
		
		protected WebCamTexture webcamTexture;
		protected Sprite capturedSprite;
		protected int currentCameraNumber = -1; //Текущий номер камеры: -1 -> Камеры нет
		public static string cameraTakeEvent = "/event/user/camera/take";

		/// <summary>
		/// Resets the buttons first, then opens the first camera. With no camera the take button is
		/// disabled and no texture is created.
		/// </summary>
		private void OnEnable()
		{
			//Срабатывает при открытии экрана
			onAgainButtonPress();

			WebCamDevice[] devices = WebCamTexture.devices;
			
			//Проверим наличие устройств для получения потокового видео
			if(devices.Length > 1)
			{
				//Есть камеры -> нужно активировать кнопку переключения камер
				changeCameraButton.gameObject.SetActive(true);
			}
			else if(devices.Length > 0)
			{
				//Есть всего одна камера -> деактивируем кнопку переключения камер
				changeCameraButton.gameObject.SetActive(false);
			}
			else
			{
				//Камер нет -> запретить снимать
				currentCameraNumber = -1;
				takePhotoButton.interactable = false;
				changeCameraButton.gameObject.SetActive(false);
				return;
			}
			
			currentCameraNumber = 0;
			
			// Requests 256x256 at 12 fps. The device may deliver another size, so sizes are always
			// read back from the texture.
			webcamTexture = new WebCamTexture(devices[currentCameraNumber].name, 256, 256, 12);
			cameraImage.material.mainTexture = webcamTexture;
			
			webcamTexture.Play();
			cameraFitter.aspectRatio = (float)webcamTexture.width / (float)webcamTexture.height;
		}

		/// <summary>
		/// Stopping here releases the camera whenever the screen is hidden.
		/// </summary>
		private void OnDisable()
		{
			//Останвливаем поток
			if(webcamTexture != null)
			{
				webcamTexture.Stop();
			}
		}
		
		public void onAgainButtonPress()
		{
			//Срабатывает при нажатии на @Again Button
			capturedImage.gameObject.SetActive(false);			//Отключим вывод сделанной фотографии
			takePhotoButton.gameObject.SetActive(true);			//Активируем кнопку сделать снимок
			againButton.gameObject.SetActive(false);			//Деактивируем кнопку повторить
			acceptButton.gameObject.SetActive(false);			//Деактивируем кнопку подтверждения выбора фото
			
			WebCamDevice[] devices = WebCamTexture.devices;		//Проверим наличие устройств для получения потокового видео
			
			if(devices.Length > 1)
			{
				changeCameraButton.gameObject.SetActive(true); //Если больше одной камеры, нужно активировать кнопку переключения камер
			}
			else
			{
				changeCameraButton.gameObject.SetActive(false);
			}
		}
		
		public void onChangeCameraPress()
		{
			//Срабатывает при нажатии на @Change Camera
			StartCoroutine(ChangeCamera());
		}
		
		private IEnumerator ChangeCamera()
		{
			//Срабатывает при нажатии на @Change Camera
			//Меняет камеру -> передняя <-> задняя
			
			//Когда мы меняем камеру ставим на паузу поток видео
			webcamTexture.Stop();
			
			yield return new WaitForEndOfFrame();
			currentCameraNumber ++;
			
			WebCamDevice[] devices = WebCamTexture.devices;
			// Cycles through all devices and wraps to 0, so with two cameras the index goes 0, 1,
			// 0.
			if(currentCameraNumber >= devices.Length)
			{
				currentCameraNumber = 0;
			}
			webcamTexture.deviceName = devices[currentCameraNumber].name;
			
			webcamTexture.Play();
			
			// The ratio is read one frame after Play so the new device's size is used.
			yield return new WaitForEndOfFrame();
			cameraFitter.aspectRatio = (float)webcamTexture.width / (float)webcamTexture.height;
		}
		
		public void onTakePhotoPress()
		{
			//Срабатывает при нажатии на @Take Photo
			//Делает скриншот и передает `Sprite` на обработку (кадрирование/подгонку под доступный размер)
			StartCoroutine(SaveScreenshot());
		}
		
		public void onCloseButtonPress()
		{
			LGMedia.Close();
		}
		
		public void onAcceptButtonPress()
		{
			//Срабатывает при нажатии на @Accept
			LGMedia.imageUploaded(capturedSprite);
			onCloseButtonPress();
		}
		
		private IEnumerator SaveScreenshot()
		{
			// Waits for the end of the frame so the current camera frame is read.
			yield return new WaitForEndOfFrame();
			
			// Centred square crop: 640x480 gives size 480 with offsets 80 and 0.
			int newSize = Mathf.Min(webcamTexture.width, webcamTexture.height);
			int newOffsetW = (webcamTexture.width - newSize) / 2;
			int newOffsetH = (webcamTexture.height - newSize) / 2;
			
			//The size argument specifies a square texture.
			Texture2D tex = new Texture2D(newSize, newSize, TextureFormat.RGB24, false);

			// The angle is brought into 0..360. Both 0 and 360 take the plain copy branch.
			int rotAngle = -webcamTexture.videoRotationAngle;
			while(rotAngle < 0)
			{
				rotAngle += 360;
			}
			while(rotAngle > 360)
			{
				rotAngle -= 360;
			}
			
			if(rotAngle == 180)
			{
				// Row i of the crop is written, reversed, to row newSize-1-i.
				for(int i = 0; i < newSize; i++)
				{
					Color[] pix = webcamTexture.GetPixels(newOffsetW, newOffsetH + i, newSize, 1);
					System.Array.Reverse(pix);
					tex.SetPixels(0, newSize - 1 - i, newSize, 1, pix);
				}
			}
			else if(rotAngle == 270)
			{
				for(int i = 0; i < newSize; i++)
				{
					// Column i of the crop becomes row newSize-1-i.
					Color[] pix = webcamTexture.GetPixels(newOffsetW + i, newOffsetH, 1, newSize);
					tex.SetPixels(0, newSize - 1 - i, newSize, 1, pix);
				}
			}
			else if(rotAngle == 90)
			{
				for(int i = 0; i < newSize; i++)
				{
					// Row i of the crop becomes column newSize-1-i.
					Color[] pix = webcamTexture.GetPixels(newOffsetW, newOffsetH + i, newSize, 1);
					tex.SetPixels(newSize - 1 - i, 0, 1, newSize, pix);
				}
			}
			else
			{
				Color[] pix = webcamTexture.GetPixels(newOffsetW, newOffsetH, newSize, newSize);
				tex.SetPixels(pix);
			}
			
			tex.Apply();
			
			int minSize = tex.height;
			// The texture is already square, so the rect covers all of it. The pivot is the
			// bottom-left corner.
			capturedSprite = Sprite.Create(tex,
			                               new Rect((tex.width - tex.height) / 2, 0, minSize, minSize),
			                               new Vector2(0.0f, 0.0f));
			capturedImage.overrideSprite = capturedSprite;
			
			
			capturedImage.gameObject.SetActive(true);
			takePhotoButton.gameObject.SetActive(false);
			againButton.gameObject.SetActive(true);
			acceptButton.gameObject.SetActive(true);
			changeCameraButton.gameObject.SetActive(false);
		}
		
		private void Update()
		{
			if(webcamTexture != null)
			{
				//Выводим изображение с правильным разворотом исходя из положения экрана
				int rotAngle = -webcamTexture.videoRotationAngle;
				
				while(rotAngle < 0)
				{
					rotAngle += 360;
				}
				while(rotAngle > 360)
				{
					rotAngle -= 360;
				}
				
				Quaternion rotation = Quaternion.Euler(0.0f, 0.0f, rotAngle);
				cameraImage.transform.rotation = rotation;
			}
		}
	}
}
