// Stand-in for Unity's engine: WWWForm and the HTTP transfer behind WWW and UnityWebRequest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Text fields only, always urlencoded, while Unity's WWWForm switches to multipart/form-data
    /// once binary data is added.
    /// </summary>
    public class WWWForm
    {
        private readonly StringBuilder m_fields = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (m_fields.Length > 0)
            {
                m_fields.Append('&');
            }
            m_fields.Append(Encode(fieldName)).Append('=').Append(Encode(value ?? ""));
        }

        public byte[] data { get { return Encoding.ASCII.GetBytes(m_fields.ToString()); } }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = "application/x-www-form-urlencoded";
                return h;
            }
        }

        private static string Encode(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~')
                {
                    sb.Append(c);
                }
                else if (c == ' ')
                {
                    sb.Append('+');
                }
                else
                {
                    sb.Append('%').Append(b.ToString("X2"));
                }
            }
            return sb.ToString();
        }
    }

    // One HTTP request run on a pool thread; the main loop polls isDone.
    internal class HttpJob
    {
        private readonly string m_url;
        private readonly string m_method;
        private readonly byte[] m_body;
        private readonly Dictionary<string, string> m_headers;
        private WebRequest m_request;
        private volatile bool m_done;

        public HttpJob(string url, string method, byte[] body, Dictionary<string, string> headers)
        {
            m_url = url;
            m_method = method;
            m_body = body;
            m_headers = headers ?? new Dictionary<string, string>();
        }

        public bool isDone { get { return m_done; } }
        public byte[] data { get; private set; }
        public int responseCode { get; private set; }
        public string statusText { get; private set; }
        // Transport failure (no HTTP status), worded as Unity's; null otherwise.
        public string networkError { get; private set; }
        public long received { get; private set; }
        public long expected { get; private set; }

        // null while running or on success; the transport failure, or the status line after
        // `statusPrefix` for a status of 400 and up.
        public string Error(string statusPrefix)
        {
            if (!m_done)
            {
                return null;
            }
            if (networkError != null)
            {
                return networkError;
            }
            return responseCode >= 400 ? statusPrefix + responseCode + " " + statusText : null;
        }

        // Its own thread: blocking transfers on pool threads starve the pool (and the loopback server's accepts).
        public void Start()
        {
            new Thread(Run) { IsBackground = true, Name = "HttpJob" }.Start();
        }

        public void Abort()
        {
            WebRequest req = m_request;
            if (req != null)
            {
                req.Abort();
            }
        }

        private void Run()
        {
            try
            {
                WebRequest req = WebRequest.Create(m_url);
                m_request = req;
                req.Method = m_method;
                req.Proxy = null;
                req.Timeout = Timeout.Infinite;
                HttpWebRequest http = req as HttpWebRequest;
                foreach (KeyValuePair<string, string> h in m_headers)
                {
                    string name = h.Key.ToLowerInvariant();
                    if (name == "content-type")
                    {
                        req.ContentType = h.Value;
                    }
                    else if (http != null && name == "user-agent")
                    {
                        http.UserAgent = h.Value;
                    }
                    else if (http != null && name == "accept")
                    {
                        http.Accept = h.Value;
                    }
                    else if (name != "content-length" && name != "host" && name != "connection")
                    {
                        req.Headers[h.Key] = h.Value;
                    }
                }
                if (m_body != null)
                {
                    if (req.ContentType == null)
                    {
                        req.ContentType = "application/x-www-form-urlencoded";
                    }
                    req.ContentLength = m_body.Length;
                    using (Stream s = req.GetRequestStream())
                    {
                        s.Write(m_body, 0, m_body.Length);
                    }
                }
                WebResponse resp;
                try
                {
                    resp = req.GetResponse();
                }
                catch (WebException e)
                {
                    if (e.Response == null)
                    {
                        throw;
                    }
                    resp = e.Response;
                }
                using (resp)
                {
                    HttpWebResponse hr = resp as HttpWebResponse;
                    responseCode = hr != null ? (int)hr.StatusCode : 200;
                    statusText = hr != null ? hr.StatusDescription : "OK";
                    expected = resp.ContentLength;
                    MemoryStream ms = new MemoryStream();
                    using (Stream s = resp.GetResponseStream())
                    {
                        byte[] buf = new byte[16384];
                        int n;
                        while ((n = s.Read(buf, 0, buf.Length)) > 0)
                        {
                            ms.Write(buf, 0, n);
                            received += n;
                        }
                    }
                    data = ms.ToArray();
                }
            }
            catch (WebException e)
            {
                networkError = e.Status == WebExceptionStatus.ConnectFailure ? "Cannot connect to destination host"
                    : e.Status == WebExceptionStatus.NameResolutionFailure ? "Cannot resolve destination host"
                    : e.Status == WebExceptionStatus.Timeout ? "Request timeout"
                    : e.Message;
            }
            catch (Exception e)
            {
                networkError = e.Message;
            }
            finally
            {
                m_done = true;
            }
        }
    }
}
