// Stand-in for the Unity engine: an HTTP request that a coroutine can wait for.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// The request starts in the constructor and runs on the thread pool; yielding the WWW from a
    /// coroutine waits until isDone. A GET is sent, or a POST when there is a body (a WWWForm or
    /// bytes).
    ///
    /// No server of the game's is reachable. The environment variable RALBEVEX_URL_MAP, read for
    /// each request, holds comma-separated pairs "from=to": a URL that begins with a "from" prefix
    /// is sent with that prefix replaced by "to" (the longest matching prefix wins), for example
    /// "https://buy.itunes.apple.com/=http://127.0.0.1:5000/". A URL that no pair matches fails at
    /// once as when offline: error is "Cannot resolve destination host" and isDone is true, without
    /// any network use. An HTTP status that is not a success sets error to the code and reason
    /// ("500 Internal Server Error") and still fills text and bytes. A failed connection sets error
    /// to "Cannot connect to destination host".
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private const string UnresolvedHostError = "Cannot resolve destination host";
        private const string ConnectError = "Cannot connect to destination host";

        private static readonly HttpClient s_Client = new HttpClient();

        private readonly object m_Gate = new object();
        private readonly string m_Url;
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private byte[] m_Bytes = new byte[0];
        private string m_Error;
        private volatile bool m_IsDone;

        public WWW(string url)
            : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form)
            : this(url, form == null ? null : form.data, form == null ? null : form.headers)
        {
        }

        /// <summary>A POST of postData as application/x-www-form-urlencoded (a GET if it is null).</summary>
        public WWW(string url, byte[] postData)
            : this(url, postData, null)
        {
        }

        /// <summary>A POST of postData with the given headers (a GET if postData is null).</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            string target = MapUrl(url);
            if (target == null)
            {
                Finish(new byte[0], UnresolvedHostError);
                return;
            }
            HttpRequestMessage request;
            try
            {
                request = MakeRequest(target, postData, headers);
            }
            catch (Exception e)
            {
                Finish(new byte[0], e.Message);
                return;
            }
            Task.Run(() => SendAsync(request));
        }

        /// <summary>The URL as the game named it.</summary>
        public string url
        {
            get { return m_Url; }
        }

        public bool isDone
        {
            get { return m_IsDone; }
        }

        /// <summary>Null when the request succeeded; else what went wrong.</summary>
        public string error
        {
            get
            {
                lock (m_Gate)
                {
                    return m_Error;
                }
            }
        }

        /// <summary>The response body; empty until done.</summary>
        public byte[] bytes
        {
            get
            {
                lock (m_Gate)
                {
                    return m_Bytes;
                }
            }
        }

        /// <summary>The response body read as UTF-8; "" until done.</summary>
        public string text
        {
            get
            {
                byte[] data = bytes;
                return Encoding.UTF8.GetString(data);
            }
        }

        public override bool keepWaiting
        {
            get { return !m_IsDone; }
        }

        /// <summary>Stops a request still running; it then ends with the error "Aborted".</summary>
        public void Dispose()
        {
            if (!m_IsDone)
            {
                m_Cancel.Cancel();
                Finish(new byte[0], "Aborted");
            }
        }

        private async Task SendAsync(HttpRequestMessage request)
        {
            try
            {
                using (request)
                using (HttpResponseMessage response = await s_Client.SendAsync(request, m_Cancel.Token).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token).ConfigureAwait(false);
                    string failure = null;
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = ((int)response.StatusCode).ToString() + " " + response.ReasonPhrase;
                    }
                    Finish(body, failure);
                }
            }
            catch (OperationCanceledException)
            {
                Finish(new byte[0], m_Cancel.IsCancellationRequested ? "Aborted" : "Request timeout");
            }
            catch (HttpRequestException)
            {
                Finish(new byte[0], ConnectError);
            }
            catch (Exception e)
            {
                Finish(new byte[0], e.Message);
            }
        }

        private void Finish(byte[] body, string failure)
        {
            lock (m_Gate)
            {
                if (m_IsDone)
                {
                    return;
                }
                m_Bytes = body ?? new byte[0];
                m_Error = failure;
                m_IsDone = true;
            }
        }

        private static HttpRequestMessage MakeRequest(string target, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (request.Content != null)
                        {
                            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                        }
                    }
                    else if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                    {
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }
            return request;
        }

        /// <summary>The URL to send to after RALBEVEX_URL_MAP, or null when no pair maps it.</summary>
        private static string MapUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            string map = Environment.GetEnvironmentVariable("RALBEVEX_URL_MAP");
            if (string.IsNullOrEmpty(map))
            {
                return null;
            }
            string bestFrom = null;
            string bestTo = null;
            foreach (string pair in map.Split(','))
            {
                int eq = pair.IndexOf('=');
                if (eq <= 0)
                {
                    continue;
                }
                string from = pair.Substring(0, eq).Trim();
                string to = pair.Substring(eq + 1).Trim();
                if (from.Length == 0 || !url.StartsWith(from, StringComparison.Ordinal))
                {
                    continue;
                }
                if (bestFrom == null || from.Length > bestFrom.Length)
                {
                    bestFrom = from;
                    bestTo = to;
                }
            }
            if (bestFrom == null)
            {
                return null;
            }
            return bestTo + url.Substring(bestFrom.Length);
        }
    }
}
