using System;
using System.Collections.Generic;
using Facebook.Unity;
using SelbeRix.Utils;

namespace SelbeRix.Facebook
{
    /// <summary>
    /// The SDK's Facebook sign-in over the Facebook SDK.
    /// </summary>
    public static class FacebookUtils
    {
        private const string logTag = "facebook";
        private static readonly List<string> readPermissions = new List<string> { "public_profile" };

        /// <summary>
        /// Initializes the Facebook SDK once; callback runs when it is ready (at once when it
        /// already is).
        /// </summary>
        public static void Init(Action callback)
        {
            if (FB.IsInitialized)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }
            FB.Init(callback);
        }

        public static bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }

        /// <summary>
        /// The logged-in user's id, or null when nobody is logged in.
        /// </summary>
        public static string GetUserId()
        {
            return AccessToken.CurrentAccessToken == null ? null : AccessToken.CurrentAccessToken.UserId;
        }

        public static void LogIn(FacebookDelegate<ILoginResult> callback, string tag)
        {
            Debugger.Log(logTag, "LogIn " + tag);
            FB.LogInWithReadPermissions(readPermissions, callback);
        }

        public static void LogOut(Action callback)
        {
            FB.LogOut();
            if (callback != null)
            {
                callback();
            }
        }
    }
}
