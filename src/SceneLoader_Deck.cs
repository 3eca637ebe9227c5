/*
 * Loader that fades out for 0.3 seconds, then replaces the current scene with Deck while the
 * loading overlay is shown.
 */
using System.Collections;

public class SceneLoader_Deck : SceneLoader
{
    public static void Load()
    {
        SceneLoader.Load<SceneLoader_Deck>();
    }

    public override IEnumerator IEInit()
    {
        yield break;
    }

    public override IEnumerator IEProc()
    {
        yield return FadeManager.FadeOut(0.3f);

        NowLoadingManager.IsEnabled = true;
        yield return LoadScene("Deck");
        NowLoadingManager.IsEnabled = false;
    }
}
