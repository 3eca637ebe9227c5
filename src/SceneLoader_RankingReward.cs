/*
 * Loads the RankingReward scene with an empty data dictionary, no request, no fade and no loading
 * indicator.
 */
using System.Collections;
using System.Collections.Generic;

public class SceneLoader_RankingReward : SceneLoader
{
    public static void Load()
    {
        var data = new Dictionary<string, object>();
        Load<SceneLoader_RankingReward>(data);
    }

    public override IEnumerator IEInit()
    {
        yield break;
    }

    public override IEnumerator IEProc()
    {
        //シーン読み込み
        yield return LoadScene("RankingReward", true);
    }
}
