// Stand-in for the Facebook SDK: the answers to a log-in and to a refresh of the access token.
namespace Facebook.Unity
{
    public interface IResult
    {
        /// <summary>Null when the call succeeded or was cancelled.</summary>
        string Error { get; }

        bool Cancelled { get; }

        /// <summary>The answer as JSON text.</summary>
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        /// <summary>The new token; null when the log-in failed or was cancelled.</summary>
        AccessToken AccessToken { get; }
    }

    public interface IAccessTokenRefreshResult : IResult
    {
        /// <summary>The current token; null when nobody is logged in.</summary>
        AccessToken AccessToken { get; }
    }
}
