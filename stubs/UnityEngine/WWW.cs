// Stand-in for UnityEngine.WWW and WWWForm: real HTTP with HttpClient. A request to any host under
// ".example" goes to GAME_SERVER_URL (default http://127.0.0.1:8080), path and query kept. The
// answer is handed to the frame loop, so isDone turns true on a later frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields_ = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields_.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client_ = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public string url { get; private set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        /// <summary>
        /// text always decodes the body as UTF-8 in this stub, whereas Unity uses the charset named
        /// in the response headers when one is given.
        /// </summary>
        public string text { get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); } }
        public override bool keepWaiting { get { return !isDone; } }

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, Redirect(url));
            if (form != null)
                request.Content = new FormUrlEncodedContent(form.fields_);
            send(request);
        }

        async void send(HttpRequestMessage request)
        {
            string err = null;
            byte[] body = null;
            try
            {
                using (HttpResponseMessage response = await client_.SendAsync(request))
                {
                    body = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                        err = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                err = e.Message;
            }
            Engine.Post(() => { bytes = body; error = err; isDone = true; });
        }

        /// <summary>The address a request really goes to: hosts under ".example" go to GAME_SERVER_URL.</summary>
        public static string Redirect(string url)
        {
            Uri uri = new Uri(url);
            if (!uri.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase))
                return url;
            string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(server))
                server = "http://127.0.0.1:8080";
            return server.TrimEnd('/') + uri.PathAndQuery;
        }

        /// <summary>
        /// Dispose does nothing in this stub, so a request still in flight runs on to the end,
        /// unlike Unity, where Dispose aborts the request and frees it.
        /// </summary>
        public void Dispose() { }
    }
}
