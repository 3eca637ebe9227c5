/*
 * Drives the weekly quest panel on the shared TownQuestBase flow. Init sorts the quests by
 * difficulty, sets up the enemy of the easiest quest, builds the list and the deck views, and
 * leaves the deck view hidden. Selecting a difficulty in SetQuestDetail fills the deck view and
 * switches to it, and LoadImage fetches a banner keyed by quest number.
 */
using HERO.Net;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TownQuestWeek : TownQuestBase
{

    public override void Init(List<ResRQuestList.QuestEx> questList)
    {
        if (questList == null || questList.Count <= 0)
        {
            return;
        }
        // Ascending difficulty puts the easiest quest at index 0, which InitEnemy uses.
        questList.Sort((a, b) =>
        {
            return a.Difficulty - b.Difficulty;
        });

        m_selectDeckIndex = 0;

        m_teamGameObjList = new List<GameObject>();
        m_selectQuestData = null;

        InitEnemy(questList[0]);
        CreateQuestList(questList);
        InitDeckChoiseView();

        GameObject DeckChoice = GetComponentFromName<RectTransform>("DeckChoice").gameObject;
        // Hidden so the difficulty list is shown first; SetQuestDetail turns the deck view on.
        DeckChoice.SetActive(false);
    }


    /// <summary>
    /// クエスト選択詳細
    /// </summary>
    protected override void SetQuestDetail(ListItemBtnDifficult questItem)
    {
        // Stored so the reward button reads the current selection when clicked.
        m_selectQuestData = questItem;

        GameObject DeckChoice = GetComponentFromName<RectTransform>("DeckChoice").gameObject;
        AppUtil.FindObjectFromName<Text>(DeckChoice, "@PlaceName").text = questItem.QuestData.LocationName;

        // エネルギー
        Text stamina = AppUtil.FindObjectFromName<Text>(DeckChoice, "Stamina_set", "@Stamina");
        int val = questItem.QuestData.PriceNum;
        stamina.text = val.ToString();

        GameObject tile_GameObj = GetComponentFromName<RectTransform>("DifficultChoice").gameObject;

        Text text_enemyLv = AppUtil.FindObjectFromName<Text>(gameObject, "BOSS_set", "@EnemyLv");
        if (questItem.BossCharacterData != null)
        {
            // Weekly quests show TotalPower, whereas the raid panel shows TotalPowerMulti.
            text_enemyLv.text = questItem.BossCharacterData.TotalPower.ToString();
            text_enemyLv.gameObject.SetActive(true);
        }

        // 切り替え
        tile_GameObj.SetActive(false);
        DeckChoice.SetActive(true);

        GetComponentFromName<CrisisMapGenerator>("@CrisisMap_in").Init(questItem.QuestData.TextPath, questItem.QuestData.TeamCN);

        SetTotalPowerAnimation();
        //報酬表示
        {
            ButtonEx rewardButton = GetComponentFromName<ButtonEx>("@BtnReward");
            // Clears handlers from earlier selections before adding the new one.
            rewardButton.RemoveAllOnClickAction();
            rewardButton.AddOnClickAction(() =>
            {
                SEManager.Play("se101");
                // Weekly rewards are one list of three normal lot numbers, with no bonus group.
                PopupManager.Create<PopupReward>("PopupReward").Init(new int[] { m_selectQuestData.QuestData.RewardLotCn1, m_selectQuestData.QuestData.RewardLotCn2, m_selectQuestData.QuestData.RewardLotCn3 });
            });
        }

    }

    protected override void LoadImage(ResRQuestList.QuestEx questData)
    {
        if (questData == null)
        {
            return;
        }

        GameObject tile_GameObj = GetComponentFromName<RectTransform>("DifficultChoice").gameObject;
        GameObject bannerObj = AppUtil.FindObjectFromName<RectTransform>(tile_GameObj, "Monitor_set", "@Banner").gameObject;
        // Hidden until the asset arrives, so a failed load leaves no banner.
        bannerObj.gameObject.SetActive(false);
        AssetBundleManager.GetAssetAsync(string.Format("UI/banner/{0}.png", questData.quest_no), (asset, error) =>
        {
            // Skips the update if this panel was destroyed while the asset was loading.
            if (this == null)
            {
                return;
            }
            if (error)
            {
                return;
            }
            bannerObj.GetComponent<RawImage>().texture = asset as Texture2D;
            bannerObj.gameObject.SetActive(true);
        }, false);
    }

}
