// Stand-in for the Facebook sign-in SDK (Facebook.Unity). Init calls back at once; the login signs
// in the user named by the setting FB_USER (a display name such as "Ann Lee") and fails without it.
// The access token carries the user's Facebook id and name, so that the backend stand-in can tell
// who it belongs to, as the real backend asks Facebook.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface ILoginResult
    {
        string Error { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; private set; }
        public string TokenString { get; private set; }
        public string UserId { get; private set; }

        internal static void SignIn(string userName)
        {
            string userId = userName.Trim().ToLowerInvariant().Replace(' ', '.');
            CurrentAccessToken = new AccessToken { UserId = userId, TokenString = userId + "|" + userName.Trim() };
        }

        internal static void SignOut() => CurrentAccessToken = null;
    }

    public static class FB
    {
        class LoginResult : ILoginResult
        {
            public string Error { get; set; }
        }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(Action onInitComplete, Action<bool> onHideUnity)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            string user = Environment.GetEnvironmentVariable("FB_USER");
            LoginResult result = new LoginResult();
            if (string.IsNullOrWhiteSpace(user))
            {
                AccessToken.SignOut();
                result.Error = "no Facebook user: set FB_USER to the name to sign in as";
            }
            else
            {
                AccessToken.SignIn(user);
            }
            callback(result);
        }
    }
}
