/*
 * Declares a field attribute that records a method name, a label and arguments. Alongside it, a
 * static ClientDefine class holds build constants, service settings and the local directory
 * layout. The path properties share one lazily computed root: the first read of any of them calls
 * Init, which sets the root and then creates the Caches, Documents, asset bundle and tmp folders
 * if they are missing. In the editor these folders sit beside the project's Assets folder;
 * elsewhere they sit under Application.persistentDataPath.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
public sealed class ButtonAttribute : PropertyAttribute
{
    /// <summary>
    /// Stores the method name, the label and any extra arguments; TextAssets and TextureAssets pass
    /// "SetAssetList" as the method name. AllowMultiple lets one field carry several of these
    /// attributes.
    /// </summary>
    public ButtonAttribute(string function, string name, params object[] parameters)
    {
        Function = function;
        Name = name;
        Parameters = parameters;
    }

    public string Function { get; private set; }

    public string Name { get; private set; }

    public object[] Parameters { get; private set; }
}

/// <summary>
/// 定数クラス
/// </summary>
public static class ClientDefine
{
    //バージョン.
    public static readonly string BuildDateTime = "2019/05/15 15:17";
    public static readonly int ClientVersion = 28;
    public static readonly string BundleVersion = "2.1.5";

    // サーバーURL.(環境に合わせて変更してください)
    public static readonly string CurrentServerURL = Environment.GetEnvironmentVariable("HERO_SERVER_URL") ?? "https://api.example/sp/main";
    public static readonly string AssetBundleURL = "https://s3-ap-northeast-1.amazonaws.com/example-asset-bucket/";

    // Photon アプリID.
    public static readonly string PhotonAppID = "PHOTON_APP_ID";

    public static readonly string PhotonServerAddress = "photon.example";

    // WebViewURL.
    public static readonly string WebViewURL = "WebViewURLを入力してください";

    // googleplay Public Key.
    public static readonly string GooglePlayPublicKey = "GOOGLE_PLAY_PUBLIC_KEY";

    // adjust app token.
    public static readonly string AdjustAppToken = "ADJUST_APP_TOKEN";
    public static readonly com.adjust.sdk.AdjustEnvironment AdjustEnvironment = com.adjust.sdk.AdjustEnvironment.Production;

    // growthbeat appid. credentialid.
    public static readonly string GrowthbeatAppID = "GROWTHBEAT_APP_ID";
    public static readonly string GrowthbeatCredentialID = "GROWTHBEAT_CREDENTIAL_ID";

    // firebase sender id.
    public static readonly string FirebaseSenderID = "FIREBASE_SENDER_ID";

    // growthpush.
    public static readonly GrowthPush.Environment GrowthPushEnvironment = GrowthPush.Environment.Production;

    public static string PlatformDirectoryName
    {
        get
        {
            return "001";
        }
    }

    /// <summary>
    /// アセットバンドルパス.
    /// </summary>
    public static string AssetBundleDirectory
    {
        // Built on CachesDirectoryPath, so it is the Caches folder plus /000/ with a trailing
        // slash, and AssetFileData appends file names directly to it.
        get
        {
            return CachesDirectoryPath + "/000/";
        }
    }

    /// <summary>
    /// 永続データパス.
    /// </summary>
    public static string PermanentDirectoryPath
    {
        get
        {
            Init();

            if (Application.isEditor)
            {
                return ApplicationRootPath + "/Documents";
            }
            else
            {
                return Application.persistentDataPath + "/Documents";
            }
        }
    }

    /// <summary>
    /// キャッシュパス.
    /// </summary>
    public static string CachesDirectoryPath
    {
        get
        {
            Init();

            if (Application.isEditor)
            {
                return ApplicationRootPath + "/Caches";
            }
            else
            {
                return Application.persistentDataPath + "/Caches";
            }
        }
    }

    /// <summary>
    /// StreamingAssetsURL
    /// </summary>
    /// <returns></returns>
    public static string StreamingAssetsURL
    {
        get
        {
            // Uses the jar:file URL form pointing at the assets folder inside the archive at
            // Application.dataPath; unlike the other paths, it does not call Init.
            return "jar:file://" + Application.dataPath + "!/assets";
        }
    }

    /// <summary>
    /// テンプフォルダ.
    /// </summary>
    public static string TempDirectoryPath
    {
        get
        {
            Init();

            if (Application.isEditor)
            {
                return ApplicationRootPath + "/tmp";
            }
            else
            {
                return Application.persistentDataPath + "/tmp";
            }
        }
    }

    /// <summary>
    /// アプリケーション起動パス.
    /// </summary>
    public static string ApplicationRootPath
    {
        get
        {
            Init();
            return APPLICATION_ROOT_PATH;
        }
    }

    /// <summary>
    /// Null until InitRootPath runs; its being non-null is what stops Init from running again.
    /// </summary>
    private static string APPLICATION_ROOT_PATH = null;

    /// <summary>
    /// 初期化.
    /// </summary>
    private static void Init()
    {
        if (APPLICATION_ROOT_PATH != null)
        {
            return;
        }

        // InitRootPath must run first. InitDirectoryPath reads path properties that call Init
        // again, and the already-set root makes that inner call return at once instead of
        // recursing.
        InitRootPath();
        InitDirectoryPath();
    }

    /// <summary>
    /// ルートパス作成.
    /// </summary>
    private static void InitRootPath()
    {
        if (Application.isEditor)
        {
            //エディター上.
            var rootPath = Application.dataPath;
            // Strips the last path segment, so /proj/Assets becomes /proj and editor folders land
            // next to Assets rather than inside it.
            APPLICATION_ROOT_PATH = rootPath.Substring(0, rootPath.LastIndexOf('/'));
        }
        else
        {
            //それ以外.
            APPLICATION_ROOT_PATH = Application.dataPath;
        }
    }

    /// <summary>
    /// 必要なパスを作成.
    /// </summary>
	private static void InitDirectoryPath()
    {
        // Each folder is created only when missing.
        if (!System.IO.Directory.Exists(CachesDirectoryPath))
        {
            System.IO.Directory.CreateDirectory(CachesDirectoryPath);
        }

        if (!System.IO.Directory.Exists(PermanentDirectoryPath))
        {
            System.IO.Directory.CreateDirectory(PermanentDirectoryPath);
        }

        if (!System.IO.Directory.Exists(AssetBundleDirectory))
        {
            System.IO.Directory.CreateDirectory(AssetBundleDirectory);
        }

        if (!System.IO.Directory.Exists(TempDirectoryPath))
        {
            System.IO.Directory.CreateDirectory(TempDirectoryPath);
        }
    }
}
