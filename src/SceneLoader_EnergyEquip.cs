/*
 * Loader for the EnergyEquip scene. Its static entry points store team number, position, type and,
 * optionally, a quest flag and a callback in the options dictionary; IEProc fades out over 0.3
 * seconds before loading.
 */
using System.Collections;
using System.Collections.Generic;

public class SceneLoader_EnergyEquip : SceneLoader
{
    public static void Load(int teamNo, int position, int type)
    {
        Dictionary<string, object> option = new Dictionary<string, object>();
        option["teamNo"] = teamNo;
        option["position"] = position;
        option["type"] = type;
        SceneLoader.Load<SceneLoader_EnergyEquip>(option);
    }
    public static void Load(int teamNo, int position, int type, bool isFromQuest, System.Action call_back)
    {
        Dictionary<string, object> option = new Dictionary<string, object>();
        option["teamNo"] = teamNo;
        option["position"] = position;
        option["type"] = type;
        option["isFromQuest"] = isFromQuest;
        option["call_back"] = call_back;
        SceneLoader.Load<SceneLoader_EnergyEquip>(option);
    }

    public override IEnumerator IEInit()
    {
        yield break;
    }

    public override IEnumerator IEProc()
    {
        yield return FadeManager.FadeOut(0.3f);

        NowLoadingManager.IsEnabled = true;
        // From a quest, the scene is added on top so the quest scene stays loaded. Otherwise it
        // replaces the current scene, which also shifts the Back history.
        if (GetBool("isFromQuest"))
        {
            yield return LoadScene("EnergyEquip", true);
        }
        else
        {
            yield return LoadScene("EnergyEquip");
        }
        NowLoadingManager.IsEnabled = false;
    }
}
