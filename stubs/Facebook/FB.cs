// Stand-in for the Facebook SDK: a sign-in service with one local user. Init succeeds, a log-in
// succeeds for the user with id 100000000000001, and log-out clears it. Answers reach the
// callbacks in the next frame; LogOut takes effect at once. The environment variable
// RALBEVEX_FB_FAILED_LOGINS=N makes the first N log-ins of the run fail, as when the player
// declines the sign-in.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        private const string LocalUserId = "100000000000001";
        private const string LocalTokenString = "local-access-token-100000000000001";

        private static bool failNextLogIn;
        private static string nextLogInError;
        private static int declinedLogIns;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// For tests and the host: the next log-in fails with this error, or is cancelled when
        /// error is null. The user stays as they were (logged out, or logged in).
        /// </summary>
        public static void FailNextLogIn(string error)
        {
            failNextLogIn = true;
            nextLogInError = error;
        }

        public static void Init(Action onInitComplete)
        {
            FacebookCallbacks.Post(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            bool fail = failNextLogIn;
            string error = nextLogInError;
            failNextLogIn = false;
            nextLogInError = null;
            int toDecline;
            if (!fail && int.TryParse(Environment.GetEnvironmentVariable("RALBEVEX_FB_FAILED_LOGINS"), out toDecline) && declinedLogIns < toDecline)
            {
                declinedLogIns++;
                fail = true;
                error = "The user declined the log-in";
            }

            FacebookCallbacks.Post(() =>
            {
                Result result;
                if (fail && error == null)
                {
                    result = Result.WasCancelled();
                }
                else if (fail)
                {
                    result = Result.Failed(error);
                }
                else
                {
                    AccessToken.CurrentAccessToken = new AccessToken(LocalTokenString, LocalUserId, DateTime.UtcNow.AddDays(60));
                    result = Result.Succeeded(AccessToken.CurrentAccessToken);
                }

                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback)
            {
                FacebookCallbacks.Post(() =>
                {
                    Result result;
                    if (AccessToken.CurrentAccessToken != null)
                    {
                        result = Result.Succeeded(AccessToken.CurrentAccessToken);
                    }
                    else
                    {
                        result = Result.Failed("No access token to refresh: nobody is logged in");
                    }

                    if (callback != null)
                    {
                        callback(result);
                    }
                });
            }
        }
    }
}
