/*
 * Loader that fades out for 0.3 seconds, then replaces the current scene with EnergyEvolution
 * while the loading overlay is shown; it takes no options.
 */
using HERO.Net;
using HERO;
using System.Collections;
using System.Collections.Generic;

public class SceneLoader_EnergyEvolution : SceneLoader
{
    public static void Load()
    {
        SceneLoader.Load<SceneLoader_EnergyEvolution>();
    }

    public override IEnumerator IEInit()
    {
        yield break;
    }

    public override IEnumerator IEProc()
    {
        yield return FadeManager.FadeOut(0.3f);

        NowLoadingManager.IsEnabled = true;
        yield return LoadScene("EnergyEvolution");
        NowLoadingManager.IsEnabled = false;
    }
}
