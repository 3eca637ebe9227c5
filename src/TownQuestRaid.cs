/*
 * Drives the raid quest panel: Init sorts the quests by difficulty, builds one difficulty button
 * per quest that is in its period, and shows the banner, the period text and the enemy of the
 * easiest quest. Tapping a difficulty calls SetQuestDetail, which stores the choice in
 * m_selectQuestData and switches from the difficulty list to the deck view. OnTapNext then checks
 * the end time and the raid stamina against that stored choice before loading matching.
 * m_isMultiGuest must be set before the list is built, because it decides between host and guest
 * controls.
 */
using HERO;
using HERO.Net;
using HERO.Net.Master;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TownQuestRaid : TownQuestBase
{
    /// <summary>
    /// True when this player joins another player's raid. CreateQuestList reads it for the list
    /// items, the Acall button and the period texts, and OnTapNext passes its inverse to matching.
    /// </summary>
    protected bool m_isMultiGuest;

    // レイド開始時スタミナ最大値
    [SerializeField]
    int RAID_STAMINA_MAX = 10;

    // 通常報酬名称
    [SerializeField]
    string NormalRewardName = "通常報酬";

    // ボーナス報酬名称
    [SerializeField]
    string SpecialRewardName = "ホストボーナス報酬";

    // 基礎開始日時
    DateTime BASE_START_TIME = new DateTime(5000, 1, 1);
    // 基礎終了日時
    DateTime BASE_END_TIME = new DateTime(2000, 1, 1);

    public void Init(List<ResRQuestList.QuestEx> questList, bool isMultiGuest)
    {
        // An empty list leaves the panel untouched, since the code below reads questList[0].
        if (questList == null || questList.Count <= 0)
        {
            return;
        }
        // Sorts ascending by Difficulty, so questList[0] is the easiest quest and supplies the
        // enemy, banner and period.
        questList.Sort((a, b) =>
        {
            return a.Difficulty - b.Difficulty;
        });

        // Must come before CreateQuestList, which reads this flag.
        m_isMultiGuest = isMultiGuest;

        m_selectDeckIndex = 0;
        m_selectQuestData = null;

        m_teamGameObjList = new List<GameObject>();
        CreateQuestList(questList);
        InitDeckChoiseView();

        InitEnemy(questList[0]);

        // A value of 1 scrolls the difficulty list to its top.
        AppUtil.FindObjectFromName<ScrollRect>(gameObject, "DifficultChoice", "ScrollView").verticalNormalizedPosition = 1f;

        // 表示時間を表示
        var startDateTime = GetStartDateTime(questList[0]);
        var endDateTime = GetEndDateTime(questList[0]);
        // One second is taken off the end so the minute shown is the last playable one: an end of
        // 12:00:00 becomes 11:59:59 and prints as 11:59.
        this.GetComponentFromName<Text>("@Period").text = string.Format("{0} まで", GetEndDateTimeStr(endDateTime.Subtract(new TimeSpan(0, 0, 1))));

        GetComponentFromName<RectTransform>("DifficultChoice").gameObject.SetActive(true);
        GetComponentFromName<RectTransform>("DeckChoice").gameObject.SetActive(false);

        // The tutorial runs only until it has been cleared.
        if (!(TutorialManager.IsClear(HERO.Tutorial.XcrisisQuest)))
        {
            TutorialManager.Play(HERO.Tutorial.XcrisisQuest);
        }
    }

    /// <summary>
    /// クエスト選択詳細
    /// </summary>
    protected override void SetQuestDetail(ListItemBtnDifficult questItem)
    {
        // Stored for OnTapNext and for the reward button, which reads it when clicked.
        m_selectQuestData = questItem;

        GameObject DeckChoice = GetComponentFromName<RectTransform>("DeckChoice").gameObject;
        AppUtil.FindObjectFromName<Text>(DeckChoice, "@PlaceName").text = m_selectQuestData.QuestData.LocationName;

        // エネルギー
        Text stamina = AppUtil.FindObjectFromName<Text>(DeckChoice, "Stamina_set", "@Stamina");
        int val = m_selectQuestData.QuestData.PriceNum;
        stamina.text = val.ToString();

        GameObject tile_GameObj = GetComponentFromName<RectTransform>("DifficultChoice").gameObject;

        Text text_enemyLv = AppUtil.FindObjectFromName<Text>(gameObject, "BOSS_set", "@EnemyLv");
        if (m_selectQuestData.BossCharacterData != null)
        {
            // Raid levels show TotalPowerMulti. With no boss data, the label keeps whatever state
            // it already had.
            text_enemyLv.text = m_selectQuestData.BossCharacterData.TotalPowerMulti.ToString();
            text_enemyLv.gameObject.SetActive(true);
        }

        // 切り替え
        tile_GameObj.SetActive(false);
        DeckChoice.SetActive(true);

        // The map is rebuilt for each selection from the quest's text path and team number.
        GetComponentFromName<CrisisMapGenerator>("@CrisisMap_in").Init(questItem.QuestData.TextPath, questItem.QuestData.TeamCN);
        SetTotalPowerAnimation();

        //報酬表示
        {
            ButtonEx rewardButton = AppUtil.FindObjectFromName<ButtonEx>(gameObject, "DeckChoice", "@BtnReward");
            // Clearing first stops handlers from earlier selections stacking on the button.
            rewardButton.RemoveAllOnClickAction();
            rewardButton.AddOnClickAction(() =>
            {
                SEManager.Play("se101");
                var questData = m_selectQuestData.QuestData;

                List<PopupReward.RewardCNInfo> cnInfoList = new List<PopupReward.RewardCNInfo>();

                // The host bonus group comes first and the normal group second, with three lot
                // numbers each.
                cnInfoList.Add(new PopupReward.RewardCNInfo(SpecialRewardName, new List<int> { questData.SpecialRewardLotCn1, questData.SpecialRewardLotCn2, questData.SpecialRewardLotCn3 }));
                cnInfoList.Add(new PopupReward.RewardCNInfo(NormalRewardName, new List<int> { questData.RewardLotCn1, questData.RewardLotCn2, questData.RewardLotCn3 }));

                PopupManager.Create<PopupReward>("PopupReward").Init(cnInfoList);
            });
        }
    }

    /// <summary>
    /// クエスト選択肢
    /// </summary>
    protected override void CreateQuestList(List<ResRQuestList.QuestEx> questList)
    {
        if (questList == null || questList.Count <= 0)
        {
            return;
        }

        RectTransform questChoice = GetComponentFromName<RectTransform>("DifficultChoice");
        if (questChoice == null)
        {
            return;
        }

        // 画像読み込み
        LoadImage(questList[0]);

        // 残り時間を表示
        AppUtil.FindObjectFromName<Text>(gameObject, "TimeLimit_set", "@PointNumber").text = questList[0].TimeLimitStr;
        AppUtil.FindObjectFromName<Text>(gameObject, "BOSS_set", "@EnemyLv").gameObject.SetActive(false);

        // 全タブ作成
        foreach (var data in questList)
        {
            // Quests outside their period get no button, although questList[0] still fed the
            // banner and time limit above.
            if (!data.InPeriod)
            {
                continue;
            }

            GameObject grid = AppUtil.FindObjectFromName<RectTransform>(questChoice.gameObject, "Grid").gameObject;
            GameObject listItemGameObj = this.InstantiatePrefab(grid, "listitemBtnDifficult");

            ListItemBtnDifficult listItem = listItemGameObj.GetComponent<ListItemBtnDifficult>();
            listItem.Init(data, OnTapQuestDifficult, m_isMultiGuest, NormalRewardName, SpecialRewardName);
        }

        //アコール

        if (m_isMultiGuest)
        {
            // Guests cannot use Acall, so the button is hidden.
            GetComponentFromName<Button>("@BtnAcall").gameObject.SetActive(false);
        }
        else
        {
            // The option popup is created hidden and only shown by the Acall listener. It gets
            // UpdateAcallButton_Xcrisis as its callback, and the button state is also refreshed
            // once immediately.
            GameObject optionPopupPrefab = this.InstantiatePrefab(AppUtil.FindObjectFromName<RectTransform>(gameObject, "anim").gameObject, "AssembleOptionPopup");
            if (optionPopupPrefab != null)
            {
                AssembleOptionPopup option = optionPopupPrefab.GetComponent<AssembleOptionPopup>();
                option.gameObject.SetActive(false);
                GetComponentFromName<Button>("@BtnAcall").onClick.AddListener(() =>
                {
                    SEManager.Play("se101");
                    option.InitXcrisisReady(UpdateAcallButton_Xcrisis);
                    option.gameObject.SetActive(true);
                } );
                UpdateAcallButton_Xcrisis();
            }
        }

        //閉じる
        AppUtil.FindObjectFromName<Button>(questChoice.gameObject, "@BtnCloce").onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            // If any finished free-agent quest data exists, the town scene is reloaded; otherwise
            // only this panel is destroyed.
            if (QuestData.GetFinishFreeAgentQuestDataCount() > 0)
            {
                SceneLoader_Town.Load();
            }
            else
            {
                Destroy(gameObject);
            }
        });

        // ゲストメンバー表示
        if (m_isMultiGuest)
        {
            GetComponentFromName<RectTransform>("@OtherPlayerBattle").gameObject.SetActive(true);
            GetComponentFromName<Text>("@NextPeriod").gameObject.SetActive(false);
        }
        else
        {
            // Hosts see the period of the most recent raid list, or no period text if that list is
            // null or empty.
            var mostRecentQuestList = QuestData.GetMostRecentRaidQuestDataList();
            if (mostRecentQuestList != null && mostRecentQuestList.Count > 0)
            {
                var startDateTime = GetStartDateTime(mostRecentQuestList[0]);
                var endDateTime = GetEndDateTime(mostRecentQuestList[0]);
                this.GetComponentFromName<Text>("@NextPeriod").text = string.Format("{0} ～ {1}",
                    GetStartDateTimeStr(startDateTime), GetEndDateTimeStr(endDateTime));
            }
            else
            {
                GetComponentFromName<Text>("@NextPeriod").gameObject.SetActive(false);
            }
        }
    }

    protected override void Update()
    {
        // Runs every frame, so the counter follows RaidNow without events; with RaidNow 3 it reads
        // 3/10, the current value in white at size 28.
        Text point = AppUtil.FindObjectFromName<Text>(gameObject, "StaminaPoint_set", "@PointNumber");
        if (point != null)
        {
            point.text = string.Format("<color=#FFFFFFFF><size=28>{0}</size></color>/{1}",
                HERONetwork.UserData.RaidNow, RAID_STAMINA_MAX);
        }
    }

    protected override void OnTapNext()
    {
        // Past the quest's end time, the player gets a popup and is sent back to town instead of
        // starting the quest.
        if (NetworkManager.ServerTime >= DateTime.Parse(m_selectQuestData.QuestData.EndTimeStr)) {
            SEManager.Play("se101");
            PopupManager.Create<PopupOK>("PopupOK").Init("Xクライシスは終了しています。", () =>
            {
                SceneLoader_Town.Load();
            });
            return;
        }

        // The team and character come from the deck view at m_selectDeckIndex.
        m_selectTeamData = m_teamGameObjList[m_selectDeckIndex].GetComponent<CommonDeckChoice>().GetSelectTeam();
        m_selectCharaData = m_teamGameObjList[m_selectDeckIndex].GetComponent<CommonDeckChoice>().GetSelectCharacter();

        // Stamina equal to the price is enough: a price of 3 with RaidNow 3 proceeds, and with
        // RaidNow 2 the energy popup opens instead.
        if (m_selectQuestData.QuestData.PriceNum > HERONetwork.UserData.RaidNow)
        {
            SEManager.Play("se101");
            PopupManager.Create<PopupXenergyUse>("PopupXenergyUse").Init(1);
            return;
        }

        DisposalCheck(m_selectQuestData.QuestData, () =>
        {
            CharacterVoice.Play(CharacterVoice.Voice.departure, (int)m_selectTeamData.GetCharacterDataFromPosition(1).CharacterCN);

            // The last argument is true for the host and false for a guest.
            SceneLoader_Matching.Load(m_selectQuestData.QuestData.quest_type, m_selectQuestData.QuestData.quest_cn, m_selectTeamData.TeamNo, !m_isMultiGuest);
        });
    }

    /// <summary>
    /// 開始日時の取得
    /// </summary>
    private DateTime GetStartDateTime(ResRQuestList.QuestEx questData)
    {
        // A missing start string returns default(DateTime), not the sentinel.
        if (questData.StartTimeStr == null || questData.StartTimeStr == String.Empty)
        {
            return default(DateTime);
        }
        var dateTime = BASE_START_TIME;
        if (!DateTime.TryParse(questData.StartTimeStr, out dateTime))
        {
            // TryParse writes default(DateTime) to dateTime on failure, so the sentinel has to be
            // assigned again here.
            dateTime = BASE_START_TIME;
        }

        return dateTime;
    }

    /// <summary>
    /// 開始日時の文字列化
    /// </summary>
    /// <returns></returns>
    private string GetStartDateTimeStr(DateTime startDateTime)
    {
        return startDateTime == BASE_START_TIME
            ? "メンテナス明けから"
            : startDateTime.ToString("yyyy/MM/dd HH:mm");
    }

    /// <summary>
    /// 終了日時の取得
    /// </summary>
    private DateTime GetEndDateTime(ResRQuestList.QuestEx questData)
    {
        if (questData.EndTimeStr == null || questData.EndTimeStr == String.Empty)
        {
            return default(DateTime);
        }
        var dateTime = BASE_END_TIME;
        if (!DateTime.TryParse(questData.EndTimeStr, out dateTime))
        {
            // Reassigned for the same reason as in GetStartDateTime: TryParse clears the value on
            // failure.
            dateTime = BASE_END_TIME;
        }

        return dateTime;
    }

    /// <summary>
    /// 終了日時の文字列化
    /// </summary>
    /// <returns></returns>
    private string GetEndDateTimeStr(DateTime endDateTime)
    {
        return endDateTime == BASE_END_TIME
            ? "次回メンテナスまで"
            : endDateTime.ToString("yyyy/MM/dd HH:mm");
    }

    protected override void LoadImage(ResRQuestList.QuestEx questData)
    {
        RawImage bannerObj = GetComponentFromName<RawImage>("@Banner");
        // The banner stays hidden unless the asset loads.
        bannerObj.gameObject.SetActive(false);

        //画像読み込み
        MstRaid.Raid mstData = questData.mstRef as MstRaid.Raid;
        // Only raid master data carries an image path; anything else leaves the banner hidden.
        if (mstData == null)
        {
            return;
        }

        AssetBundleManager.GetAssetAsync(string.Format("{0}.png", mstData.image_path), (asset, error) =>
        {
            // The panel may already be destroyed, for example by the close button, before the load
            // finishes; a destroyed Unity object compares equal to null.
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

    protected override string GetDeckChoicePrefabName()
    {
        return "listitemDeckChoice_Multi";
    }

    protected override int GetTeamType()
    {
        return (int)PSV.TIPS.PwTeamType.Raid;
    }
}
