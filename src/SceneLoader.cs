/*
 * Base component for loading screens between game scenes. A static Load call creates a GameObject
 * named after the loader type, adds the component and starts a coroutine. That coroutine blocks
 * taps, shows the loading overlay, runs the subclass's IEInit and IEProc steps, then restores time
 * scale and input and hides the overlays. Subclasses load scenes through LoadScene, which uses an
 * asset bundle scene when one exists and a built-in scene otherwise. Each non-additive load shifts
 * a short history of requested loaders so Back can reopen the previous one. Init must run before
 * the first Load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;

public class SceneLoader : MonoBehaviour
{
	/// <summary>
	/// Raised with false when LoadScene finishes and with true from OnLoadError.
	/// </summary>
	public event Action<bool> OnFinishEvent;

	/// <summary>
	/// Records the requested loader type and its options, so Load(SceneLoaderCache) can replay the
	/// same load.
	/// </summary>
	public class SceneLoaderCache
	{
		public Type m_sceneLoader;
		public Dictionary<string, System.Object> m_option;

        public SceneLoaderCache(Type sceneLoader, Dictionary<string, System.Object> option)
        {
            m_sceneLoader = sceneLoader;
            m_option      = option;
        }
        public SceneLoaderCache()
        {
        }

        public string ToString()
        {
            return m_sceneLoader.ToString();
        }
    }

    /// <summary>
    /// Latest live loader per concrete type; IELoad stores each one after IEInit and destroys the
    /// one it replaces.
    /// </summary>
    static private Dictionary<Type, SceneLoader> m_loaderList;
    static private Dictionary<Type, SceneLoader> LoaderList
    {
        get
        {
            if (m_loaderList == null)
            {
                m_loaderList = new Dictionary<Type, SceneLoader>();
            }
            return m_loaderList;
        }
    }

    static public SceneLoader GetLoader<T>()
    {
        if (LoaderList.ContainsKey(typeof(T)) == false)
        {
            return null;
        }

        return LoaderList[typeof(T)];
    }

    static public string GetPrevLoaderName()
    {
        if (m_sceneLoaderCacheOld == null)
        { return string.Empty; }
        return m_sceneLoaderCacheOld.ToString();
    }

    static public T Load<T>(Dictionary<string, System.Object> option = null) where T : Component
    {
        // The GameObject name is the type name, which OnLoad uses as the key that blocks a second
        // load of the same type while one is running.
        GameObject targetObject = new GameObject(typeof(T).ToString());
        T loader = targetObject.AddComponent<T>();

        SceneLoader sceneLoader = loader as SceneLoader;
        if (sceneLoader != null)
        {
            sceneLoader.OnLoad(option);
        }
        else
        {
            // A component that is not a SceneLoader cannot run the load, so its object is
            // destroyed.
            UnityEngine.Object.Destroy(targetObject.gameObject);
        }

        // Recorded as the latest request; IELoadScene moves it into the history only when a
        // non-additive scene load happens.
        m_sceneLoaderCache = new SceneLoaderCache(typeof(T), option);

        return loader;
    }

    static public void Load(SceneLoaderCache loader)
    {
        GameObject targetObject = new GameObject(loader.m_sceneLoader.ToString());
        var component = targetObject.AddComponent(loader.m_sceneLoader);

        SceneLoader sceneLoader = component as SceneLoader;
        if (sceneLoader != null)
        {
            sceneLoader.OnLoad(loader.m_option);
        }
        else
        {
            UnityEngine.Object.Destroy(targetObject.gameObject);
        }

        m_sceneLoaderCache = loader;
    }

    /// <summary>
    /// Replays the loader that was current before the last non-additive load. For example, after
    /// Deck and then CharacterList have each loaded a scene non-additively, Back reopens Deck; with
    /// fewer than two such loads it does nothing.
    /// </summary>
    static public void Back()
    {
        if (m_sceneLoaderCacheOld == null)
        {
            return;
        }

        Load(m_sceneLoaderCacheOld);
    }

    static public void Unload<T>()
    {
        SceneLoader loader = GetLoader<T>();
        if (loader != null)
        {
            loader.Unload();
        }
    }

    /// <summary>
    /// Unloads every scene that LoadScene recorded for this loader, then drops the record so a
    /// later call has nothing left to unload.
    /// </summary>
    public void Unload()
    {
        foreach (var L_KV in SceneList)
        {
            SceneManager.UnloadScene(L_KV.Value);
        }
        SceneList = null;
    }

    static private Dictionary<string, bool> m_loadingList;

    void OnLoad(Dictionary<string, System.Object> option = null)
    {
        // If a loader with the same name is still marked as loading, the new one destroys itself.
        // Otherwise the name is marked as loading.
        if (m_loadingList.ContainsKey(name) == false)
        {
        }
        else if (m_loadingList[name])
        {
            Destroy(gameObject);
            return;
        }
        m_loadingList[name] = true;

        // Missing options become an empty dictionary, so the getters can run without a null check.
        m_option = option ?? new Dictionary<string, System.Object>();

        StartCoroutine(IELoad());
    }

    IEnumerator IELoad()
    {
        TapBlockManager.IsEnabled = true;
        NowLoadingManager.IsEnabled = true;

        // IEInit and IEProc are started by name so that OnLoadError can stop IEInit by the same
        // string.
        yield return StartCoroutine("IEInit");

        // Keeps the loader alive across the Single scene load that IEProc may perform.
        DontDestroyOnLoad(gameObject);

        if (LoaderList.ContainsKey(GetType()))
        {
            SceneLoader cacheLoader = LoaderList[GetType()];
            if (cacheLoader != null)
            {
                Destroy(cacheLoader.gameObject);
            }
        }
        LoaderList[GetType()] = this;

        yield return StartCoroutine("IEProc");

        // WaitForSeconds counts scaled time, so the time scale is set to 1 first; at 0 the wait
        // would never end.
        Time.timeScale = 1.0f;
        yield return new WaitForSeconds(0.1f);

        // Clears input held during loading so it does not carry over into the new scene.
        Input.ResetInputAxes();

        TapBlockManager.IsEnabled = false;
        NowLoadingManager.IsEnabled = false;
        // Clearing the mark lets this loader type be loaded again.
        m_loadingList[name] = false;
    }

    static public void Init()
    {
        m_loadingList = new Dictionary<string, bool>();
    }

    void Awake()
    {
    }

    /// <summary>
    /// Turns off both overlays and the loading mark, destroys the loader object (which also stops
    /// its coroutines) and reports an error through OnFinishEvent.
    /// </summary>
    protected void OnLoadError()
    {
        StopCoroutine("IEInit");
        TapBlockManager.IsEnabled = false;
        NowLoadingManager.IsEnabled = false;
        m_loadingList[name] = false;

        UnityEngine.Object.Destroy(gameObject);
        if (OnFinishEvent != null)
        {
            OnFinishEvent(true);
        }
    }

    public Coroutine LoadScene(string name, bool isAdditive = false)
    {
        return StartCoroutine(IELoadScene(name, isAdditive));
    }

    protected IEnumerator IELoadScene(string name, bool isAdditive)
    {
        // For example, "Deck" is looked up as the asset bundle entry Scene/Deck.unity; if that
        // entry is absent, the built-in scene Deck is loaded instead.
        string assetPath = string.Format("Scene/{0}", name);

        if (isAdditive == false)
        {
            // Only a replacing load clears the default back-key action and shifts the history: Old
            // takes the previous Now, and Now takes the latest request.
            BackkeyManager.SharedInstance.DefaultBackkeyAction = null;

            m_sceneLoaderCacheOld = m_sceneLoaderCacheNow;
            m_sceneLoaderCacheNow = m_sceneLoaderCache;

            // All asset bundles are unloaded before the new single scene loads.
            AssetBundleManager.UnloadAllAssetBundles(true);
            if (AssetBundleManager.IsAssetExists(assetPath + ".unity"))
            {
                yield return AssetBundleManager.LoadLevelAsync(assetPath, false);
            }
            else
            {
                yield return SceneManager.LoadSceneAsync(name, LoadSceneMode.Single);
            }

            // メモリ解放
            yield return Resources.UnloadUnusedAssets();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            // The second collection reclaims objects whose finalizers ran during the wait.
            System.GC.Collect();
        }
        else
        {
            // An already loaded copy of this scene is unloaded first, so an additive load leaves a
            // single instance.
            Scene scene = SceneManager.GetSceneByName(name);
            if (scene.IsValid())
            {
                SceneManager.UnloadScene(scene);
            }

            if (AssetBundleManager.IsAssetExists(assetPath + ".unity"))
            {
                yield return AssetBundleManager.LoadLevelAsync(assetPath, true);
            }
            else
            {
                yield return SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
            }

            // メモリ解放
            yield return Resources.UnloadUnusedAssets();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }

        // Records the scene for Unload and moves the loader out of the persistent scene into it,
        // so the loader is destroyed when that scene unloads.
        SceneList[name] = SceneManager.GetSceneByName(name);
        SceneManager.MoveGameObjectToScene(gameObject, SceneList[name]);

        if (OnFinishEvent != null)
        {
            OnFinishEvent(false);
        }
    }

    public void SetValue(string key, System.Object val)
    {
        m_option[key] = val;
    }

    /// <summary>
    /// Each getter returns a default for a missing key (empty string, false, 0 or
    /// StageMode.Single). A present value that Convert cannot turn into the requested type throws.
    /// </summary>
    public string GetString(string key)
    {
        if (m_option.ContainsKey(key) == false) { return string.Empty; }
        return Convert.ToString(m_option[key]);
    }

    public bool GetBool(string key)
    {
        if (m_option.ContainsKey(key) == false) { return false; }
        return Convert.ToBoolean(m_option[key]);
    }

    public int GetInt(string key)
    {
        if (m_option.ContainsKey(key) == false) { return 0; }
        return Convert.ToInt32(m_option[key]);
    }

    public System.Object GetObject(string key)
    {
        // A missing key gives a boxed 0, not null.
        if (m_option.ContainsKey(key) == false) { return 0; }
        return m_option[key];
    }

    public HERO.StageMode GetStageMode(string key)
    {
        if (m_option.ContainsKey(key) == false) { return HERO.StageMode.Single; }
        return (HERO.StageMode)m_option[key];
    }

	/// <summary>
	/// Latest requested loader, the one current after the last non-additive load, and the one
	/// before it; Back replays the last of these.
	/// </summary>
	static private SceneLoaderCache m_sceneLoaderCache;
    static private SceneLoaderCache m_sceneLoaderCacheNow;
    static private SceneLoaderCache m_sceneLoaderCacheOld;

	private Dictionary<string, Scene> m_sceneList;
	private Dictionary<string, Scene> SceneList
	{
		get
		{
            if (m_sceneList == null)
            {
                m_sceneList = new Dictionary<string, Scene>();
            }
            return m_sceneList;
		}

		set
		{
			m_sceneList = value;
		}
	}

	private Dictionary<string, System.Object> m_option;

	/// <summary>
	/// Subclass steps, run by IELoad in this order; both do nothing by default.
	/// </summary>
	public virtual IEnumerator IEInit() { yield break; }
	public virtual IEnumerator IEProc() { yield break; }

	/// <summary>
	/// Sends the request and waits frame by frame while NetworkManager reports it is busy, then
	/// calls OnLoadError if the request's finish event reported an error.
	/// </summary>
	private IEnumerator ReqCommon(HERO.Net.ReqBase api)
	{
		bool isError = false;
		api.OnFinishEvent += (bool bError) =>
		{
			isError = bError;
		};
		HERO.Net.NetworkManager.ConnectBy(api);

		while(HERO.Net.NetworkManager.IsExec)
		{
			yield return null;
		}

		if (isError)
		{
			OnLoadError();
		}
	}
}
