// Stand-in for the host (Unity's player): builds the boot scene's objects and runs the player loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace HERO.Player
{
    public static class Host
    {
        public const float FrameTime = 1f / 30f;

        // One Singletons prefab per manager that the code reaches through a static instance.
        static readonly string[] Managers =
        {
            "SystemManager", "HERO.Net.HERONetwork", "HERO.Net.Master.MasterDataManager", "LocalSaveDataManager",
            "AssetBundleManager", "PopupManager", "FadeManager", "NowLoadingManager", "TapBlockManager",
            "BackkeyManager", "ButtonPressIntervalManager", "SEManager", "BGMManager", "VOManager",
            "AudioMixerManager", "AudioListenerManager", "StoreManager", "AdjustManager",
            "GrowthPushManager", "NotificationManager", "NeverSleepManager", "SortFilterManager",
            "EffectManager", "CinemaManager", "DebugMenu", "TutorialManager", "WebViewManager",
        };

        // Children of a manager's layout that the boot path looks up by name ("name:Component"; an
        // empty name puts the component on the manager's own object).
        static readonly Dictionary<string, string[]> Children = new Dictionary<string, string[]>
        {
            { "FadeManager", new[] { "@Fade:UnityEngine.UI.Image" } },
            { "TipsManager", new[] { "@Text:UnityEngine.UI.Text", "@Title:UnityEngine.UI.Text" } },
            { "BGMManager", new[] { ":UnityEngine.AudioSource" } },
            { "AdjustManager", new[] { "Adjust:com.adjust.sdk.Adjust" } },
            { "BootScene", new[] { "Text:UnityEngine.UI.Text" } },
        };

        // Scenes whose root class is named neither <name>Scene nor <name>.
        static readonly Dictionary<string, string> SceneTable = new Dictionary<string, string>
        {
            { "ItemList", "MenuItemList" },
            { "LoginBonus", "LoginBonusManager" },
            { "Ranking", "RankingManager" },
            { "RankingReward", "RankingRewardManager" },
            { "RankingTable", "RankingTableManager" },
            { "UnityIAP", "Store" },
            { "Present", "HERO.UI.PresentScene" },
            { "UserNameEdit", "UserNameEditPush" },
        };

        public static readonly List<string> Log = new List<string>();

        public static void Start(string serverUrl, string dataPath)
        {
            Environment.SetEnvironmentVariable("HERO_SERVER_URL", serverUrl);
            Application.persistentDataPath = dataPath;
            EngineLoop.SceneProvider = BuildScene;
            SceneManager.sceneLoaded += (scene, mode) => Note("scene loaded: " + scene.name);
            SceneManager.LoadScene("Boot");
        }

        public static void Note(string line)
        {
            Log.Add(line);
            Console.WriteLine("[player] " + line);
        }

        static Type FindType(string name)
        {
            return name == null ? null : typeof(AppCore).Assembly.GetType(name);
        }

        static void BuildScene(string name)
        {
            if (name == "Boot")
            {
                BuildBoot();
                return;
            }
            string typeName;
            SceneTable.TryGetValue(name, out typeName);
            Type type = FindType(name + "Scene") ?? FindType(name) ?? FindType(typeName);
            GameObject root = new GameObject(name);
            if (type != null && typeof(Component).IsAssignableFrom(type))
            {
                Wire(AddWithChildren(root, type));
            }
        }

        // A manager's or scene root's layout holds the objects its serialized fields point at: each empty one gets
        // a child of the field's name holding that component, or a blank asset (e.g. an AudioMixer).
        static void Wire(Component manager)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = manager.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(flags | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                    bool isObject = typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType);
                    if (!serialized || !isObject || field.FieldType.IsAbstract || (field.GetValue(manager) as UnityEngine.Object) != null)
                    {
                        continue;
                    }
                    if (field.FieldType != typeof(GameObject) && !typeof(Component).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(manager, Activator.CreateInstance(field.FieldType, true));
                        continue;
                    }
                    GameObject child = new GameObject(field.Name);
                    child.transform.SetParent(manager.transform, false);
                    field.SetValue(manager, field.FieldType == typeof(GameObject) ? (object)child : AddWithChildren(child, field.FieldType));
                }
            }
        }

        static Component AddWithChildren(GameObject go, Type type)
        {
            string[] children;
            if (Children.TryGetValue(type.Name, out children))
            {
                foreach (string child in children)
                {
                    string[] part = child.Split(':');
                    GameObject c = go;
                    if (part[0].Length > 0)
                    {
                        c = new GameObject(part[0]);
                        c.transform.SetParent(go.transform, false);
                    }
                    c.AddComponent(typeof(Text).Assembly.GetType(part[1]) ?? typeof(com.adjust.sdk.Adjust).Assembly.GetType(part[1]));
                }
            }
            return go.AddComponent(type);
        }

        static void BuildBoot()
        {
            GameObject core = new GameObject("AppCore");
            core.SetActive(false);
            AppCore appCore = core.AddComponent<AppCore>();
            var singletons = new List<GameObject>();
            foreach (string name in Managers)
            {
                Type type = FindType(name);
                if (type == null)
                {
                    Note("not in the build: " + name);
                    continue;
                }
                GameObject prefab = Resources.Load<GameObject>("Singletons/" + type.Name);
                Wire(AddWithChildren(prefab, type));
                singletons.Add(prefab);
            }
            appCore.Singletons = singletons.ToArray();
            core.SetActive(true);

            AddWithChildren(new GameObject("BootScene"), typeof(BootScene));
        }

        /// <summary>Runs frames until the game time has passed or the condition holds.</summary>
        public static bool Run(float seconds, Func<bool> until = null, bool log = false)
        {
            for (float t = 0f; t < seconds; t += FrameTime)
            {
                EngineLoop.Step(FrameTime);
                // AppCore turns the engine's log off; --log turns it back on for a reader.
                if (log)
                {
                    Debug.unityLogger.logEnabled = true;
                }
                if (until != null && until())
                {
                    return true;
                }
                // Keeps the game clock within a few times the wall clock, so the loopback server and the
                // parser threads answer within the game's timeouts.
                System.Threading.Thread.Sleep(5);
            }
            return until == null;
        }

        /// <summary>The active objects, with the texts they show.</summary>
        public static string Describe()
        {
            var sb = new StringBuilder();
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (go == null || !go.activeInHierarchy || go.transform.parent != null)
                {
                    continue;
                }
                Describe(go.transform, 0, sb);
            }
            return sb.ToString();
        }

        static void Describe(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            Text text = t.GetComponent<Text>();
            sb.Append(new string(' ', depth * 2)).Append(t.name);
            if (text != null && !string.IsNullOrEmpty(text.text))
            {
                sb.Append(": ").Append(text.text.Replace("\n", " "));
            }
            sb.AppendLine();
            foreach (Transform child in t)
            {
                Describe(child, depth + 1, sb);
            }
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            float seconds = 30f;
            bool log = Array.IndexOf(args, "--log") >= 0;
            string dataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "hero-player");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--seconds") { seconds = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture); }
                if (args[i] == "--data") { dataPath = args[i + 1]; }
            }
            // The engine's downloads and the server share the thread pool; its slow growth on few
            // cores would stall requests.
            System.Threading.ThreadPool.SetMinThreads(64, 64);
            var server = new HeroServer.GameServer(0);
            server.Served += path => Host.Note("server answered " + path);
            server.Start();
            Host.Note("game server at " + server.BaseUrl);
            Host.Start(server.BaseUrl, dataPath);
            Host.Run(seconds, null, log);
            Console.WriteLine("--- active objects ---");
            Console.Write(Host.Describe());
            server.Stop();
            return 0;
        }
    }
}
