// Stand-in for Unity's WWW: a real HTTP request (HttpClient) started at construction, or a local file for file:// URLs.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        static int s_Pending;

        readonly string m_Url;
        volatile bool m_Done;
        byte[] m_Bytes;
        string m_Error;
        string m_Text;
        AssetBundle m_Bundle;

        /// <summary>Requests still running (host helper, not Unity's).</summary>
        public static int PendingCount { get { return Volatile.Read(ref s_Pending); } }

        public WWW(string url) : this(url, (byte[])null) { }

        /// <summary>
        /// The form's own headers are not used here: the body is always sent as form-urlencoded,
        /// whereas Unity sends the WWWForm headers, which can be multipart.
        /// </summary>
        public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null) { }

        public WWW(string url, byte[] postData)
        {
            m_Url = url ?? "";
            string file = LocalPath(m_Url);
            if (file != null)
            {
                try { m_Bytes = File.ReadAllBytes(file); }
                catch (Exception e) { m_Error = "Couldn't open file " + file + ": " + e.Message; }
                m_Done = true;
                return;
            }
            Interlocked.Increment(ref s_Pending);
            Task.Run(() => Fetch(postData));
        }

        /// <summary>
        /// The version is ignored and nothing is cached here; Unity keeps downloaded bundles in its
        /// cache by version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public bool isDone { get { return m_Done; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; } }

        public string text
        {
            get
            {
                if (!m_Done) return "";
                return m_Text ?? (m_Text = TextAsset.Decode(m_Bytes));
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (!m_Done || m_Error != null) return null;
                return m_Bundle ?? (m_Bundle = new AssetBundle(m_Bytes));
            }
        }

        /// <summary>
        /// Disposing does nothing in this stub; in Unity it stops the download and frees the
        /// request.
        /// </summary>
        public void Dispose() { }

        async Task Fetch(byte[] postData)
        {
            try
            {
                HttpResponseMessage resp;
                if (postData != null)
                {
                    ByteArrayContent content = new ByteArrayContent(postData);
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    resp = await s_Client.PostAsync(m_Url, content).ConfigureAwait(false);
                }
                else resp = await s_Client.GetAsync(m_Url).ConfigureAwait(false);
                using (resp)
                {
                    m_Bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
            finally
            {
                Interlocked.Decrement(ref s_Pending);
                m_Done = true;
            }
        }

        // file:// and jar:file://<dataPath>!/assets/ (streaming assets) URLs, or a bare path: a local file.
        static string LocalPath(string url)
        {
            if (url.StartsWith("jar:file://", StringComparison.OrdinalIgnoreCase))
            {
                string rest = url.Substring("jar:file://".Length);
                int bang = rest.IndexOf("!/", StringComparison.Ordinal);
                if (bang < 0) return rest;
                string inner = rest.Substring(bang + 2);
                if (inner.StartsWith("assets/", StringComparison.Ordinal)) inner = inner.Substring("assets/".Length);
                return Path.Combine(rest.Substring(0, bang), "StreamingAssets", inner);
            }
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string p = Uri.UnescapeDataString(url.Substring("file://".Length));
                if (p.Length > 2 && p[0] == '/' && p[2] == ':') p = p.Substring(1);
                return p;
            }
            if (url.IndexOf("://", StringComparison.Ordinal) < 0) return url;
            return null;
        }
    }
}
