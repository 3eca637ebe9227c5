/*
 * Loads the RankingTable scene with one ranking CN stored under RankingCN. IEInit does nothing,
 * and IEProc loads the scene without a fade or loading indicator.
 */
using System.Collections;

public class SceneLoader_RankingTable : SceneLoader
{
    /// <summary>
    /// Public so that code reading the scene data can use the same key string.
    /// </summary>
    public static readonly string sceneFlag_RankingCN = "RankingCN";

    public static void Load(int ranking_cn)
    {
        var data = new System.Collections.Generic.Dictionary<string, object>();
        data[sceneFlag_RankingCN] = ranking_cn;

        Load<SceneLoader_RankingTable>(data);
    }

    public override IEnumerator IEInit()
    {
        yield break;
    }

    public override IEnumerator IEProc()
    {
        //シーン読み込み
        yield return LoadScene("RankingTable", true);
    }
}
