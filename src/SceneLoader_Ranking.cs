/*
 * Loads the Ranking scene from a ranking record and an ex-battle record. Both Load overloads
 * refuse with a popup when the ex-battle record is null. IEInit compares the ex-battle end time
 * with server time to set the event-open flag. While the event is open it requests live rankings
 * at most once every 60 seconds; once it has ended it requests the fixed ranking once, tracked
 * through the cached response's LastApiType. IEProc marks the ranking as still aggregating when a
 * closed event's cached response holds no entries.
 */
using System;
using System.Collections;

public class SceneLoader_Ranking : SceneLoader
{
    /// <summary>
    /// Keys into this loader's data: the first two are flags set during loading, the last two hold
    /// the master records passed to Load.
    /// </summary>
    public static readonly string sceneFlag_EventOpen = "IsEventOpen";
    public static readonly string sceneFlag_IsAggregating = "IsAggregating";
    public static readonly string sceneData_mskRanking = "mstRankingData";
    public static readonly string sceneData_mskExBattle = "mstExBattleData";

    public static void Load()
    {
        // The ranking record may be null; IEInit then sends the request without type or
        // ranking_cn.
        var data = HERO.Net.Master.MasterDataManager.Master.m_ranking.GetLatestRankingData();
        var exBattleData = HERO.Net.Master.MasterDataManager.Master.m_ex_battle.GetDataRankingFromTradeEnd();
        // Only the ex-battle record is checked, because the open or closed decision depends on its
        // end_time.
        if (exBattleData == null)
        {
            PopupManager.Create<PopupOK>("PopupOk").Init("現在ランキングは開催しておりません。");
            return;
        }

        var args = new System.Collections.Generic.Dictionary<string, object>();
        args[sceneData_mskRanking] = data;
        args[sceneData_mskExBattle] = exBattleData;

        Load<SceneLoader_Ranking>(args);
    }

    /// <summary>
    /// Same as Load() but with records chosen by the caller. It returns null when refused, so
    /// callers must check the result.
    /// </summary>
    public static SceneLoader_Ranking Load(HERO.Net.Master.MstRanking.Ranking mstRankingData, HERO.Net.Master.MstExBattle.ExBattle mstExBattleData)
    {
        if (mstExBattleData == null)
        {
            PopupManager.Create<PopupOK>("PopupOk").Init("現在ランキングは開催しておりません。");
            return null;
        }

        var args = new System.Collections.Generic.Dictionary<string, object>();
        args[sceneData_mskRanking]  = mstRankingData;
        args[sceneData_mskExBattle] = mstExBattleData;

        return Load<SceneLoader_Ranking>(args);
    }

    public override IEnumerator IEInit()
    {
        // Load予約時に渡した生データを取る.
        var rankingObj  = GetObject(sceneData_mskRanking);
        // The raw objects stored by Load are cast back to their master types below.
        var exObj       = GetObject(sceneData_mskExBattle);

        var mstRankingData = (HERO.Net.Master.MstRanking.Ranking)rankingObj;
        var mstExBattleData = (HERO.Net.Master.MstExBattle.ExBattle)exObj;

        // インターバル中の問い合わせはキャッシュを返すのでインターバルの影響なし.
        // 他Sceneからのキャッシュも存在.

        if (mstExBattleData != null)
        {
            // end_time is parsed as text on every load. A later end time means the event is still
            // open.
            if (DateTime.Parse(mstExBattleData.end_time) > HERO.Net.NetworkManager.ServerTime)
            {
                // Read back by IEProc through GetBool.
                SetValue(sceneFlag_EventOpen, true);
                // EventTimer以内なら呼ぶ.
                if (HERO.Net.NetworkManager.ResponseCache.r_ranking == null ||
                    HERO.Net.NetworkManager.ResponseCache.r_ranking.LastApiType != HERO.Net.ResRRanking.ApiType.RealTime ||
                    (HERO.Net.NetworkManager.ServerTime - HERO.Net.NetworkManager.ResponseCache.r_ranking.LastRealTimeCallTime).TotalSeconds > 60)
                {
                    // Runs when there is no cached response, when the cache came from the fixed
                    // API, or when the last live call is over 60 seconds old. A live call 45
                    // seconds ago reuses the cache; one 65 seconds ago requests again.
                    var api = new HERO.Net.ReqRankingInfo();
                    if (mstRankingData != null)
                    {
                        api.type = mstRankingData.type;
                        api.ranking_cn = mstRankingData.ranking_cn;
                    }
                    // The cache is stamped only when a response exists afterward, so a failed
                    // request leaves the old stamp and the next load retries.
                    yield return StartCoroutine("ReqCommon", api);
                    if (HERO.Net.NetworkManager.ResponseCache.r_ranking != null)
                    {
                        // These stamps drive the 60-second check above on the next load.
                        HERO.Net.NetworkManager.ResponseCache.r_ranking.LastApiType = HERO.Net.ResRRanking.ApiType.RealTime;
                        HERO.Net.NetworkManager.ResponseCache.r_ranking.LastRealTimeCallTime = HERO.Net.NetworkManager.ServerTime;
                    }
                }
            }
            else
            {
                // Once the event has ended, the fixed result is requested only once, unless the
                // cache has been replaced or has come from the live API.
                SetValue(sceneFlag_EventOpen, false);
                if (HERO.Net.NetworkManager.ResponseCache.r_ranking == null ||
                    HERO.Net.NetworkManager.ResponseCache.r_ranking.LastApiType != HERO.Net.ResRRanking.ApiType.Fixed)
                {
                    var api = new HERO.Net.ReqRankingFixed();
                    if (mstRankingData != null)
                    {
                        api.type = mstRankingData.type;
                        api.ranking_cn = mstRankingData.ranking_cn;
                    }
                    yield return StartCoroutine("ReqCommon", api);
                    if (HERO.Net.NetworkManager.ResponseCache.r_ranking != null)
                    {
                        // No timestamp is kept here, because fixed results are not refreshed on a
                        // timer.
                        HERO.Net.NetworkManager.ResponseCache.r_ranking.LastApiType = HERO.Net.ResRRanking.ApiType.Fixed;
                    }
                }
            }
        }

    }

    public override IEnumerator IEProc()
    {
        // The flag is false on any load where IEInit took the closed branch.
        bool isEventOpen = GetBool(sceneFlag_EventOpen);
        // With an ended event, a response with no own entry, no upper-class entry and empty top
        // and around lists means results are still being tallied.
        if (!isEventOpen && HERO.Net.NetworkManager.ResponseCache.r_ranking != null)
        {
            var r_ranking = HERO.Net.NetworkManager.ResponseCache.r_ranking;
            // 自分も前の人も無しで、トップ10やすぐ近くが無ければ集計中.
            if (r_ranking.ranking_self == null &&
                r_ranking.ranking_up_class == null &&
                r_ranking.ranking_top.Length <= 0 &&
                r_ranking.ranking_around.Length <= 0)
            {
                SetValue(sceneFlag_IsAggregating, true);
            }
        }

        //シーン読み込み
        yield return LoadScene("Ranking", true);
    }
}
