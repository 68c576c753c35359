// The start: what the engine does for the program and no more. It builds the objects the first scene holds (the
// default module with its storages and placeholder prefabs, the root with LGVRoot, an event system, the analytics
// object, the gallery plugin's object, a camera), then runs frames until Application.Quit. LGVRoot.Awake creates the
// application itself.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using SELSALIO.Common;
using SELSALIO.Common.Media;
using SELSALIO.Modules.Prefab;

namespace Start
{
	public static class Program
	{
		// usage: Start [project] [seconds]; project as LGConfig names it (durak, nardi, bura, bogatyrs, web, test),
		// seconds: stop after that long (default: run until Application.Quit)
		public static int Main(string[] args)
		{
			string project = args.Length > 0 ? args[0] : "durak";
			double seconds = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : double.PositiveInfinity;

			bootstrap(project);
			PlayerLoop.Run(null, seconds);
			return 0;
		}

		/// <summary>
		/// Builds the first scene's objects for the project; the application comes to life in LGVRoot.Awake (now)
		/// and LGVRoot.Start (first frame).
		/// </summary>
		public static LGVRoot bootstrap(string project)
		{
			// a phone: 720x1280 at 320 dpi is a 4.6 inch, long screen
			Screen.width = 720;
			Screen.height = 1280;
			Screen.dpi = 320;

			new GameObject("EventSystem", typeof(EventSystem));
			Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
			GoogleAnalyticsV3 analytics = new GameObject("GAv3").AddComponent<GoogleAnalyticsV3>();
			// the gallery plugin's object, which hands a picked photo to the application
			new GameObject("OpenGallery").AddComponent<OpenGallery>();

			// the default module: inactive until its storages are filled, so its Awake publishes them complete
			GameObject modules = new GameObject("Modules");
			modules.SetActive(false);
			LGModule module = modules.AddComponent<LGModule>();
			module.m_defaultModule = true;
			module.m_specific = string.Empty;
			module.modules = new LGModule[0];
			module.m_prefabStorage = modules.AddComponent<LGVPrefabStorage>();
			module.m_gameStorage = modules.AddComponent<LGVGameStorage>();
			module.m_spriteStorage = modules.AddComponent<LGVSpriteStorage>();
			new Placeholders(modules.transform, project).fill(module);
			modules.SetActive(true);

			new GameObject("AssetStorage").AddComponent<LGAssetStorage>();

			// the root canvas: inactive until its fields are set, as the scene data would have them before Awake
			GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
			canvas.SetActive(false);
			canvas.AddComponent<Canvas>();
			LGVRoot root = canvas.AddComponent<LGVRoot>();
			root.ProjectName = project;
			root.GoogleAnalytics = analytics;
			root.m_camera = camera;
			// the places lie in MainWindow: LGVRoot.Update walks up from a focused input field to MainWindow
			root.MainWindow = place(canvas.transform, "MainWindow");
			root.NavigatorPlace = place(root.MainWindow, "NavigatorPlace");
			root.ModalPlace = place(root.MainWindow, "ModalPlace");
			root.BlockInterface = place(root.MainWindow, "BlockInterface").gameObject;
			canvas.SetActive(true);
			return root;
		}

		static RectTransform place(Transform parent, string name)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent, false);
			return go.GetComponent<RectTransform>();
		}
	}
}
