/*
 * Loads the EnergyList scene with no arguments and no server request: IEInit ends at once, and
 * IEProc fades out over 0.3 seconds and keeps the loading indicator on while the scene loads.
 */
using System.Collections;

public class SceneLoader_EnergyList : SceneLoader
{
    public static void Load()
    {
        Load<SceneLoader_EnergyList>(null);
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
        yield return LoadScene("EnergyList", false);

        //ローディング中モード解除
        NowLoadingManager.IsEnabled = false;
    }
}
