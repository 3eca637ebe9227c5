/*
 * Runs the unrestricted battle screen, which shows one quest straight on the deck panel without a
 * difficulty list. Init sorts the quests by ascending Difficulty and wraps only the first in a
 * dummy ListItemBtnDifficult stored in m_selectQuestData. It then fills the detail panel through
 * SetQuestDetail and builds the deck view. OnTapNext checks stamina and starts the stage with a
 * support-request mode taken from local settings. Meanwhile, two copies of the description scroll
 * as a looping ticker, driven by a coroutine started in OnEnable and offset from the start
 * position Init records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HERO;
using HERO.Net;
using static HERO.Net.ResRQuestList;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// クエスト：制限なしバトル.
/// </summary>
public class TownQuestFreeBattle : TownQuestBase
{
    protected int m_sortingOrder;

    /// <summary>
    /// 初期化.
    /// </summary>
    /// <param name="questList">フリーバトル(0)しか引き渡さない想定.</param>
    public override void Init(List<QuestEx> questList)
    {
        if (questList == null || questList.Count <= 0)
        {
            // Null or empty input returns before any state is touched.
            return;
        }

        // 難易度順にソート
        var comparison = new System.Comparison<HERO.Net.ResRQuestList.QuestEx>((a, b) =>
        {
            // Sorts ascending by Difficulty, in place. Only questList[0], the lowest difficulty,
            // is used below.
            return a.Difficulty - b.Difficulty;
        });
        questList.Sort(comparison);

        // 各ダンジョンでパーティ選択が可能（アコールの召喚が可能のため、パーティ情報をシーデータとして常に引き継いでおきたい.
        this.m_selectDeckIndex = 0;
        this.m_teamGameObjList = new List<GameObject>();

        // 敵のパネル作成.
        this.InitEnemy(questList[0]);

        // 難易度情報のかわりにボタン作成.
        GameObject questGameObj = this.InstantiatePrefab(this.gameObject, "listitemBtnDifficultDummy");

        // The dummy item stands in for a list selection, and its tap callback is null.
        // SetQuestDetail reads m_selectQuestData rather than its argument for most fields, so this
        // field must be set before that call.
        this.m_selectQuestData = questGameObj.GetComponent<ListItemBtnDifficult>();
        this.m_selectQuestData.Init(questList[0], null, false, null, null);

        // クエスト限定向けの作りにする.
        this.SetQuestDetail(this.m_selectQuestData);

        // パーティ編成選択画面を作る
        this.InitDeckChoiseView();

        // 総合戦力のアニメーション表示
        this.SetTotalPowerAnimation();

        // パーティ編成の表示に変更
        GameObject filter = this.GetComponentFromName<RectTransform>("DeckChoice", true).gameObject;
        filter.SetActive(true);

        if (!TutorialManager.IsClear(Tutorial.FreeQuest))
        {
            TutorialManager.Play(Tutorial.FreeQuest, null);
        }

        // テロップ解説文：スクロールのための処理.
        RectTransform desc1_rect = this.GetComponentFromName<Text>("@Text_Description1", true).gameObject.GetComponent<RectTransform>();
        // The ticker coroutine offsets both description texts from this recorded position.
        m_ticker1StartPos = desc1_rect.localPosition;
    }

    /// <summary>
    /// クエスト難易度リストから、クエスト詳細を制御.
    /// </summary>
    /// <param name="questItem">クエスト詳細.</param>
    protected override void SetQuestDetail(ListItemBtnDifficult questItem)
    {
        GameObject filter2 = this.GetComponentFromName<RectTransform>("DeckChoice", true).gameObject;

        // ボス難易度
        if (questItem.BossCharacterData != null)
        {
            // This label is left unchanged when the quest has no boss data.
            this.GetComponentFromName<Text>("@EnemyLv", true).text =
            questItem.BossCharacterData.TotalPower.ToString();
        }

        // ダンジョン解説
        this.GetComponentFromName<Text>("@Text_Description1", true).text = m_selectQuestData.QuestData.Detail.Replace("\r", string.Empty).Replace("\n", string.Empty);
        // Carriage returns and newlines are removed so the description fits on one scrolling line.
        // Both text objects get the same text so that one copy can trail the other.
        this.GetComponentFromName<Text>("@Text_Description2", true).text = m_selectQuestData.QuestData.Detail.Replace("\r", string.Empty).Replace("\n", string.Empty);
        // 制限時間
        this.GetComponentFromName<Text>("@Time", true).text =
            m_selectQuestData.QuestData.TimeLimitStr;
        // ダンジョン名
        this.GetComponentFromName<Text>("@PlaceName", true).text =
            m_selectQuestData.QuestData.LocationName;
        // スタミナ
        AppUtil.FindObjectFromName<Text>(filter2, "Stamina_set", "@Stamina", true).text =
            m_selectQuestData.QuestData.PriceNum.ToString();

        // 難関ステージのルート.
        this.GetComponentFromName<CrisisMapGenerator>("@CrisisMap_in", true).Init(m_selectQuestData.QuestData.quest_type, m_selectQuestData.QuestData.quest_cn);

        // 報酬ボタン
        this.GetComponentFromName<ButtonEx>("@BtnReward", true).AddOnClickAction(
            () =>
            {
                SEManager.Play("se101");
                PopupManager.Create<PopupReward>("PopupReward", null).Init(
                    new int[] {
                        m_selectQuestData.QuestData.RewardLotCn1,
                        m_selectQuestData.QuestData.RewardLotCn2,
                        m_selectQuestData.QuestData.RewardLotCn3,
                        m_selectQuestData.QuestData.SpecialRewardLotCn });
            }, 0);

        // アコールの応援申請ボタン
        GameObject woosTownObj = AppUtil.FindObjectFromName<RectTransform>(this.gameObject, "anim", true).gameObject;
        // The support-request popup is instantiated under the anim object on each call and starts
        // hidden. The button opens it and passes UpdateAcallButton as its callback.
        GameObject assembTownObj = this.InstantiatePrefab(woosTownObj, "AssembleOptionPopup");
        if (assembTownObj != null)
        {
            AssembleOptionPopup asmbPopup = assembTownObj.GetComponent<AssembleOptionPopup>();

            // ポップアップは隠しておく
            asmbPopup.gameObject.SetActive(false);

            Button btnAcall = this.GetComponentFromName<Button>("@BtnAcall", true);

            // ボタン選択時にポップアップを起動させる
            btnAcall.onClick.AddListener(
                new UnityAction(() =>
                {
                    SEManager.Play("se101");

                    asmbPopup.InitQuestReady(UpdateAcallButton);
                    asmbPopup.gameObject.SetActive(true);
                }));

            // ワープスキップ申請完了が可能か切り替え
            UpdateAcallButton();
        }
    }

    /// <summary>
    /// ダンジョンに挑戦ボタン.
    /// </summary>
    protected override void OnTapNext()
    {
        // 選択中のパーティ番号を選択したクエストに保存
        this.m_selectTeamData = this.m_teamGameObjList[this.m_selectDeckIndex].GetComponent<CommonDeckChoice>().GetSelectTeam();
        this.m_selectCharaData = this.m_teamGameObjList[this.m_selectDeckIndex].GetComponent<CommonDeckChoice>().GetSelectCharacter();

        // 行動コスト
        if (m_selectQuestData.QuestData.PriceNum > HERONetwork.UserData.StaminaNow)
        {
            SEManager.Play("se101");
            // Example: PriceNum 10 against 8 stamina lands here. Equal values go on to
            // DisposalCheck.
            PopupManager.Create<PopupStaminaItems>("PopupStaminaItems", null).Init(
                HERONetwork.UserData.StaminaNow,
                HERONetwork.UserData.StaminaMax,
                m_selectQuestData.QuestData.PriceNum,
                1);
        }
        else
        {
            DisposalCheck(m_selectQuestData.QuestData, () =>
            {
                CharacterVoice.Play(CharacterVoice.Voice.departure, (int)(this.m_selectTeamData.GetCharacterDataFromPosition(1).CharacterCN));

                // Support-request mode, passed as the last Load argument: 0 when sending is off, 1
                // when sending to followed players is on, and 2 otherwise.
                int isAssembleSkip = 0;

                if (!LocalSaveDataManager.ConfigData.IsSendAssemble)
                {
                    // 応援申請の送信設定なし
                    isAssembleSkip = 0;
                }
                else
                {
                    if (LocalSaveDataManager.ConfigData.IsFollowSendAssemble)
                    {
                        // IDを交換して応援に来る可能性のある相手に申請
                        isAssembleSkip = 1;
                    }
                    else
                    {
                        // ランダムで応援に来る可能性のあるフレンド以外の相手に申請
                        isAssembleSkip = 2;
                    }
                }

                Debug.Log(string.Format("Free_Quest_Battle>>> quest_type:{0} quest_cn:{1} team_cn:{2} acall_answer:{3}",
                    this.m_selectQuestData.QuestData.quest_type,
                    this.m_selectQuestData.QuestData.quest_cn,
                    this.m_selectTeamData.TeamNo,
                    isAssembleSkip));

                SceneLoader_Stage.Load(this.m_selectQuestData.QuestData.quest_type,
                    this.m_selectQuestData.QuestData.quest_cn,
                    this.m_selectTeamData.TeamNo,
                    isAssembleSkip);
            });
        }
    }

    /// <summary>
    /// ディスクリプションテロップの用
    /// </summary>
    [SerializeField]
    private float ticker_move_speed = 1f;
    [SerializeField]
    private float ticker_space_width = 50f;
    protected Vector3 m_ticker1StartPos;
    /// <summary>
    /// Unity stops a GameObject's coroutines when the object is deactivated, and each activation
    /// starts a new ticker here.
    /// </summary>
    private void OnEnable()
    {
        StartCoroutine(DescriptionTickerAnimation());
    }

    /// <summary>
    /// Waiting until the end of the frame lets the layout settle before sizeDelta is read.
    /// </summary>
    private IEnumerator DescriptionTickerAnimation()
    {
        //一旦フレーム更新を待ってからサイズを取る
        yield return new WaitForEndOfFrame();

        //タグからスクロールに使う二つのオブジェクトの指定します
        RectTransform desc1_rect = this.GetComponentFromName<Text>("@Text_Description1", true).gameObject.GetComponent<RectTransform>();
        RectTransform desc2_rect = this.GetComponentFromName<Text>("@Text_Description2", true).gameObject.GetComponent<RectTransform>();

        //スクロールを始めるための座標を用意しておきます。
        float ticker_width = desc1_rect.sizeDelta.x;
        Vector3 ticker2StartPos = m_ticker1StartPos;
        //ticker2の初期位置はt_00の右端とスクロールの空欄分右にずらしておく
        ticker2StartPos.x = (m_ticker1StartPos.x + ticker_width + ticker_space_width);

        //移動の総ベクトル
        Vector3 moveOffset = Vector3.zero;

        //スクロールを開始
        while (true)
        {
            // The ticker moves ticker_move_speed units per frame, not per second.
            moveOffset.x -= ticker_move_speed;

            // Continuing the example: an offset of -351 wraps to -1. That puts the first copy
            // where the second copy just was, so the loop has no visible jump.
            if (moveOffset.x < -(ticker_width + ticker_space_width))
            {
                moveOffset.x += ticker_width + ticker_space_width;
            }

            desc1_rect.localPosition = m_ticker1StartPos + moveOffset;
            desc2_rect.localPosition = ticker2StartPos + moveOffset;

            yield return null;
        }
    }
}
