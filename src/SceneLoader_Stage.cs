/*
 * Prepares and starts the move into a battle stage. The static Load checks energy capacity, looks
 * up stage data by quest type and packs it into a scene-data dictionary for SceneLoader.Load;
 * TutorialLoad packs fixed tutorial values instead. IEInit then sends the battle-start request
 * that matches the quest type, through ErrorCheck. If the server reports an error, ErrorCheck
 * sends the player back to town and holds the coroutine. IEProc fades out, sets up Photon offline
 * mode and clears memory when the data is not online, then loads the Stage scene.
 */
using System.Collections;
using System.Collections.Generic;
using HERO.Net;
using HERO.Net.Master;
using UnityEngine.SceneManagement;
using UnityEngine;

/// <summary>
/// ステージシーンローダー
/// クエストへの遷移
/// </summary>
public class SceneLoader_Stage : SceneLoader
{
	/// <summary>
	/// チュートリアル以外からの遷移
	/// </summary>
	/// <param name="stagePath">Stage path.</param>
	public static void Load(string stagePath)
	{
	}

	/// <summary>
	/// チュートリアル以外からの遷移
	/// </summary>
	/// <param name="questType"></param>
	/// <param name="questCN"></param>
	/// <param name="teamNo"></param>
	/// <param name="acallHelp">アコールヘルプ</param>
    public static void Load(int questType ,int questCN ,int teamNo, int acallHelp = 0)
    {
        // Keys written here are read back by IEInit and IEProc through GetInt and GetBool, so the
        // spellings must match.
        Dictionary<string, object> sceneData = new Dictionary<string, object>();

        //エネルギー最大数のチェック
        if (HERONetwork.UserData.BoxmaxEnergy <= HERONetwork.EnergyInfo.EnergyList.Count)
        {
            // The capacity check runs before any quest lookup. When the stored item count has
            // reached BoxmaxEnergy, no stage is loaded.
            PopupManager.Create<PopupOK>("PopupSystemErrorOK")
                .Init("所持Rファクターは上限を超えています。", null);

            // Leaves any Photon session and closes the matching scene, so the player is not left
            // in a room without a battle.
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.Disconnect();
            }
            // Return without loading; the popup is the only result.
            SceneLoader.Unload<SceneLoader_Matching>();
            return;
        }

        //レイド設定
        if (questType == 100)
        {
            // Quest type 100 uses the raid master table.
            var raidData = MasterDataManager.Master.m_raid.GetDataFromTypeAndCN(questType, questCN);
            if (raidData == null)
            {
                // Missing master data returns silently and nothing loads.
                return;
            }

            sceneData["StageText"] = raidData.text_path;
            sceneData["EnemyTeam"] = raidData.team_cn;
            sceneData["EnemyLevel"] = raidData.level;
            sceneData["QuestType"] = questType;
            sceneData["QuestCN"] = questCN;
            sceneData["TeamNo"] = teamNo;
            // Only this branch sets IsOnlineMode, which makes IEProc skip the Photon offline
            // setup.
            sceneData["IsOnlineMode"] = true;
            // Raid stores the help value under the key "Acall", while the other branches use
            // "AcallHelp".
            sceneData["Acall"] = acallHelp;

            SceneLoader.Load<SceneLoader_Stage>(sceneData);
        }
        //トレジャーと試練設定
        else if (questType == 40 || questType == 41)
        {
            // Types 40 and 41 share the extra-battle master table and its request.
            var exData = MasterDataManager.Master.m_ex_battle.GetDataFromTypeAndCN(questType, questCN);
            if (exData == null)
            {
                return;
            }

            sceneData["StageText"] = exData.text_path;
            sceneData["EnemyTeam"] = exData.team_cn;
            sceneData["EnemyLevel"] = exData.level;
            sceneData["QuestType"] = questType;
            sceneData["QuestCN"] = questCN;
            sceneData["TeamNo"] = teamNo;
            // A null retry_cnt is stored as -1.
            sceneData["RetryCount"] = exData.retry_cnt ?? -1;
            sceneData["AcallHelp"] = acallHelp;

            SceneLoader.Load<SceneLoader_Stage>(sceneData);
        }
        //クエスト設定は共通
        else
        {
            // Other quest types are found in the cached quest-list response, not in master data.
            var questData = NetworkManager.ResponseCache.r_quest_list.GetQuestDataFromTypeAndCN(questType, questCN);
            if (questData == null)
            {
                return;
            }

            // Defaults used until one of the two branches below fills them in.
            string stageText = string.Empty;
            int teamCn = 0;
            int level = 0;
            int retryCount = 0;

            //フリークエストのクエストタイプ
            const int questType_Free = 20;

            //フリークエストの場合は、レスポンスデータから更新済の情報を使用する
            if (questData.quest_type == questType_Free)
            {
                // Free quests take their stage data from the response, not from master data.
                var questFree = questData.quest_free_info;
                if (questFree == null)
                {
                    return;
                }

                // The location number is zero-padded to four digits, e.g. location_cn 7 gives
                // "FreeLocation_0007".
                stageText = string.Format("FreeLocation_{0}", questFree.location_cn.ToString("d4"));
                teamCn = questFree.team_cn;
                level = questFree.level;
                // A null retry count becomes -1, as in the other branches.
                retryCount = questFree.retry_cnt ?? -1;
            }
            //フリークエスト以外
            else
            {
                // Non-free quests need an entry in both the response cache and the quest master
                // table.
                var questMst = MasterDataManager.Master.m_quest.GetDataFromTypeAndCN(questType, questCN);
                if (questMst == null)
                {
                    return;
                }

                stageText = questMst.text_path;
                teamCn = questMst.team_cn;
                level = questMst.level;
                retryCount = questMst.retry_cnt ?? -1;
            }
   
            // These are the same keys the other branches write, apart from IsOnlineMode and Acall.
            sceneData["StageText"] = stageText;
            sceneData["EnemyTeam"] = teamCn;
            sceneData["EnemyLevel"] = level;
            sceneData["QuestType"] = questType;
            sceneData["QuestCN"] = questCN;
            sceneData["TeamNo"] = teamNo;
            sceneData["RetryCount"] = retryCount;
            sceneData["AcallHelp"] = acallHelp;

            SceneLoader.Load<SceneLoader_Stage>(sceneData);
        }
    }
	
	
	/// <summary>
	/// チュートリアル側からのロード
	/// </summary>
	public static void TutorialLoad()
	{
		// Fixed tutorial data with no QuestType; IsTutorial makes IEInit skip every server
		// request.
		Dictionary<string, object>	sceneData	= new Dictionary<string, object>();
		sceneData["StageText"]				= "_Tutorial";
		sceneData["EnemyTeam"]				= 999999991;
		sceneData["EnemyLevel"]				= 100;
		sceneData["TeamNo"]					= 1;
        sceneData["IsTutorial"]              = true;

		SceneLoader.Load<SceneLoader_Stage>(sceneData);
	}

	/// <summary>
	/// シーンの初期化
	/// </summary>
	/// <returns>IEnumerator. </returns>
	public override IEnumerator IEInit()
    {
        //チュートリアルの場合
        if (GetBool("IsTutorial"))
        {

        }
        //レイド
        else if (GetInt("QuestType") == 100)
        {
            // The request fields come from the values packed by Load.
            var api = new ReqFRaidStart();
            api.quest_type      = GetInt("QuestType");
            api.quest_cn        = GetInt("QuestCN");
            api.team_no         = GetInt("TeamNo");

            yield return StartCoroutine(ErrorCheck(api));
        }
        //トレジャー・試練
        else if (GetInt("QuestType") == 40 || GetInt("QuestType") == 41)
        {
            // Same fields as the raid request, but sent to the extra-battle start API.
            var api = new ReqExBattleStart();
            api.quest_type      = GetInt("QuestType");
            api.quest_cn        = GetInt("QuestCN");
            api.team_no         = GetInt("TeamNo");

            yield return StartCoroutine(ErrorCheck(api));
        }
        //通常クエスト
        else
        {
            var api = new ReqQuestBattleStart();
            api.quest_type      = GetInt("QuestType");
            api.quest_cn        = GetInt("QuestCN");
            api.team_no         = GetInt("TeamNo");
            // Only the normal quest request sends the help value and the attribute list.
            api.acall_help      = GetInt("AcallHelp");

            // Each enabled config flag adds a fixed code from 1 to 5, e.g. Power and Speed on
            // gives [1, 3].
            var attrList = new List<int>();

            if (LocalSaveDataManager.ConfigData.IsSendAttributePower)
                attrList.Add(1);

            if (LocalSaveDataManager.ConfigData.IsSendAttributeTechnique)
                attrList.Add(2);

            if (LocalSaveDataManager.ConfigData.IsSendAttributeSpeed)
                attrList.Add(3);

            if (LocalSaveDataManager.ConfigData.IsSendAttributePeace)
                attrList.Add(4);

            if (LocalSaveDataManager.ConfigData.IsSendAttributeChaos)
                attrList.Add(5);

            // The array is sized to the number of enabled flags and may be empty.
            api.acall_attr = new ReqQuestBattleStart.ACallAttr[attrList.Count];
            for (int i = 0; i < attrList.Count; ++i)
            {
                api.acall_attr[i]      = new ReqQuestBattleStart.ACallAttr();
                api.acall_attr[i].attr = attrList[i];
            }

            // クエストバトルスタート
            yield return StartCoroutine(ErrorCheck(api));
        }

        // The sleep block for battle is set only after the request succeeds, because ErrorCheck
        // never returns on error.
        NeverSleepManager.SharedInstance.SetNeverSleep(NeverSleepManager.Tag.Battle, true);
        yield break;
    }

    /// <summary>
    /// エラーチェック
    /// </summary>
    IEnumerator ErrorCheck(ReqBase api)
    {
        // Written by the finish event, which may fire while the wait loop below is polling.
        bool isError = false;
        // The handler is attached before ConnectBy so the result cannot be missed.
        api.OnFinishEvent += (bError) =>
        {
            isError = bError;
        };
        // The call is waited on by polling NetworkManager.IsExec.
        NetworkManager.ConnectBy(api);
        while (NetworkManager.IsExec) yield return null;

        // On error the loader reports the failed load and shows a popup that sends the player back
        // to town.
        if (isError)
        {
            // Reports the failed load before the popup is shown.
            OnLoadError();

            // The popup's OK starts loading Town, then unloads the stage and matching loaders.
            PopupManager.Create<PopupOK>("PopupSystemErrorOK")
                .Init("クエストが更新されました。", () =>
                {
                    SceneLoader_Town.Load();
                    SceneLoader.Unload<SceneLoader_Stage>();
                    SceneLoader.Unload<SceneLoader_Matching>();
                });
            // Yields forever, so IEInit never finishes and the stage never loads; only the popup
            // callback moves on.
            while (true)
            {
                yield return null;
            }
        }

    }

    /// <summary>
    /// シーンの処理
    /// </summary>
    /// <returns>IEnumerator. </returns>
    public override IEnumerator IEProc()
	{
		// BGMをフェードアウト
		BGMManager.Stop(1);

		// The screen is covered before the scene work starts.
		yield return FadeManager.ImageFadeOut(null, true);

		// The loading indicator stays on until the Stage scene has loaded.
		NowLoadingManager.IsEnabled = true;
				
        // オンラインモードの場合
        if (GetBool("IsOnlineMode"))
        {
        }
        // オフラインモードの場合
        else
        {
            // Offline mode lets the battle use Photon rooms without a server; the nickname is the
            // user ID.
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.JoinRandomRoom();
            PhotonNetwork.player.NickName = HERONetwork.UserData.UserId;

            // Passing through the Empty scene lets the old scene's assets be unloaded before the
            // stage loads.
            yield return SceneManager.LoadSceneAsync("Empty");
            // Unloading unused assets and running GC twice, with a finalizer wait between, also
            // frees objects that are released by finalizers.
            yield return Resources.UnloadUnusedAssets();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }

		// Both the online and offline paths load the same Stage scene.
		yield return LoadScene("Stage");
		
		// The indicator is turned off only after the Stage scene has loaded.
		NowLoadingManager.IsEnabled = false;
	}
}
