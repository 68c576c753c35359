using System;
using UnityEngine;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;

namespace SELSALIO.Common
{
	/// <summary>
	/// An image: a texture read from the engine's resources, downloaded from a URL (fromHttp) or
	/// uploaded to one (toHttp). A transfer answers its callback with an event whose data is this
	/// image and whose error is the HTTP one; an upload goes out as eventImageUploaded, which
	/// anyone may sign on.
	/// </summary>
	public class LGImage : LGObject
	{
		protected Texture2D m_image;

		public LGImage()
		{
			m_uniqueName = "image";
			m_image = null;
		}

		/// <summary>
		/// A blank 1x1 image, for a picture that could not be had.
		/// </summary>
		public static LGImage imageEmpty()
		{
			LGImage image = new LGImage();
			image.imageSet(new Texture2D(1, 1, TextureFormat.ARGB32, false));
			return image;
		}

		public string eventImageUploaded
		{
			get { return "/event/image/uploaded/" + m_uniqueId; }
		}

		public Texture2D image()
		{
			return m_image;
		}

		public void imageSet(Texture2D image)
		{
			m_image = image;
		}

		public void fromResource(string path)
		{
			m_image = UnityEngine.Resources.Load(path) as Texture2D;
		}

		/// <summary>
		/// size is the size the caller shows the image at; the texture is kept as downloaded.
		/// </summary>
		public void fromHttp(string url, Action<LGEvent> cb, Vector2 size)
		{
			// no address yet (a user whose data has not come): a download that failed
			if (url == null)
			{
				cb(LGEvent.lgEvent("LGEventImageDownloaded", 1, this, this));
				return;
			}
			LGHttpImage http = new LGHttpImage();
			http.queryImage(url, e => {
				if (!e.isError())
				{
					m_image = http.responseImage().image();
				}
				cb(LGEvent.lgEvent("LGEventImageDownloaded", e.m_error, this, this));
			});
		}

		/// <summary>
		/// Posts the image, as PNG when png is set, else as JPG; cb hears the answer on
		/// eventImageUploaded once.
		/// </summary>
		public void toHttp(string url, Action<LGEvent> cb, bool png)
		{
			LGHttp http = new LGHttp();
			http.headerAdd("Content-Type", png ? "image/png" : "image/jpeg");
			eventSign(eventImageUploaded, cb);
			http.query(url, png ? m_image.EncodeToPNG() : m_image.EncodeToJPG(), e => {
				eventSend(eventImageUploaded, this, e.m_error);
				eventUnsign(eventImageUploaded, cb);
			});
		}
	}
}
