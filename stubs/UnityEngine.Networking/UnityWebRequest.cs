// Stand-in for UnityEngine.Networking.UnityWebRequest and UnityWebRequestAsyncOperation (Unity engine):
// local paths and file: URLs are read from disk, http: and https: URLs are fetched with HttpClient; the
// operation finishes on a later frame, on the frame loop.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
        {
            this.webRequest = webRequest;
        }

        public UnityWebRequest webRequest { get; }
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient Http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>The HTTP status; 0 for files and when no answer came.</summary>
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer());

        /// <summary>
        /// This stub does not check whether the request was already sent, so a second call sends it
        /// again. Unity throws InvalidOperationException when a request is sent twice.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation(this);
            string path = LocalPath(url);
            if (path != null)
            {
                byte[] bytes = null;
                string failure = null;
                try
                {
                    bytes = System.IO.File.ReadAllBytes(path);
                }
                catch (Exception e)
                {
                    failure = "Cannot connect to destination host: " + e.Message;
                }
                // The file is read at once, inside SendWebRequest, so a large file blocks the
                // caller. Only the completion waits for a later frame. Unity does not block the
                // caller while the request runs.
                BackgroundWork.Add(() => true, () => Finish(operation, bytes, 0, failure));
                return operation;
            }
            var request = new HttpRequestMessage(new HttpMethod(method), url);
            Task<(byte[] body, long status, string failure)> task = Task.Run(async () =>
            {
                try
                {
                    using HttpResponseMessage response = await Http.SendAsync(request);
                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    long status = (long)response.StatusCode;
                    return (body, status, status >= 400 ? $"HTTP/1.1 {status} {response.ReasonPhrase}" : null);
                }
                catch (Exception e)
                {
                    return (null, 0L, "Cannot connect to destination host: " + e.Message);
                }
            });
            BackgroundWork.Add(task, () => Finish(operation, task.Result.body, task.Result.status, task.Result.failure));
            return operation;
        }

        /// <summary>The file path a URL names, or null for an http: or https: URL.</summary>
        private static string LocalPath(string url)
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
        }

        private void Finish(UnityWebRequestAsyncOperation operation, byte[] body, long status, string failure)
        {
            responseCode = status;
            error = failure;
            isNetworkError = failure != null && status == 0;
            if (body != null) downloadHandler?.Receive(body);
            isDone = true;
            operation.Complete();
        }

        /// <summary>Nothing is held outside managed memory.</summary>
        public void Dispose() { }
    }
}
