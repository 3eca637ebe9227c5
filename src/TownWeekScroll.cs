/*
 * Builds the weekly quest list. Unlocked quests are grouped by quest_no into one banner each, and
 * tapping a banner opens a Town_Weekly screen with that banner's quests. The first visit also
 * starts the WeeklyQuest tutorial.
 */
using System.Collections.Generic;
using HERO;
using HERO.Net;
using UnityEngine;

/// <summary>
/// ウィークリークエストスクロールUI
/// </summary>
public class TownWeekScroll : UIBase {
    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="questDataList"></param>
    public void Init(List<HERO.Net.ResRQuestList.QuestEx> questDataList) {
        var grid = GetComponentFromName<RectTransform>("Grid");
        // SortedDictionary keeps its keys in ascending order, so banners appear in quest_no order;
        // for example, unlocked quests numbered 3, 1, 3 give two banners, first 1 and then 3
        // holding two quests.
        var weeklyDict = new SortedDictionary<int, List<HERO.Net.ResRQuestList.QuestEx>>();
        foreach (var questData in questDataList) {
            if (!questData.IsUnlock) { continue; }
            if (!weeklyDict.ContainsKey( questData.quest_no)) { weeklyDict[questData.quest_no] = new List<ResRQuestList.QuestEx>();}
            weeklyDict[questData.quest_no].Add(questData);
        }

        foreach (var weekly in weeklyDict) {
            var questList = weekly.Value;
            var obj = InstantiatePrefab( grid.gameObject, "listitemWeeklybanner");
            var banner = obj.GetComponent<ListitemWeeklybanner>();
            banner.Init( questList, OnTapBanner);
        }
        
        // 閉じるボタン
        GetComponentFromName<UnityEngine.UI.Button>("@BtnCloce").onClick.AddListener(() => {
            SEManager.Play("se102");
            Destroy(gameObject);
        });

        if( TutorialManager.IsClear( HERO.Tutorial.WeeklyQuest) == false) {
            TutorialManager.Play(HERO.Tutorial.WeeklyQuest);
        }
    }

    /// <summary>
    /// タップ
    /// </summary>
    /// <param name="banner"></param>
    private void OnTapBanner(ListitemWeeklybanner banner) {
        SEManager.Play("se101");
        // The new screen is created under this object's parent, so this scroll stays in place
        // beside it.
        var prefab = InstantiatePrefab( transform.parent.gameObject, "Town_Weekly");
        var weekly = prefab.GetComponent<TownQuestWeek>();
        weekly.Init(banner.QuestList);
    }
}
