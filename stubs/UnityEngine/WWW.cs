// Stand-in for UnityEngine.WWW (Unity engine, not available here): real HTTP GET/POST via HttpClient; a check a frame or more after the start waits for the reply, so runs repeat.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static CancellationTokenSource s_reset = new CancellationTokenSource();
        readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        readonly Task m_task;
        readonly int m_frame;
        byte[] m_bytes = new byte[0];
        string m_error;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_frame = EngineHost.s_frame;
            HttpRequestMessage req;
            try
            {
                req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            }
            catch (Exception e)
            {
                m_error = e.Message;
                m_task = Task.CompletedTask;
                return;
            }
            req.Headers.ConnectionClose = true;
            if (postData != null) req.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (var h in headers)
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            m_task = Send(req);
        }

        async Task Send(HttpRequestMessage req)
        {
            try
            {
                using (CancellationTokenSource c = CancellationTokenSource.CreateLinkedTokenSource(m_cancel.Token, s_reset.Token))
                using (HttpResponseMessage r = await s_http.SendAsync(req, c.Token).ConfigureAwait(false))
                {
                    m_bytes = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!r.IsSuccessStatusCode) m_error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
        }

        public bool isDone
        {
            get
            {
                // Unity's isDone only polls and never blocks; here, once a later frame has begun,
                // the getter waits for the request to finish.
                if (EngineHost.s_frame > m_frame) m_task.Wait();
                return m_task.IsCompleted;
            }
        }
        public string error { get { return isDone ? m_error : null; } }
        public byte[] bytes { get { return isDone ? m_bytes : new byte[0]; } }
        public string text { get { return isDone ? Encoding.UTF8.GetString(m_bytes) : ""; } }

        public void Dispose() { m_cancel.Cancel(); }

        // A reset player has no requests in flight.
        internal static void CancelAll()
        {
            s_reset.Cancel();
            s_reset = new CancellationTokenSource();
        }
    }
}
