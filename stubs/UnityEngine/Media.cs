// Plain stand-in for the engine (UnityEngine): the types and members the project's code calls.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
    }
    public class Animator : Behaviour
    {
        public void SetTrigger(string name) { }
        public void SetBool(string name, bool value) { }
    }
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get => null; set { } }
        public bool loop { get => false; set { } }
        public float volume { get => 0; set { } }
        public float time { get => 0; set { } }
        public bool isPlaying => false;
        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
    }
    public sealed class AudioClip : Object { public float length => 0; }
    public class Renderer : Component { public bool enabled { get => false; set { } } public Material material { get => null; set { } } }
    public sealed class SpriteRenderer : Renderer { }
    public sealed class Canvas : Behaviour { }
    public sealed class CanvasGroup : Behaviour { public float alpha { get => 0; set { } } }
    public sealed class CanvasRenderer : Component { public bool cull { get => false; set { } } }
    public sealed class Sprite : Object
    {
        public Texture2D texture => null;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => null;
    }
    public class Texture : Object { public virtual int width { get => 0; set { } } public virtual int height { get => 0; set { } } }
    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { }
        public void Apply() { }
        public bool LoadImage(byte[] data) => false;
        public byte[] EncodeToJPG() => null;
        public byte[] EncodeToPNG() => null;
        public void SetPixels(Color[] colors) { }
        public void SetPixel(int x, int y, Color color) { }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) { }
        public Color[] GetPixels() => null;
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
    }
    public enum TextureFormat { ARGB32 = 5, RGB24 = 3}
    public sealed class WebCamTexture : Texture
    {
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS) { }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) => null;
        public static WebCamDevice[] devices => null;
        public string deviceName { get => null; set { } }
        public int videoRotationAngle => 0;
        public void Play() { }
        public void Stop() { }
    }
    public struct WebCamDevice { public string name => null; }
    public class Material : Object { public Texture mainTexture { get => null; set { } } public Color color { get => default; set { } } }
    public class AssetBundle : Object
    {
        public Object LoadAsset(string name) => null;
        public void Unload(bool unloadAllLoadedObjects) { }
    }
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url) { }
        public static WWW LoadFromCacheOrDownload(string url, int version) => null;
        public string error => null;
        public float progress => 0;
        public Texture2D texture => null;
        public AssetBundle assetBundle => null;
        public void Dispose() { }
        public override bool keepWaiting => false;
    }
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public ReturnType GetStatic<ReturnType>(string fieldName) => default;
        public void CallStatic(string methodName, params object[] args) { }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
