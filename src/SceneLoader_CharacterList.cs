/*
 * Loader for the CharacterList scene. The static entry points pack flags into the options
 * dictionary, and IEProc fades out over 0.3 seconds, then replaces the current scene while the
 * loading overlay is shown.
 */
using System.Collections;
using System.Collections.Generic;

public class SceneLoader_CharacterList : SceneLoader
{
    public static void Load(bool fromShop = false)
    {
        Dictionary<string, object> option = new Dictionary<string, object>();
        option["fromShop"] = fromShop;
        SceneLoader.Load<SceneLoader_CharacterList>(option);
    }
    public static void LoadfromGasha()
    {
        Dictionary<string, object> option = new Dictionary<string, object>();
        // Both keys are set here, whereas plain Load sets only fromShop and leaves fromGasha to
        // the getter's false default.
        option["fromGasha"] = true;
        option["fromShop"] = false;
        SceneLoader.Load<SceneLoader_CharacterList>(option);
    }
    public override IEnumerator IEInit()
    {
        yield break;
    }

    public override IEnumerator IEProc()
    {
        yield return FadeManager.FadeOut(0.3f);

        NowLoadingManager.IsEnabled = true;
        yield return LoadScene("CharacterList");
        NowLoadingManager.IsEnabled = false;
    }
}
