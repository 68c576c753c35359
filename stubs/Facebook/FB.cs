// Plain sign-in stand-in for the Facebook SDK (Facebook.Unity): only the members the project's code calls. There is
// no dialog: logging in always succeeds with a token of its own making (a random token string, the user id of this
// run); callbacks run on the frame loop (main thread).
using System;
using System.Collections.Generic;
namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult { }
    public interface ILoginResult : IResult { }

    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId, DateTime expirationTime)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
        }

        // the token of the signed-in user, null when signed out
        public static AccessToken CurrentAccessToken { get; set; }
        public string TokenString { get; }
        public DateTime ExpirationTime { get; }
        public string UserId { get; }
    }

    public static class FB
    {
        private sealed class LoginResult : ILoginResult { }

        // one user a run: numeric id of 15 digits
        private static readonly string s_userId = "10" + Random.Shared.NextInt64(1000000000000, 9999999999999);

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.ExpirationTime > DateTime.Now;

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            UnityEngine.PlayerLoop.Post(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        // marks an app launch for the SDK's statistics: nothing is recorded
        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            UnityEngine.PlayerLoop.Post(() =>
            {
                AccessToken.CurrentAccessToken = new AccessToken(Convert.ToHexString(Guid.NewGuid().ToByteArray()), s_userId, DateTime.Now.AddDays(60));
                callback?.Invoke(new LoginResult());
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }
    }
}
