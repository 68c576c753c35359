/*
 * Root component of the UI canvas. Awake registers the first instance as the static current root,
 * builds the application object from a type name that LGConfig gives for ProjectName, and picks a
 * canvas scale factor from screen size, density and aspect ratio. Start calls the application's
 * create, and Update calls its update every frame, handles Escape and flushes the log. Pause and
 * resume are forwarded to the event manager. The device and resolution checks read the flags and
 * scale set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using UnityEngine.SceneManagement;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Common
{
	[RequireComponent(typeof(CanvasScaler))]
	public class LGVRoot : MonoBehaviour
    {
		public GoogleAnalyticsV3 GoogleAnalytics;

		public string ProjectName = string.Empty;
		
		public RectTransform NavigatorPlace;
		public RectTransform ModalPlace;
		public RectTransform MainWindow;
		public GameObject BlockInterface;
		
		[SerializeField]
		protected float ResultScale = 1.0f;
		protected int startPixelDragThreshold = 10;
		
		protected bool m_isTablet;
		protected bool m_isLong;

		protected Vector3 cameralastposition = new Vector3();

		[SerializeField]
		protected Text DebugTextField;
		
		public Camera m_camera;
		
		protected LGObjectUpdate m_application;

		public static Type g_type;
		private static LGVRoot m_current;

		// получение приложения
		public LGObjectUpdate application()
		{
			// The type is resolved by name at run time; the as cast yields null if the instance is
			// not an LGObjectUpdate.
			g_type = Type.GetType (LGConfig.application (ProjectName));
			return Activator.CreateInstance (g_type) as LGObjectUpdate;
		}

		// получение текущего объекта
		public static LGVRoot current
		{
			get
			{
				return m_current;
			}
		}
		
		// получение локального масштаба
		public float scale
		{
			get
			{
				return ResultScale;
			}
		}
		
		void Awake()
		{
			Debug.Log("AWAKE EEEEE!!!!");

			Input.multiTouchEnabled = false;
			// Only the first instance becomes current; later ones return before creating an
			// application or setting any scale.
			if(m_current != null) 
			{
				Debug.LogError("second init LGRoot!!!");
				return;
			}
			
			m_current = this;

			// запрос на приложение, его создание и инициализация
			m_application = application();
			
			// Saving the original threshold
			startPixelDragThreshold = EventSystem.current.pixelDragThreshold;
			
			// инициируем разрешающую способность и мастштабы для экранов
			int w = Screen.width;
			int h = Screen.height;
			
			//считаем коэффициент масштабирования
			int[] scaleArray = new int[] {1, 2, 3, 4, 6, 8};
			
			// желаемые базовые разрешения
			int qW 	= 320;
			int qH 	= 480;
			
			// The diagonal in inches is sqrt(w²+h²)/dpi, so 1536x2048 at 264 dpi gives about 9.7
			// and counts as a tablet; a dpi of 0 leaves the device a phone.
			if(Screen.dpi > 0) 
			{
				float mm = Mathf.Sqrt(Screen.width*Screen.width+Screen.height*Screen.height)/Screen.dpi;
				if(mm > 7.0f) {
					m_isTablet = true;
				}
			}
			
			float z = (float)h / (float)w;
			
			m_isLong = false;
			// 1080x1920 gives 1.78 and is long; 640x960 gives exactly 1.5 and is not.
			if(z > 1.5f) 
			{
				m_isLong = true;
			}
			
			if(m_isTablet) 
			{
				if(m_isLong) 
				{
					qW = 720;
					qH = 1280;
				}
				else
				{
					qW = 768;
					qH = 1024;
				}
			}
			else
			{
				if(m_isLong) 
				{
					qH = 568;
				}
			}
			
			// Keeps the largest factor in scaleArray that still leaves at least qW x qH, stopping
			// at the first one that does not; for a long 1080x1920 phone (320x568) factors 1, 2
			// and 3 pass, 4 gives width 270, so sc is 3.
			int sc = 1;
			
			// пробегаем все воможные разрешения и выбираем самое подходящее
			for(int i=0; i<scaleArray.Length; i++)
			{
				int scl = scaleArray[i];
				int wi = (int)(w/scl);
				int he = (int)(h/scl);
				
				if(wi < qW || he < qH) 
				{
					break;
				}
				
				sc = scl;
			}
			
			ResultScale = sc;
			// With no integer factor above 1, the scale becomes min(w/qW, h/qH); a long 480x800
			// phone gets max(0.667, 0.710) = 0.710, so about 1.408, and a screen smaller than the
			// base gets a value below 1.
			if(sc < 2) 
			{
				//если можем подобрать подобрать лучший полифил
				float scx = Mathf.Max((float)qW/(float)w, (float)qH/(float)h);
				ResultScale = 1.0f / scx;
			}
			
			GetComponent<CanvasScaler>().scaleFactor = ResultScale;
			// Scales the drag threshold with the canvas so it covers the same distance in canvas
			// units; 10 at scale 3 becomes 30.
			EventSystem.current.pixelDragThreshold = Mathf.CeilToInt(startPixelDragThreshold * ResultScale);
		}
		
		void Start () 
		{
			// активируем приложение
			m_application.create();
		}

		void Update()
		{
			m_application.update();

			if(TouchScreenKeyboard.visible)
			{
				GameObject selected = EventSystem.current.currentSelectedGameObject;
				if(selected != null)
				{
					InputField input = selected.GetComponent<InputField>();
					if (input != null)
					{
						// позиционируем экран
						float y = 0.0f;
						RectTransform t = input.GetComponent<RectTransform>();
						RectTransform p = MainWindow;
						while(t != p)
						{
							y += t.localPosition.y;
							t = t.parent.GetComponent<RectTransform>();
						}

						y = y - 20;
					}
				}
			}

			UnityEngine.UI.InputField focus = null;
			if(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject!=null)
				focus=UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponent<UnityEngine.UI.InputField>();

			{
				if(Input.GetKeyDown(KeyCode.Escape))
				{
					
					// Escape first closes an active input field; only with no focused field is
					// "escape" sent as an app-wide event.
					if(focus!=null && focus.isFocused)
					{
						
						focus.DeactivateInputField();
					}
					else
					{
						LGEventManager.manager().eventSend(this,"escape",null);
					}
				}
			}

			LGCommon.logFlush();
		}
		
		private void OnApplicationPause(bool pauseStatus)
		{
			if(LGEventManager.manager() == null) 
			{
				return;
			}

			// A pause puts the event manager to sleep and a resume wakes it.
			if(pauseStatus)
			{
				LGEventManager.manager().rootSleep();
			} else {
				LGEventManager.manager().rootWake();
			}
		}

		public void WriteDebug(string logm)
		{
			string text = DebugTextField.text;
			text += logm+"\n";
			
			// Past 2000 characters only the last 1000 are kept.
			if (text.Length > 2000)
				text = text.Substring(text.Length-1000);
			DebugTextField.text = text;
		}
		
		
		void OnGUI()
		{
			if(LGCommon.m_logScreen)
			{
				GUI.Label(new Rect(10, 10, Screen.width-20, Screen.height-20), LGCommon.m_log);
			}
		}

		public bool isPhone() { return m_isTablet == false; }
		public bool isPad() { return m_isTablet == true; }
		public bool isPc() { return false; }

		public bool isLong() { return m_isLong; }

		/// <summary>
		/// The bands follow ResultScale: up to 1 is LD, above 1 up to 2 is SD, above 2 is HD, so
		/// 1.408 is SD and 3 is HD.
		/// </summary>
		public bool isLD() { return (ResultScale <= 1.0f); }
		public bool isSD() { return (ResultScale > 1.0f && ResultScale <= 2.0f); }
		public bool isHD() { return (ResultScale > 2.0f); }
		
		/// <summary>
		/// Screen size in canvas units, e.g. 1080 / 3 = 360.
		/// </summary>
		public float ResultWidth() { return (float)Screen.width / ResultScale; }
		public float ResultHeight() { return (float)Screen.height / ResultScale; }
		
		public void blockSceneTouch(bool block)
		{
			BlockInterface.SetActive(block);
		}
	}
}
