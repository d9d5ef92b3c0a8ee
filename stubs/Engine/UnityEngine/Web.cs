// Stand-in for UnityEngine.WWW and WWWForm: real HTTP, done synchronously in the constructor; GAME_SERVER_URL (or WWW.serverUrl) replaces scheme+host+port.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        internal IEnumerable<KeyValuePair<string, string>> Fields { get { return fields; } }
    }

    public sealed class WWW : IDisposable
    {
        // When set (or env GAME_SERVER_URL), replaces the scheme, host and port of every request; path and query stay.
        public static string serverUrl;
        /// <summary>
        /// Requests give up after this span and then set error to "Request timeout", whereas
        /// UnityEngine.WWW has no such time limit.
        /// </summary>
        internal static TimeSpan timeout = TimeSpan.FromSeconds(30);
        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        byte[] m_Bytes = new byte[0];
        public string error { get; private set; }
        public bool isDone { get; private set; }
        internal int responseCode { get; private set; }
        internal Dictionary<string, string> responseHeaders { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); LoadImageIntoTexture(t); return t; } }

        public WWW(string url) { Send(url, HttpMethod.Get, null, null); }
        public WWW(string url, WWWForm form) { Send(url, HttpMethod.Post, new FormUrlEncodedContent(form.Fields), null); }

        internal static string RewriteUrl(string url)
        {
            string server = serverUrl ?? Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            Uri u;
            if (string.IsNullOrEmpty(server) || !Uri.TryCreate(url, UriKind.Absolute, out u)) return url;
            return server.TrimEnd('/') + u.PathAndQuery;
        }

        void Send(string requestUrl, HttpMethod method, HttpContent content, Dictionary<string, string> headers)
        {
            responseHeaders = new Dictionary<string, string>();
            try
            {
                using (HttpRequestMessage req = new HttpRequestMessage(method, RewriteUrl(requestUrl)))
                using (var cts = new System.Threading.CancellationTokenSource(timeout))
                {
                    if (content != null)
                    {
                        req.Content = content;
                        if (headers != null && headers.ContainsKey("Content-Type")) req.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(headers["Content-Type"]);
                        else if (content is ByteArrayContent && !(content is FormUrlEncodedContent)) req.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    }
                    if (headers != null) foreach (var h in headers) if (h.Key != "Content-Type") req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (HttpResponseMessage resp = client.Send(req, cts.Token))
                    {
                        responseCode = (int)resp.StatusCode;
                        using (var s = resp.Content.ReadAsStream())
                        using (var ms = new System.IO.MemoryStream()) { s.CopyTo(ms); m_Bytes = ms.ToArray(); }
                        foreach (var h in resp.Headers.Concat(resp.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                        responseHeaders["STATUS"] = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                        if (!resp.IsSuccessStatusCode) error = responseCode + " " + resp.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e is OperationCanceledException ? "Request timeout" : e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            isDone = true;
        }

        // PNG sizes are read from the header; the pixels are not kept.
        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (tex == null) return;
            int w, h;
            if (ImageSize(m_Bytes, out w, out h)) { tex.m_Width = w; tex.m_Height = h; }
        }
        internal static bool ImageSize(byte[] b, out int w, out int h)
        {
            w = h = 0;
            // Any data that is not PNG leaves the texture untouched in this stub, whereas
            // UnityEngine.WWW also decodes JPEG data.
            if (b == null || b.Length < 24 || b[0] != 0x89 || b[1] != 0x50 || b[2] != 0x4E || b[3] != 0x47) return false;
            w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
            h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
            return true;
        }

        public void Dispose() { }
    }
}
