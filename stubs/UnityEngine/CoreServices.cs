// Plain stand-in for the engine (UnityEngine): time, screen, input, application, device, preferences and log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(Text(message));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + Text(message));
        public static void LogError(object message) => Console.WriteLine("Error: " + Text(message));
        /// <summary>
        /// Fixed at true here; Unity gives true only in the editor and in development builds, and
        /// false in a release player.
        /// </summary>
        public static bool isDebugBuild => true;
        internal static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
        static string Text(object message) => message == null ? "Null" : message.ToString();
    }

    // driven by PlayerLoop.RunFrame: deltaTime is the real time between frames times timeScale
    public static class Time
    {
        static readonly System.Diagnostics.Stopwatch s_clock = System.Diagnostics.Stopwatch.StartNew();
        static double s_lastFrame = -1;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup => (float)s_clock.Elapsed.TotalSeconds;
        public static float timeScale { get; set; } = 1f;

        internal static void BeginFrame()
        {
            double now = s_clock.Elapsed.TotalSeconds;
            double real = s_lastFrame < 0 ? 1 / 60.0 : now - s_lastFrame;
            s_lastFrame = now;
            deltaTime = (float)(real * timeScale);
            time += deltaTime;
        }
        internal static void Reset()
        {
            s_lastFrame = -1;
            deltaTime = time = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    // the start and the tests set the size and dpi
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 320;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = -2;
    }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public sealed class SleepTimeout { public const int NeverSleep = -1; }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_pressed = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>();
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
        // for tests: the key reads as pressed down during the next frame
        public static void PressKey(KeyCode key) { lock (s_pressed) s_pressed.Add(key); }

        internal static void BeginFrame()
        {
            s_down.Clear();
            lock (s_pressed) { s_down.UnionWith(s_pressed); s_pressed.Clear(); }
        }
        internal static void EndFrame() => s_down.Clear();
        internal static void Reset() { EndFrame(); lock (s_pressed) s_pressed.Clear(); }
    }
    public enum KeyCode { Escape = 27}
    /// <summary>
    /// Always false here; Unity reports whether the on-screen keyboard is currently shown.
    /// </summary>
    public sealed class TouchScreenKeyboard { public static bool visible => false; }

    public static class Application
    {
        // settable by the start and the tests
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        // the folder named by SELSALIO_DATA, else one under the system's temp folder; created when missing
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("SELSALIO_DATA");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "selsalio-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// A fixed string here; Unity returns the identifier set in the project's player settings.
        /// </summary>
        public static string bundleIdentifier => "com.example.selsalio";
        /// <summary>
        /// Only prints the address; Unity hands it to the system, which opens it in a browser or
        /// matching app.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("Application.OpenURL: " + url);
        public static void Quit() { Console.WriteLine("Application.Quit"); PlayerLoop.RequestQuit(); }
        /// <summary>
        /// Only prints the script; Unity evaluates it in the web page that hosts the player.
        /// </summary>
        public static void ExternalEval(string script) => Console.WriteLine("Application.ExternalEval: " + script);
    }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, IPhonePlayer = 8, Android = 11, WebGLPlayer = 17, WSAPlayerARM = 20}
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
    // values of the machine the program runs on
    public sealed class SystemInfo
    {
        /// <summary>
        /// Always Desktop here, even while platform reads Android; Unity reports the kind of device
        /// actually running, such as Handheld on a phone.
        /// </summary>
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string deviceModel => "PC (" + RuntimeInformation.OSArchitecture + ")";
        public static string deviceName => Environment.MachineName;
        public static string deviceUniqueIdentifier =>
            Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
        public static string operatingSystem => RuntimeInformation.OSDescription;
    }

    // kept in a file of persistentDataPath; written by Save
    public static class PlayerPrefs
    {
        static Dictionary<string, int> s_values;
        static string s_file;

        static Dictionary<string, int> Values()
        {
            string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
            if (s_values != null && s_file == file) return s_values;
            s_file = file;
            s_values = new Dictionary<string, int>();
            if (File.Exists(file))
                foreach (string line in File.ReadAllLines(file))
                {
                    int tab = line.LastIndexOf('\t');
                    if (tab > 0 && int.TryParse(line.Substring(tab + 1), out int v)) s_values[line.Substring(0, tab)] = v;
                }
            return s_values;
        }
        public static void SetInt(string key, int value) => Values()[key] = value;
        public static int GetInt(string key, int defaultValue) => Values().TryGetValue(key, out int v) ? v : defaultValue;
        public static void Save() => File.WriteAllLines(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"), Values().Select(p => p.Key + "\t" + p.Value));
    }
    public sealed class Caching
    {
        public static bool ready => true;
    }
    /// <summary>
    /// The body is empty, so nothing is drawn; Unity draws the text inside the given rectangle when
    /// called during OnGUI.
    /// </summary>
    public sealed class GUI { public static void Label(Rect position, string text) { } }
}
