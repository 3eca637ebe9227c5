/*
 * Keeps one persistent object that listens to Unity's scene loaded, unloaded and
 * active-scene-changed events and forwards each one, by scene name, to callbacks that other code
 * registers through static methods with an integer priority. Each event kind has its own sorted
 * table of priority buckets, its own queue of pending removals and its own clear-all flag. Adds
 * take effect at once, but removals and clear-all requests are only applied in the next Update, so
 * a callback can unsubscribe while its table is being walked. Every static method goes through
 * SharedInstance, so an instance must have run Awake before any of them is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

public class SceneEventManager : MonoBehaviour
{
	/// <summary>
	/// Assigned only in Awake, by the first instance to wake; every static method reads the tables
	/// through it.
	/// </summary>
	private static SceneEventManager SharedInstance;

    /// <summary>
    /// SortedDictionary walks keys in ascending order, so a callback added with priority -5 runs
    /// before one added with 10. Callbacks that share a priority run in the order they were added.
    /// </summary>
    private SortedDictionary<int, List<Action<string, bool>>> m_onSceneLoaded = new SortedDictionary<int, List<Action<string, bool>>>();
    private SortedDictionary<int, List<Action<string>>> m_onSceneUnloaded = new SortedDictionary<int, List<Action<string>>>();
    private SortedDictionary<int, List<Action<string, string>>> m_onActiveSceneChanged = new SortedDictionary<int, List<Action<string, string>>>();

    /// <summary>
    /// Callbacks queued by RemoveSceneLoadedEvent and applied in Update; the two lists below do the
    /// same for the other event kinds.
    /// </summary>
    private List<Action<string, bool>> m_removeSceneLoaded = new List<Action<string, bool>>();
    private List<Action<string>> m_removeSceneUnloaded = new List<Action<string>>();
    private List<Action<string, string>> m_removeActiveSceneChanged = new List<Action<string, string>>();

    /// <summary>
    /// Raised by the RemoveAll methods; Update empties the matching table and its pending removals,
    /// then lowers the flag.
    /// </summary>
    private bool m_removeAllSceneLoadedFlag;
    private bool m_removeAllSceneUnloadedFlag;
    private bool m_removeAllActiveSceneChangedFlag;

	#region unity callback
	void Awake()
	{
		// A second instance destroys its own GameObject without subscribing, so each Unity event
		// is forwarded only once.
		if (SharedInstance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			SharedInstance = this;
			// Keeps the manager and its registrations alive across Single scene loads.
			DontDestroyOnLoad(gameObject);

			SceneManager.sceneLoaded += OnSceneLoaded;
			SceneManager.sceneUnloaded += OnSceneUnloaded;
			SceneManager.activeSceneChanged += OnActiveSceneChanged;

			m_removeAllSceneLoadedFlag = false;
			m_removeAllSceneUnloadedFlag = false;
			m_removeAllActiveSceneChangedFlag = false;
		}
	}
    /// <summary>
    /// A destroyed duplicate never subscribed, so only the shared instance removes the handlers.
    /// </summary>
    void OnDestroy()
    {
        if (SharedInstance != this) { return; }
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneUnloaded -= OnSceneUnloaded;
		SceneManager.activeSceneChanged -= OnActiveSceneChanged;
    }

    void Update()
    {
        // A clear-all takes precedence over queued single removals, which are dropped because the
        // table is emptied anyway. Callbacks added between the RemoveAll call and this Update are
        // cleared too.
        if (m_removeAllSceneLoadedFlag)
        {
            if (m_onSceneLoaded != null)
            {
                m_onSceneLoaded.Clear();
            }
            if (m_removeSceneLoaded != null)
            {
                m_removeSceneLoaded.Clear();
            }

            m_removeAllSceneLoadedFlag = false;
        }
        else
        {
            // Queued removals are applied here, outside any event dispatch, so a removed callback
            // still receives events until this frame's Update runs.
            if (m_removeSceneLoaded != null)
            {
                foreach (var action in m_removeSceneLoaded)
                {
                    RemoveExecSceneLoadedEvent(action);
                }
                m_removeSceneLoaded.Clear();
            }
        }

        if (m_removeAllSceneUnloadedFlag)
        {
            if (m_onSceneUnloaded != null)
            {
                m_onSceneUnloaded.Clear();
            }
            if (m_removeSceneUnloaded != null)
            {
                m_removeSceneUnloaded.Clear();
            }

            m_removeAllSceneUnloadedFlag = false;
        }
        else
        {
            if (m_removeSceneUnloaded != null)
            {
                foreach (var action in m_removeSceneUnloaded)
                {
                    RemoveExecSceneUnloadedEvent(action);
                }
                m_removeSceneUnloaded.Clear();
            }
        }

        if (m_removeAllActiveSceneChangedFlag)
        {
            if (m_onActiveSceneChanged != null)
            {
                m_onActiveSceneChanged.Clear();
            }
            if (m_removeActiveSceneChanged != null)
            {
                m_removeActiveSceneChanged.Clear();
            }

            m_removeAllActiveSceneChangedFlag = false;
        }
        else
        {
            if (m_removeActiveSceneChanged != null)
            {
                foreach (var action in m_removeActiveSceneChanged)
                {
                    RemoveExecActiveSceneChangedEvent(action);
                }
                m_removeActiveSceneChanged.Clear();
            }
        }
    }
	#endregion

	#region staticMethod
	/// <summary>
	/// Takes effect immediately and allows duplicates: a delegate added twice runs twice and needs
	/// two removals. The first use of a priority creates its bucket.
	/// </summary>
	public static void AddSceneLoadedEvent(int priority, Action<string, bool> action)
	{
        if (SharedInstance.m_onSceneLoaded == null)
        {
            SharedInstance.m_onSceneLoaded = new SortedDictionary<int, List<Action<string, bool>>>();
        }
        if (SharedInstance.m_onSceneLoaded.ContainsKey(priority) == false)
        {
            SharedInstance.m_onSceneLoaded[priority] = new List<Action<string, bool>>();
        }
        SharedInstance.m_onSceneLoaded[priority].Add(action);
    }
    /// <summary>
    /// Only queues the removal; Update applies it.
    /// </summary>
    public static void RemoveSceneLoadedEvent(Action<string, bool> action)
    {
        if (SharedInstance.m_removeSceneLoaded == null)
        {
            SharedInstance.m_removeSceneLoaded = new List<Action<string, bool>>();
        }
        SharedInstance.m_removeSceneLoaded.Add(action);
    }
    /// <summary>
    /// Scans buckets in priority order and removes one occurrence, matched by delegate equality
    /// (same target and method), from the first bucket that holds it, then stops. A callback that
    /// is not found is ignored, and a bucket left empty stays in the table.
    /// </summary>
    private static void RemoveExecSceneLoadedEvent(Action<string, bool> action)
    {
        if (SharedInstance.m_onSceneLoaded == null)
        {
            return;
        }
        foreach (var mKV in SharedInstance.m_onSceneLoaded)
        {
            List<Action<string, bool>> mActions = mKV.Value;
            Action<string, bool> m = mActions.Find(x => x == action);
            if (m != null)
            {
                mActions.Remove(action);
                break;
            }
        }
    }
    /// <summary>
    /// Only raises the flag; the table is emptied in the next Update.
    /// </summary>
    public static void RemoveAllSceneLoadedEvent()
    {
        SharedInstance.m_removeAllSceneLoadedFlag = true;
    }

	/// <summary>
	/// Same add, queued-remove and clear-all scheme as the scene-loaded methods, for callbacks that
	/// receive the unloaded scene's name.
	/// </summary>
	public static void AddSceneUnloadedEvent(int priority, Action<string> action)
	{
        if (SharedInstance.m_onSceneUnloaded == null)
        {
            SharedInstance.m_onSceneUnloaded = new SortedDictionary<int, List<Action<string>>>();
        }
        if (SharedInstance.m_onSceneUnloaded.ContainsKey(priority) == false)
        {
            SharedInstance.m_onSceneUnloaded[priority] = new List<Action<string>>();
        }
        SharedInstance.m_onSceneUnloaded[priority].Add(action);
    }
    public static void RemoveSceneUnloadedEvent(Action<string> action)
    {
        if (SharedInstance.m_removeSceneUnloaded == null)
        {
            SharedInstance.m_removeSceneUnloaded = new List<Action<string>>();
        }
        SharedInstance.m_removeSceneUnloaded.Add(action);
    }
    private static void RemoveExecSceneUnloadedEvent(Action<string> action)
    {
        if (SharedInstance.m_onSceneUnloaded == null)
        {
            return;
        }
        foreach (var mKV in SharedInstance.m_onSceneUnloaded)
        {
            List<Action<string>> mActions = mKV.Value;
            Action<string> m = mActions.Find(x => x == action);
            if (m != null)
            {
                mActions.Remove(action);
                break;
            }
        }
    }
    public static void RemoveAllSceneUnloadedEvent()
    {
        SharedInstance.m_removeAllSceneUnloadedFlag = true;
    }

	/// <summary>
	/// Same scheme again, for callbacks that receive the previous and the new active scene names.
	/// </summary>
	public static void AddActiveSceneChangedEvent(int priority, Action<string, string> action)
	{
        if (SharedInstance.m_onActiveSceneChanged == null)
        {
            SharedInstance.m_onActiveSceneChanged = new SortedDictionary<int, List<Action<string, string>>>();
        }
        if (SharedInstance.m_onActiveSceneChanged.ContainsKey(priority) == false)
        {
            SharedInstance.m_onActiveSceneChanged[priority] = new List<Action<string, string>>();
        }
        SharedInstance.m_onActiveSceneChanged[priority].Add(action);
    }
    public static void RemoveActiveSceneChangedEvent(Action<string, string> action)
    {
        if (SharedInstance.m_removeActiveSceneChanged == null)
        {
            SharedInstance.m_removeActiveSceneChanged = new List<Action<string, string>>();
        }
        SharedInstance.m_removeActiveSceneChanged.Add(action);
    }
    private static void RemoveExecActiveSceneChangedEvent(Action<string, string> action)
    {
        if (SharedInstance.m_onActiveSceneChanged == null)
        {
            return;
        }
        foreach (var mKV in SharedInstance.m_onActiveSceneChanged)
        {
            List<Action<string, string>> mActions = mKV.Value;
            Action<string, string> m = mActions.Find(x => x == action);
            if (m != null)
            {
                mActions.Remove(action);
                break;
            }
        }
    }
    public static void RemoveAllActiveSceneChangedEvent()
    {
        SharedInstance.m_removeAllActiveSceneChangedFlag = true;
    }
	#endregion

	/// <summary>
	/// Calls each scene-loaded callback in ascending priority order with the scene name and whether
	/// the load was additive, so a Single load passes false. Null buckets and null entries are
	/// skipped.
	/// </summary>
	private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
        DebugLog(string.Format("OnSceneLoaded:[{0}] mode:{1}", scene.name, mode.ToString()));

        if (SharedInstance.m_onSceneLoaded == null) { return; }
        foreach (var mKV in SharedInstance.m_onSceneLoaded)
        {
            var lMActions = mKV.Value;
            if (lMActions == null) { continue; }
            foreach (var lMAction in lMActions)
            {
                if (lMAction != null)
                {
                    lMAction(scene.name, mode == LoadSceneMode.Additive);
                }
            }
        }
	}
    private static void OnSceneUnloaded(Scene scene)
    {
        DebugLog(string.Format("OnSceneUnloaded:[{0}]", scene.name));

        if (SharedInstance.m_onSceneUnloaded == null) { return; }
        foreach (var mKV in SharedInstance.m_onSceneUnloaded)
        {
            var lMActions = mKV.Value;
            if (lMActions == null) { continue; }
            foreach (var lMAction in lMActions)
            {
                if (lMAction != null)
                {
                    lMAction(scene.name);
                }
            }
        }
    }
    /// <summary>
    /// Passes the name of the scene that stops being active, then the name of the one that becomes
    /// active.
    /// </summary>
    private static void OnActiveSceneChanged(Scene prevScene, Scene nextScene)
    {
        DebugLog(string.Format("OnActiveSceneChanged:[{0}] -> [{1}]", prevScene.name, nextScene.name));

        if (SharedInstance.m_onActiveSceneChanged == null) { return; }
        foreach (var mKV in SharedInstance.m_onActiveSceneChanged)
        {
            var lMActions = mKV.Value;
            if (lMActions == null) { continue; }
            foreach (var lMAction in lMActions)
            {
                if (lMAction != null)
                {
                    lMAction(prevScene.name, nextScene.name);
                }
            }
        }
    }

	/// <summary>
	/// Wraps the message in a rich-text color tag so these lines show in blue in the Unity console.
	/// </summary>
	private static void DebugLog(string log)
    {
        Debug.Log(string.Format("<color=Blue>{0}</color>", log));
    }
}
