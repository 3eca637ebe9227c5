/*
 * Loads the Relation scene with no data or request. IEProc fades out and shows the loading
 * indicator around the scene load.
 */
using System.Collections;

public class SceneLoader_Relation : SceneLoader
{
    public static void Load()
    {
        Load<SceneLoader_Relation>(null);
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
        yield return LoadScene("Relation", false);

        //ローディング中モード解除
        NowLoadingManager.IsEnabled = false;
    }
}
