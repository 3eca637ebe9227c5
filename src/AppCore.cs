/*
 * Boots the app once. The first AppCore to wake becomes the persistent instance, turns off Unity
 * logging, registers LitJson converters, fixes frame rate and touch input, lowers the render
 * resolution, and then instantiates every prefab in Singletons under a fresh "_root" child. Remove
 * destroys that root and Reboot builds a new one from the same prefabs. Because Reboot replaces
 * m_singletonRoot, Remove only reaches the most recent root. Update forces a garbage collection
 * every 30 frames.
 */
using UnityEngine;

/// <summary>
/// 実行中AppCoreは一つのみ
/// </summary>
public class AppCore : MonoBehaviour {
    public static AppCore SharedInstance;

    public GameObject[]	Singletons;

    GameObject m_singletonRoot;

    public static void Remove() {
        if (SharedInstance == null) { return; }

        SharedInstance.RemoveSingleton();
    }

    public static void Reboot() {
        if (SharedInstance == null) { return; }

        SharedInstance.InstantiateSingleton();
    }

    void Awake() {
        // This runs before the duplicate check, so even a duplicate AppCore switches logging off;
        // Debug.Log calls elsewhere, such as in AdjustManager, produce no output afterwards.
        UnityEngine.Debug.unityLogger.logEnabled = false;

        if (SharedInstance != null) {
            // 既にインスタンスが存在する場合、削除。
            Destroy(gameObject);
            return;
        }

        // このインスタンスを唯一のSingletonにする。
        SharedInstance = this;
        DontDestroyOnLoad(gameObject);

        // Unityのデフォルトの型変換がdoubleなので負荷を減らすために
        // exporterを省略してJsonMapperの中でfloatに変換されてしまう対策
        LitJson.JsonMapper.RegisterExporter<float>((obj, writer) => writer.Write(System.Convert.ToDouble(obj)));
        LitJson.JsonMapper.RegisterImporter<double, float>(System.Convert.ToSingle);
        LitJson.JsonMapper.RegisterImporter<System.Int32, System.Int64>(System.Convert.ToInt64);

        // 端末のフレームレートに依存するので、固定にする
        Application.targetFrameRate = 30;

        // マルチタッチ禁止
        Input.multiTouchEnabled = false;

        // スクリーンの大きさをあらかじめ取得
        AppUtil.ScreenWidth = Screen.width;
        AppUtil.ScreenHeight = Screen.height;

        // 解像度を縦長に補正して描画負荷を軽減
        float scl = 640.0f / Screen.width;
        // Caps the width near 640 and keeps the aspect ratio. A 1080x1920 screen gives scl of
        // about 0.593 and a resolution of about 640x1137. Screens 640 wide or narrower keep their
        // size because scl is clamped to 1.
        if (scl > 1.0f) { scl = 1.0f; }
        int w = (int)(Screen.width * scl);
        int h = (int)(Screen.height * scl);
        Screen.SetResolution(w, h, true, 15);

        // 最初のシーンを読み込む
        InstantiateSingleton();
        // SceneLoader.Init runs only after every singleton prefab has been instantiated.
        SceneLoader.Init();

        // PhotonServerSetting
        PhotonNetwork.PhotonServerSettings.ServerAddress = ClientDefine.PhotonServerAddress;
        PhotonNetwork.PhotonServerSettings.AppID = ClientDefine.PhotonAppID;
    }

    void RemoveSingleton() {
        if (SharedInstance.m_singletonRoot != null) {
            Destroy(SharedInstance.m_singletonRoot);
        }
    }

    void InstantiateSingleton() {
        m_singletonRoot = new GameObject("_root");
        m_singletonRoot.transform.SetParent(transform, false);

        foreach (GameObject singleton in Singletons) {
            InstantiateSingleton(singleton);
        }
    }

    void InstantiateSingleton(GameObject singleton) {
        GameObject go = Instantiate(singleton);
        AppUtil.AddChild(m_singletonRoot, go);

        AppUtil.SetCanvasRenderCamera(go);
    }

    void Start() {
    }

    void Update() {
        // 一定フレームで GC をお布施
        if (Time.frameCount % 30 == 0) { System.GC.Collect(); }
    }

    public static int ScreenWidth { get; set; }
    public static int ScreenHeigth { get; set; }
}
