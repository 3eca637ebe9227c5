// Stand-in for Unity's engine: WWW, a real HTTP request that a coroutine can yield on.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private HttpJob m_job;

        // No post data makes a GET, else a POST of the data with the given headers.
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_job = new HttpJob(url, postData == null ? "GET" : "POST", postData, headers);
            m_job.Start();
        }

        public override bool keepWaiting { get { return !isDone; } }

        public bool isDone { get { return m_job.isDone; } }

        public byte[] bytes { get { return (isDone ? m_job.data : null) ?? new byte[0]; } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        // Transport failure or "<code> <reason>" for an HTTP status of 400 and up; null while running or on success.
        public string error { get { return m_job.Error(string.Empty); } }

        public void Dispose()
        {
            if (!m_job.isDone)
            {
                m_job.Abort();
            }
        }
    }
}
