// Stand-in for Unity's engine: the player loop (messages, frame order, destroys, scene loads) and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Host-side driver of the stand-in engine; not part of Unity's API.
    public static class EngineLoop
    {
        internal class InvokeEntry
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float at;
        }

        class PendingLoad
        {
            internal string name;
            internal LoadSceneMode mode;
            internal AsyncOperation op;
        }

        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static List<Behaviour> s_behaviours = new List<Behaviour>();
        internal static List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        internal static List<SceneData> s_scenes = new List<SceneData>();
        internal static SceneData s_activeScene;
        internal static SceneData s_ddolScene;
        static SceneData s_loadingScene;
        static List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
        static List<PendingLoad> s_pendingLoads = new List<PendingLoad>();
        static bool s_quitSent;

        // Builds the named scene's objects: GameObjects created during the call belong to that scene,
        // and their Awake/OnEnable run after it returns.
        public static Action<string> SceneProvider;

        // Optional: supplies an asset for Resources.Load / AssetBundle.LoadAsset (path, asked type);
        // null falls back to a blank placeholder.
        public static Func<string, Type, Object> AssetProvider;

        public static bool QuitRequested { get; internal set; }

        static EngineLoop()
        {
            Reset();
        }

        public static void Reset()
        {
            // What was alive before compares equal to null afterwards, as after a reload.
            foreach (GameObject go in s_objects)
            {
                go.m_destroyed = true;
                go.m_components.ForEach(c => c.m_destroyed = true);
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_invokes.Clear();
            Coroutine.s_all.Clear();
            s_pendingDestroy.Clear();
            s_pendingLoads.Clear();
            s_scenes.Clear();
            s_activeScene = new SceneData("Untitled");
            s_scenes.Add(s_activeScene);
            s_ddolScene = new SceneData("DontDestroyOnLoad");
            s_loadingScene = null;
            SceneProvider = null;
            AssetProvider = null;
            QuitRequested = false;
            s_quitSent = false;
            SceneManager.ClearEvents();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Resources.Reset();
            AssetBundle.s_loaded.Clear();
            Debug.unityLogger.logEnabled = true;
            Application.RegisterLogCallback(null);
        }

        // All GameObjects in loaded scenes (including DontDestroyOnLoad), active or not, in creation order.
        public static GameObject[] AllGameObjects()
        {
            return s_objects.FindAll(go => go.InWorld).ToArray();
        }

        // Sends a message (e.g. "OnApplicationPause", true) to every active and enabled Behaviour.
        public static void Broadcast(string methodName, params object[] args)
        {
            foreach (Behaviour b in s_behaviours.ToArray())
            {
                if (b.m_onEnabled && !b.m_destroyed)
                {
                    Messages.Send(b, methodName, args);
                }
            }
        }

        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            ProcessLoads();
            // Physics triggers and the fixed coroutine pass run exactly once per Step, whatever dt
            // and fixedDeltaTime are, and no FixedUpdate message is ever sent. Unity runs the
            // fixed step zero or more times per frame and calls FixedUpdate each time.
            Physics.SendTriggers();
            Coroutine.RunPass(Coroutine.Wait.Fixed);
            foreach (Behaviour b in s_behaviours.ToArray())
            {
                if (!b.m_started && b.m_onEnabled && !b.m_destroyed)
                {
                    b.m_started = true;
                    var routine = Messages.Send(b, "Start") as IEnumerator;
                    if (routine != null && b is MonoBehaviour)
                    {
                        ((MonoBehaviour)b).StartCoroutine(routine);
                    }
                }
            }
            SendToStarted("Update");
            Coroutine.RunPass(Coroutine.Wait.Frame);
            RunInvokes();
            SendToStarted("LateUpdate");
            Coroutine.RunPass(Coroutine.Wait.EndOfFrame);
            ProcessDestroys();
            if (QuitRequested && !s_quitSent)
            {
                s_quitSent = true;
                Broadcast("OnApplicationQuit");
            }
            s_objects.RemoveAll(go => go.m_destroyed);
            s_behaviours.RemoveAll(b => b.m_destroyed);
        }

        static void SendToStarted(string message)
        {
            foreach (Behaviour b in s_behaviours.ToArray())
            {
                if (b.m_started && b.m_onEnabled && !b.m_destroyed)
                {
                    Messages.Send(b, message);
                }
            }
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToArray())
            {
                if (Object.IsNull(e.owner))
                {
                    s_invokes.Remove(e);
                }
                else if (Time.time >= e.at && s_invokes.Remove(e))
                {
                    Messages.Send(e.owner, e.method);
                }
            }
        }

        internal static SceneData SceneForNewObjects()
        {
            return s_loadingScene ?? s_activeScene;
        }

        internal static void ComponentAdded(Component c)
        {
            var b = c as Behaviour;
            if (b == null)
            {
                return;
            }
            s_behaviours.Add(b);
            if (c.m_gameObject.IsLive)
            {
                Wake(b);
            }
        }

        static void Wake(Behaviour b)
        {
            if (!b.m_awoken)
            {
                b.m_awoken = true;
                Messages.Send(b, "Awake");
            }
            if (b.m_enabled && !b.m_onEnabled && !b.m_destroyed && b.m_gameObject.IsLive)
            {
                b.m_onEnabled = true;
                Messages.Send(b, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!go.IsLive)
                {
                    return;
                }
                var b = c as Behaviour;
                if (b != null && !b.m_destroyed)
                {
                    Wake(b);
                }
            }
            foreach (Transform t in go.m_transform.m_children.ToArray())
            {
                if (t.m_gameObject.IsLive)
                {
                    Activate(t.m_gameObject);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                var b = c as Behaviour;
                if (b == null)
                {
                    continue;
                }
                if (b.m_onEnabled)
                {
                    b.m_onEnabled = false;
                    Messages.Send(b, "OnDisable");
                }
                if (b is MonoBehaviour)
                {
                    ((MonoBehaviour)b).StopAllCoroutines();
                }
            }
            foreach (Transform t in go.m_transform.m_children.ToArray())
            {
                if (t.m_gameObject.m_activeSelf)
                {
                    Deactivate(t.m_gameObject);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_gameObject == null || !b.m_gameObject.IsLive)
            {
                return;
            }
            if (b.m_enabled)
            {
                Wake(b);
            }
            else if (b.m_onEnabled)
            {
                b.m_onEnabled = false;
                Messages.Send(b, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object o, float t)
        {
            s_pendingDestroy.Add(new KeyValuePair<Object, float>(o, t <= 0f ? float.MinValue : Time.time + t));
        }

        static void ProcessDestroys()
        {
            var due = s_pendingDestroy.FindAll(p => Time.time >= p.Value);
            s_pendingDestroy.RemoveAll(p => Time.time >= p.Value);
            foreach (var p in due)
            {
                DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_destroyed)
            {
                return;
            }
            var go = o as GameObject;
            var c = o as Component;
            if (go != null)
            {
                if (go.IsLive)
                {
                    Deactivate(go);
                }
                CallOnDestroy(go);
                Transform p = go.m_transform.m_parent;
                if (p != null)
                {
                    p.m_children.Remove(go.m_transform);
                }
                MarkDestroyed(go);
            }
            else if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (c != null)
            {
                var b = c as Behaviour;
                if (b != null)
                {
                    if (b.m_onEnabled)
                    {
                        b.m_onEnabled = false;
                        Messages.Send(b, "OnDisable");
                    }
                    if (b.m_awoken)
                    {
                        Messages.Send(b, "OnDestroy");
                    }
                    StopAll(b);
                }
                if (c.m_gameObject != null)
                {
                    c.m_gameObject.m_components.Remove(c);
                }
                c.m_destroyed = true;
            }
            else
            {
                o.m_destroyed = true;
            }
        }

        static void StopAll(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb != null)
            {
                mb.StopAllCoroutines();
                mb.CancelInvoke();
            }
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                var b = c as Behaviour;
                if (b != null && b.m_awoken && !b.m_destroyed)
                {
                    Messages.Send(b, "OnDestroy");
                }
            }
            foreach (Transform t in go.m_transform.m_children.ToArray())
            {
                CallOnDestroy(t.m_gameObject);
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Component c in go.m_components)
            {
                var b = c as Behaviour;
                if (b != null)
                {
                    StopAll(b);
                }
                c.m_destroyed = true;
            }
            foreach (Transform t in go.m_transform.m_children)
            {
                MarkDestroyed(t.m_gameObject);
            }
            go.m_destroyed = true;
        }

        internal static GameObject[] Roots(SceneData s)
        {
            return s_objects.FindAll(go => !go.m_destroyed && go.m_scene == s && go.m_transform.m_parent == null).ToArray();
        }

        internal static AsyncOperation RequestLoad(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            s_pendingLoads.Add(new PendingLoad { name = name, mode = mode, op = op });
            return op;
        }

        static void ProcessLoads()
        {
            foreach (PendingLoad p in s_pendingLoads.ToArray())
            {
                if (!p.op.allowSceneActivation)
                {
                    p.op.m_progress = 0.9f;
                    continue;
                }
                s_pendingLoads.Remove(p);
                Load(p);
            }
        }

        static void Load(PendingLoad p)
        {
            if (p.mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in s_scenes.ToArray())
                {
                    Unload(old);
                }
            }
            var sd = new SceneData(p.name);
            sd.building = true;
            s_scenes.Add(sd);
            SceneData prev = s_activeScene;
            if (p.mode == LoadSceneMode.Single || !s_scenes.Contains(s_activeScene))
            {
                s_activeScene = sd;
            }
            s_loadingScene = sd;
            try
            {
                if (SceneProvider != null)
                {
                    SceneProvider(p.name);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_loadingScene = null;
                sd.building = false;
            }
            foreach (GameObject root in Roots(sd))
            {
                if (root.IsLive)
                {
                    Activate(root);
                }
            }
            if (s_activeScene != prev)
            {
                SceneManager.RaiseActiveChanged(prev, s_activeScene);
            }
            SceneManager.RaiseLoaded(sd, p.mode);
            p.op.Complete();
        }

        internal static bool Unload(SceneData s)
        {
            if (!s_scenes.Contains(s))
            {
                return false;
            }
            foreach (GameObject go in Roots(s))
            {
                DestroyNow(go);
            }
            s.loaded = false;
            s_scenes.Remove(s);
            if (s_activeScene == s && s_scenes.Count > 0)
            {
                s_activeScene = s_scenes[0];
            }
            SceneManager.RaiseUnloaded(s);
            return true;
        }

        internal static bool SetActive(SceneData s)
        {
            if (s == null || !s_scenes.Contains(s))
            {
                return false;
            }
            SceneData prev = s_activeScene;
            s_activeScene = s;
            if (prev != s)
            {
                SceneManager.RaiseActiveChanged(prev, s);
            }
            return true;
        }
    }

    internal sealed class SceneData
    {
        static int s_next;
        internal string name;
        internal int handle;
        internal bool loaded = true;
        internal bool building;

        internal SceneData(string name)
        {
            this.name = name;
            handle = ++s_next;
        }
    }

    internal static class Messages
    {
        static Dictionary<Type, Dictionary<string, MethodInfo>> s_cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static MethodInfo Find(Type type, string name, int nargs)
        {
            Dictionary<string, MethodInfo> byName;
            if (!s_cache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                s_cache[type] = byName;
            }
            string key = name + "/" + nargs;
            MethodInfo found;
            if (byName.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name == name && (n == nargs || (nargs < 0 && n <= 1)) && !m.ContainsGenericParameters)
                    {
                        if (found == null || n < found.GetParameters().Length)
                        {
                            found = m;
                        }
                    }
                }
            }
            byName[key] = found;
            return found;
        }

        internal static object Send(Object target, string name, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), name, args.Length);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
            return null;
        }
    }

    internal static class Cloner
    {
        static readonly HashSet<Type> s_core = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour),
            typeof(Transform), typeof(RectTransform), typeof(GameObject), typeof(ScriptableObject)
        };

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool hasPose, Vector3 pos, Quaternion rot)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject src = original as GameObject;
            if (src == null && original is Component)
            {
                src = ((Component)original).m_gameObject;
            }
            if (src == null)
            {
                var copy = (Object)Create(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                copy.m_name = original.m_name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject go = CloneTree(src, map);
            foreach (var kv in map)
            {
                if (kv.Key is Component && !(kv.Key is Transform))
                {
                    CopyFields(kv.Key, kv.Value, map, 0);
                }
            }
            go.m_name = src.m_name + "(Clone)";
            Transform t = go.m_transform;
            if (parent != null)
            {
                t.m_parent = parent;
                parent.m_children.Add(t);
                if (hasPose)
                {
                    t.position = pos;
                    t.rotation = rot;
                }
                else if (worldStays)
                {
                    t.position = src.m_transform.position;
                    t.rotation = src.m_transform.rotation;
                }
            }
            else
            {
                go.m_scene = EngineLoop.SceneForNewObjects();
                t.m_localPosition = hasPose ? pos : src.m_transform.position;
                t.m_localRotation = hasPose ? rot : src.m_transform.rotation;
            }
            if (go.IsLive)
            {
                EngineLoop.Activate(go);
            }
            return original is Component ? map[original] : go;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_name, (SceneData)null, src.m_transform.GetType());
            go.m_activeSelf = src.m_activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.m_transform] = go.m_transform;
            go.m_transform.CopyLocal(src.m_transform);
            foreach (Component comp in src.m_components)
            {
                if (comp is Transform)
                {
                    continue;
                }
                var c = (Component)Create(comp.GetType());
                c.m_gameObject = go;
                if (comp is Behaviour)
                {
                    ((Behaviour)c).m_enabled = ((Behaviour)comp).m_enabled;
                }
                go.m_components.Add(c);
                map[comp] = c;
                EngineLoop.ComponentAdded(c);
            }
            foreach (Transform child in src.m_transform.m_children)
            {
                GameObject cg = CloneTree(child.m_gameObject, map);
                cg.m_transform.m_parent = go.m_transform;
                go.m_transform.m_children.Add(cg.m_transform);
            }
            return go;
        }

        static object Create(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return FormatterServices.GetUninitializedObject(t);
            }
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            Assembly engine = typeof(Object).Assembly;
            for (Type t = src.GetType(); t != null && t != typeof(object) && !s_core.Contains(t); t = t.BaseType)
            {
                bool isEngine = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized)
                    {
                        continue;
                    }
                    if (!isEngine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                    {
                        continue;
                    }
                    object v;
                    if (CloneValue(f.GetValue(src), map, depth, out v))
                    {
                        f.SetValue(dst, v);
                    }
                }
            }
        }

        static bool CloneValue(object v, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            if (v == null)
            {
                return true;
            }
            var o = v as Object;
            if (o != null)
            {
                Object mapped;
                if (map.TryGetValue(o, out mapped))
                {
                    result = mapped;
                }
                return true;
            }
            Type t = v.GetType();
            if (t.IsValueType || v is string)
            {
                return true;
            }
            if (v is Delegate || depth > 8)
            {
                return false;
            }
            if (t.IsArray)
            {
                var a = (Array)v;
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e;
                    if (!CloneValue(a.GetValue(i), map, depth + 1, out e))
                    {
                        return false;
                    }
                    na.SetValue(e, i);
                }
                result = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    object e;
                    if (!CloneValue(item, map, depth + 1, out e))
                    {
                        return false;
                    }
                    nl.Add(e);
                }
                result = nl;
                return true;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(Object).Assembly)
            {
                object n = Create(t);
                CopyFields(v, n, map, depth + 1);
                result = n;
                return true;
            }
            return false;
        }
    }

    public static class Time
    {
        static float s_timeScale = 1f;

        static Time()
        {
            Reset();
        }

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; }

        public static float realtimeSinceStartup
        {
            // This advances only by the dt given to Step. In Unity it follows wall-clock time.
            get { return unscaledTime; }
        }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            unscaledTime = 0f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            s_timeScale = 1f;
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // Unlike Unity, deltaTime has no maximumDeltaTime cap here, so a large dt passes
            // through whole, times the scale.
            deltaTime = dt * s_timeScale;
            time += deltaTime;
        }
    }
}
