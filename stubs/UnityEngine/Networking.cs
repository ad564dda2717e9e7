// Stand-in of Unity's web requests (UnityWebRequest, DownloadHandler, WWWForm, WWW), written for this project: HTTP on
// HttpClient in the background while the frames go on. Only the hosts that GENOME3D_HOSTS points at this machine are
// contacted ("genome-server.example=127.0.0.1:5080,localhost:5000=127.0.0.1:5080"; https becomes http); file:// is read from disk.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes = new byte[0];

        public byte[] data => bytes;

        public string text => Encoding.UTF8.GetString(bytes);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) => this.request = request;

        public override bool isDone => request.Poll();
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        /// <summary>
        /// HttpClient keeps its default 100-second Timeout here, so a slow request ends with the
        /// error "Request timeout". In Unity, UnityWebRequest.timeout defaults to 0, which means no
        /// time limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = false, UseProxy = false });

        readonly string method;
        readonly byte[] body;
        readonly IDictionary<string, string> headers;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        Task<(long code, byte[] body, string error)> sending;

        internal UnityWebRequest(string url, string method, byte[] body, IDictionary<string, string> headers)
        {
            this.url = InitialUrl(url);
            this.method = method;
            this.body = body;
            this.headers = headers;
        }

        public string url { get; }

        public Result result { get; private set; }

        public bool isDone => Poll();

        public string error { get; private set; }

        public long responseCode { get; private set; }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public bool isNetworkError => result == Result.ConnectionError;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", null, null);

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            (byte[] data, string contentType) = formData.Encode();
            return new UnityWebRequest(uri, "POST", data, new Dictionary<string, string> { ["Content-Type"] = contentType });
        }

        static int inFlight;

        // Requests sent and not yet answered
        internal static int InFlight => inFlight;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sending != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            CancellationToken token = cancel.Token;
            Interlocked.Increment(ref inFlight);
            sending = Task.Run(() => Fetch(url, method, body, headers, token));
            sending.ContinueWith(_ => Interlocked.Decrement(ref inFlight));
            return new UnityWebRequestAsyncOperation(this);
        }

        // Takes the answer over on the main thread once the background call has ended.
        internal bool Poll()
        {
            if (sending == null || !sending.IsCompleted)
                return false;
            if (result != Result.InProgress)
                return true;
            (long code, byte[] data, string failure) = sending.Result;
            responseCode = code;
            downloadHandler.bytes = data ?? new byte[0];
            if (failure != null)
            {
                result = Result.ConnectionError;
                error = failure;
            }
            else if (code >= 400)
            {
                result = Result.ProtocolError;
                error = "HTTP/1.1 " + code + " " + ReasonPhrase(code);
            }
            else
                result = Result.Success;
            return true;
        }

        public void Dispose() => cancel.Cancel();

        // As Unity: a path starting with '/' is taken relative to http://localhost/, a bare host name gets http://.
        static string InitialUrl(string url)
        {
            if (url.StartsWith("/"))
                return new Uri(new Uri("http://localhost/"), url).AbsoluteUri;
            return url.Contains("://") ? url : "http://" + url;
        }

        static string ReasonPhrase(long code)
        {
            string name = ((HttpStatusCode)code).ToString();
            StringBuilder words = new StringBuilder();
            foreach (char c in name)
                words.Append(char.IsUpper(c) && words.Length > 0 ? " " + c : c.ToString());
            return words.ToString();
        }

        static async Task<(long, byte[], string)> Fetch(string url, string method, byte[] body, IDictionary<string, string> headers, CancellationToken token)
        {
            try
            {
                Uri uri = new Uri(url);
                if (uri.IsFile)
                    return File.Exists(uri.LocalPath) ? (200, await File.ReadAllBytesAsync(uri.LocalPath, token), null) : (0, null, "Cannot connect to destination host: no file " + uri.LocalPath);
                for (int redirects = 0; ; redirects++)
                {
                    Uri target = Map(uri);
                    // Unity would contact any host, but here a host with no entry in the setting
                    // ends as a ConnectionError with response code 0 and no request is sent.
                    if (target == null)
                        return (0, null, "Cannot resolve destination host: " + uri.Authority + " is not pointed at this machine by GENOME3D_HOSTS, so it is not contacted");
                    using HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), target);
                    if (body != null)
                        message.Content = new ByteArrayContent(body);
                    foreach (KeyValuePair<string, string> header in headers ?? new Dictionary<string, string>())
                    {
                        if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && message.Content != null)
                            message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                        else
                            message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    using HttpResponseMessage response = await client.SendAsync(message, token);
                    int code = (int)response.StatusCode;
                    if (code >= 300 && code < 400 && response.Headers.Location != null && redirects < 32)
                    {
                        uri = new Uri(uri, response.Headers.Location);
                        if (code == 303)
                            (method, body) = ("GET", null);
                        continue;
                    }
                    return (code, await response.Content.ReadAsByteArrayAsync(token), null);
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                return (0, null, "Request aborted");
            }
            catch (OperationCanceledException)
            {
                return (0, null, "Request timeout");
            }
            catch (Exception e)
            {
                return (0, null, "Cannot connect to destination host: " + e.Message);
            }
        }

        // The setting's entry for the URL's host (or host:port), pointed at this machine; null when it has none.
        static Uri Map(Uri uri)
        {
            string setting = Environment.GetEnvironmentVariable("GENOME3D_HOSTS") ?? "";
            foreach (string entry in setting.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                string[] pair = entry.Split('=', 2, StringSplitOptions.TrimEntries);
                if (pair.Length != 2 || (pair[0].ToLowerInvariant() != uri.Host && pair[0].ToLowerInvariant() != uri.Host + ":" + uri.Port))
                    continue;
                string[] to = pair[1].Split(':');
                int port = to.Length > 1 ? int.Parse(to[1]) : uri.IsDefaultPort ? 80 : uri.Port;
                return new UriBuilder(uri) { Scheme = "http", Host = to[0], Port = port }.Uri;
            }
            return null;
        }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, string value)> fields = new List<(string, string)>();
        readonly List<(string name, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) => fields.Add((fieldName, value));

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) => files.Add((fieldName, contents, fileName, mimeType));

        // As Unity sends a form: url-encoded, or multipart once it holds a file.
        internal (byte[] data, string contentType) Encode()
        {
            HttpContent content;
            if (files.Count == 0)
            {
                List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
                foreach ((string name, string value) in fields)
                    pairs.Add(new KeyValuePair<string, string>(name, value));
                content = new FormUrlEncodedContent(pairs);
            }
            else
            {
                MultipartFormDataContent multipart = new MultipartFormDataContent();
                foreach ((string name, string value) in fields)
                    multipart.Add(Part(new StringContent(value), name, null));
                foreach ((string name, byte[] data, string fileName, string mimeType) in files)
                {
                    HttpContent part = Part(new ByteArrayContent(data), name, fileName);
                    part.Headers.ContentType = MediaTypeHeaderValue.Parse(mimeType);
                    multipart.Add(part);
                }
                content = multipart;
            }
            using (content)
                return (content.ReadAsByteArrayAsync().Result, content.Headers.ContentType.ToString());
        }

        static HttpContent Part(HttpContent part, string name, string fileName)
        {
            part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"" + name + "\"", FileName = fileName == null ? null : "\"" + fileName + "\"" };
            return part;
        }
    }

    public class WWW : CustomYieldInstruction
    {
        readonly UnityWebRequest request;

        // Unity's old overload with the headers in a Hashtable: a GET without data, else a POST of the data.
        public WWW(string url, byte[] postData, Hashtable headers)
        {
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            foreach (DictionaryEntry header in headers)
                pairs[header.Key.ToString()] = header.Value.ToString();
            if (postData != null && !pairs.ContainsKey("Content-Type"))
                pairs["Content-Type"] = "application/x-www-form-urlencoded";
            request = new UnityWebRequest(url, postData == null ? "GET" : "POST", postData, pairs);
            request.SendWebRequest();
        }

        public bool isDone => request.Poll();

        public override bool keepWaiting => !isDone;

        public string error
        {
            get
            {
                if (!isDone)
                    return null;
                if (request.isNetworkError)
                    return request.error;
                return request.responseCode >= 400 ? request.error.Substring("HTTP/1.1 ".Length) : null;
            }
        }

        public string text
        {
            get
            {
                if (!isDone)
                {
                    Debug.LogError("You are trying to load data from a www stream which has not completed the download yet.\nYou need to yield the download or wait until isDone returns true.");
                    return "";
                }
                return request.isNetworkError ? "" : request.downloadHandler.text;
            }
        }
    }
}
