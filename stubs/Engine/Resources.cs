// Stand-in for Unity's engine: Resources and AssetBundle loading (blank placeholder assets).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        internal static void Reset()
        {
            s_cache.Clear();
        }

        internal static Object Provided(string path, Type type)
        {
            return EngineLoop.AssetProvider != null ? EngineLoop.AssetProvider(path, type) : null;
        }

        internal static Object Placeholder(string path, Type type)
        {
            Object a = Provided(path, type);
            if (a != null)
            {
                return a;
            }
            string n = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(n, (SceneData)null, typeof(RectTransform));
                if (typeof(Component).IsAssignableFrom(type))
                {
                    return go.AddComponent(type);
                }
                return go;
            }
            try
            {
                var o = (Object)Activator.CreateInstance(type, true);
                o.m_name = n;
                return o;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        /// <summary>
        /// A path with no asset gives a blank placeholder here, never null for object or component
        /// types, unlike Unity, which returns null.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            Object o;
            if (!s_cache.TryGetValue(key, out o) || o == null)
            {
                o = Placeholder(path, systemTypeInstance);
                s_cache[key] = o;
            }
            return o;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Object.FindAll(type, go => true);
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Array.ConvertAll(FindObjectsOfTypeAll(typeof(T)), o => (T)o);
        }
    }

    public class AssetBundle : Object
    {
        internal static List<AssetBundle> s_loaded = new List<AssetBundle>();
        string m_path;

        /// <summary>
        /// The file is neither read nor checked here, so a missing file still gives a bundle,
        /// unlike Unity, which returns null.
        /// </summary>
        public static AssetBundle LoadFromFile(string path)
        {
            var b = new AssetBundle();
            b.m_name = Path.GetFileName(path);
            b.m_path = path;
            s_loaded.Add(b);
            return b;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var req = new AssetBundleCreateRequest();
            req.assetBundle = LoadFromFile(path);
            req.Complete();
            return req;
        }

        public static AssetBundle[] GetAllLoadedAssetBundles()
        {
            return s_loaded.ToArray();
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle b in s_loaded.ToArray())
            {
                b.Unload(unloadAllObjects);
            }
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            s_loaded.Remove(this);
            m_destroyed = true;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public Object LoadAsset(string name, Type type)
        {
            // A text file's bundle (a ".txt" entry of the file list) holds that file's text as the server served it.
            if (m_name.EndsWith(".txt.unity3d", StringComparison.Ordinal) && type.IsAssignableFrom(typeof(TextAsset)))
            {
                return Resources.Provided(name, type) ?? new TextAsset(File.ReadAllText(m_path)) { m_name = m_name };
            }
            return Resources.Placeholder(name, type);
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            var req = new AssetBundleRequest();
            req.asset = LoadAsset(GetAllAssetNames()[0]);
            req.allAssets = new[] { req.asset };
            req.Complete();
            return req;
        }

        public string[] GetAllAssetNames()
        {
            return new[] { "assets/" + m_name };
        }

        public string[] GetAllScenePaths()
        {
            return new[] { "Assets/" + m_name + ".unity" };
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets { get; internal set; }
    }

    public class AssetBundleManifest : Object
    {
        public string[] GetAllDependencies(string assetBundleName)
        {
            return new string[0];
        }

        public string[] GetAllAssetBundles()
        {
            return new string[0];
        }
    }
}
