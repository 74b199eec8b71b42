// Stand-in for Proyecto26.RestClient, RequestHelper, ResponseHelper and RequestException (the RestClient
// package): real HTTP with HttpClient in the background; answers, JSON bodies read with JsonUtility, reach
// the callbacks and promises on the frame loop. A status of 400 or more is an error unless ignored.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RSG;
using UnityEngine;
using UnityEngine.Networking;

namespace Proyecto26
{
    /// <summary>
    /// Holds only these five options; the package's RequestHelper also carries Method, Headers,
    /// Params, Retries and more.
    /// </summary>
    public class RequestHelper
    {
        public string Uri { get; set; }
        /// <summary>Sent as application/json.</summary>
        public string BodyString { get; set; }
        /// <summary>Sent as the form's own encoding (multipart once it holds a file).</summary>
        public WWWForm FormData { get; set; }
        /// <summary>Seconds; null or 0 waits for as long as it takes.</summary>
        public int? Timeout { get; set; }
        /// <summary>When set, an HTTP error status comes back as a response rather than an exception.</summary>
        public bool IgnoreHttpException { get; set; }
    }

    /// <summary>
    /// Offers only StatusCode, Text and Error, whereas the package's ResponseHelper also exposes
    /// the UnityWebRequest, Data and Headers.
    /// </summary>
    public class ResponseHelper
    {
        internal ResponseHelper(long statusCode, string text, string error)
        {
            StatusCode = statusCode;
            Text = text;
            Error = error;
        }

        public long StatusCode { get; }
        public string Text { get; }
        public string Error { get; }
    }

    /// <summary>
    /// Lacks the package's StatusCode, IsHttpError and IsNetworkError, so callers here can tell
    /// failures apart only through Response and Message.
    /// </summary>
    public class RequestException : Exception
    {
        internal RequestException(string message, string response) : base(message)
        {
            Response = response;
        }

        /// <summary>The body the server answered with, if any.</summary>
        public string Response { get; }
    }

    /// <summary>
    /// Only these Get, Post and Delete overloads exist; the package also offers Put, Patch, Head,
    /// GetArray and more.
    /// </summary>
    public static class RestClient
    {
        /// <summary>
        /// The package sends through UnityWebRequest; here one shared HttpClient with no timeout of
        /// its own does the work, the limit coming from each request's token.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        /// <summary>Headers sent with every request.</summary>
        public static Dictionary<string, string> DefaultRequestHeaders { get; set; } = new Dictionary<string, string>();

        public static IPromise<T> Get<T>(string url) => Promised<T>(new RequestHelper { Uri = url }, HttpMethod.Get);

        public static void Get(RequestHelper options, Action<RequestException, ResponseHelper> callback) =>
            Send(options, HttpMethod.Get, callback);

        public static IPromise<T> Post<T>(RequestHelper options) => Promised<T>(options, HttpMethod.Post);

        public static IPromise<T> Post<T>(string url, string bodyString) =>
            Promised<T>(new RequestHelper { Uri = url, BodyString = bodyString }, HttpMethod.Post);

        public static IPromise<ResponseHelper> Post(RequestHelper options) => Promised(options, HttpMethod.Post);

        public static IPromise<ResponseHelper> Post(string url, string bodyString) =>
            Promised(new RequestHelper { Uri = url, BodyString = bodyString }, HttpMethod.Post);

        public static void Post(RequestHelper options, Action<RequestException, ResponseHelper> callback) =>
            Send(options, HttpMethod.Post, callback);

        public static IPromise<ResponseHelper> Delete(string url) => Promised(new RequestHelper { Uri = url }, HttpMethod.Delete);

        private static IPromise<ResponseHelper> Promised(RequestHelper options, HttpMethod method)
        {
            var promise = new Promise<ResponseHelper>();
            Send(options, method, (err, res) =>
            {
                if (err != null) promise.Reject(err);
                else promise.Resolve(res);
            });
            return promise;
        }

        private static IPromise<T> Promised<T>(RequestHelper options, HttpMethod method)
        {
            var promise = new Promise<T>();
            Send(options, method, (err, res) =>
            {
                if (err != null)
                {
                    promise.Reject(err);
                    return;
                }
                T body;
                try
                {
                    body = JsonUtility.FromJson<T>(res.Text);
                }
                catch (Exception e)
                {
                    promise.Reject(e);
                    return;
                }
                promise.Resolve(body);
            });
            return promise;
        }

        /// <summary>Sends in the background; the callback runs on the frame loop on a later frame.</summary>
        private static void Send(RequestHelper options, HttpMethod method, Action<RequestException, ResponseHelper> callback)
        {
            HttpRequestMessage message;
            try
            {
                message = Build(options, method);
            }
            catch (Exception e)
            {
                BackgroundWork.Add(() => true, () => callback(new RequestException(e.Message, null), new ResponseHelper(0, null, e.Message)));
                return;
            }
            int seconds = options.Timeout ?? 0;
            Task<(long status, string text, string error)> task = Task.Run(() => Exchange(message, seconds));
            BackgroundWork.Add(task, () =>
            {
                var (status, text, error) = task.Result;
                var response = new ResponseHelper(status, text, error);
                bool failed = status == 0 || status >= 400 && !options.IgnoreHttpException;
                callback(failed ? new RequestException(error, text) : null, response);
            });
        }

        private static HttpRequestMessage Build(RequestHelper options, HttpMethod method)
        {
            var message = new HttpRequestMessage(method, options.Uri);
            if (options.FormData != null)
            {
                message.Content = new ByteArrayContent(options.FormData.data);
                foreach (var header in options.FormData.headers)
                {
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            else if (options.BodyString != null)
            {
                message.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(options.BodyString));
                message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            }
            foreach (var header in DefaultRequestHeaders)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return message;
        }

        /// <summary>The status (0 when no answer came), the body as text and the error, if any.</summary>
        private static async Task<(long, string, string)> Exchange(HttpRequestMessage message, int seconds)
        {
            using var cancel = seconds > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(seconds)) : new CancellationTokenSource();
            try
            {
                using HttpResponseMessage response = await Http.SendAsync(message, cancel.Token);
                string text = Encoding.UTF8.GetString(await response.Content.ReadAsByteArrayAsync(cancel.Token));
                long status = (long)response.StatusCode;
                return (status, text, status >= 400 ? $"HTTP/1.1 {status} {response.ReasonPhrase}" : null);
            }
            catch (OperationCanceledException)
            {
                return (0, null, "Request timeout");
            }
            catch (Exception e)
            {
                return (0, null, "Cannot connect to destination host: " + e.Message);
            }
            finally
            {
                message.Dispose();
            }
        }
    }
}
