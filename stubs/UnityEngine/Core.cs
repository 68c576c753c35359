// Plain stand-in for the engine (UnityEngine): objects, game objects and components, with the runtime behaviour
// the project's code relies on (fake null, deferred Destroy, active tree, component lookups, messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
namespace UnityEngine
{
    public class Object
    {
        internal string m_name = "";
        internal bool m_destroyed;
        internal bool m_pendingDestroy;

        // a component's name is its game object's name
        public string name
        {
            get => this is Component c && c.m_gameObject != null ? c.m_gameObject.m_name : m_name;
            set { if (this is Component c && c.m_gameObject != null) c.m_gameObject.m_name = value; else m_name = value; }
        }
        // deferred to the end of the frame: until then the object stays alive and in its parent
        public static void Destroy(Object obj) { if (!IsNull(obj)) PlayerLoop.QueueDestroy(obj); }
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.DestroyNow();
            else obj.m_destroyed = true;
        }
        /// <summary>
        /// This does nothing in the stub. Unity marks the object's root to survive the loading of a
        /// new scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original);
        public static implicit operator bool(Object exists) => !IsNull(exists);
        public static bool operator ==(Object x, Object y)
        {
            bool nx = IsNull(x), ny = IsNull(y);
            return nx || ny ? nx && ny : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => m_destroyed ? "null" : name + " (" + GetType().FullName + ")";

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
        internal Object ShallowCopy() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_dying;
        internal string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            m_name = name;
            components = components ?? Type.EmptyTypes;
            Attach(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
            PlayerLoop.s_roots.Add(m_transform);
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        // a game object that is not in the scene yet (the clones Instantiate builds)
        internal GameObject(string name, bool rect)
        {
            m_name = name;
            Attach(rect ? new RectTransform() : new Transform());
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && !m_destroyed && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (m_destroyed || m_activeSelf == value) return;
            bool before = activeInHierarchy;
            m_activeSelf = value;
            PlayerLoop.ActiveChanged(this, before);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>(false);
            return found.Length > 0 ? found[0] : default;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_components) if (c is T t) list.Add(t);
            return list.ToArray();
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        // depth first, this object first; without includeInactive, inactive objects (and so their children) are skipped
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(list, includeInactive);
            return list.ToArray();
        }
        void Collect<T>(List<T> list, bool includeInactive)
        {
            foreach (Component c in m_components) if (c is T t) list.Add(t);
            foreach (Transform child in m_transform.m_children)
                if (includeInactive || child.m_gameObject.m_activeSelf) child.m_gameObject.Collect(list, includeInactive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        // honours [RequireComponent]; UI components turn the Transform into a RectTransform; Awake/OnEnable at once when active
        public Component AddComponent(Type componentType)
        {
            if (m_destroyed || componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + componentType + "' is not a component type that can be added");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform)) UseRectTransform();
                return m_transform;
            }
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            if (typeof(Canvas).IsAssignableFrom(componentType)
                || typeof(EventSystems.UIBehaviour).IsAssignableFrom(componentType) && !typeof(EventSystems.EventSystem).IsAssignableFrom(componentType))
                UseRectTransform();
            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            if (component is MonoBehaviour mb && activeInHierarchy) PlayerLoop.Wake(mb);
            return component;
        }

        // an active object of that name, among the root objects and their children ("a/b" is a path from a root)
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains('/'))
            {
                string[] path = name.TrimStart('/').Split('/', 2);
                foreach (Transform root in PlayerLoop.s_roots)
                    if (root.m_gameObject.m_name == path[0] && root.m_gameObject.m_activeSelf)
                    {
                        Transform t = path.Length > 1 ? root.Find(path[1]) : root;
                        if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
                    }
                return null;
            }
            foreach (Transform root in PlayerLoop.s_roots)
            {
                GameObject found = FindActive(root, name);
                if (found != null) return found;
            }
            return null;
        }
        static GameObject FindActive(Transform t, string name)
        {
            if (!t.m_gameObject.m_activeSelf) return null;
            if (t.m_gameObject.m_name == name) return t.m_gameObject;
            foreach (Transform child in t.m_children)
            {
                GameObject found = FindActive(child, name);
                if (found != null) return found;
            }
            return null;
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            if (c is Transform t) { m_transform = t; m_components.Insert(0, t); }
            else m_components.Add(c);
        }
        // the engine turns a Transform into a RectTransform when a UI component needs one
        internal void UseRectTransform()
        {
            if (m_transform is RectTransform) return;
            Transform old = m_transform;
            var rt = new RectTransform { m_gameObject = this, m_parent = old.m_parent };
            List<Transform> siblings = old.Siblings;
            siblings[siblings.IndexOf(old)] = rt;
            foreach (Transform child in old.m_children) { child.m_parent = rt; rt.m_children.Add(child); }
            rt.m_localRotation = old.m_localRotation;
            rt.m_localScale = old.m_localScale;
            rt.LocalPos = old.m_localPosition;
            m_components[0] = rt;
            m_transform = rt;
            old.m_destroyed = true;
        }
        // OnDisable down the tree if it was active, then OnDestroy, then out of its parent
        internal void DestroyNow()
        {
            if (m_destroyed || m_dying) return;
            if (activeInHierarchy) PlayerLoop.Deactivate(this);
            Kill();
            m_transform.Siblings.Remove(m_transform);
        }
        void Kill()
        {
            m_dying = true;
            foreach (Component c in m_components.ToArray()) if (c is MonoBehaviour mb) PlayerLoop.Kill(mb);
            foreach (Transform child in m_transform.m_children.ToArray()) child.m_gameObject.Kill();
            foreach (Component c in m_components) c.m_destroyed = true;
            m_destroyed = true;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.m_transform;
        /// <summary>
        /// The setter takes any string. Unity throws when the tag is not defined in the project's
        /// tag list.
        /// </summary>
        public string tag { get => m_gameObject?.m_tag; set { if (m_gameObject != null) m_gameObject.m_tag = value; } }
        public T GetComponent<T>() => m_gameObject != null ? m_gameObject.GetComponent<T>() : default;
        public Component GetComponent(Type type) => m_gameObject?.GetComponent(type);
        public T GetComponentInChildren<T>() => m_gameObject != null ? m_gameObject.GetComponentInChildren<T>() : default;
        public T[] GetComponents<T>() => m_gameObject != null ? m_gameObject.GetComponents<T>() : new T[0];
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject != null ? m_gameObject.GetComponentsInChildren<T>(includeInactive) : new T[0];
        // calls the method of that name (with the value, or without arguments) on every script of the game object
        public void SendMessage(string methodName, object value) => PlayerLoop.SendMessage(m_gameObject, methodName, value);

        internal void DestroyNow()
        {
            if (this is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + name + "'. Destroy the game object instead.");
                return;
            }
            if (this is MonoBehaviour mb) PlayerLoop.Kill(mb);
            m_gameObject?.m_components.Remove(this);
            m_destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        // a script gets OnEnable/OnDisable when this changes on an active object; Update runs only while enabled
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb) PlayerLoop.EnabledChanged(mb);
            }
        }
        public bool isActiveAndEnabled => this is MonoBehaviour mb ? mb.m_live : m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_live, m_started, m_startQueued, m_killed;
        internal readonly List<Coroutine> m_routines = new List<Coroutine>();

        // runs the routine to its first yield at once; it stops when the object is destroyed or deactivated
        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);
        // calls the method of that name after `time` seconds of game time
        public void Invoke(string methodName, float time) => PlayerLoop.AddInvoke(this, methodName, time);
        public void CancelInvoke() => PlayerLoop.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => PlayerLoop.CancelInvoke(this, methodName);
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        internal int m_wait;          // 0 next frame, 1 end of frame, 2 another coroutine
        internal int m_frame;         // the frame it resumes in
        internal Coroutine m_waitFor;
    }
    public class YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// The item name is dropped. Unity keeps it as the attribute's menuItem and shows the method in
    /// the inspector's context menu.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    /// <summary>
    /// Only one required type is kept here. Unity's attribute also has constructors taking two and
    /// three types, and it stores them in m_Type1 and m_Type2.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
