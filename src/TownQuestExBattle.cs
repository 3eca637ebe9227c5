/*
 * Runs the EX battle quest screen. Init sorts the quests by ascending Difficulty, builds the enemy
 * panel, the difficulty list and the deck view, and opens the difficulty panel. SetQuestDetail
 * takes a chosen difficulty item, stores it in m_selectQuestData, fills the deck panel and swaps
 * the two panels. OnTapNext then checks the cost against tickets or stamina before loading the
 * stage, and Update keeps the point label current every frame. SetQuestDetail, OnTapNext and
 * DeckEdit all read the same shared fields: m_selectQuestData, m_teamGameObjList and
 * m_selectDeckIndex.
 */
using System.Collections.Generic;
using HERO;
using HERO.Net;
using static HERO.Net.ResRQuestList;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// クエスト：EXバトル
/// </summary>
public class TownQuestExBattle : TownQuestBase
{
    /// <summary>
    /// 初期化処理.
    /// </summary>
    /// <param name="questList">クエスト一覧.</param>
    public override void Init(List<QuestEx> questList)
    {
        // A null or empty list leaves the screen untouched, so none of the fields below are reset.
        if (questList == null || questList.Count <= 0)
        {
            return;
        }

        // 難易度順にソート
        var comparison = new System.Comparison<HERO.Net.ResRQuestList.QuestEx>((a, b) =>
        {
            // Sorts in ascending order. For Difficulty 3 against 1 the result is 2, so the
            // difficulty-1 quest comes first. List.Sort reorders the caller's list in place, so
            // questList[0] below is the easiest quest.
            return a.Difficulty - b.Difficulty;
        });
        questList.Sort(comparison);

        // Selection state is reset before CreateQuestList runs. CreateQuestList assigns
        // m_selectQuestData only while it is null, so clearing it here makes the first list item
        // the default selection.
        m_selectDeckIndex = 0;
        m_teamGameObjList = new List<GameObject>();
        m_selectQuestData = null;

        // 敵のパネル作成.
        this.InitEnemy(questList[0]);

        // クエスト情報のリスト作成
        this.CreateQuestList(questList);

        // パーティ情報選択用のビューを作成（最初の一つだけ.作成しておくとタッチ操作でTowでページめくり可能）
        this.InitDeckChoiseView();

        // 難易度選択の表示に変更
        this.GetComponentFromName<RectTransform>("DifficultChoice", true).gameObject.SetActive(true);
        this.GetComponentFromName<RectTransform>("DeckChoice", true).gameObject.SetActive(false);

        // 難易度選択リストを一番上にスクロール.
        AppUtil.FindObjectFromName<ScrollRect>(base.gameObject, "DifficultChoice", "ScrollView", true).verticalNormalizedPosition = 1.0f;

        // チュートリアル
        if (questList[0].quest_type == 40 && questList[0].LocationCN == 1 && !TutorialManager.IsClear(Tutorial.EXBattle))
        {
            // Reached only when the first sorted quest has quest_type 40 and LocationCN 1 and this
            // tutorial is not yet cleared. No completion callback is passed.
            TutorialManager.Play(Tutorial.EXBattle, null);
        }
    }

    /// <summary>
    /// クエスト情報のリスト作成.
    /// </summary>
    /// <param name="questList">クエスト情報リスト.</param>
    protected override void CreateQuestList(List<QuestEx> questList)
    {
        // Uses the same empty-list guard as Init. It also returns quietly when the DifficultChoice
        // panel is missing, in which case no list items are created.
        if (questList == null || questList.Count <= 0)
        {
            return;
        }

        var filter = this.GetComponentFromName<RectTransform>("DifficultChoice", true);
        if (filter == null)
        {
            return;
        }

        // 最初の難易度から、バナー画像、制限時間の設定
        this.LoadImage(questList[0]);

        // The banner and the time limit both come from questList[0], which is the lowest
        // difficulty after Init's sort.
        AppUtil.FindObjectFromName<Text>(this.gameObject, "TimeLimit_set", "@PointNumber", true).text = questList[0].TimeLimitStr;

        // ボスの強さは選んだクエストごとに変わるので、今は仮でOFFにする.
        AppUtil.FindObjectFromName<Text>(this.gameObject, "BOSS_set", "@EnemyLv", true).gameObject.SetActive(false);

        // リストの作成
        foreach (QuestEx q in questList)
        {
            GameObject grid = AppUtil.FindObjectFromName<RectTransform>(filter.gameObject, "Grid", true).gameObject;
            // Creates one listitemBtnDifficult prefab per quest under the Grid, each wired to
            // OnTapQuestDifficult. The list order follows the sorted quest order.
            GameObject btn = this.InstantiatePrefab(grid, "listitemBtnDifficult");
            ListItemBtnDifficult quest = btn.GetComponent<ListItemBtnDifficult>();
            quest.Init(q, this.OnTapQuestDifficult, false, null, null);

            // 選択中の項目がない場合（初期化時と思われる）は、とりあえず最初の難易度を初期表示状態にします
            if (m_selectQuestData == null)
            {
                m_selectQuestData = quest;
            }
        }

        // 閉じるボタンを押した時のイベントを設定.
        AppUtil.FindObjectFromName<Button>(filter.gameObject, "@BtnCloce", true).onClick.AddListener(
            () =>
            {
                SEManager.Play("se102");

                // Closing reloads the town scene when GetFinishFreeAgentQuestDataCount reports at
                // least one entry. Otherwise it only destroys this screen's object.
                if (HERO.QuestData.GetFinishFreeAgentQuestDataCount() > 0)
                {
                    SceneLoader_Town.Load();
                }
                else
                {
                    GameObject.Destroy(this.gameObject);
                }
            });
    }

    /// <summary>
    /// クエスト難易度リストから、クエスト詳細を制御.
    /// </summary>
    /// <param name="questItem">クエスト詳細.</param>
    protected override void SetQuestDetail(ListItemBtnDifficult questItem)
    {
        // 各ダンジョンデータを作っておく
        this.m_selectQuestData = questItem;

        // 挑戦するクエスト難易度選択
        GameObject filter = this.GetComponentFromName<RectTransform>("DifficultChoice", true).gameObject;

        // パーティ編成
        GameObject filter2 = this.GetComponentFromName<RectTransform>("DeckChoice", true).gameObject;

        // ボスの戦力.
        var txtBossLv = AppUtil.FindObjectFromName<Text>(this.gameObject, "BOSS_set", "@EnemyLv", true);
        // CreateQuestList hid the boss label, and it is shown again only when boss data exists.
        // With null boss data the label keeps whatever text and visibility it already had.
        if (m_selectQuestData.BossCharacterData != null)
        {
            txtBossLv.text = m_selectQuestData.BossCharacterData.TotalPower.ToString();
            txtBossLv.gameObject.SetActive(true);
        }
        // ダンジョン名
        AppUtil.FindObjectFromName<Text>(filter2, "@PlaceName", true).text =
            m_selectQuestData.QuestData.LocationName;
        // 挑戦回数
        AppUtil.FindObjectFromName<Text>(filter2, "@BtnNext", "@Stamina", true).text =
            m_selectQuestData.QuestData.PriceNum.ToString();

        // The point label, its title and the next-button caption all depend on the price's
        // content_type. Type 21 switches all three to ticket wording with a fixed denominator of
        // 10; any other type shows stamina now/max. A null price leaves all three unchanged.
        HERO.Net.Master.MstPrice.Price price = m_selectQuestData.QuestData.Price;
        if (price != null)
        {
            if (price.content_type == 21)
            {
                AppUtil.FindObjectFromName<Text>(
                    filter2,
                    "ExPoint_set",
                    "@PointNumber",
                    true).text = string.Format("{0}/{1}", HERONetwork.UserData.ExbattleNow.ToString(), "10");
                AppUtil.FindObjectFromName<Text>(
                    filter2,
                    "ExPoint_set",
                    "Texttitle",
                    true).text = "所持チケット";
                AppUtil.FindObjectFromName<Text>(
                    filter2,
                    "@BtnNext",
                    "text_01",
                    true).text = "特別訓練\nチケット";
            }
            else
            {
                AppUtil.FindObjectFromName<Text>(
                    filter2,
                    "ExPoint_set",
                    "@PointNumber",
                    true).text = string.Format("{0}/{1}", HERONetwork.UserData.StaminaNow.ToString(), HERONetwork.UserData.StaminaMax.ToString());
                AppUtil.FindObjectFromName<Text>(
                    filter2,
                    "ExPoint_set",
                    "Texttitle",
                    true).text = "所持スタミナ";
                AppUtil.FindObjectFromName<Text>(
                    filter2,
                    "@BtnNext",
                    "text_01",
                    true).text = "スタミナ";
            }
        }

        // 報酬ボタン
        AppUtil.FindObjectFromName<ButtonEx>(filter2, "@BtnReward", true).RemoveAllOnClickAction(0);
        // Slot 0 handlers were cleared on the line above, so choosing difficulties repeatedly
        // still leaves a single reward handler. The closure reads m_selectQuestData when the
        // button is tapped, not when the handler is added.
        AppUtil.FindObjectFromName<ButtonEx>(filter2, "@BtnReward", true).AddOnClickAction(
            () =>
            {
                SEManager.Play("se101");
                PopupManager.Create<PopupReward>("PopupReward", null).Init(
                    new int[] {
                        m_selectQuestData.QuestData.RewardLotCn1,
                        m_selectQuestData.QuestData.RewardLotCn2,
                        m_selectQuestData.QuestData.RewardLotCn3 });
            }, 0);

        // 難易度選択を閉じてパーティ編成を表示
        filter.SetActive(false);
        filter2.SetActive(true);

        // 難関ステージのルート
        this.GetComponentFromName<CrisisMapGenerator>("@CrisisMap_in", true).Init(m_selectQuestData.QuestData.TextPath, m_selectQuestData.QuestData.TeamCN);

        // 総合戦力の伸び数と伸びた後の数値表示トゥイーンアニメーション
        this.SetTotalPowerAnimation();
    }

    /// <summary>
    /// Reads the team and character from the deck view at m_selectDeckIndex, then compares the cost
    /// against tickets or stamina. m_selectQuestData must already be set, as SetQuestDetail does.
    /// </summary>
    protected override void OnTapNext()
    {
        // 選択中のパーティ番号を選択したクエストに保存
        this.m_selectTeamData = this.m_teamGameObjList[this.m_selectDeckIndex].GetComponent<CommonDeckChoice>().GetSelectTeam();
        this.m_selectCharaData = this.m_teamGameObjList[this.m_selectDeckIndex].GetComponent<CommonDeckChoice>().GetSelectCharacter();

        // 行動コスト
        bool isTicket = IsTicketPrice();
        // Example: PriceNum 2 with 1 ticket held fails this check. A ticket shortfall only plays
        // the sound; only a stamina shortfall opens the stamina item popup.
        if (m_selectQuestData.QuestData.PriceNum > (isTicket ? HERONetwork.UserData.ExbattleNow : HERONetwork.UserData.StaminaNow))
        {
            // The check compares PriceNum against tickets for content type 21, otherwise against stamina.
            SEManager.Play("se101");
            if (!isTicket)
            {
                PopupManager.Create<PopupStaminaItems>("PopupStaminaItems", null).Init(
                    HERONetwork.UserData.StaminaNow,
                    HERONetwork.UserData.StaminaMax,
                    m_selectQuestData.QuestData.PriceNum,
                    1);
            }
        }
        else
        {
            // The stage load is passed to DisposalCheck as a callback. The departure voice uses
            // the character at position 1 of the chosen team, and the last Load argument is 0
            // here.
            DisposalCheck(m_selectQuestData.QuestData, () =>
            {
                CharacterVoice.Play(CharacterVoice.Voice.departure, (int)(this.m_selectTeamData.GetCharacterDataFromPosition(1).CharacterCN));
                SceneLoader_Stage.Load(this.m_selectQuestData.QuestData.quest_type, this.m_selectQuestData.QuestData.quest_cn, this.m_selectTeamData.TeamNo, 0);
            });
        }
    }

    /// <summary>
    /// Whether the selected quest's price is paid in tickets (content type 21).
    /// </summary>
    bool IsTicketPrice()
    {
        // With no selection yet, the price counts as null, so the screen falls back to stamina.
        HERO.Net.Master.MstPrice.Price price = m_selectQuestData != null ? m_selectQuestData.QuestData.Price : null;
        return price != null && price.content_type == 21;
    }

    /// <summary>
    /// Runs every frame and rewrites the point label with the ticket count for content type 21,
    /// otherwise with stamina.
    /// </summary>
    protected override void Update()
    {
        // スタミナ表示を更新.
        var filter = AppUtil.FindObjectFromName<Transform>(this.gameObject, "DeckChoice", "ExPoint_set", true);
        // When the lookup returns null, as it does before the deck panel exists, nothing is
        // updated this frame.
        if (filter != null)
        {
            if (IsTicketPrice())
            {
                AppUtil.FindObjectFromName<Text>(filter.gameObject, "@PointNumber", true).text = string.Format("{0}/{1}", HERONetwork.UserData.ExbattleNow.ToString(), "10");
            }
            else
            {
                AppUtil.FindObjectFromName<Text>(filter.gameObject, "@PointNumber", true).text = string.Format("{0}/{1}", HERONetwork.UserData.StaminaNow.ToString(), HERONetwork.UserData.StaminaMax.ToString());
            }
        }
    }

    /// <summary>
    /// パーティ編成へジャンプ.
    /// </summary>
    protected override void DeckEdit()
    {
        // Hides the town scene and this screen, then opens team editing for the selected team and
        // character. The completion callback rebuilds only the edited deck entry and then restores
        // the scene and the music.
        int team_type = this.GetTeamType();

        // このクエストの表示を閉じる
        GameObject parnetGameObject = GameObject.Find("TownScene");
        // GameObject.Find only returns active objects, so TownScene must be active here. The
        // reference is kept so the callback can reactivate it.
        parnetGameObject.SetActive(false);

        this.gameObject.SetActive(false);

        // パーティ編成シーンを開く
        SceneLoader.Unload<SceneLoader_Ranking>();

        // The team and character are read now, before the callback destroys this deck view.
        this.m_selectTeamData = m_teamGameObjList[m_selectDeckIndex].GetComponent<CommonDeckChoice>().GetSelectTeam();
        this.m_selectCharaData = m_teamGameObjList[m_selectDeckIndex].GetComponent<CommonDeckChoice>().GetSelectCharacter();

        string played_BG = string.Empty;
        // The current background music is saved so it can be restarted after team editing. An
        // empty value skips the restart.
        played_BG = BGMManager.GetBG();

        SceneLoader_TeamEdit.LoadFromQuest(m_selectTeamData.TeamNo, (int)this.m_selectCharaData.Position, team_type,
            true,
            () =>
            {
                // The ranking scene unloaded above is reloaded for every quest type except 40.
                if (m_selectQuestData.QuestData.quest_type != 40)
                {
                    SceneLoader_Ranking.Load();
                }

                // The old deck entry is replaced in place. It is destroyed, rebuilt from team data
                // fetched again by team number, and stored at the same m_selectDeckIndex so that
                // OnTapNext reads the new entry.
                GameObject.Destroy(m_teamGameObjList[m_selectDeckIndex]);

                TeamData team = HERONetwork.TeamInfo.GetDataFromTeamNo(m_selectTeamData.TeamNo, team_type);

                GameObject btn = this.InstantiatePrefab(AppUtil.FindObjectFromName<RectTransform>(this.gameObject, "listitemDeckChoice_in", true).gameObject, "listitemDeckChoice_Single");
                CommonDeckChoice deck = btn.GetComponent<CommonDeckChoice>();

                deck.Init(team, this.DeckEdit);
                m_teamGameObjList[m_selectDeckIndex] = btn;

                parnetGameObject.SetActive(true);
                this.gameObject.SetActive(true);

                if (played_BG != string.Empty)
                {
                    BGMManager.Play(played_BG, true);
                }
            });
    }

    /// <summary>
    /// バナー画像のロード.
    /// </summary>
    protected override void LoadImage(QuestEx questData)
    {
        if (questData == null)
        {
            return;
        }

        // 画像
        string imagePath = questData.ImagePath;

        RawImage banner = this.GetComponentFromName<RawImage>("@Banner", true);

        if (banner != null)
        {
            string path = string.Format("{0}.png", imagePath);

            // バナー画像が「ロード完了」するまで、非表示にします.非表示にしておかないと、前の難易度のバナー画像がちらつくので.
            banner.gameObject.SetActive(false);

            AssetBundleManager.GetAssetAsync(path, (asset, error) =>
            {
                // Uses Unity's overloaded null check. If this component was destroyed before the
                // load finished, the callback does nothing.
                if (this == null)
                {
                    return;
                }

                // On a load error the banner stays hidden, because it was deactivated before the
                // request.
                if (error == true)
                {
                    return;
                }

                banner.gameObject.SetActive(true);
                banner.texture = asset as Texture;
            }, true);
        }
    }
}
