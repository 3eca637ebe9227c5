// Stand-in for the game's server: HTTP on 127.0.0.1 serving the client's APIs, master data and asset files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LitJson;

namespace HeroServer
{
    public partial class GameServer
    {
        private static readonly Encoding s_utf8 = new UTF8Encoding(false);
        private static readonly byte[] s_manifest = s_utf8.GetBytes("HERO stand-in asset bundle manifest\n");

        private readonly GameData m_data;
        private readonly Dictionary<string, byte[]> m_bundles = new Dictionary<string, byte[]>();
        private readonly byte[] m_fileList;
        private HttpListener m_listener;
        private Thread m_thread;

        public GameServer(int port)
        {
            Port = port == 0 ? FreePort() : port;
            BaseUrl = "http://127.0.0.1:" + Port;
            // CodeBase is the assembly's own folder even when a test runner shadow-copies it.
            string dir = Path.Combine(Path.GetDirectoryName(new Uri(typeof(GameServer).Assembly.CodeBase).LocalPath), "Data");
            dir = Directory.Exists(dir) ? dir : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            m_data = new GameData(dir);

            // One bundle per asset path: its own file under Data/Assets when there is one (a stage script's text),
            // else a placeholder; the list gives each one's file name, size and MD5.
            JsonData list = J.Obj();
            foreach (string path in m_data.AssetPaths)
            {
                string file = path.ToLowerInvariant().Replace('/', '_') + ".unity3d";
                string own = Path.Combine(dir, "Assets", path);
                byte[] bytes = File.Exists(own) ? File.ReadAllBytes(own) : s_utf8.GetBytes("HERO stand-in asset bundle: " + path + "\n");
                m_bundles[file] = bytes;
                list[path] = J.Obj("FileName", file, "FileSize", bytes.Length, "Hash", Md5(bytes));
            }
            m_fileList = s_utf8.GetBytes(list.ToJson());
            RegisterApis();
        }

        public int Port { get; private set; }

        /// <summary>Raised with the path of each request answered.</summary>
        public event Action<string> Served;

        // No trailing slash: the client appends "/" + the API name.
        public string BaseUrl { get; private set; }

        public string AssetsUrl
        {
            get { return BaseUrl + "/assets/"; }
        }

        public void Start()
        {
            m_listener = new HttpListener();
            m_listener.Prefixes.Add(BaseUrl + "/");
            m_listener.Start();
            m_thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
            m_thread.Start();
        }

        public void Stop()
        {
            if (m_listener == null)
            {
                return;
            }
            m_listener.Stop();
            m_listener.Close();
            m_thread.Join(2000);
            m_listener = null;
        }

        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 0;
            GameServer server = new GameServer(port);
            server.Start();
            Console.WriteLine(server.BaseUrl);
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static string Md5(byte[] bytes)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        // Requests are handled one at a time, so the player state needs no locking.
        private void Serve()
        {
            HttpListener listener = m_listener;
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                try
                {
                    Handle(ctx);
                    if (Served != null)
                    {
                        Served(ctx.Request.Url.AbsolutePath);
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("[GameServer] " + ctx.Request.Url + ": " + e);
                    try
                    {
                        ctx.Response.StatusCode = 500;
                        ctx.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
            byte[] body;
            if (path.StartsWith("/assets/", StringComparison.Ordinal))
            {
                body = Asset(path.Substring("/assets/".Length));
            }
            else
            {
                string form;
                using (StreamReader r = new StreamReader(ctx.Request.InputStream, s_utf8))
                {
                    form = r.ReadToEnd();
                }
                body = Api(path.TrimStart('/'), FormField(form, "params"));
            }
            HttpListenerResponse res = ctx.Response;
            if (body == null)
            {
                res.StatusCode = 404;
                res.Close();
                return;
            }
            res.StatusCode = 200;
            res.ContentType = path.EndsWith(".html", StringComparison.Ordinal) ? "text/html; charset=utf-8"
                : path.EndsWith(".json", StringComparison.Ordinal) || !path.StartsWith("/assets/", StringComparison.Ordinal)
                ? "application/json; charset=utf-8" : "application/octet-stream";
            res.ContentLength64 = body.Length;
            res.OutputStream.Write(body, 0, body.Length);
            res.Close();
        }

        private static string FormField(string form, string name)
        {
            foreach (string pair in form.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && WebUtility.UrlDecode(pair.Substring(0, eq)) == name)
                {
                    return WebUtility.UrlDecode(pair.Substring(eq + 1));
                }
            }
            return null;
        }

        // assets/AssetBundles/<platform>/{filelist,<platform>,<bundle>}, assets/Master/[gz/]m_*.json[.gz] and the notices page
        private byte[] Asset(string rel)
        {
            if (rel == "Webview/info/index.html")
            {
                return s_utf8.GetBytes("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>お知らせ</title></head><body><p>お知らせはありません。</p></body></html>\n");
            }
            string[] parts = rel.Split('/');
            if (parts.Length == 3 && parts[0] == "AssetBundles")
            {
                byte[] bundle;
                if (parts[2] == "filelist")
                {
                    return m_fileList;
                }
                if (parts[2] == parts[1])
                {
                    return s_manifest;
                }
                return m_bundles.TryGetValue(parts[2], out bundle) ? bundle : null;
            }
            if (parts.Length == 2 && parts[0] == "Master" && parts[1].EndsWith(".json", StringComparison.Ordinal))
            {
                return m_data.Raw(parts[1].Substring(0, parts[1].Length - 5));
            }
            if (parts.Length == 3 && parts[0] == "Master" && parts[1] == "gz" && parts[2].EndsWith(".json.gz", StringComparison.Ordinal))
            {
                byte[] raw = m_data.Raw(parts[2].Substring(0, parts[2].Length - 8));
                if (raw == null)
                {
                    return null;
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
                    {
                        gz.Write(raw, 0, raw.Length);
                    }
                    return ms.ToArray();
                }
            }
            return null;
        }

        // The answer is {"data":{"common":...,<section>:...}}; each section value is an object or array.
        private byte[] Api(string name, string paramsJson)
        {
            Action<Call> api;
            if (!m_apis.TryGetValue(name, out api))
            {
                return null;
            }
            Call c = new Call();
            c.Add("common", J.Obj("time", User.Time(DateTime.Now)));
            try
            {
                c.P = string.IsNullOrEmpty(paramsJson) ? J.Obj() : JsonMapper.ToObject(paramsJson);
                if (!s_noSession.Contains(name))
                {
                    string sid = J.Str(c.P, "session_id");
                    if (sid == null || !m_sessions.TryGetValue(sid, out c.U))
                    {
                        throw new Warning("wrn_ses_001", "セッションが切れました。\nタイトルに戻ります。");
                    }
                }
                api(c);
                if (c.Overflow.Count > 0)
                {
                    c.Add("r_overflow", J.Arr(c.Overflow));
                }
            }
            catch (Exception e)
            {
                Warning w = e as Warning;
                if (w == null)
                {
                    Console.Error.WriteLine("[GameServer] " + name + ": " + e);
                    w = new Warning("wrn_svr_001", "サーバーエラー: " + e.Message);
                }
                c.Sections.RemoveRange(1, c.Sections.Count - 1);
                c.Add("warning", J.Obj("code", w.Code, "message", w.Message));
            }
            StringBuilder sb = new StringBuilder("{\"data\":{");
            sb.Append(string.Join(",", c.Sections.Select(kv => "\"" + kv.Key + "\":" + kv.Value).ToArray()));
            sb.Append("}}");
            return s_utf8.GetBytes(sb.ToString());
        }

        private class Call
        {
            public JsonData P;
            public User U;
            public readonly List<KeyValuePair<string, string>> Sections = new List<KeyValuePair<string, string>>();
            public readonly List<JsonData> Overflow = new List<JsonData>();

            public void Add(string key, JsonData value)
            {
                Raw(key, value.ToJson());
            }

            public void Raw(string key, string json)
            {
                Sections.RemoveAll(kv => kv.Key == key);
                Sections.Add(new KeyValuePair<string, string>(key, json));
            }
        }

        private class Warning : Exception
        {
            public Warning(string code, string message) : base(message)
            {
                Code = code;
            }

            public string Code { get; private set; }
        }
    }
}
