/*
 * Builds the town map screen. On start it places tappable quest icons (main story, weekly, free
 * battle, free dispatch, EX battle and raid) under anchor objects named by each quest's location.
 * It then wires a horizontal scroll view whose arrow buttons and badges count anchors scrolled out
 * of view on each side. After the icons exist, Start reads flags from the town scene loader to
 * jump straight into a ranking, raid or weekly screen, or into a free dispatch result, before
 * fading in. Every icon tap goes through CreateTownIcon, which builds event bonus data for that
 * quest before the per-type handler opens its popup or scene. Raid and some EX icons run
 * per-second coroutines that refresh their countdowns from server time.
 */
using HERO;
using HERO.Net;
using HERO.Net.Master;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using QuestEx = HERO.Net.ResRQuestList.QuestEx;

public class TownScene : UIBase
{
    private GameObject m_ArrowBtnL;                // トップページ左矢印ボタン
    private GameObject m_ArrowBtnR;                // トップページ右矢印ボタン
    private GameObject m_ArrowLBadge;            // 左御知らせアイコン
    private GameObject m_ArrowRBadge;            // 右御知らせアイコン
    /// <summary>
    /// Set when an arrow is pressed and cleared on release or when a scroll end is reached.
    /// MoveScrollView keeps stepping only while it is true, so this flag links the arrow triggers
    /// to that coroutine.
    /// </summary>
    private bool isMove;                         // スクロールしているかどうかのフラグ
    private ScrollRect m_ScrollRect;             // スクロールビューのコンポーネント取得
    /// <summary>
    /// Holds the location anchor of every icon CreateTownIcon placed, not the spawned icons
    /// themselves. CheckHideQuestIconCount reads their local x positions to fill the arrow badges.
    /// </summary>
    private List<RectTransform> m_IconRectTransforms; // アイコン情報リスト用のバッファ確保
    /// <summary>
    /// Half the width of Town_ScrollView in local units. It sets how far the visible window reaches
    /// on each side of the scroll origin.
    /// </summary>
    private int m_ScrollViewCenter;              // スクロールビューの中央座標
    /// <summary>
    /// Fixed margin added on both sides of the visible window when deciding whether an anchor
    /// counts as on screen.
    /// </summary>
    private int m_IconCenter;                    // アイコンの中央座標
    /// <summary>
    /// Taken from the loader on the ranking route. Otherwise it is filled at the end of Start with
    /// the currently opening ranking.
    /// </summary>
    private HERO.Net.Master.MstRanking.Ranking m_mstRanking;

    /// <summary>
    /// Refers to the live town screen from Awake until OnDestroy clears it.
    /// </summary>
    public static TownScene m_instance;
    //-------------
    // UI初期化
    //-------------
    void Awake()
    {
        // Allocated here rather than in Start because Start's icon creation appends to it straight
        // away.
        m_IconRectTransforms = new List<RectTransform>();
        m_instance = this;
    }
    protected override void OnDestroy()
    {
        // Clearing the static reference keeps it from pointing at a destroyed screen.
        m_instance = null;
    }

    /// <summary>
    /// Runs as a coroutine so it can wait on the ranking loader and on the fade-in. Icons are
    /// created first, so the scroll handlers below have anchors to measure. Every step after the
    /// routing block runs only if no earlier yield break ends the coroutine.
    /// </summary>
    IEnumerator Start()
    {
        LoadSeasonImage();

        // メインクエスト、メインイベントアイコン生成
        CreateFixingQuestIcon();
        // フリークエスト
        CreateFreeQuestIcon();
        // エクセハルト
        CreateExQuestIcon();
        // Xクライシス
        CreateRaidQuestIcon();


        // スクロールビュー
        m_ScrollViewCenter = (int)(GetComponentFromName<RectTransform>("Town_ScrollView").sizeDelta.x / 2);
        // Margin used with m_ScrollViewCenter in CheckHideQuestIconCount; see the worked example
        // there.
        m_IconCenter = 73;
        m_ScrollRect = GetComponentFromName<ScrollRect>("ScrollView");
        // Every scroll change, whether from dragging or from MoveScrollView, refreshes both the
        // arrow images and the hidden-icon badges. The handler relies on the arrow and badge
        // fields assigned further down in Start.
        m_ScrollRect.onValueChanged.AddListener((value) =>
        {
            // スクロールビューのイベント登録
            CheckDisplayArrow();
            CheckHideQuestIconCount();
        });

        // 진입 시에 스크롤을 지정 좌표에 초기화
        m_ScrollRect.horizontalNormalizedPosition = 0.5f;

        // 矢印ボタンを取得
        m_ArrowBtnR = AppUtil.FindObjectFromName<Button>(gameObject, "Town_Arrow", "@BtnR").gameObject;
        //右矢印アイテムボックス
        m_ArrowRBadge = AppUtil.FindObjectFromName<RectTransform>(m_ArrowBtnR, "ImageArrow", "@badge").gameObject;
        // ハイライト処理
        SetArrowAnimation(m_ArrowBtnR, 0.05f);

        // 矢印ボタンを取得
        m_ArrowBtnL = AppUtil.FindObjectFromName<Button>(gameObject, "Town_Arrow", "@BtnL").gameObject;
        //左矢印アイテムボックス
        m_ArrowLBadge = AppUtil.FindObjectFromName<RectTransform>(m_ArrowBtnL, "ImageArrow", "@badge").gameObject;
        // ハイライト処理
        SetArrowAnimation(m_ArrowBtnL, -0.05f);

        //ストーリーログ進入ボタン
        var album = GetComponentFromName<ButtonEx>("Town_StoryLogIcon");
        // The album button is shown only once at least one main story quest has been cleared. With
        // none, it is hidden and never gets a click handler.
        List<QuestEx> clearMainQuestList = QuestData.GetQuestDataListFromQuestType((int)QuestData.QuestType.QUEST_MAIN_STORY, true);
        if (clearMainQuestList.Count <= 0)
        {// クリア済みメインクエスト無し
            album.gameObject.SetActive(false);
        }
        else
        {// クリア済みメインクエストが1つ以上ある
            album.gameObject.SetActive(true);
            album.AddOnClickAction(() =>
            {
                OnTapAlbum(album.gameObject);
            });
        }

        ButtonEx policeWirelessBtn = GetComponentFromName<ButtonEx>("Town_WirelessIcon");
        // The handler captures the button so OnTapWirelessIcon can read the rank limitation
        // component attached to it.
        policeWirelessBtn.AddOnClickAction(() =>
        {
            OnTapWirelessIcon(policeWirelessBtn.gameObject);
        });

        {
            // The label's current text serves as the format template, so its placeholder is
            // replaced by the owned wireless item count. Once formatted, the placeholder is gone,
            // which is why this runs only once per scene load.
            Text wirelessBtnCountText = AppUtil.FindObjectFromName<Text>(policeWirelessBtn.gameObject, "@ItemCount");
            if(wirelessBtnCountText != null)
            {
                int count = HERONetwork.ItemInfo.GetCountFromCN((int)ItemData.ItemEffectType.POLICEWIRELESS);
                wirelessBtnCountText.text = string.Format(wirelessBtnCountText.text, count);
            }
        }
        

        // BGM再生
        BGMManager.Play("30", true);

        // The loader carries flags and master objects from the previous scene; they choose a
        // direct destination below.
        SceneLoader loader = SceneLoader.GetLoader<SceneLoader_Town>();

        // 直行先の指定
        bool isRaid = loader.GetBool("isRaid");
        bool isRanking = loader.GetBool("isRanking");
        bool isWeekly = loader.GetBool("isWeekly");

        // Only one route runs. The ranking flag wins over the raid flag, and a finished free
        // dispatch wins over the weekly flag, which is checked last.
        if (isRanking)
        {
            // Saved to the field so the fallback lookup at the end of Start does not replace it.
            m_mstRanking = (HERO.Net.Master.MstRanking.Ranking)loader.GetObject(SceneLoader_Town.sceneData_RankingMst);

            // EXマスタ読込
            var mstExBattle = (HERO.Net.Master.MstExBattle.ExBattle)loader.GetObject(SceneLoader_Town.sceneData_ExBattleMst);
            // Without an EX battle master or its ranking id, the coroutine ends here. That also
            // skips the fade-in, the back-key setup and the tutorial below.
            if (mstExBattle == null || mstExBattle.ranking_cn == null)
            {
                yield break;
            }

            SceneLoader_Ranking rankingLoader = SceneLoader_Ranking.Load(m_mstRanking, mstExBattle);
            // Only the first matching quest feeds the event bonus data. An empty result ends Start
            // early, in the same way as the check above.
            List<QuestEx> rankingQuest = QuestData.GetExBattleQuestDataListFromRankingCN(mstExBattle.ranking_cn.Value, true);
            if(rankingQuest == null || rankingQuest.Count <= 0)
            {
                yield break;
            }

            // イベントボーナスデータ生成
            List<QuestEx> questList = new List<QuestEx>();
            questList.Add(rankingQuest[0]);
            EventBonusGetter.CreateEventBonusDataFromQuest(questList);

            // ローダーの終了を待つ
            while (rankingLoader != null) yield return null;
        }
        else if (isRaid)
        {
            // オープン中のクリーチャー討伐を取得
            List<QuestEx> raidQuestList = QuestData.GetOpenRaidQuestDataList();
            // クライシスが見つからない。ポップウィンドウ挙げる
            if (raidQuestList == null || raidQuestList.Count == 0)
            {
                // A raid flag with no open raid only shows a notice, and the player stays on the
                // town.
                PopupManager.Create<PopupOK>("PopupOK").Init("開催中のXクライシスがありません。", null);
            }
            else
            {
                // The raid difficulty chooser receives the full open raid list with the raid flag
                // set.
                GameObject obj = InstantiatePrefab(gameObject, "MultiRaid_DifficultChoice3");
                obj.GetComponent<TownQuestRaid>().Init(raidQuestList, isRaid);
            }
        }
        // 完了したフリー派遣があればリザルトへ
        else if (QuestData.GetFinishFreeAgentQuestDataCount() > 0)
        {
            // Any finished free dispatch sends the player to its result screen, even when the
            // weekly flag is also set.
            SceneLoader_Result.Load((int)QuestData.QuestType.QUEST_FREE_AGENT, 1);
        }
        else if (isWeekly)
        {
            List<QuestEx> todaysBestList = QuestData.GetWeekQuestDataList();
            if (todaysBestList != null && todaysBestList.Count > 0)
            {
                ShowWeekScrollPopup(todaysBestList);
            }
            else
            {
                PopupManager.Create<PopupOK>("PopupOK").Init("開催中の曜日クエストがありません。", null);
            }
        }
        // ユーザ進出の場合は現在解放されている最新ランキングを取る
        if (m_mstRanking == null)
        {
            // Fallback for a normal entry; it runs only if the ranking route did not already set
            // the field.
            m_mstRanking = MasterDataManager.Master.m_ranking.GetOpeningRanking();
        }

        //画面暗くなく解除
        yield return FadeManager.FadeIn();

        // Androidバックボタン押す時はマイページに戻る
        BackkeyManager.SharedInstance.DefaultBackkeyAction = HomeScene.BackHome;

        NeverSleepManager.SharedInstance.SetNeverSleep(NeverSleepManager.Tag.Battle, false);

        // チュートリアルがクリアされていないと再生する
        if (!TutorialManager.IsClear(Tutorial.Town))
        {
            TutorialManager.Play(Tutorial.Town);
        }
    }

    /// <summary>
    /// Checks the rank limitation first, and a missing TownLimitationByRank counts as no limit.
    /// With no wireless items it offers a trip to the shop. Otherwise it compares the free quest
    /// refresh deadline with server time to choose between a refresh notice and the item-use popup.
    /// Both of those popups reload the town when closed.
    /// </summary>
    private void OnTapWirelessIcon(GameObject policeWirelessBtnObj)
    {
        SEManager.Play("se101");

        TownLimitationByRank townLimitationByRank = policeWirelessBtnObj.GetComponent<TownLimitationByRank>();
        if(townLimitationByRank == null || townLimitationByRank.CurrentLimitation == false)
        {
            int count = HERONetwork.ItemInfo.GetCountFromCN((int)ItemData.ItemEffectType.POLICEWIRELESS);

            if(count <= 0)
            {
                PopupYN yn = PopupManager.Create<PopupYN>("PopupYN");
                yn.Init("警察無線がありません。\nショップで購入しますか?", () => {
                    SceneLoader_Shop_Exchange.Load(Shop_ExchangeScene.ShopExchangeSceneTabType.None, PageManagerExchange.ExchangePageTabType.None, SceneLoader_Shop_Exchange.BackSceneType.None);
                });
            }
            else
            {
                // The deadline is derived from the cached quest list's last update time. A
                // negative difference means the map's help quests have already rotated, so the
                // town is reloaded instead of using an item.
                DateTime dt = QuestData.GetLimitTimeQuestFree(NetworkManager.ResponseCache.r_quest_list.LastUpdateTime);

                if ((dt - NetworkManager.ServerTime).TotalSeconds < 0)
                {
                    PopupManager.Create<PopupOK>("PopupOK").Init("マップ上のヘルプクエストが更新されました", SceneLoader_Town.Load);
                }
                else
                {
                    PopupItemUse popup = PopupManager.Create<PopupItemUse>("PopupItemUse");
                    popup.Init((int)ItemData.ItemEffectType.POLICEWIRELESS, 1, SceneLoader_Town.Load);
                }
            }            
        }
        else
        {
            townLimitationByRank.ShowLimitationPopup("警察無線機能");
        }
    }
    
    /// <summary>
    /// Uses the same rank limitation gate as the wireless icon. When allowed, it clears the event
    /// bonus energy list before opening the cleared main quest list.
    /// </summary>
    private void OnTapAlbum(GameObject albumBtnObj)
    {
        SEManager.Play("se101");

        TownLimitationByRank townLimitationByRank = albumBtnObj.GetComponent<TownLimitationByRank>();
        if (townLimitationByRank == null || townLimitationByRank.CurrentLimitation == false)
        {
            EventBonusGetter.ResetEventBonusEnergyList();
            InstantiatePrefab(gameObject, "PopupMainQuestClearList").GetComponent<PopupMainQuestClearList>().Init();
        }
        else
        {
            townLimitationByRank.ShowLimitationPopup("アルバム機能");
        }
    }

    //-------------
    // 矢印の表示制御
    //-------------
    private void CheckDisplayArrow()
    {
        /* スクロール位置を数値化してます
         * 以下の数値はスクロールの最大位置を１０単位で分けて表示非表示にしてます*/
        if (m_ScrollRect.horizontalNormalizedPosition < 0.1f)
        {
            // 左側 スクロール最大
            AppUtil.FindObjectFromName<Transform>(m_ArrowBtnL, "ImageArrow").gameObject.SetActive(false);
        }
        else if (m_ScrollRect.horizontalNormalizedPosition > 0.9f)
        {
            // 右側 スクロール最大
            AppUtil.FindObjectFromName<Transform>(m_ArrowBtnR, "ImageArrow").gameObject.SetActive(false);
        }
        else
        {
            // 両方
            AppUtil.FindObjectFromName<Transform>(m_ArrowBtnL, "ImageArrow").gameObject.SetActive(true);
            // Both arrow images are shown only in the middle band between 0.1 and 0.9. Near an
            // end, only the image on that side is turned off, and the other side keeps its current
            // state. For example, at 0.05 the left image is hidden and the right one is left as it
            // was.
            AppUtil.FindObjectFromName<Transform>(m_ArrowBtnR, "ImageArrow").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Counts anchors outside the visible window origin ± (m_ScrollViewCenter + m_IconCenter) and
    /// shows each count on its side's badge. Anchors at or left of the origin that fall outside the
    /// window count as left; all others outside count as right. Example: a 1000-wide view gives a
    /// half-width of 500, so with the origin at 800 the window runs from 227 to 1373. An anchor at
    /// 100 then counts left, and one at 1500 counts right.
    /// </summary>
    private void CheckHideQuestIconCount()
    {
        int leftCount = 0;
        int rightCount = 0;

        // コンテンツが左端にどこまで居るか確認 ※マイナス値で返ってくるので絶対値を取る
        float origin = Mathf.Abs(m_ScrollRect.content.localPosition.x);

        foreach (RectTransform icon in m_IconRectTransforms)
        {
            if ((origin - icon.localPosition.x) >= 0)
            {
                if (origin - m_ScrollViewCenter - m_IconCenter <= icon.localPosition.x && origin + m_ScrollViewCenter + m_IconCenter >= icon.localPosition.x)
                {
                    // 오브젝트가 스크롤뷰에 있으니까 조건 넘김
                }
                else
                {
                    // オブジェクトが左の領域に存在するカウント
                    leftCount++;
                }
            }
            else
            {
                if (origin - m_ScrollViewCenter - m_IconCenter <= icon.localPosition.x && origin + m_ScrollViewCenter + m_IconCenter >= icon.localPosition.x)
                {
                    // 오브젝트가 스크롤뷰에 있으니까 조건 넘김
                }
                else
                {
                    // 오브젝트가 우측 영역에 존재하는 카운트
                    rightCount++;
                }
            }
        }

        // The badge is hidden at zero so an empty count never appears. Each badge needs an @text
        // child for the count to be written.
        if (leftCount != 0)
        {
            m_ArrowLBadge.SetActive(true);
            m_ArrowLBadge.transform.Find("@text").GetComponent<Text>().text = leftCount.ToString();
        }
        else
        {
            m_ArrowLBadge.SetActive(false);
        }
        if (rightCount != 0)
        {
            m_ArrowRBadge.SetActive(true);
            m_ArrowRBadge.transform.Find("@text").GetComponent<Text>().text = rightCount.ToString();
        }
        else
        {
            m_ArrowRBadge.SetActive(false);
        }
    }



    /// <summary>
    /// Adds press and release triggers to an arrow button. Pressing starts MoveScrollView with
    /// move_speed applied per frame, and releasing clears isMove to stop it. Positive values scroll
    /// right and negative ones left; Start passes 0.05 and -0.05.
    /// </summary>
    private void SetArrowAnimation(GameObject arrowBtn, float move_speed)
    {
        // イベントトリガー追加
        EventTrigger eventTrigger = arrowBtn.AddComponent<EventTrigger>();

        // 長押し開始
        EventTrigger.Entry entryPressStart = new EventTrigger.Entry();
        entryPressStart.eventID = EventTriggerType.PointerDown;

        entryPressStart.callback.AddListener((data) =>
        {
            // chevron off の場合はイベントを起こさない。
            if (AppUtil.FindObjectFromName<Transform>(arrowBtn, "ImageArrow").gameObject.activeSelf == true)
            {
                //音再生
                SEManager.Play("se101");

                // The flag must be set before the coroutine starts, because MoveScrollView exits
                // at once when it is false.
                isMove = true;
                StartCoroutine(MoveScrollView(move_speed));
            }
        });
        eventTrigger.triggers.Add(entryPressStart);

        // 長押し終了
        EventTrigger.Entry entryPressEnd = new EventTrigger.Entry();
        entryPressEnd.eventID = EventTriggerType.PointerUp;
        // Release only clears the flag; the running coroutine sees this on its next frame and
        // ends.
        entryPressEnd.callback.AddListener((data) => { isMove = false; });
        eventTrigger.triggers.Add(entryPressEnd);
    }

    //-------------
    // マイページスクロールコントロール
    //-------------
    IEnumerator MoveScrollView(float move_distance)
    {
        // Steps the normalized position once per frame. Example: starting from 0.5 at +0.05 it
        // reaches about 1.0 after ten frames, passes the 0.99 limit, and clears isMove itself, so
        // a held button stops at the end.
        while (isMove)
        {
            m_ScrollRect.horizontalNormalizedPosition += move_distance;
            CheckDisplayArrow();

            if (m_ScrollRect.horizontalNormalizedPosition < 0.01f || m_ScrollRect.horizontalNormalizedPosition > 0.99f)
            {
                isMove = false;
                yield break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Spawns prefabName under the object named by the quest's LocationStr and returns the spawned
    /// icon. It returns null when the quest is null, has no location, or no object of that name
    /// exists, so callers must allow for null. The tap action first builds event bonus data for
    /// this single quest, then runs onTapIcon. Only successful placements add their anchor to
    /// m_IconRectTransforms.
    /// </summary>
    private GameObject CreateTownIcon(string prefabName, QuestEx questData, bool isAnimation, Action onTapIcon)
    {
        if (questData == null)
        {
            return null;
        }

        String location = questData.LocationStr;
        if (String.IsNullOrEmpty(location))
        {
            return null;
        }

        GameObject returnObj = null;
        RectTransform questIconObj = GetComponentFromName<RectTransform>(location);
        if (questIconObj == null)
        {
        }
        else
        {
            GameObject questIcon = InstantiatePrefab(questIconObj.gameObject, prefabName);
            TownBtnIconBase component = questIcon.GetComponent<TownBtnIconBase>();
            // クエストアイコンのボタンアクション登録
            component.Init(questData, isAnimation, () =>
            {
                // クエストアイコンの登録
                List<QuestEx> questList = new List<QuestEx>();
                questList.Add(questData);
                // イベントボーナスデータ生成
                EventBonusGetter.CreateEventBonusDataFromQuest(questList);

                onTapIcon();
            });

            // アイコン座標をリストに格納
            m_IconRectTransforms.Add(questIconObj);

            returnObj = questIcon;
        }

        return returnObj;
    }

    /// <summary>
    /// メインクエアイコン生成
    /// </summary>
    private void CreateFixingQuestIcon()
    {
        // 메인 스토리 생성
        QuestEx nextMainQuest = QuestData.GetQuestDataNextMainStory();
        // An unlocked next main story quest gets an active icon. A locked one gets an icon that
        // reports the rank needed for the next season. When no next quest exists, a placeholder
        // quest gets an icon that asks the player to wait for an update.
        string MainPrefabName = "BtnIcon_Story";
        if (nextMainQuest != null)
        {
            if (nextMainQuest.IsUnlock)
            {
                CreateTownIcon(MainPrefabName, nextMainQuest, true, () =>
                {
                    TownQuestMainStory townMain = InstantiatePrefab(gameObject, "Town_Main").GetComponent<TownQuestMainStory>();
                    List<QuestEx> questExList = new List<QuestEx>();
                    questExList.Add(nextMainQuest);
                    townMain.Init(questExList);
                });
            }
            else
            {
                CreateTownIcon(MainPrefabName, nextMainQuest, false, () =>
                {
                    // The rank popup appears only when a next release season is found for the
                    // user's current season; otherwise the tap does nothing.
                    HERO.Net.Master.MstSeason.Season seasonMst = MasterDataManager.Master.m_season.GetDataFromNextReleaseSeason(HERONetwork.UserData.Season);
                    if (seasonMst != null)
                    {
                        PopupManager.Create<PopupOK>("PopupOK").Init(
                            string.Format("ユーザランク {0}で\n開放されます", seasonMst.need_rank), null
                        );
                    }
                });                
            }
        }
        else
        {
            // 메인 스토리 아무것도 하지 않을 때
            QuestEx questDataNull = new QuestEx();
            // Only quest_type is set on the placeholder, and CreateTownIcon still returns null if
            // LocationStr comes back empty for it.
            questDataNull.quest_type = (int)QuestData.QuestType.QUEST_MAIN_STORY;
            CreateTownIcon(MainPrefabName, questDataNull, false, () =>
            {
                // 아직 메인 스토리가 전부 나오지 않았을 때
                PopupManager.Create<PopupOK>("PopupOK").Init("アップデートを\nお待ちください。", null);
            });
        }

        // 이벤트(주간 이벤트) 퀘스트
        string weekPrefabName = "BtnIcon_Week";
        // The weekly icon is placed using the first quest, but its tap opens the scroll with the
        // whole list.
        List<QuestEx> weekQuestList = QuestData.GetWeekQuestDataList();
        if (weekQuestList != null && weekQuestList.Count > 0)
        {
            CreateTownIcon(weekPrefabName, weekQuestList[0], true, () =>
            {
                ShowWeekScrollPopup(weekQuestList);
            });
        }
    }

    /// <summary>
    /// Shared by the weekly icon's tap and the weekly route in Start.
    /// </summary>
    private void ShowWeekScrollPopup(List<QuestEx> questList)
    {
        GameObject obj = InstantiatePrefab(gameObject, "Town_WeeklyScroll");
        obj.GetComponent<TownWeekScroll>().Init(questList);
    }

    /// <summary>
    ///     フリークエストアイコン生成
    /// </summary>
    private void CreateFreeQuestIcon()
    {
        // フリークエスト(チャレンジくん)
        List<QuestEx> todaysQuestDataList = QuestData.GetQuestDataListFromQuestType((int)QuestData.QuestType.QUEST_PVP);
        // チャレンジくんが存在する場合
        if (todaysQuestDataList != null)
        {
            // Groups free battle quests by LocationGroupingId so each map location gets a single
            // icon.
            Dictionary<int, List<QuestEx>> localGroupingDictionary = new Dictionary<int, List<QuestEx>>();

            // 同じ座標のクエストをグルーピングする
            foreach (QuestEx questEx in todaysQuestDataList)
            {
                if(!localGroupingDictionary.ContainsKey(questEx.LocationGroupingId))
                {
                    localGroupingDictionary[questEx.LocationGroupingId] = new List<QuestEx>();
                }

                localGroupingDictionary[questEx.LocationGroupingId].Add(questEx);
            }

            foreach (KeyValuePair<int, List<QuestEx>> kv in localGroupingDictionary)
            {
                List<QuestEx> locationGroup = kv.Value;
                // 空の場合は登録しない
                if(locationGroup == null || locationGroup.Count <= 0)
                {
                    continue;
                }

                // Sorts by ascending quest_cn so the lowest one represents the group. Example: a
                // group holding 12, 5 and 9 is ordered 5, 9, 12, and both the icon and its tap use
                // quest 5.
                locationGroup.Sort((QuestEx a, QuestEx b) => { return a.quest_cn - b.quest_cn; });

                // Declared inside the loop, so each icon's tap opens the battle page for its own
                // quest only.
                QuestEx questData = locationGroup[0];
                CreateTownIcon("BtnIcon_freebattle", questData, true, () =>
                {
                    //チャレンジくんページ進入スクロール
                    TownQuestFreeBattle freeBattle = InstantiatePrefab(gameObject, "Town_FreeQuest_Battle").GetComponent<TownQuestFreeBattle>();
                    List<QuestEx> questList = new List<QuestEx>();
                    questList.Add(questData);
                    freeBattle.Init(questList);
                });
            }
        }

        // 未実行のフリー派遣クエスト
        List<QuestEx> todaysFreeAgentQuestDataList = QuestData.GetUnexecutedFreeAgentQuestDataList();
        // Unexecuted free dispatch quests get the same grouping and lowest-quest_cn choice.
        // Tapping opens the dispatch screen for that single quest.
        if (todaysFreeAgentQuestDataList != null)
        {
            Dictionary<int, List<QuestEx>> localGroupingDictionary = new Dictionary<int, List<QuestEx>>();
            foreach (QuestEx questData in todaysFreeAgentQuestDataList)
            {
                if (!localGroupingDictionary.ContainsKey(questData.LocationGroupingId))
                {
                    localGroupingDictionary[questData.LocationGroupingId] = new List<QuestEx>();
                }

                localGroupingDictionary[questData.LocationGroupingId].Add(questData);
            }

            foreach (KeyValuePair<int, List<QuestEx>> kv in localGroupingDictionary)
            {
                List<QuestEx> locationGroup = kv.Value;
                // 空の場合は登録しない
                if (locationGroup == null || locationGroup.Count <= 0)
                {
                    continue;
                }

                locationGroup.Sort((QuestEx a, QuestEx b) => { return a.quest_cn - b.quest_cn; });

                QuestEx questData = locationGroup[0];
                CreateTownIcon("BtnIcon_free", questData, true, () =>
                {
                    GameObject obj = InstantiatePrefab(gameObject, "Town_FreeQuest_Dispatch");
                    obj.GetComponent<TownFreeQuestDispatch>().Init(questData);

                });
            }
        }
    }

    /// <summary>
    ///     EXフリー表示 
    /// </summary>
    private void CreateExQuestIcon()
    {
        // オープン中のハルトイベント
        List<QuestEx> exToadysBestList = QuestData.GetOpenExBattleQuestDataList();

        // イベントが１つ以上ある場合 
        if (exToadysBestList != null && 0 < exToadysBestList.Count)
        {
            // EX quests are grouped by quest_no rather than by location group, and they are not
            // sorted. The first quest in list order therefore supplies the prefab, the placement
            // and the type checked on tap.
            Dictionary<int, List<QuestEx>> localGroupingDictionary = new Dictionary<int, List<QuestEx>>();

            // EXクエスト座標によってグループ化
            foreach (QuestEx questData in exToadysBestList)
            {
                if (!localGroupingDictionary.ContainsKey(questData.quest_no))
                {
                    localGroupingDictionary[questData.quest_no] = new List<QuestEx>();
                }

                localGroupingDictionary[questData.quest_no].Add(questData);
            }

            foreach (KeyValuePair<int, List<QuestEx>> kv in localGroupingDictionary)
            {
                List<QuestEx> questList = kv.Value;
                // 空の場合は登録しない
                if (questList == null || questList.Count <= 0)
                {
                    continue;
                }
                string iconPrefabName = questList[0].AssetPath;

                GameObject clone = CreateTownIcon(iconPrefabName, questList[0], true, () =>
                {
                    // The spectrum type opens the EX screen with the whole group. Any other type
                    // goes straight to the ranking scene, using the quest's ranking and the EX
                    // battle master returned by GetDataRankingFromTradeEnd.
                    if (questList[0].quest_type == (int)QuestData.QuestType.QUEST_SPECTRUM_PRO)
                    {
                        GameObject obj = InstantiatePrefab(gameObject, "Town_EX");
                        obj.GetComponent<TownQuestExBattle>().Init(questList);
                    }
                    else
                    {
                        HERO.Net.Master.MstRanking.Ranking rankingData = MasterDataManager.Master.m_ranking.GetRankingFromCN(questList[0].RankingCN);
                        HERO.Net.Master.MstExBattle.ExBattle exBattle = MasterDataManager.Master.m_ex_battle.GetDataRankingFromTradeEnd();
                        SceneLoader_Ranking.Load(rankingData, exBattle);
                    }

                });
                // With no anchor found there is no spawned icon, so the timer setup is skipped.
                if (clone == null)
                {
                    continue;
                }

                TownBtnIconExBattle btnIconExBattle = clone.GetComponent<TownBtnIconExBattle>();

                // Icons matching either condition get a live countdown coroutine; all others show
                // a fixed end time instead.
                if (questList[0].LocationCN == 2 ||
                    questList[0].quest_type == (int)QuestData.QuestType.QUEST_RANDOM_PRO)
                {
                    StartCoroutine(ExBattleOpenManage_IE(btnIconExBattle, questList[0]));
                }
                else
                {
                    // One second is subtracted, so an end of 00:00:00 is displayed as 23:59 on the
                    // previous day.
                    DateTime dt = questList[0].EndTimeDT - new TimeSpan(0, 0, 1);
                    btnIconExBattle.SetRemainingTimeStr(string.Format("{0}まで", dt.ToString("yyyy/MM/dd HH:mm")));
                }
            }
        }
    }

    /// <summary>
    /// クライシスアイコン生成
    /// </summary>
    private void CreateRaidQuestIcon()
    {
        // オープン中のＸクライシスがあれば表示。なければ一番最近のクライシス
        List<QuestEx> questList = QuestData.GetOpenRaidQuestDataList();
        // Falls back to the most recent raid so an icon still appears between raids. The tap
        // handler checks the time again when tapped.
        if (questList == null || questList.Count <= 0)
        {
            questList = QuestData.GetMostRecentRaidQuestDataList();
        }

        // データがある時だけ表示
        if (questList != null && questList.Count > 0)
        {
            QuestEx questData = questList[0];
            // Decides open or ended at tap time using the window start <= now < end. An ended raid
            // shows a notice and then reloads the town.
            GameObject clone = CreateTownIcon(questData.AssetPath, questData, true, () =>
            {
                DateTime now = NetworkManager.ServerTime;

                // クライシス開催中
                if (questData.StartTimeDT <= now && now < questData.EndTimeDT)
                {
                    GameObject obj = InstantiatePrefab(gameObject, "MultiRaid_DifficultChoice3");
                    obj.GetComponent<TownQuestRaid>().Init(questList, false);
                }
                // 終了している
                else
                {
                    PopupOK popup = PopupManager.Create<PopupOK>("PopupOK");
                    popup.Init("Xクライシスは終了しています。", SceneLoader_Town.Load);
                }
            });

            // A null clone gives a null component, which makes RaidOpenManage_IE exit at once.
            TownBtnIconRaid btnIconRaid = clone != null ? clone.GetComponent<TownBtnIconRaid>() : null;

            // クライシス日時の取得
            StartCoroutine(RaidOpenManage_IE(btnIconRaid, questList[0]));
        }
    }

    /// <summary>
    /// Updates the raid icon every second in three states. Before the start it is disabled and
    /// shows the next start time. While open it is enabled and shows the remaining time. After the
    /// end it shows the ended text and the coroutine stops.
    /// </summary>
    private IEnumerator RaidOpenManage_IE(TownBtnIconRaid btnIconRaid, QuestEx targetQuest)
    {
        if (btnIconRaid == null)
        {
            yield break;
        }

        if (targetQuest == null)
        {
            btnIconRaid.gameObject.SetActive(false);
            yield break;
        }

        // 通信でとってきた日付をDataTimeで変換する。
        DateTime startTime = targetQuest.StartTimeDT;
        DateTime endTime = targetQuest.EndTimeDT;

        bool isOpen = false;
        // はじめのクエストの開設状態を判定。
        if (startTime <= NetworkManager.ServerTime && NetworkManager.ServerTime < endTime)
        {
            isOpen = true;
        }


        // The last branch switches isOpen without waiting, so the open state shows on the next
        // pass. Trace: a raid already over when Start ran fails the first check, lands in that
        // last branch, and on the next pass gets the ended text and exits.
        while (true)
        {
            if (isOpen == true)
            {
                if (startTime <= NetworkManager.ServerTime && NetworkManager.ServerTime < endTime)
                {
                    TimeSpan timeDiff = endTime - NetworkManager.ServerTime;

                    btnIconRaid.SetRemainingTimeStr(GetRemainingTimeStr(timeDiff));
                    btnIconRaid.EnableBtn = true;
                    yield return new WaitForSeconds(1);
                }
                else
                {
                    // ボタンは消さずに終了のテキストを表示
                    btnIconRaid.SetRemainingTimeStr("終了");
                    break;
                }
            }
            else if (NetworkManager.ServerTime < startTime)
            {
                btnIconRaid.EnableBtn = false;

                // The next start is shown as month/day followed by zero-padded hour:minute:second.
                btnIconRaid.SetNextTimeStr(String.Format("次回 {0:D2}/{1:D2} {2:D2}:{3:D2}:{4:D2}", startTime.Month, startTime.Day, startTime.Hour, startTime.Minute, startTime.Second));

                yield return new WaitForSeconds(1);
            }
            else
            {
                isOpen = true;
            }
        }
    }
    /// <summary>
    ///      EXバトルの残り時間表示
    /// </summary>
    /// <returns></returns>
    private IEnumerator ExBattleOpenManage_IE(TownBtnIconExBattle btnIconExBattle, QuestEx questData)
    {
        // Refreshes the EX icon each second while server time is inside the quest window, with the
        // end inclusive, unlike the raid check. Once outside the window, it disables the button,
        // shows the ended text and stops. A quest that has not started yet also takes that ended
        // branch.
        if (btnIconExBattle == null)
        {
            yield break;
        }

        if (questData == null)
        {
            yield break;
        }

        while (true)
        {
            // 開催期間中
            if (questData.StartTimeDT <= NetworkManager.ServerTime && NetworkManager.ServerTime <= questData.EndTimeDT)
            {
                var rankingData = MasterDataManager.Master.m_ranking.GetRankingFromCN(questData.RankingCN);
                DateTime rankingEndTime;
                TimeSpan timeDiff;
                // The ranking master's end_time, when present and parseable, replaces the quest
                // end for the countdown. Otherwise the quest's own end time is used.
                if (rankingData != null && DateTime.TryParse(rankingData.end_time, out rankingEndTime))
                {
                    // マスタのレイドイベント終了を優先
                    timeDiff = rankingEndTime - NetworkManager.ServerTime;
                }
                else
                {
                    timeDiff = questData.EndTimeDT - NetworkManager.ServerTime;
                }

                btnIconExBattle.SetRemainingTimeStr(GetRemainingTimeStr(timeDiff));
                btnIconExBattle.EnableBtn = true;
                yield return new WaitForSeconds(1);
            }
            else
            {
                btnIconExBattle.EnableBtn = false;
                btnIconExBattle.SetNextTimeStr("終了しました。");
                break;
            }
        }
    }

    /// <summary>
    ///     残り時間の文言設定
    /// </summary>
    /// <param name="timeSpan"></param>
    /// <returns></returns>
    private string GetRemainingTimeStr(TimeSpan timeSpan)
    {
        // Shows only the largest nonzero unit, with minutes added after hours. For example, 1 day
        // 5 hours shows days only, 2 hours 30 minutes shows hours and minutes, and 45 seconds
        // shows seconds. A zero or negative span leaves the string empty, since every component is
        // then zero or below.
        string remainingTimeStr = String.Empty;
        int day = timeSpan.Days;
        int hour = timeSpan.Hours;
        int min = timeSpan.Minutes;
        int sec = timeSpan.Seconds;

        if (day > 0)
        {
            remainingTimeStr = String.Format("あと {0}日", day);
        }
        else if (hour > 0)
        {
            remainingTimeStr = String.Format("あと {0}時間{1}分", hour, min);
        }
        else if (min > 0)
        {
            remainingTimeStr = String.Format("あと {0}分", min);
        }
        else if (sec > 0)
        {
            remainingTimeStr = String.Format("あと {0}秒", sec);
        }

        return remainingTimeStr;
    }

    private void LoadSeasonImage()
    {
    }
}
