/*
 * Stand-in for Unity's UnityWebRequest (UnityEngine.Networking), not the real engine: Get sends a real
 * HTTP GET through one shared HttpClient (10 s timeout) without blocking the frame; the operation
 * SendWebRequest answers is done once the response (or the failure) has come.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly string _url;
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private int _responseCode;
        internal Task _task;

        private UnityWebRequest(string url) { _url = url; }

        public bool isNetworkError { get; private set; }
        public bool isHttpError => _responseCode >= 400;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            _task = Send();
            return new UnityWebRequestAsyncOperation(this);
        }

        private async Task Send()
        {
            try
            {
                using HttpResponseMessage l_response = await _client.GetAsync(_url).ConfigureAwait(false);
                // Only the headers and the status code are kept and the body is never read, unlike
                // Unity, which downloads the body through a download handler.
                foreach (var h in l_response.Headers.Concat(l_response.Content.Headers)) _headers[h.Key] = string.Join(", ", h.Value);
                _responseCode = (int)l_response.StatusCode;
            }
            catch (Exception)
            {
                isNetworkError = true;
            }
        }

        public string GetResponseHeader(string name) => _headers.TryGetValue(name, out string l_value) ? l_value : null;

        /// <summary>
        /// The body is empty in this stub, unlike Unity's Dispose, which releases the request's
        /// native resources.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest _request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { _request = request; }

        public override bool isDone => _request._task.IsCompleted;
    }
}
