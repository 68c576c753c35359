/*
 * Reads and writes files under Unity's persistentDataPath in four forms: raw bytes, text, parsed
 * LGData and Texture2D images. Every load and save puts persistentDataPath in front of the
 * caller's relative path and stores the full path in m_path. It then checks the parent folder
 * (load) or creates it (save) before touching the file. LGFileString replaces the byte buffer with
 * a string, LGFileData converts that string to and from LGData around the base calls, and
 * LGFileImage decodes or encodes the image by its file extension.
 */
using System;
using System.IO;
using SELSALIO.Common;

namespace SELSALIO.Common.File {
	public class LGFile : LGObjectUpdate {
		
		protected byte[] m_content;
		protected string m_path;
		
		public LGFile() {}
		
		public static bool deleteDir (string path) {
			
			// Deletes the folder that holds the last path segment, with all its contents. Example:
			// "saves/slot1/data.txt" removes persistentDataPath/saves/slot1. For a bare "data.txt"
			// the last '/' sits exactly at persistentDataPath.Length, so nothing is deleted and
			// true is returned. Returns false only when that folder does not exist.
			path = UnityEngine.Application.persistentDataPath+"/"+path;
			
			// Only a path with a folder component below persistentDataPath deletes anything.
			if(path.LastIndexOf('/') > UnityEngine.Application.persistentDataPath.Length) {								// extract path
				int index = path.LastIndexOf('/');
				var newpath = path.Remove(index);
					
				if (!(Directory.Exists(newpath))) 
					return false;
				
				Directory.Delete(newpath, true);
			}
			
			return true;
		}
		
		/// <summary>
		/// Returns false when the parent folder or the file is missing; m_content is reset first,
		/// so a failed load leaves no earlier bytes behind.
		/// </summary>
		virtual public bool load(string path) {
			
			path = UnityEngine.Application.persistentDataPath+"/"+path;
			
			m_path = path;
			m_content = null;
			
			if(m_path.Contains("/")) {								// extract path
				int index = m_path.LastIndexOf('/');				
				var newpath = m_path.Remove(index);
					
				if (!(Directory.Exists(newpath))) 
					return false;
			}
			
			if (System.IO.File.Exists(m_path))								// check file no exist
				m_content = System.IO.File.ReadAllBytes(m_path);
			
			return !(m_content == null);
		}
		
		/// <summary>
		/// Creates any missing parent folders, writes m_content and reports success by whether the
		/// file now exists.
		/// </summary>
		virtual public bool save(string path) {						
			
			path = UnityEngine.Application.persistentDataPath+"/"+path;
			
			m_path = path;
			
			if (m_path.Contains("/")) {								// extract path
				int index = m_path.LastIndexOf('/');
				var newpath = m_path.Remove(index);
					
				if (!(Directory.Exists(newpath))) 
					Directory.CreateDirectory(newpath);
			}
			
			System.IO.File.WriteAllBytes(m_path, m_content);					// save file
			
			return System.IO.File.Exists(path);
		}
		
		public object content() {
			return m_content;
		}
		
		/// <summary>
		/// Anything other than a byte array sets m_content to null.
		/// </summary>
		public void contentSet(object content) { 
			m_content = content as byte[];	
		}
	}
	
	public class LGFileString : LGFile {
		protected string m_contentStr;
		
		public LGFileString() {}
		
		/// <summary>
		/// Text version of load: fills m_contentStr instead of m_content and follows the same
		/// folder and file checks.
		/// </summary>
		override public bool load(string path) {
			
			path = UnityEngine.Application.persistentDataPath+"/"+path;
			
			m_path = path;
			m_contentStr = null;
			
			if(m_path.Contains("/")) {								// extract path
				int index = m_path.LastIndexOf('/');				
				var newpath = m_path.Remove(index);
					
				if (!(Directory.Exists(newpath))) 
					return false;
			}
			
			if (System.IO.File.Exists(m_path))								// check file no exist
				m_contentStr = System.IO.File.ReadAllText(m_path);
				
			return !(m_contentStr == null);
		}
		
		override public bool save(string path) {						
			
			path = UnityEngine.Application.persistentDataPath+"/"+path;
			
			m_path = path;
			
			if (m_path.Contains("/")) {								// extract path
				int index = m_path.LastIndexOf('/');
				var newpath = m_path.Remove(index);
					
				if (!(Directory.Exists(newpath))) 
					Directory.CreateDirectory(newpath);
			}
			
			System.IO.File.WriteAllText(m_path, m_contentStr);							// save file
			
			return System.IO.File.Exists(path);
		}
		
		public string contentString() {
			return m_contentStr;	
		}
		
		public void contentStringSet(string content) {
			m_contentStr = content;
		}
	}
	
	public class LGFileData : LGFileString {
		protected LGData m_contentData;
		
		public LGFileData() {}
		
		/// <summary>
		/// The base call adds the path prefix and reads the text; parsing happens only when that
		/// read succeeded.
		/// </summary>
		override public bool load(string path) {
			
			if (!base.load(path))
				return false;
			
			m_contentData = new LGData();
			m_contentData.fromString(this.contentString());
			
			return true;
		}
		
		/// <summary>
		/// m_contentData must be set before saving, because its text becomes m_contentStr. The
		/// relative path is passed on because the base save adds the prefix.
		/// </summary>
		override public bool save(string path) {			
			
			m_path = path;
			
			m_contentStr = m_contentData.toString();
			
			if (!base.save(path))
				return false;
			
			return true;
		}
		
		public LGData contentData() {
			return m_contentData;	
		}
		
		public void contentDataSet(LGData content) {
			m_contentData = content;
		}
	}
	
	public class LGFileImage : LGFile {
		protected UnityEngine.Texture2D m_image;
		protected string m_format;
		
		public LGFileImage() {}
		
		public bool isPNG() {						// check png format
			return m_format == "png";
		}
		
		public bool isJPG() {						// check jpg format
			return m_format == "jpg";
		}
		
		public void setPNG() {						// set png format
			m_format = "png";
		}
		
		public void setJPG() {						// set jpg format
			m_format = "jpg";
		}
		
		override public bool load (string path) {
			
			path = UnityEngine.Application.persistentDataPath+"/"+path;
			
			m_path = path;
			// The format is the text after the last dot and is compared case-sensitively:
			// "photos/a.png" gives "png", while "a.PNG" matches neither isPNG nor isJPG.
			m_format = path.Split ('.')[path.Split('.').Length-1];
			
			if(m_path.Contains("/")) {			// extract path
				int index = m_path.LastIndexOf('/');				
				var newpath = m_path.Remove(index);
					
				if (!(Directory.Exists(newpath))) return false;
			}
			
			if (!System.IO.File.Exists(m_path)) 			// load file
				return false;
			
			m_content = System.IO.File.ReadAllBytes(m_path);
			
			// The 1x1 texture is a placeholder; LoadImage replaces its size and pixels with those
			// of the decoded image.
			m_image = new UnityEngine.Texture2D(1, 1, UnityEngine.TextureFormat.ARGB32, false);
			m_image.LoadImage(m_content);
			
			return !(m_content == null);
		}
		
		override public bool save(string path) {			
			
			path = UnityEngine.Application.persistentDataPath+"/"+path;
			
			m_path = path;
			m_format = path.Split ('.')[path.Split('.').Length-1];
			
			if (m_path.Contains("/")) {			// extract path
				int index = m_path.LastIndexOf('/');
				var newpath = m_path.Remove(index);
					
				if (!(Directory.Exists(newpath))) 
					Directory.CreateDirectory(newpath);
			}
			
			// For any other extension, m_content is written as it stands and m_image is not
			// encoded.
			if (isPNG()) {						// save png
				m_content = m_image.EncodeToPNG();	
			}
			else if (isJPG()) {					// save jpg
				m_content = m_image.EncodeToJPG();
			}
			
			System.IO.File.WriteAllBytes(m_path, m_content);
			
			return System.IO.File.Exists(path);
		}
		
		public UnityEngine.Texture2D contentImage () {
			return m_image;	
		}
		
		public void contentImageSet(UnityEngine.Texture2D content) {
			m_image = content;	
		}
	}
}
