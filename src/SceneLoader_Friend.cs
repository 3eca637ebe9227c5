/*
 * Loads the Friend scene after fetching follow information. IEInit waits on a ReqFollowInfo
 * request run through ReqCommon. IEProc then fades out and shows the loading indicator while the
 * scene loads.
 */
using System.Collections;

public class SceneLoader_Friend : SceneLoader
{
    public static void Load()
    {
        Load<SceneLoader_Friend>(null);
    }

	public override IEnumerator IEInit()
	{
		// The yield holds IEInit until the ReqCommon coroutine for ReqFollowInfo has finished.
		yield return StartCoroutine("ReqCommon", new HERO.Net.ReqFollowInfo());
    }

    public override IEnumerator IEProc()
    {
        //フェードアウト
        yield return FadeManager.FadeOut(0.3f);

        //ローディング中モードに
        NowLoadingManager.IsEnabled = true;

        //シーン読み込み
        yield return LoadScene("Friend", true);

        //ローディング中モード解除
        NowLoadingManager.IsEnabled = false;
    }
}
