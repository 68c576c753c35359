// Plain sign-in stand-in for the VK plugin (com.playGenesis.VkUnityPlugin): only the members the project's code
// calls. There is no dialog: logging in always succeeds with a token of its own making (a random token string, the
// user id of this run); the LoggedIn event runs on the frame loop (main thread).
using System;
namespace com.playGenesis.VkUnityPlugin
{
    public class VkApi
    {
        // one user a run: numeric id of 9 digits
        private static readonly string s_userId = Random.Shared.Next(100000000, 999999999).ToString();

        public static VkApi VkApiInstance { get; } = new VkApi();
        public static VkSettings VkSetts { get; } = new VkSettings();
        // the token of the signed-in user, null when signed out
        public static VKToken CurrentToken { get; private set; }

        public event Action LoggedIn;

        public bool IsUserLoggedIn => VKToken.IsValidToken(CurrentToken);

        public void Login()
        {
            UnityEngine.PlayerLoop.Post(() =>
            {
                CurrentToken = new VKToken { access_token = Convert.ToHexString(Guid.NewGuid().ToByteArray()).ToLowerInvariant(), user_id = s_userId, m_expires = DateTime.Now.AddDays(1) };
                LoggedIn?.Invoke();
            });
        }

        public void Logout()
        {
            CurrentToken = null;
        }
    }

    public class VkSettings
    {
        // asks the next login to revoke the earlier grant
        public bool revoke;
    }

    public class VKToken
    {
        public string access_token;
        public string user_id;
        internal DateTime m_expires;

        public static bool IsValidToken(VKToken token)
        {
            return token != null && !string.IsNullOrEmpty(token.access_token) && token.m_expires > DateTime.Now;
        }

        // seconds this token stays valid
        public int TokenValidFor()
        {
            return (int)Math.Max(0, (m_expires - DateTime.Now).TotalSeconds);
        }
    }

    // the plugin's request helper: the code only names the type
    public class Downloader : UnityEngine.MonoBehaviour { }
}
