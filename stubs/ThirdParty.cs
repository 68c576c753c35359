// Plain stand-ins for the outside libraries the project's code calls.
using System;
using System.Collections.Generic;
namespace BestHTTP
{
    public enum HTTPMethods { Get, Post}
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
    public class HTTPRequest
    {
        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback) { }
        public byte[] RawData { get => null; set { } }
        public HTTPProxy Proxy { get => null; set { } }
        public void AddHeader(string name, string value) { }
        public HTTPRequest Send() => this;
    }
    public class HTTPResponse
    {
        public byte[] Data => null;
        public UnityEngine.Texture2D DataAsTexture2D => null;
    }
    public static class HTTPManager { public static HTTPProxy Proxy { get => null; set { } } }
    public sealed class HTTPProxy
    {
        public HTTPProxy(Uri address, Authentication.Credentials credentials, bool isTransparent) { }
        public Uri Address => null;
        public Authentication.Credentials Credentials => null;
    }
}
namespace BestHTTP.Authentication { public sealed class Credentials { } }
namespace BestHTTP.Caching { public static class HTTPCacheService { public static void BeginClear() { } } }
namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
    public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);
    public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, UInt16 code, string message);
    public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);
    public sealed class WebSocket
    {
        public WebSocket(Uri uri) { }
        public bool IsOpen => false;
        public HTTPRequest InternalRequest => null;
        public OnWebSocketOpenDelegate OnOpen;
        public OnWebSocketBinaryDelegate OnBinary;
        public OnWebSocketClosedDelegate OnClosed;
        public OnWebSocketErrorDelegate OnError;
        public void Open() { }
        public void Send(byte[] buffer) { }
        public void Close() { }
    }
}
namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public interface IResult { }
    public interface ILoginResult : IResult { }
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get => null; set { } }
        public string TokenString => null;
        public DateTime ExpirationTime => default;
        public string UserId => null;
    }
    public static class FB
    {
        public static bool IsInitialized => false;
        public static bool IsLoggedIn => false;
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity) { }
        public static void ActivateApp() { }
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) { }
        public static void LogOut() { }
    }
}
namespace DG.Tweening { internal static class NamespacePlaceholder { } }
namespace MiniJSON { internal static class NamespacePlaceholder { } }
namespace MMT
{
    public class MobileMovieTexture : UnityEngine.MonoBehaviour
    {
        public delegate void OnFinished(MobileMovieTexture sender);
        public event OnFinished onFinished;
        public bool IsPlaying => false;
        public bool Pause { get => false; set { } }
        public double PlayPosition { get => 0; set { } }
        public double Duration => 0;
        public void Play() { }
        public void Stop() { }
    }
}
namespace com.playGenesis.VkUnityPlugin
{
    public class VkApi : UnityEngine.MonoBehaviour
    {
        public static VkApi VkApiInstance => null;
        public static VkSettings VkSetts => null;
        public static VKToken CurrentToken => null;
        public event Action LoggedIn;
        public bool IsUserLoggedIn => false;
        public void Login() { }
        public void Logout() { }
    }
    public class VkSettings { public bool revoke; }
    public class VKToken
    {
        public string access_token;
        public string user_id;
        public static bool IsValidToken(VKToken token) => false;
        public int TokenValidFor() => 0;
    }
    public class Downloader : UnityEngine.MonoBehaviour { }
}
public class GoogleAnalyticsV3 : UnityEngine.MonoBehaviour
{
    public void StartSession() { }
    public void LogScreen(string title) { }
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) { }
    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode) { }
    public void LogItem(string transID, string name, string sku, string category, double price, long quantity, string currencyCode) { }
}
