/*
 * Loads the title scene after startup checks. IEInit asks the server for its info, sending the
 * client version, then downloads the asset file list and the manifest in that order. A file-list
 * failure shows a popup that reboots, and the coroutine then waits forever. IEProc fades out over
 * 0.3 seconds and loads Title.
 */
using System.Collections;
using HERO.Net;

/// <summary>
/// タイトルシーンのローダー
/// </summary>
public class SceneLoader_Title : SceneLoader
{
	/// <summary>
	/// シーンに渡す値
	/// </summary>
	public static void Load()
	{
		SceneLoader.Load<SceneLoader_Title>(null);
	}

	/// <summary>
	/// シーンの初期処理
	/// </summary>
	public override IEnumerator IEInit()
    {
        // サーバーインフォ
        {
            var api = new ReqServerInfo();
            api.client_version = ClientDefine.ClientVersion;
            // Runs the ReqCommon coroutine by name and waits for it to finish.
            yield return StartCoroutine("ReqCommon", api);
        }

        // アセットバージョンリストダウンロード
        {
		    bool bWait = true;
            bool bError = false;
            // The callback clears bWait, which the loop below polls.
            AssetBundleManager.FileListDownload((bool error) =>
            {
                bError = error;
                bWait = false;
            });

            while (bWait)
            {
                yield return null;
            }

            if (bError)
            {
                PopupManager.Create<PopupOK>("PopupSystemErrorOK")
                    .Init("ダウンロードエラーが発生しました。\nタイトルへ戻ります", () =>
                    {
                        SceneLoader_Reboot.Load();
                    });
                // The loader stays suspended here until the popup's reboot replaces it.
                while (true)
                {
                    yield return null;
                }
            }
        }
        
        // マニフエストダウンロード
        yield return AssetBundleManager.ManifestDownload();
    }

	/// <summary>
	/// シーンの処理
	/// </summary>
	public override IEnumerator IEProc()
	{
		// A 0.3-second fade runs before the Title scene loads.
		yield return FadeManager.FadeOut(0.3f, null, false);
		
		yield return LoadScene("Title");
	}

}
