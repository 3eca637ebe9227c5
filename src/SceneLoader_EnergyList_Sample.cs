/*
 * Loads the EnergyList_Sample scene with no arguments and returns the loader instance from Load.
 * IEInit does nothing, and IEProc stops the music, fades out and shows the loading indicator
 * around the scene load.
 */
using System.Collections;

public class SceneLoader_EnergyList_Sample : SceneLoader
{
    public static SceneLoader_EnergyList_Sample Load()
    {
        return Load<SceneLoader_EnergyList_Sample>(null);
    }

    public override IEnumerator IEInit()
    {
        yield break;
    }

    public override IEnumerator IEProc()
    {
        // The one-second music stop starts before the fade; no other loader in this set stops the
        // music.
        BGMManager.Stop(1f);

        // フェードアウト.
        yield return FadeManager.FadeOut(0.3f);

        // ローディング中モードに.
        NowLoadingManager.IsEnabled = true;

        // シーン読み込み.
        yield return LoadScene("EnergyList_Sample", false);

        // ローディング中モード解除.
        NowLoadingManager.IsEnabled = false;
    }
}
