/*
 * Loads the town scene. Its static entry points mark where the player came from with flags in
 * scene data, and LoadFromRanking also passes the ranking and extra-battle master records under
 * the two shared keys. IEInit fetches quest info from the server. IEProc fades out and switches
 * through the Empty scene. It then unloads unused assets and forces garbage collection before
 * loading Town, so the previous scene's memory is released first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using HERO.Net;
using HERO.Net.Master;

/// <summary>
/// 街のシーンローダー
/// </summary>
public class SceneLoader_Town : SceneLoader
{
    /// <summary>
    /// These public key names let the town scene read the records that LoadFromRanking stores.
    /// </summary>
    public static readonly string sceneData_RankingMst = "rankingData";
    public static readonly string sceneData_ExBattleMst = "exBattleData";

	/// <summary>
	/// シーンに渡す値
	/// </summary>
	public static void Load()
	{
		// An empty dictionary means no flag is set.
		Dictionary<string, object>	sceneData	= new Dictionary<string, object>();

		SceneLoader.Load<SceneLoader_Town>(sceneData);
	}

    /// <summary>
    /// シーンに渡す値
    /// </summary>
    public static void Load(string key ,bool value)
    {
        Dictionary<string, object> sceneData = new Dictionary<string, object>();
        // Sets one caller-chosen flag, e.g. Load("isWeekly", true) does the same as
        // LoadFromWeekly.
        sceneData[key] = value;

       SceneLoader.Load<SceneLoader_Town>(sceneData);
    }
    
    /// <summary>
    /// レイドから
    /// </summary>
    public static void LoadFromRaid()
    {
        Dictionary<string, object> sceneData = new Dictionary<string, object>();
        sceneData["isRaid"] = true;
        
        SceneLoader.Load<SceneLoader_Town>(sceneData);
    }
    
    /// <summary>
    /// ランキング画面から
    /// </summary>
    public static void LoadFromRanking(MstRanking.Ranking rankingData, MstExBattle.ExBattle exBattleData)
    {
        // Along with the flag, it passes both master records so the town can open the ranking
        // view.
        Dictionary<string, object> sceneData = new Dictionary<string, object>();
        sceneData["isRanking"] = true;
        sceneData[sceneData_RankingMst] = rankingData;
        sceneData[sceneData_ExBattleMst] = exBattleData;

        SceneLoader.Load<SceneLoader_Town>(sceneData);
    }

    /// <summary>
    /// ウィークリーから
    /// </summary>
    public static void LoadFromWeekly()
    {
        Dictionary<string, object> sceneData = new Dictionary<string, object>();
        sceneData["isWeekly"] = true;

        SceneLoader.Load<SceneLoader_Town>(sceneData);
    }

    /// <summary>
    /// シーンの初期化
    /// </summary>
    /// <returns>IEnumerator. </returns>
    public override IEnumerator IEInit()
    {
        // The quest info request runs before the town loads.
        var api = new ReqQuestInfo();
        yield return StartCoroutine("ReqCommon", api);
    }

    /// <summary>
    /// シーンの処理
    /// </summary>
    /// <returns>IEnumerator. </returns>
    public override IEnumerator IEProc()
	{
		yield return FadeManager.FadeOut();
		
		NowLoadingManager.IsEnabled = true;
		// Loading Empty first drops the old scene so its assets can be freed.
		yield return SceneManager.LoadSceneAsync("Empty");
		yield return Resources.UnloadUnusedAssets();
        // Running GC, waiting for finalizers and running GC again also frees objects that
        // finalizers release.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();


        // Town is loaded only after memory has been cleared.
        yield return LoadScene("Town");

		NowLoadingManager.IsEnabled = false;
	}

}
