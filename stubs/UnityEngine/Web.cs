// Stand-in for the Unity engine's WWW and WWWForm: http(s) through HttpClient, file:// from disk.
// WWW_URL_MAP ("from=to;from2=to2") sends a request whose URL starts with "from" to "to" instead.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static int inFlight;
        internal static bool AnyPending => Volatile.Read(ref inFlight) > 0;

        byte[] data;
        volatile bool done;

        public string url { get; }
        public string error { get; private set; }
        public bool isDone => done;

        /// <summary>"" when the request failed, as in Unity.</summary>
        public string text => data == null ? string.Empty : Encoding.UTF8.GetString(data);
        public byte[] bytes => data ?? new byte[0];

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(1, 1);
                LoadImageIntoTexture(t);
                return t;
            }
        }

        public WWW(string url, byte[] postData, Hashtable headers)
        {
            this.url = url = MapUrl(url);
            if (url.StartsWith("file://"))
            {
                try { data = File.ReadAllBytes(url.Substring("file://".Length)); }
                catch (Exception e) { error = e.Message; }
                done = true;
                return;
            }
            var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            foreach (DictionaryEntry header in headers ?? new Hashtable())
            {
                request.Headers.TryAddWithoutValidation((string)header.Key, (string)header.Value);
            }
            Interlocked.Increment(ref inFlight);
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = await client.SendAsync(request);
                    data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e) { error = e.Message; }
                finally
                {
                    done = true;
                    Interlocked.Decrement(ref inFlight);
                }
            });
        }

        public void LoadImageIntoTexture(Texture2D tex) => tex.Load(bytes, url);

        /// <summary>
        /// Dispose does nothing here, so a pending request still runs to its end; Unity's Dispose
        /// aborts it.
        /// </summary>
        public void Dispose() { }

        static string MapUrl(string url)
        {
            string map = Environment.GetEnvironmentVariable("WWW_URL_MAP") ?? string.Empty;
            foreach (string[] pair in map.Split(';').Where(p => p.Contains('=')).Select(p => p.Split('=', 2)))
            {
                if (url.StartsWith(pair[0])) return pair[1] + url.Substring(pair[0].Length);
            }
            return url;
        }
    }

    public class WWWForm
    {
        readonly StringBuilder body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0) body.Append('&');
            body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value));
        }

        public byte[] data => Encoding.UTF8.GetBytes(body.ToString());
    }
}
