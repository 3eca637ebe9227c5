// Stand-in for Unity's engine: scene management (scenes are built by EngineLoop.SceneProvider).
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal SceneData m_data;

        internal Scene(SceneData data)
        {
            m_data = data;
        }

        public string name
        {
            get { return m_data != null ? m_data.name : null; }
        }

        public int handle
        {
            get { return m_data != null ? m_data.handle : 0; }
        }

        public bool isLoaded
        {
            get { return m_data != null && m_data.loaded && !m_data.building; }
        }

        public bool IsValid()
        {
            return m_data != null && m_data.loaded;
        }

        /// <summary>
        /// A scene with no data gives an empty array here, unlike Unity, which throws an
        /// ArgumentException for an invalid scene.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            return m_data != null ? EngineLoop.Roots(m_data) : new GameObject[0];
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.m_data == b.m_data;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.m_data != b.m_data;
        }

        public override bool Equals(object other)
        {
            return other is Scene && this == (Scene)other;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static void ClearEvents()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }

        static void Raise(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void RaiseLoaded(SceneData s, LoadSceneMode mode)
        {
            if (sceneLoaded != null)
            {
                Raise(() => sceneLoaded(new Scene(s), mode));
            }
        }

        internal static void RaiseUnloaded(SceneData s)
        {
            if (sceneUnloaded != null)
            {
                Raise(() => sceneUnloaded(new Scene(s)));
            }
        }

        internal static void RaiseActiveChanged(SceneData prev, SceneData next)
        {
            if (activeSceneChanged != null)
            {
                Raise(() => activeSceneChanged(new Scene(prev), new Scene(next)));
            }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(EngineLoop.s_activeScene);
        }

        public static bool SetActiveScene(Scene scene)
        {
            return EngineLoop.SetActive(scene.m_data);
        }

        public static Scene GetSceneByName(string name)
        {
            SceneData s = EngineLoop.s_scenes.Find(d => d.name == name);
            return new Scene(s);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            EngineLoop.RequestLoad(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return EngineLoop.RequestLoad(sceneName, mode);
        }

        public static bool UnloadScene(Scene scene)
        {
            return EngineLoop.s_scenes.Count > 1 && EngineLoop.Unload(scene.m_data);
        }

        public static bool UnloadScene(string sceneName)
        {
            return UnloadScene(GetSceneByName(sceneName));
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go != null && scene.IsValid() && go.transform.parent == null)
            {
                go.m_scene = scene.m_data;
            }
        }
    }
}
