/*
 * Queues low-priority asset bundle requests for a fixed list of path prefixes. Only when something
 * is left to download does it pause downloading and add the Download scene, passing the prefix
 * list as an option.
 */
using HERO.Net;
using System.Collections;
using System.Collections.Generic;

public class SceneLoader_Download : SceneLoader
{
    public static SceneLoader_Download Load()
    {
        string[] lPriority = { "Character/", "Effect/", "Scene/", "Sound/", "Card/Card_", "UI/Frame/", "UI/icon/Card/Icon_Back_", "UI/icon/Card/icon_BG_", "UI/icon/chara_icon/" };
        foreach (string lMPathMatches in lPriority)
        {
            AssetBundleManager.LoadRequest(lMPathMatches, AssetBundleManager.Priority.Low);
        }
        int lMDownloadSize = AssetBundleManager.GetDownloadSize();
        // Returns null when the total size is zero or less, so callers must check the result
        // before using the loader.
        if (lMDownloadSize <= 0) { return null; }
        AssetBundleManager.IsDownloadPause = true;

        Dictionary<string, object> option = new Dictionary<string, object>();
        option["DownloadList"] = lPriority;
        return SceneLoader.Load<SceneLoader_Download>(option);
    }

    public override IEnumerator IEInit()
    {
        yield break;
    }

    public override IEnumerator IEProc()
    {
        NowLoadingManager.IsEnabled = true;
        yield return LoadScene("Download", true);
        NowLoadingManager.IsEnabled = false;
    }
}
