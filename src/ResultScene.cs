/*
 * Runs the quest result sequence: when the cached response has quest results, it starts BGM and a
 * fade, plays one reward screen per quest, then loads the town. User exp, coin and key counts are
 * first rolled back by every quest's rewards and then added back quest by quest as the screens
 * play. A shared bWait flag, set by each screen's callback, holds the coroutine until that screen
 * finishes.
 */
using DG.Tweening;
using HERO;
using HERO.Net;
using HERO.Net.Master;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResultScene : UIBase
{
    static ResultScene m_instance;

    [SerializeField] private GameObject canvas;

    void Awake()
    {
        m_instance = this;
    }

    void Start()
    {
        StartCoroutine(ResultMain_IE());
    }

    IEnumerator ResultMain_IE()
    {
        SceneLoader loader = SceneLoader.GetLoader<SceneLoader_Result>();
        if (loader == null)
            yield break;

        ResRQuestResult resultQuest = NetworkManager.ResponseCache.r_quest_result;

        // With no response or no quest results, the result scene unloads itself and the town is
        // not loaded.
        if (resultQuest == null ||
            resultQuest.QuestResults.Count <= 0)
        {
            SceneLoader.Unload<SceneLoader_Result>();
            yield break;
        }

        BGMManager.Play("2", true);

        FadeManager.FadeIn(0.3f);

        bool bWait = false;

        // 先に報酬分を取得して、表示開始値から差し引いておく
        ResRQuestList.QuestEx finishQuest = null;
        int finishQuestExp = 0;
        int beforeUserCoin = HERONetwork.UserData.AppMoney;
        List<int> rewardCoin = new List<int>();

        int beforeUserExp = HERONetwork.UserData.Exp;
        int beforeUserPoint = HERONetwork.ItemInfo.GetCountFromCN(MasterDataDefineLabel.ItemCN.KEYCODE);
        MstCampaign.Campaign campaign = null;
        List<int> rewardPoint = new List<int>();
        List<int> expPoint = new List<int>();
        // Example: exp 1000 with quests giving 200 and 300 starts the display at 500, and coin 500
        // with rewards of 100 and 50 starts at 350.
        foreach (ResRQuestResult.QuestResult iter in resultQuest.QuestResults)
        {
            finishQuest = QuestData.GetQuestDataFromQuestTypeAndQuestCN(iter.quest_type, iter.quest_cn);
            finishQuestExp = finishQuest.ExpUser;
            campaign = MasterDataManager.Master.m_campaign.GetOpenCampaignFromQuestType(iter.quest_type, MasterDataDefineLabel.CampaignType.EXP);
            if (campaign != null)
            {
                finishQuestExp *= campaign.rate;
            }
            beforeUserExp -= finishQuestExp;
            expPoint.Add(finishQuestExp);

            int today_coin = 0;
            int today_item = 0;
            foreach (ResRQuestResult.QuestReward reward_iter in iter.quest_reward)
            {
                // Only app coins and KEYCODE items are counted, so other reward contents leave the
                // start values unchanged.
                if (reward_iter.content_cn == (int)MasterDataDefineLabel.CoinType.App)
                {
                    // 報酬に含まれる魔硬貨引く
                    beforeUserCoin -= reward_iter.num;
                    today_coin += reward_iter.num;
                }
                else if (reward_iter.content_cn == (int)MasterDataDefineLabel.ItemCN.KEYCODE)
                {
                    // 報酬に含まれる鍵引く
                    beforeUserPoint -= reward_iter.num;
                    today_item += reward_iter.num;
                }
            }

            // The three lists follow QuestResults order, so the second loop reads them by the same
            // index.
            rewardCoin.Add(today_coin);
            rewardPoint.Add(today_item);
        }

        int index = 0;
        ResultScreen result_rewardScreen = InstantiatePrefab(canvas, "ResultScreen_New").GetComponent<ResultScreen>();

        if (null == result_rewardScreen)
        {
            yield break;
        }

        foreach (ResRQuestResult.QuestResult iter in resultQuest.QuestResults)
        {
            // 報酬の表示
            bWait = false;

            // 表示対象取得
            finishQuest = QuestData.GetQuestDataFromQuestTypeAndQuestCN(iter.quest_type, iter.quest_cn);

            // Free quests first show their own result prefab, with the reward screen hidden, and
            // wait for its callback.
            if (iter.quest_type == MasterDataDefineLabel.QuestType.FREE)
            {
                // 自主クエストの特殊演出
                result_rewardScreen.gameObject.SetActive(false);

                var agent_success = InstantiatePrefab(this.gameObject, "Town_FreeQuest_Result");
                agent_success.GetComponent<TownFreeQuestResult>().Init(finishQuest, iter, () =>
                {
                    bWait = true;
                });

                while (!bWait)
                {
                    yield return null;
                }

                bWait = false;
            }

            result_rewardScreen.gameObject.SetActive(true);
            // Coins and keys include this quest's rewards before BeforeNum, but exp is added only
            // after the screen; in the example the screens get exp 500 with coin 450, then exp 700
            // with coin 500.
            beforeUserCoin += rewardCoin[index];
            beforeUserPoint += rewardPoint[index];
            result_rewardScreen.BeforeNum(beforeUserExp, beforeUserCoin, beforeUserPoint);
            // The value Init returns is yielded first, then the loop below waits for the callback,
            // which also plays the meter sound.
            yield return result_rewardScreen.Init(iter, finishQuest, () =>
            {
                SEManager.Play("se101");    // ポイントメーター増えアニメーションの SE
                bWait = true;
            });

            while (!bWait)
            {
                yield return null;
            }

            beforeUserExp += expPoint[index];
            index++;
        }

        // タウンへ戻る
        SceneLoader_Town.Load();
    }
}
