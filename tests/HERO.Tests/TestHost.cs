using System;
using System.Collections.Generic;
using System.IO;
using HeroServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HERO.Tests
{
    /// <summary>One server stand-in for the whole run: the client reads its URL once.</summary>
    public static class TestHost
    {
        static GameServer s_server;
        public static readonly List<string> Served = new List<string>();

        public static GameServer Server
        {
            get
            {
                if (s_server == null)
                {
                    // WWW jobs and HttpListener share the thread pool; with few cores its slow growth stalls requests.
                    System.Threading.ThreadPool.SetMinThreads(64, 64);
                    s_server = new GameServer(0);
                    s_server.Served += path => { lock (Served) { Served.Add(path); } };
                    s_server.Start();
                    Environment.SetEnvironmentVariable("HERO_SERVER_URL", s_server.BaseUrl);
                }
                return s_server;
            }
        }

        /// <summary>Sends a request through NetworkManager and runs frames until it is done; true when it ended without error.</summary>
        public static bool Send(HERO.Net.ReqBase api, float seconds = 30f)
        {
            bool? error = null;
            api.OnFinishEvent += e => error = e;
            HERO.Net.NetworkManager.ConnectBy(api);
            HERO.Player.Host.Run(seconds, () => error.HasValue && !HERO.Net.NetworkManager.IsExec);
            return error == false;
        }

        /// <summary>Boots to the title, then, as TitleScene does, creates an account, logs in and loads the master data.</summary>
        public static void BootAndLogin()
        {
            HERO.Player.Host.Start(Server.BaseUrl, ResetEngine());
            Assert.True(HERO.Player.Host.Run(60f, () => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Title"));
            Login();
        }

        // Apart from BootAndLogin: Mono may run ClientDefine's static init (which reads HERO_SERVER_URL) when it
        // compiles a method that names ClientDefine, i.e. before the server is started.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void Login()
        {
            var account = HERO.Net.HERONetwork.UserAccount;
            Assert.True(Send(new HERO.Net.ReqUserPreCreate { endemic_code = account.EndemicCode }));
            Assert.True(Send(new HERO.Net.ReqUserCreate
            {
                create_code = HERO.Net.NetworkManager.ResponseCache.r_pre_create.create_code, endemic_code = account.EndemicCode,
                platform = HERO.Net.NetworkDefine.PlatformID, platform_user_id = account.EndemicCode, ad_id = account.AdId,
                client_version = ClientDefine.ClientVersion,
            }));
            Assert.True(Send(new HERO.Net.ReqUserLogin
            {
                login_id = account.GUID, login_passwd = account.PassWord, ad_id = account.AdId,
                client_version = ClientDefine.ClientVersion, platform_user_id = account.GUID,
            }));

            var master = HERO.Net.Master.MasterDataManager.SharedInstance;
            var ids = new List<HERO.Net.Master.MasterData.ID>();
            for (var id = (HERO.Net.Master.MasterData.ID)0; id < HERO.Net.Master.MasterData.ID.MAX; id++)
            {
                ids.Add(id);
            }
            bool? failed = null;
            master.CheckVersion(e => failed = e, ids.ToArray());
            Assert.True(HERO.Player.Host.Run(30f, () => failed.HasValue && !HERO.Net.NetworkManager.IsExec) && failed == false);
            var changed = HERO.Net.NetworkManager.ResponseCache.r_master_changed;
            if (changed != null)
            {
                failed = null;
                master.DownloadFromS3Server(e => failed = e, changed.ChangedMasterIDList.ToArray());
                Assert.True(HERO.Player.Host.Run(30f, () => failed.HasValue) && failed == false);
            }
            foreach (var id in ids)
            {
                master.LoadToCacheFromFile(id);
            }
        }

        /// <summary>As Send, for a request the server refuses with a warning: the player taps OK on the error popup.</summary>
        public static bool SendTappingOk(HERO.Net.ReqBase api, float seconds = 30f)
        {
            bool? error = null;
            api.OnFinishEvent += e => error = e;
            HERO.Net.NetworkManager.ConnectBy(api);
            HERO.Player.Host.Run(seconds, () =>
            {
                // The layout's OK button is not built, so the tap runs the popup's handler.
                var popup = UnityEngine.Object.FindObjectOfType<PopupOK>();
                if (popup != null)
                {
                    var tap = (Action)typeof(PopupOK).GetField("m_didTapOk", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(popup);
                    UnityEngine.Object.Destroy(popup.gameObject);
                    if (tap != null)
                    {
                        tap();
                    }
                }
                return error.HasValue && !HERO.Net.NetworkManager.IsExec;
            });
            return error == false;
        }

        /// <summary>Boots and logs in, then joins a local (offline) Photon room.</summary>
        public static void BootIntoOfflineRoom()
        {
            BootAndLogin();
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.Disconnect();
            }
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.JoinRandomRoom();
        }

        /// <summary>After login, asks for the owned assets and the teams as TitleScene does.</summary>
        public static void LoadAssets()
        {
            var names = new[] { "vmoney", "item", "char", "model", "energy" };
            var target = new Dictionary<string, string>[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                target[i] = new Dictionary<string, string> { { "name", names[i] } };
            }
            Assert.True(Send(new HERO.Net.ReqAssetsInfo { target = target }));
            Assert.True(Send(new HERO.Net.ReqTeamInfo()));
        }

        /// <summary>Another player's call straight to the server (no client): returns the reply's "data" object.</summary>
        public static LitJson.JsonData CallAsOther(string api, string paramsJson)
        {
            using (var web = new System.Net.WebClient())
            {
                byte[] body = web.UploadValues(Server.BaseUrl + "/" + api, new System.Collections.Specialized.NameValueCollection { { "params", paramsJson } });
                return LitJson.JsonMapper.ToObject(System.Text.Encoding.UTF8.GetString(body))["data"];
            }
        }

        /// <summary>A birthday (yyyy-MM-dd) as BirthDayPopUpManager sends it: encrypted with the client's AESEncryptUtil.</summary>
        public static string Birthday(string date)
        {
            return (string)typeof(AppCore).Assembly.GetType("AESEncryptUtil").GetMethod("EncryptRJ256").Invoke(null, new object[] { date });
        }

        /// <summary>A clean engine with a fresh data folder.</summary>
        public static string ResetEngine()
        {
            EngineLoop.Reset();
            string dir = Path.Combine(Path.GetTempPath(), "hero-tests-" + Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = dir;
            // The PlayerPrefs stand-in keeps its values in memory across a path change.
            PlayerPrefs.DeleteAll();
            // ClientDefine makes its folders once per process (the path never changes in a game).
            foreach (string sub in new[] { "Caches/000", "Documents", "tmp" })
            {
                Directory.CreateDirectory(Path.Combine(dir, sub));
            }
            return dir;
        }
    }
}
