// Stand-in for the Facebook SDK: one answer, handed to the game's callbacks as ILoginResult or
// IAccessTokenRefreshResult.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Facebook.Unity
{
    internal class Result : ILoginResult, IAccessTokenRefreshResult
    {
        public string Error { get; private set; }

        public bool Cancelled { get; private set; }

        public string RawResult { get; private set; }

        public AccessToken AccessToken { get; private set; }

        public static Result Succeeded(AccessToken token)
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            fields["user_id"] = token.UserId;
            fields["access_token"] = token.TokenString;
            fields["expiration_timestamp"] = new DateTimeOffset(token.ExpirationTime).ToUnixTimeSeconds().ToString();

            Result result = new Result();
            result.AccessToken = token;
            result.RawResult = ToJson(fields);
            return result;
        }

        public static Result Failed(string error)
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            fields["error"] = error;

            Result result = new Result();
            result.Error = error;
            result.RawResult = ToJson(fields);
            return result;
        }

        public static Result WasCancelled()
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            fields["cancelled"] = true;

            Result result = new Result();
            result.Cancelled = true;
            result.RawResult = ToJson(fields);
            return result;
        }

        private static string ToJson(Dictionary<string, object> fields)
        {
            JsonSerializerOptions options = new JsonSerializerOptions();
            options.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
            return JsonSerializer.Serialize(fields, options);
        }
    }
}
