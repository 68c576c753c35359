// Plain stand-in for the engine (UnityEngine): the engine's player loop, which the start and the tests drive.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<Transform> s_roots = new List<Transform>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_routines = new List<Coroutine>();
        static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();
        static volatile bool s_quit;
        static int s_frame;
        static bool s_inFrame, s_endOfFrame;

        // runs one frame: pending Awake/Start, Update, coroutines, Invoke, LateUpdate, end of frame, deferred Destroy
        public static void RunFrame()
        {
            s_frame++;
            s_inFrame = true;
            Time.BeginFrame();
            Input.BeginFrame();
            for (int n = s_posted.Count; n > 0 && s_posted.TryDequeue(out Action action); n--)
                try { action(); } catch (Exception e) { Debug.LogException(e); }
            RunStarts();
            // FixedUpdate is sent exactly once per frame, right before Update, in this stub. Unity
            // instead runs it zero or more times per frame, on its fixed timestep.
            Pass(Msg.FixedUpdate, true);
            Pass(Msg.Update, true);
            Resume(false);
            RunInvokes();
            Pass(Msg.LateUpdate, true);
            s_endOfFrame = true;
            Resume(true);
            while (s_destroyQueue.Count > 0)
            {
                Object[] list = s_destroyQueue.ToArray();
                s_destroyQueue.Clear();
                foreach (Object o in list) { o.m_pendingDestroy = false; Object.DestroyImmediate(o); }
            }
            s_endOfFrame = s_inFrame = false;
            Input.EndFrame();
        }
        // runs frames until `until` answers true, Application.Quit is called or the time runs out; true when `until` was met
        public static bool Run(Func<bool> until, double seconds)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                if (until != null && until()) return true;
                if (s_quit || clock.Elapsed.TotalSeconds >= seconds) return false;
                RunFrame();
                Thread.Sleep(5);
            }
        }
        // from any thread: runs the action on the main thread at the start of the next frame
        public static void Post(Action action) { if (action != null) s_posted.Enqueue(action); }
        // true once Application.Quit was called
        public static bool quitRequested => s_quit;
        // destroys every object and clears the queues, so a test starts from nothing
        public static void Reset()
        {
            foreach (Transform root in s_roots.ToArray()) Object.DestroyImmediate(root.m_gameObject);
            s_roots.Clear();
            foreach (Object o in s_destroyQueue) o.m_pendingDestroy = false;
            s_destroyQueue.Clear();
            s_startQueue.Clear();
            s_routines.Clear();
            s_invokes.Clear();
            while (s_posted.TryDequeue(out _)) { }
            s_quit = false;
            s_frame = 0;
            Time.Reset();
            Input.Reset();
        }
        // OnApplicationPause(paused) to every active and enabled script, as when the app goes to the background and back
        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in Live(Msg.OnApplicationPause, false))
                if (mb.m_live) Send(mb, Msg.OnApplicationPause, paused);
        }

        internal static void RequestQuit() => s_quit = true;
        internal static void QueueDestroy(Object obj)
        {
            if (obj.m_pendingDestroy) return;
            obj.m_pendingDestroy = true;
            s_destroyQueue.Add(obj);
        }

        // ---- messages, found by name on the script's class or its bases, any visibility, cached per class
        internal enum Msg { Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationPause }
        static readonly Dictionary<Type, MethodInfo[]> s_messages = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

        // args: the number of parameters, or -1 for none or one
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (s_methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition
                        && (args < 0 ? m.GetParameters().Length <= 1 : m.GetParameters().Length == args));
            return s_methods[(type, name, args)] = found;
        }
        static MethodInfo Message(Type type, Msg msg)
        {
            if (!s_messages.TryGetValue(type, out MethodInfo[] list))
            {
                list = new MethodInfo[9];
                for (int i = 0; i < list.Length; i++)
                {
                    bool pause = i == (int)Msg.OnApplicationPause;
                    MethodInfo m = FindMethod(type, ((Msg)i).ToString(), pause ? 1 : 0);
                    list[i] = m != null && (!pause || m.GetParameters()[0].ParameterType == typeof(bool)) ? m : null;
                }
                s_messages[type] = list;
            }
            return list[(int)msg];
        }
        // an exception in a script is logged and the frame goes on, as in the engine
        static object Call(MethodInfo method, object target, object[] args)
        {
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }
        static void Send(MonoBehaviour mb, Msg msg, object arg = null)
        {
            MethodInfo method = Message(mb.GetType(), msg);
            if (method == null) return;
            object result = Call(method, mb, msg == Msg.OnApplicationPause ? new[] { arg } : null);
            if (msg == Msg.Start && result is IEnumerator routine && mb.m_live) StartCoroutine(mb, routine);
        }
        internal static void SendMessage(GameObject go, string name, object value)
        {
            if (go == null) return;
            bool received = false;
            foreach (Component c in go.m_components.ToArray())
            {
                MethodInfo method = c is MonoBehaviour ? FindMethod(c.GetType(), name, -1) : null;
                if (method == null) continue;
                received = true;
                Call(method, c, method.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!received) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- life of a script: Awake when its object is first active, OnEnable/OnDisable, Start before its first Update
        internal static void ActiveChanged(GameObject go, bool before)
        {
            bool after = go.activeInHierarchy;
            if (after && !before) Activate(go);
            else if (before && !after) Deactivate(go);
        }
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.m_destroyed) Wake(mb);
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
                if (ReferenceEquals(child.m_parent, go.m_transform) && child.m_gameObject.activeInHierarchy) Activate(child.m_gameObject);
        }
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_live) Disable(mb);
                    StopCoroutines(mb);
                }
            foreach (Transform child in go.m_transform.m_children.ToArray())
                if (ReferenceEquals(child.m_parent, go.m_transform) && child.m_gameObject.m_activeSelf) Deactivate(child.m_gameObject);
        }
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_awoken) { mb.m_awoken = true; Send(mb, Msg.Awake); }
            if (mb.m_enabled && !mb.m_live && !mb.m_destroyed && !mb.m_killed && mb.m_gameObject.activeInHierarchy) Enable(mb);
        }
        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_destroyed || mb.m_killed || mb.m_gameObject == null || !mb.m_gameObject.activeInHierarchy) return;
            if (!mb.m_awoken) Wake(mb);
            else if (mb.m_enabled && !mb.m_live) Enable(mb);
            else if (!mb.m_enabled && mb.m_live) Disable(mb);
        }
        static void Enable(MonoBehaviour mb)
        {
            mb.m_live = true;
            Send(mb, Msg.OnEnable);
            if (!mb.m_started && !mb.m_startQueued) { mb.m_startQueued = true; s_startQueue.Add(mb); }
        }
        static void Disable(MonoBehaviour mb)
        {
            mb.m_live = false;
            Send(mb, Msg.OnDisable);
        }
        internal static void Kill(MonoBehaviour mb)
        {
            if (mb.m_killed) return;
            mb.m_killed = true;
            if (mb.m_live) Disable(mb);
            StopCoroutines(mb);
            if (mb.m_awoken) Send(mb, Msg.OnDestroy);
            StopCoroutines(mb);
        }
        static void RunStarts()
        {
            MonoBehaviour[] list = s_startQueue.ToArray();
            s_startQueue.Clear();
            foreach (MonoBehaviour mb in list)
            {
                mb.m_startQueued = false;
                if (mb.m_live && !mb.m_started && !mb.m_destroyed) { mb.m_started = true; Send(mb, Msg.Start); }
            }
        }
        // the scripts of active objects that define the message, in hierarchy order
        static List<MonoBehaviour> Live(Msg msg, bool started)
        {
            var list = new List<MonoBehaviour>();
            void Collect(Transform t)
            {
                if (!t.m_gameObject.m_activeSelf) return;
                foreach (Component c in t.m_gameObject.m_components)
                    if (c is MonoBehaviour mb && mb.m_live && (mb.m_started || !started) && Message(mb.GetType(), msg) != null) list.Add(mb);
                foreach (Transform child in t.m_children) Collect(child);
            }
            foreach (Transform root in s_roots) Collect(root);
            return list;
        }
        static void Pass(Msg msg, bool started)
        {
            foreach (MonoBehaviour mb in Live(msg, started))
                if (mb.m_live && !mb.m_destroyed) Send(mb, msg);
        }

        // ---- coroutines: null waits for the next frame, WaitForEndOfFrame for the end of this one, a nested
        // IEnumerator (a CustomYieldInstruction such as WWW among them) runs until it ends, a Coroutine until it is done
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("StartCoroutine: routine is null");
            if (owner.m_killed || owner.m_destroyed || owner.m_gameObject == null || !owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = owner };
            co.m_stack.Push(routine);
            owner.m_routines.Add(co);
            s_routines.Add(co);
            Step(co);
            return co;
        }
        static void Step(Coroutine co)
        {
            while (!co.m_done)
            {
                if (co.m_stack.Count == 0) { co.m_done = true; co.m_owner.m_routines.Remove(co); return; }
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_done = true; co.m_owner.m_routines.Remove(co); return; }
                if (co.m_done) return;
                if (!more) { co.m_stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { co.m_stack.Push(nested); continue; }
                if (current is Coroutine other && other != co)
                {
                    if (other.m_done) continue;
                    co.m_wait = 2;
                    co.m_waitFor = other;
                    return;
                }
                if (current is WaitForEndOfFrame) { co.m_wait = 1; co.m_frame = s_inFrame && !s_endOfFrame ? s_frame : s_frame + 1; return; }
                // Any other yielded value, including null, WaitForSeconds, WaitForFixedUpdate or
                // an AsyncOperation, only resumes the coroutine on the next frame in this stub.
                // Unity waits for the given seconds, the next physics step or the end of the
                // operation.
                co.m_wait = 0;
                co.m_frame = s_frame + 1;
                return;
            }
        }
        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in mb.m_routines) co.m_done = true;
            mb.m_routines.Clear();
        }
        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine co in s_routines.ToArray())
            {
                if (co.m_done) continue;
                bool due = endOfFrame ? co.m_wait == 1 && co.m_frame <= s_frame
                    : co.m_wait == 0 && co.m_frame <= s_frame || co.m_wait == 2 && co.m_waitFor.m_done;
                if (due) Step(co);
            }
            s_routines.RemoveAll(co => co.m_done);
        }

        // ---- Invoke: the method of that name once game time has passed the delay
        sealed class Invocation { public MonoBehaviour owner; public string name; public float time; }
        internal static void AddInvoke(MonoBehaviour mb, string name, float delay) =>
            s_invokes.Add(new Invocation { owner = mb, name = name, time = Time.time + delay });
        internal static void CancelInvoke(MonoBehaviour mb, string name) =>
            s_invokes.RemoveAll(i => ReferenceEquals(i.owner, mb) && (name == null || i.name == name));
        static void RunInvokes()
        {
            foreach (Invocation i in s_invokes.ToArray())
            {
                if (i.owner.m_destroyed || i.owner.m_killed) { s_invokes.Remove(i); continue; }
                if (i.time > Time.time || !s_invokes.Remove(i)) continue;
                MethodInfo method = FindMethod(i.owner.GetType(), i.name, 0);
                if (method == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called.");
                else Call(method, i.owner, null);
            }
        }
    }

    public class TextAsset : Object
    {
        internal byte[] m_bytes;
        public string text => m_bytes == null ? null : new StreamReader(new MemoryStream(m_bytes), System.Text.Encoding.UTF8, true).ReadToEnd();
        public byte[] bytes => m_bytes;
    }
    public static class Resources
    {
        // text assets from the Resources folder beside the program, path without extension
        public static Object Load(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            // This stub reads a loose file from a Resources folder on disk next to the program. It
            // picks the exact path, or else the first file (by ordinal name) whose name is the
            // path plus any extension. Unity instead loads assets that were built into the player.
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
            string file = File.Exists(full) ? full : null;
            string dir = Path.GetDirectoryName(full);
            if (file == null && Directory.Exists(dir))
                file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            if (file == null) return null;
            // Whatever the file holds, this stub returns it as a TextAsset holding the raw bytes.
            // Load<T> for any other asset type therefore gives null here, whereas Unity can load
            // textures, prefabs and other asset types.
            return new TextAsset { m_name = Path.GetFileNameWithoutExtension(file), m_bytes = File.ReadAllBytes(file) };
        }
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }
}
