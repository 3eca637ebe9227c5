/*
 * Loads the Present scene after a ReqPresentInfo request in IEInit. IEProc fades out and shows the
 * loading indicator around the scene load.
 */
using System.Collections;

public class SceneLoader_Present : SceneLoader
{
    public static void Load()
    {
        Load<SceneLoader_Present>(null);
    }

    public override IEnumerator IEInit()
    {
        //プレゼントBOX情報を取得する
        yield return StartCoroutine("ReqCommon", new HERO.Net.ReqPresentInfo());
    }

    public override IEnumerator IEProc()
    {
        //フェードアウト
        yield return FadeManager.FadeOut(0.3f);

        //ローディング中モードに
        NowLoadingManager.IsEnabled = true;

        //シーン読み込み
        yield return LoadScene("Present", true);

        //ローディング中モード解除
        NowLoadingManager.IsEnabled = false;
    }
}
