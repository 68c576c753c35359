// Plain stand-in for the engine (UnityEngine): the types and members the project's code calls.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
    public class Object
    {
        public string name { get => null; set { } }
        public static void Destroy(Object obj) { }
        public static void DestroyImmediate(Object obj) { }
        public static void DontDestroyOnLoad(Object target) { }
        public static T Instantiate<T>(T original) where T : Object => null;
        public static implicit operator bool(Object exists) => false;
        public static bool operator ==(Object x, Object y) => false;
        public static bool operator !=(Object x, Object y) => false;
        public override bool Equals(object other) => false;
        public override int GetHashCode() => 0;
    }
    public sealed class GameObject : Object
    {
        public GameObject() { }
        public GameObject(string name, params Type[] components) { }
        public Transform transform => null;
        public GameObject gameObject => null;
        public bool activeSelf => false;
        public bool activeInHierarchy => false;
        public void SetActive(bool value) { }
        public T GetComponent<T>() => default;
        public T GetComponentInChildren<T>() => default;
        public T[] GetComponents<T>() => null;
        public T[] GetComponentsInChildren<T>() => null;
        public T[] GetComponentsInChildren<T>(bool includeInactive) => null;
        public T AddComponent<T>() where T : Component => null;
        public Component AddComponent(Type componentType) => null;
        public static GameObject Find(string name) => null;
    }
    public class Component : Object
    {
        public GameObject gameObject => null;
        public Transform transform => null;
        public string tag { get => null; set { } }
        public T GetComponent<T>() => default;
        public Component GetComponent(Type type) => null;
        public T GetComponentInChildren<T>() => default;
        public T[] GetComponents<T>() => null;
        public T[] GetComponentsInChildren<T>() => null;
        public T[] GetComponentsInChildren<T>(bool includeInactive) => null;
        public void SendMessage(string methodName, object value) { }
    }
    public class Behaviour : Component
    {
        public bool enabled { get => false; set { } }
        public bool isActiveAndEnabled => false;
    }
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => null;
        public void Invoke(string methodName, float time) { }
        public void CancelInvoke() { }
        public void CancelInvoke(string methodName) { }
    }
    public class Transform : Component, IEnumerable
    {
        public Vector3 position { get => default; set { } }
        public Vector3 localPosition { get => default; set { } }
        public Vector3 eulerAngles { get => default; set { } }
        public Vector3 localEulerAngles { get => default; set { } }
        public Quaternion rotation { get => default; set { } }
        public Quaternion localRotation { get => default; set { } }
        public Vector3 localScale { get => default; set { } }
        public Transform parent { get => null; set { } }
        public Matrix4x4 worldToLocalMatrix => default;
        public int childCount => 0;
        public void SetParent(Transform parent) { }
        public void SetParent(Transform parent, bool worldPositionStays) { }
        public Transform GetChild(int index) => null;
        public Transform Find(string n) => null;
        public Transform FindChild(string n) => null;
        public void SetAsFirstSibling() { }
        public void SetAsLastSibling() { }
        public void SetSiblingIndex(int index) { }
        public int GetSiblingIndex() => 0;
        public void Rotate(Vector3 eulers) { }
        public IEnumerator GetEnumerator() => null;
    }
    public sealed class RectTransform : Transform
    {
        public Rect rect => default;
        public Vector2 anchorMin { get => default; set { } }
        public Vector2 anchorMax { get => default; set { } }
        public Vector2 anchoredPosition { get => default; set { } }
        public Vector2 sizeDelta { get => default; set { } }
    }
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) { localPoint = default; return false; }
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child) => default;
    }
    public static class Debug
    {
        public static void Log(object message) { }
        public static void LogWarning(object message) { }
        public static void LogError(object message) { }
        public static bool isDebugBuild => false;
    }
    public static class Time
    {
        public static float deltaTime => 0;
        public static float fixedDeltaTime { get => 0; set { } }
        public static float realtimeSinceStartup => 0;
        public static float timeScale { get => 0; set { } }
    }
    public static class Screen
    {
        public static int width => 0;
        public static int height => 0;
        public static float dpi => 0;
        public static ScreenOrientation orientation { get => default; set { } }
        public static bool autorotateToPortrait { get => false; set { } }
        public static bool autorotateToPortraitUpsideDown { get => false; set { } }
        public static bool autorotateToLandscapeLeft { get => false; set { } }
        public static bool autorotateToLandscapeRight { get => false; set { } }
        public static int sleepTimeout { get => 0; set { } }
    }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public sealed class SleepTimeout { public const int NeverSleep = -1; }
    public static class Input
    {
        public static bool multiTouchEnabled { get => false; set { } }
        public static bool GetKeyDown(KeyCode key) => false;
    }
    public enum KeyCode { Escape = 27}
    public sealed class TouchScreenKeyboard { public static bool visible => false; }
    public static class Application
    {
        public static RuntimePlatform platform => default;
        public static string persistentDataPath => null;
        public static string bundleIdentifier => null;
        public static void OpenURL(string url) { }
        public static void Quit() { }
        public static void ExternalEval(string script) { }
    }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, IPhonePlayer = 8, Android = 11, WebGLPlayer = 17, WSAPlayerARM = 20}
    public enum DeviceType { }
    public sealed class SystemInfo
    {
        public static DeviceType deviceType => default;
        public static string deviceModel => null;
        public static string deviceName => null;
        public static string deviceUniqueIdentifier => null;
        public static string operatingSystem => null;
    }
    public static class PlayerPrefs
    {
        public static void SetInt(string key, int value) { }
        public static int GetInt(string key, int defaultValue) => 0;
        public static void Save() { }
    }
    public sealed class Caching
    {
        public static bool ready => false;
    }
    public sealed class GUI { public static void Label(Rect position, string text) { } }
    public sealed class Coroutine : YieldInstruction { }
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
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
}
