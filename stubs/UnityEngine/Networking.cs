// Stand-in for the Unity engine's web requests (not Unity itself): the requests go out for real
// through HttpClient, and images are decoded by StbImageSharp. WEB_URL_MAP (space-separated
// `from=to` URL prefixes) sends a request for `from...` to `to...`.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StbImageSharp;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly string url;
        private readonly string method;
        private readonly WWWForm form;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        /// <summary>
        /// Unity's enum also has DataProcessingError, which this stub lacks.
        /// </summary>
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        public UnityWebRequest(string url) : this(url, "GET", null)
        {
        }

        private UnityWebRequest(string url, string method, WWWForm form)
        {
            this.url = url;
            this.method = method;
            this.form = form;
        }

        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandler() };

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST", formData) { downloadHandler = new DownloadHandler() };

        // The stand-in holds no native request: each response is released as soon as it is read.
        public void Dispose()
        {
        }

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation(Send());

        private async Task Send()
        {
            var request = new HttpRequestMessage(new HttpMethod(method), MapUrl(url));
            if (form != null)
                request.Content = new FormUrlEncodedContent(form.fields);
            foreach (var header in headers)
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            try
            {
                using HttpResponseMessage response = await client.SendAsync(request);
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                if (downloadHandler != null)
                    downloadHandler.data = body;
                int status = (int)response.StatusCode;
                error = status >= 400 ? "HTTP/1.1 " + status + " " + response.ReasonPhrase : null;
                result = status >= 400 ? Result.ProtocolError : Result.Success;
            }
            catch (Exception e)
            {
                error = e.Message;
                result = Result.ConnectionError;
            }
        }

        /// <summary>
        /// Unity requests the URL as given; here the first WEB_URL_MAP pair whose part before its
        /// first '=' begins the URL rewrites that start.
        /// </summary>
        private static string MapUrl(string url)
        {
            string map = Environment.GetEnvironmentVariable("WEB_URL_MAP") ?? "";
            foreach (string pair in map.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fromTo = pair.Split('=', 2);
                if (fromTo.Length == 2 && url.StartsWith(fromTo[0]))
                    return fromTo[1] + url.Substring(fromTo[0].Length);
            }
            return url;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly Task sending;

        internal UnityWebRequestAsyncOperation(Task sending) => this.sending = sending;

        public override bool isDone => sending.IsCompleted;
    }

    public class DownloadHandler
    {
        internal byte[] data;

        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture(bool readable)
        {
        }

        /// <summary>
        /// Unlike Unity's, this texture gets only the image's width and height, not its pixels, and
        /// the readable flag is ignored.
        /// </summary>
        public Texture2D texture
        {
            get
            {
                ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                return new Texture2D(image.Width, image.Height);
            }
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }
}
