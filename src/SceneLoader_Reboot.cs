/*
 * Loads the Reboot scene with no data or request. IEProc fades out over 0.3 seconds and never
 * turns on the loading indicator.
 */
using System.Collections;

public class SceneLoader_Reboot : SceneLoader
{
    public static void Load()
    {
        Load<SceneLoader_Reboot>(null);
    }

	public override IEnumerator IEInit()
	{
		yield break;
	}

    public override IEnumerator IEProc()
    {
        //フェードアウト
        yield return FadeManager.FadeOut(0.3f);

        //シーン読み込み
        yield return LoadScene("Reboot", false);
    }
}
