/*
 * Loader that adds the Cinema scene on top of the current one and passes the clip name under the
 * CinemaName key. The overlay it turns on is turned off by IELoad at the end.
 */
using HERO;
using System.Collections;
using System.Collections.Generic;

public class SceneLoader_Cinema : SceneLoader
{

    public static SceneLoader_Cinema Load(string cinemaName)
    {
        Dictionary<string, object> option = new Dictionary<string, object>();
        option["CinemaName"] = cinemaName;
        return SceneLoader.Load<SceneLoader_Cinema>(option);
    }

    public override IEnumerator IEInit()
    {
        yield break;
    }

    public override IEnumerator IEProc()
    {
        NowLoadingManager.IsEnabled = true;
        yield return LoadScene("Cinema", true);
    }
}
