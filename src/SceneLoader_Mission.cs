/*
 * Loads the Mission scene after a ReqMissionInfo request in IEInit. IEProc fades out and shows the
 * loading indicator around the scene load.
 */
using System.Collections;

public class SceneLoader_Mission : SceneLoader
{
    public static void Load()
    {
        Load<SceneLoader_Mission>(null);
    }

    public override IEnumerator IEInit()
    {
        //ミッション情報取得
        yield return StartCoroutine("ReqCommon", new ReqMissionInfo());
    }

    public override IEnumerator IEProc()
    {
        //フェードアウト
        yield return FadeManager.FadeOut(0.3f);

        //ローディング中モードに
        NowLoadingManager.IsEnabled = true;

        //シーン読み込み
        yield return LoadScene("Mission", true);

        //ローディング中モード解除
        NowLoadingManager.IsEnabled = false;
    }
}
