// Stand-in for Unity's engine: UnityWebRequest as real HTTP run on a pool thread.
using System;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private readonly string m_url;
        private readonly string m_method;
        private HttpJob m_job;

        public UnityWebRequest(string url, string method)
        {
            m_url = url;
            m_method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            UnityWebRequest req = new UnityWebRequest(uri, "GET");
            req.downloadHandler = new DownloadHandler();
            return req;
        }

        public DownloadHandler downloadHandler { get; set; }

        public UnityWebRequestAsyncOperation Send()
        {
            // Each call starts a new job, so a request can be sent more than once here; in Unity a
            // second send of the same request throws.
            m_job = new HttpJob(m_url, m_method, null, null);
            if (downloadHandler != null)
            {
                downloadHandler.m_job = m_job;
            }
            m_job.Start();
            return new UnityWebRequestAsyncOperation(this);
        }

        public bool isDone { get { return m_job != null && m_job.isDone; } }

        public float downloadProgress
        {
            get
            {
                if (m_job == null)
                {
                    return -1f;
                }
                if (m_job.isDone)
                {
                    return 1f;
                }
                return m_job.expected > 0 ? (float)m_job.received / m_job.expected : 0f;
            }
        }

        // Transport failure, or "HTTP/1.1 <code> <reason>" for a status of 400 and up; null otherwise.
        public string error { get { return isDone ? m_job.Error("HTTP/1.1 ") : null; } }

        public void Dispose()
        {
            if (m_job != null && !m_job.isDone)
            {
                m_job.Abort();
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }

        protected override bool Poll()
        {
            if (!webRequest.isDone)
            {
                return false;
            }
            Complete();
            return true;
        }
    }

    public class DownloadHandler
    {
        internal HttpJob m_job;

        public byte[] data { get { return m_job != null && m_job.isDone ? m_job.data : null; } }

        public string text
        {
            get
            {
                byte[] b = data;
                return b == null ? null : System.Text.Encoding.UTF8.GetString(b);
            }
        }
    }
}
