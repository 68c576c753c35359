// Plain stand-in for the engine (UnityEngine): the engine's player loop, which the start and the tests drive.
using System;
namespace UnityEngine
{
    public static class PlayerLoop
    {
        // runs one frame: pending Awake/Start, Update, coroutines, Invoke, LateUpdate, end of frame, deferred Destroy
        public static void RunFrame() { }
        // runs frames until `until` answers true, Application.Quit is called or the time runs out; true when `until` was met
        public static bool Run(Func<bool> until, double seconds) => false;
        // from any thread: runs the action on the main thread at the start of the next frame
        public static void Post(Action action) { }
        // true once Application.Quit was called
        public static bool quitRequested => false;
        // destroys every object and clears the queues, so a test starts from nothing
        public static void Reset() { }
    }
    public class TextAsset : Object
    {
        public string text => null;
        public byte[] bytes => null;
    }
    public static class Resources
    {
        // text assets from the Resources folder beside the program, path without extension
        public static Object Load(string path) => null;
        public static T Load<T>(string path) where T : Object => null;
    }
}
