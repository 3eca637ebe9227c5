/*
 * Loads the EnergyPowerUp scene and carries one flag, isBack, in the data dictionary passed to
 * Load. IEInit makes no request, and IEProc fades out and shows the loading indicator around the
 * scene load.
 */
using System.Collections;

public class SceneLoader_EnergyPowerUp : SceneLoader
{
    public static void Load(bool isBack = false)
    {
        var data = new System.Collections.Generic.Dictionary<string, object>();
        // Stored under the key isBack even when it is false, so the key is always present for this
        // loader.
        data["isBack"] = isBack;
        Load<SceneLoader_EnergyPowerUp>(data);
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
        yield return LoadScene("EnergyPowerUp", false);

        //ローディング中モード解除
        NowLoadingManager.IsEnabled = false;
    }
}
