/*
 * Loads the UnityIAP scene after a fade. Load passes no scene data, and IEInit has nothing to do.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// UnityIAPシーンローダー
/// </summary>
public class SceneLoader_UnityIAP : SceneLoader
{
    /// <summary>
    /// ロード
    /// </summary>
    public static void Load()
    {
        SceneLoader.Load<SceneLoader_UnityIAP>(null);
    }

    public override IEnumerator IEInit()
    {
        yield break;
    }

    public override IEnumerator IEProc()
    {
        yield return FadeManager.FadeOut();

        yield return LoadScene("UnityIAP");
    }
}
