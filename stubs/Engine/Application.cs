// Stand-in for Unity's engine: Application, Screen, Input and SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        static string s_persistentDataPath;
        static LogCallback s_registered;

        // Set by the host (not settable in Unity); default ~/.hero.
        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null)
                {
                    s_persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".hero");
                }
                Directory.CreateDirectory(s_persistentDataPath);
                return s_persistentDataPath;
            }
            set { s_persistentDataPath = value; }
        }

        public static string dataPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"); }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string identifier
        {
            get { return "jp.hero.app"; }
        }

        public static string version
        {
            get { return "1.0.0"; }
        }

        public static int targetFrameRate { get; set; }

        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only logs the URL; Unity opens it in the browser.
            Debug.Log("OpenURL: " + url);
        }

        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            // The callback is never called and false is returned, as Unity does where it is
            // unsupported.
            return false;
        }

        public static void RegisterLogCallback(LogCallback handler)
        {
            s_registered = handler;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (s_registered != null)
            {
                s_registered(condition, stackTrace, type);
            }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static int sleepTimeout { get; set; }

        static Screen()
        {
            Reset();
        }

        public static Rect safeArea
        {
            // The whole screen here; Unity gives the device's safe area, which can be smaller.
            get { return new Rect(0f, 0f, width, height); }
        }

        /// <summary>
        /// fullscreen is ignored; only the stored size changes, no window is resized.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            SetResolution(width, height, fullscreen);
        }

        internal static void Reset()
        {
            width = 750;
            height = 1334;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32
    }

    public static class Input
    {
        static readonly bool[] s_mouse = new bool[3];
        static readonly bool[] s_mousePrev = new bool[3];
        static readonly bool[] s_mouseDown = new bool[3];
        static readonly bool[] s_mouseUp = new bool[3];
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_keysPrev = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();
        static Touch[] s_touches = new Touch[0];

        static Input()
        {
            Reset();
        }

        public static bool multiTouchEnabled { get; set; }

        // Settable by the host (read-only in Unity); false by default, so the game reads the mouse.
        public static bool touchSupported { get; set; }

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount
        {
            get { return s_touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return s_touches[index];
        }

        public static bool GetMouseButton(int button)
        {
            return s_mouse[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_mouseDown[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return s_mouseUp[button];
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_keysUp.Contains(key);
        }

        public static void ResetInputAxes()
        {
            Array.Clear(s_mouseDown, 0, 3);
            Array.Clear(s_mouseUp, 0, 3);
            s_keysUp.Clear();
        }

        // Host side (not Unity API): state set here is seen from the next EngineLoop.Step;
        // Down/Up are true for the one frame in which the state changed.
        public static void SetMouseButton(int button, bool pressed)
        {
            s_mouse[button] = pressed;
        }

        public static void SetMousePosition(Vector3 position)
        {
            mousePosition = position;
        }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed)
            {
                s_keys.Add(key);
            }
            else
            {
                s_keys.Remove(key);
            }
        }

        public static void SetTouches(params Touch[] touches)
        {
            s_touches = touches ?? new Touch[0];
        }

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                s_mouseDown[i] = s_mouse[i] && !s_mousePrev[i];
                s_mouseUp[i] = !s_mouse[i] && s_mousePrev[i];
                s_mousePrev[i] = s_mouse[i];
            }
            s_keysUp.Clear();
            foreach (KeyCode k in s_keysPrev)
            {
                if (!s_keys.Contains(k))
                {
                    s_keysUp.Add(k);
                }
            }
            s_keysPrev.Clear();
            s_keysPrev.UnionWith(s_keys);
        }

        internal static void Reset()
        {
            Array.Clear(s_mouse, 0, 3);
            Array.Clear(s_mousePrev, 0, 3);
            ResetInputAxes();
            s_keys.Clear();
            s_keysPrev.Clear();
            s_touches = new Touch[0];
            mousePosition = Vector3.zero;
            touchSupported = false;
            multiTouchEnabled = true;
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }
    }

    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Call(string methodName, params object[] args)
        {
        }

        /// <summary>
        /// Reaches no Java code; every result is the type's default, unlike Unity on Android.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            return default(T);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            return default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
