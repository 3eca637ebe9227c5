/*
 * Loads the EnergySell scene and carries one flag, fromShop, in the data dictionary passed to
 * Load. IEInit makes no request, and IEProc fades out and shows the loading indicator around the
 * scene load.
 */
using System.Collections;

public class SceneLoader_EnergySell : SceneLoader
{
    public static void Load(bool fromShop = false)
    {
        var data = new System.Collections.Generic.Dictionary<string, object>();
        // Stored even when false, so the fromShop key is always present for this loader.
        data["fromShop"] = fromShop;
        Load<SceneLoader_EnergySell>(data);
    }

	public override IEnumerator IEInit()
	{
		yield break;
	}

    public override IEnumerator IEProc()
    {
        //フェードアウト
        yield return FadeManager.FadeOut(0.3f);

        //ローディング中モードに
        NowLoadingManager.IsEnabled = true;

        //シーン読み込み
        yield return LoadScene("EnergySell", false);

        //ローディング中モード解除
        NowLoadingManager.IsEnabled = false;
    }
}
