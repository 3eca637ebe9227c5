/*
 * Builds and runs the exchange shop page, which sorts a list of shop entries into three tabs,
 * fills each tab with item rows and switches which tab's list is visible. Init is the entry point:
 * it groups entries into m_itemList, enables or disables each tab toggle, sorts each group with a
 * per-tab comparison and spawns one row per entry, then refreshes the point and piece counters.
 * InitToggle wires each tab toggle to SetActiveTab and to VisibleNoticeIcon, and both of those
 * read m_itemList, which only Init assigns. VisibleNoticeIcon saves a per-tab time in
 * ObscuredPrefs when a tab is viewed, and CreateItemList reads that time on the next Init to
 * decide whether the tab's update badge shows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using HERO;

public class PageManagerExchange : PageManagerBase
{
    /// <summary>
    /// Label colors for a tab that has entries (fully opaque) versus one that has none (alpha 0.8);
    /// Init picks between them.
    /// </summary>
    [SerializeField]
    private Color sf_defaultTabTextColor = new Color(0, 0, 0, 1);
    [SerializeField]
    private Color sf_offTabTextColor = new Color(0, 0, 0, 0.8f);

    /// <summary>
    /// Outline colors paired with the label colors above, chosen by the same rule.
    /// </summary>
    [SerializeField]
    private Color sf_defaultTabTextOutlineColor = new Color(1, 1, 1, 1);
    [SerializeField]
    private Color sf_offTabTextOutlineColor = new Color(1, 1, 1, 0.8f);

    /// <summary>
    /// None is never placed into m_itemList, and none of the name tables below has a None key, so
    /// loops over every enum value skip it.
    /// </summary>
    public enum ExchangePageTabType
    {
        None = 0,
        Item,       // アイテムタブ
        Energy,     // エナジータブ
        Limited,    // 公式イベント
    };

    /// <summary>
    /// Per-tab ObscuredPrefs keys holding the last time the tab was viewed; a tab without a key
    /// here gets no badge and no rows from CreateItemList.
    /// </summary>
    private readonly Dictionary<ExchangePageTabType, System.String> s_noticePrefsKeys = new Dictionary<ExchangePageTabType, System.String>()
    {
        // Prefsの値更新タイミングはタブが押されたタイミング
        { ExchangePageTabType.Item, "HERO2_Exchange_Item" },
        { ExchangePageTabType.Energy, "HERO2_Exchange_Energy" },
        { ExchangePageTabType.Limited, "HERO2_Exchange_Limited" },
    };

    /// <summary>
    /// Comparison used by Init to sort each tab's entries before the rows are spawned.
    /// </summary>
    private readonly Dictionary<ExchangePageTabType, System.Comparison<ShopInfoData>> s_shopInfoDataSortCompareFuncs = new Dictionary<ExchangePageTabType, System.Comparison<ShopInfoData>>()
    {
        { ExchangePageTabType.Item, CompareShopInfoDataItem },
        { ExchangePageTabType.Energy, CompareShopInfoDataEnergy },
        { ExchangePageTabType.Limited, CompareShopInfoDataLimited },
    };

    /// <summary>
    /// Root objects whose active state SetActiveTab toggles so that only the chosen tab's list
    /// shows.
    /// </summary>
    private readonly Dictionary<ExchangePageTabType, string> s_listRootNodeName = new Dictionary<ExchangePageTabType, string>()
    {
        { ExchangePageTabType.Item, "@ItemList" },
        { ExchangePageTabType.Energy, "@EnergyList" },
        { ExchangePageTabType.Limited, "@LimitedList" },
    };

    /// <summary>
    /// Parent objects under which CreateItemList spawns rows and InitCounterSelectorAll looks for
    /// them.
    /// </summary>
    private readonly Dictionary<ExchangePageTabType, string> s_contentParentNodeName = new Dictionary<ExchangePageTabType, string>()
    {
        { ExchangePageTabType.Item, "@ItemExchangeContent" },
        { ExchangePageTabType.Energy, "@EnergyExchangeContent" },
        { ExchangePageTabType.Limited, "@LimitedExchangeContent" },
    };

    /// <summary>
    /// Toggle object per tab; also acts as the filter for which enum values count as real tabs.
    /// </summary>
    private readonly Dictionary<ExchangePageTabType, string> s_tabRootNodeName = new Dictionary<ExchangePageTabType, string>()
    {
        { ExchangePageTabType.Item, "@ItemTab" },
        { ExchangePageTabType.Energy, "@EnergyTab" },
        { ExchangePageTabType.Limited, "@LimitedTab" },
    };

    /// <summary>
    /// Entries grouped by tab; Init only adds a key together with its first entry, so every key
    /// present has at least one entry.
    /// </summary>
    private Dictionary<ExchangePageTabType, List<ShopInfoData>> m_itemList;

    /// <summary>
    /// Returns 0 for a tab with no key, which SetActiveTab treats as an empty tab.
    /// </summary>
    public int GetItemCount(ExchangePageTabType type)
    {
        if (false == m_itemList.ContainsKey(type))
        {
            return 0;
        }
        return m_itemList[type].Count;
    }

    // ソート比較関数(item)
    public static int CompareShopInfoDataItem(ShopInfoData a, ShopInfoData b)
    {
        // Lower display_order sorts first: display_order 3 against 5 gives -2, so a comes before
        // b.
        int value = a.shop.display_order - b.shop.display_order;
        // ゼロじゃなければ返して終わる
        if (0 != value)
        {
            return value;
        }

        // If either entry has no goods there is nothing further to compare, so the two count as
        // equal.
        if (false == a.shop_goods.Any() || false == b.shop_goods.Any())
        {
            return 0;
        }

        // Ties on display_order fall back to the content_cn of the first good, smaller first.
        return a.shop_goods[0].content_cn - b.shop_goods[0].content_cn;
    }

    // ソート比較関数(energy)
    public static int CompareShopInfoDataEnergy(ShopInfoData a, ShopInfoData b)
    {
        // Energy entries use exactly the same ordering as item entries.
        return CompareShopInfoDataItem(a, b);
    }

    // ソート比較関数(limited)
    public static int CompareShopInfoDataLimited(ShopInfoData a, ShopInfoData b)
    {
        // Same display_order rule as the item comparison, checked first.
        int value = a.shop.display_order - b.shop.display_order;
        // ゼロじゃなければ返して終わる
        if (0 != value)
        {
            return value;
        }

        // end_time is compared as a string only when both sides have one; otherwise value stays 0
        // and the comparison falls through to the shop id, smaller first.
        if (false == string.IsNullOrEmpty(a.shop.end_time) && false == string.IsNullOrEmpty(b.shop.end_time))
        {
            // 終了時間
            value = System.String.Compare(a.shop.end_time, b.shop.end_time);
        }

        // ゼロじゃなければ返して終わる
        if (0 != value)
        {
            return value;
        }

        // ID
        return a.shop.id - b.shop.id;
    }

    /// <summary>
    /// Must run before the tabs are used, since it creates m_itemList and spawns all rows; calling
    /// it again replaces m_itemList but adds rows to the existing parents.
    /// </summary>
    public void Init(List<ShopInfoData> exchange_List, Shop_ExchangeScene parentScene)
    {
        ParentScene = parentScene;
        m_itemList = new Dictionary<ExchangePageTabType, List<ShopInfoData>>();

        foreach (var shopdata in exchange_List)
        {
            ExchangePageTabType setType = ExchangePageTabType.None;

            // 公式イベントの交換
            if (shopdata.shop.start_time != null && shopdata.shop.end_time != null)
            {
                // An entry with both start_time and end_time set goes to Limited regardless of its
                // goods.
                setType = ExchangePageTabType.Limited;
            }
            else
            {
                // アイテム交換・エナジー交換
                switch (shopdata.shop_goods[0].content_type)
                {
                    // Otherwise the first good's content_type decides the tab: 30 goes to Item, 50
                    // to Energy, and any other value leaves None so the entry is dropped.
                    case 30:
                        {
                            setType = ExchangePageTabType.Item;
                        }
                        break;
                    case 50:
                        {
                            setType = ExchangePageTabType.Energy;
                        }
                        break;

                    default:
                        break;
                }
            }

            // Only entries that got a real tab are stored.
            if (System.Enum.IsDefined(typeof(ExchangePageTabType), setType) &&
                ExchangePageTabType.None != setType)
            {
                // タイプが存在しなければ作る
                if (false == m_itemList.ContainsKey(setType))
                {
                    m_itemList.Add(setType, new List<ShopInfoData>());
                }
                m_itemList[setType].Add(shopdata);
            }
        }

        // 各タブコンテンツ作成
        foreach (var type in System.Enum.GetValues(typeof(ExchangePageTabType)))
        {
            // Walks the enum in declared order, so tabs are handled Item, Energy, Limited.
            ExchangePageTabType tabType = (ExchangePageTabType)type;

            if (false == s_tabRootNodeName.ContainsKey(tabType))
            {
                continue;
            }

            string tabRootName = s_tabRootNodeName[tabType];

            // A tab with no entries keeps its toggle but cannot be clicked, and no rows are built
            // for it.
            if (null == m_itemList ||
                false == m_itemList.ContainsKey(tabType) ||
                false == m_itemList[tabType].Any())
            {
                // 交換したい依頼がないので使用不可にする
                this.GetComponentFromName<Toggle>(tabRootName).interactable = false;

                // 交換依頼がなかった場合のタブモブのコンポーネント部分
                this.GetComponentFromName<Text>("LimitedText").color = sf_offTabTextColor;
                this.GetComponentFromName<Outline>("LimitedText").effectColor = sf_offTabTextOutlineColor;
                continue;
            }

            // 交換したい依頼があるので使用可能にする
            this.GetComponentFromName<Toggle>(tabRootName).interactable = true;

            // Every tab in the loop recolors the same LimitedText label, so the last tab handled
            // (Limited) decides its final color.
            this.GetComponentFromName<Text>("LimitedText").color = sf_defaultTabTextColor;
            this.GetComponentFromName<Outline>("LimitedText").effectColor = sf_defaultTabTextOutlineColor;

            // コンテンツを生成する儀式
            var itemList = m_itemList[tabType];
            if (itemList == null)
            {
                continue;
            }

            // List.Sort is not stable, so entries the comparison treats as equal may end up in any
            // order.
            if (s_shopInfoDataSortCompareFuncs.ContainsKey(tabType))
            {
                itemList.Sort(s_shopInfoDataSortCompareFuncs[tabType]);
            }

            // コンテンツのルートを取得
            string contentParentName = string.Empty;
            // If the tab has no content parent name, the empty name is passed on and
            // CreateItemList stops when it gets a null parent.
            if (s_contentParentNodeName.ContainsKey(tabType))
            {
                contentParentName = s_contentParentNodeName[tabType];
            }
            CreateItemList(itemList, this.GetComponentFromName<Transform>(contentParentName), tabType);
        }

        // Counters are refreshed after the lists exist because UpdateEventPoint reads the Limited
        // group.
        UpdateEventPoint();
        UpdateFactorPiece();
    }

    /// <summary>
    /// Adds listeners without removing old ones, so calling it twice makes each toggle change run
    /// twice.
    /// </summary>
    public void InitToggle()
    {
        foreach (var type in System.Enum.GetValues(typeof(ExchangePageTabType)))
        {
            ExchangePageTabType tabType = (ExchangePageTabType)type;

            if (false == s_tabRootNodeName.ContainsKey(tabType))
            {
                continue;
            }

            string tabRootName = s_tabRootNodeName[tabType];

            // トグル取得
            Toggle toggle = this.GetComponentFromName<Toggle>(tabRootName);
            if (null != toggle)
            {
                // Turning a toggle on switches to its tab; the call below runs on both on and off,
                // so leaving a tab also records its viewed time.
                toggle.onValueChanged.AddListener((value) =>
                {
                    if (value)
                    {
                        SetActiveTab(tabType);
                    }
                    VisibleNoticeIcon(tabType, false);
                });
            }
        }
    }

    /// <summary>
    /// Builds one tab's rows and decides its update badge; it returns before both steps when the
    /// parent, the tab or its prefs key is missing.
    /// </summary>
    void CreateItemList(List<ShopInfoData> itemList, Transform parent, ExchangePageTabType tabType)
    {
        if (null == parent)
        {
            return;
        }

        if (false == System.Enum.IsDefined(typeof(ExchangePageTabType), tabType) ||
            ExchangePageTabType.None == tabType)
        {
            return;
        }

        string prefsKey = string.Empty;
        if (s_noticePrefsKeys.ContainsKey(tabType))
        {
            prefsKey = s_noticePrefsKeys[tabType];
        }

        if (string.IsNullOrEmpty(prefsKey))
        {
            return;
        }

        // "First" is returned only when no time has been saved for this key, which marks a tab
        // that has never been viewed.
        string updateTime = ObscuredPrefs.GetString(prefsKey, "First");

        bool isUpdate = false;
        // A tab never viewed always shows its badge.
        if (updateTime == "First")
        {
            // 初回起動時はTrue
            isUpdate = true;
        }
        else
        {
            // Otherwise the badge shows if any entry with a start_time has the saved time string
            // comparing greater than that start_time, using String.CompareTo and requiring a
            // result of exactly 1.
            var updateData = itemList.Find(x => x.shop.start_time != null && updateTime.CompareTo(x.shop.start_time) == 1);
            if (null != updateData)
            {
                isUpdate = true;
            }
        }

        // 更新アイコン表示
        VisibleNoticeIcon(tabType, isUpdate);

        // One row prefab per entry, in the sorted order; a spawned object without ItemBuyListItem
        // is left uninitialized.
        foreach (var item in itemList)
        {
            var exchangeItem = this.InstantiatePrefab(parent.gameObject, "@BaseExchangeItem");
            ItemBuyListItem itemBuyListItem = exchangeItem.GetComponent<ItemBuyListItem>();
            if (null != itemBuyListItem)
            {
                itemBuyListItem.ExchangeItem_Init(item, this);
            }
        }
    }

    /// <summary>
    /// Adds changeCount to buy_count on the first entry whose shop id matches, then stops searching
    /// the remaining tabs.
    /// </summary>
    public override void IncrementBuyCount(int shop_id, int changeCount)
    {
        foreach (var item in m_itemList)
        {
            if (null == item.Value)
            {
                continue;
            }

            var value = item.Value.Find(x => x.shop.id == shop_id);
            if (null != value)
            {
                value.buy_count += changeCount;
                break;
            }
        }
    }

    /// <summary>
    /// Shows the event point total only when some Limited entry names a ranking point item;
    /// otherwise hides the whole point display.
    /// </summary>
    public void UpdateEventPoint()
    {
        int eventPointId = 0;
        bool enableEvent = m_itemList.ContainsKey(ExchangePageTabType.Limited);
        if (enableEvent)
        {
            // 最初に見つかったランキングPtIdを取得
            foreach (ShopInfoData shopInfo in m_itemList[ExchangePageTabType.Limited])
            {
                // The first Limited entry with a nonzero ranking_pt_item_cn wins; later ones are
                // ignored.
                if (0 != shopInfo.shop.ranking_pt_item_cn)
                {
                    eventPointId = shopInfo.shop.ranking_pt_item_cn;
                    break;
                }
            }
        }

        if (0 != eventPointId)
        {
            var eventIcon = this.GetComponentFromName<Transform>("@EXPointIcon").GetComponent<LoadApplyImage>();
            eventIcon.ItemLoadApply(eventPointId, "", null);

            this.GetComponentFromName<Transform>("EXBattlePointBg").gameObject.SetActive(true);
            // The format groups thousands with commas and shows no decimals, so 12345 is shown as
            // "12,345".
            this.GetComponentFromName<Text>("@PossessionPointNum").text = string.Format("{0:#,0}", HERO.Net.HERONetwork.ItemInfo.GetCountFromCN(eventPointId));
        }
        else
        {
            this.GetComponentFromName<Transform>("EXBattlePointBg").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the held count for content number 5 with the same thousands grouping.
    /// </summary>
    public void UpdateFactorPiece()
    {
        this.GetComponentFromName<Text>("@PossessionPieceNum").text = string.Format("{0:#,0}",
            HERO.Net.HERONetwork.ItemInfo.GetCountFromCN(5)
            );
    }

    /// <summary>
    /// キャラ一覧ボタン
    /// </summary>
    public void CharacterListButton_OnClick()
    {
        // Plays the button sound before handing off to the character list scene.
        SEManager.Play("se101");
        SceneLoader_CharacterList.Load();
    }

    /// <summary>
    /// 更新アイコンの制御
    /// </summary>
    /// <param name="tabType"></param>
    /// <param name="visible"></param>
    private void VisibleNoticeIcon(ExchangePageTabType tabType, bool visible)
    {
        // Unknown tabs such as None leave the icon name empty.
        string noticeIconName = string.Empty;

        switch (tabType)
        {
            case ExchangePageTabType.Item:
                noticeIconName = "@ItemTabNoticeIcon";
                break;
            case ExchangePageTabType.Energy:
                noticeIconName = "@EnergyTabNoticeIcon";
                break;
            case ExchangePageTabType.Limited:
                noticeIconName = "@LimitedTabNoticeIcon";
                break;
            default:
                break;
        }

        var noticeIcon = this.GetComponentFromName<RectTransform>(noticeIconName);
        if (null != noticeIcon)
        {
            noticeIcon.gameObject.SetActive(visible);
        }

        // タブを切ったタイミングで表示された依頼の日時を保持する
        if (false == visible && s_noticePrefsKeys.ContainsKey(tabType))
        {
            // Saves the current server time as this tab's viewed time whenever its badge is
            // hidden; CreateItemList compares against this string on the next Init.
            string key = s_noticePrefsKeys[tabType];
            ObscuredPrefs.SetString(key, HERO.Net.NetworkManager.ServerTime.ToString("yyyy -MM-dd HH:mm:ss"));
        }

        // The parent scene's exchange badge stays on while any tab with entries has no saved time
        // at all.
        bool isClearAllNotice = true;
        foreach (var item in s_noticePrefsKeys)
        {
            string key = item.Value;
            string updateTime = ObscuredPrefs.GetString(key, string.Empty);
            // Unlike CreateItemList, this read uses an empty default, so a missing key counts as
            // never viewed here.
            if (true == string.IsNullOrEmpty(updateTime) && true == m_itemList.ContainsKey(item.Key) && m_itemList[item.Key].Any())
            {
                isClearAllNotice = false;
                break;
            }
        }

        // The parent scene is optional; without one, the saved times are still written.
        if (null != ParentScene)
        {
            ParentScene.VisibleExchangeTabNoticeIcon(!isClearAllNotice);
        }
    }

    /// <summary>
    /// タブ切り替え
    /// </summary>
    /// <param name="tabType"></param>
    /// <param name="isPlaySE"></param>
    public void SetActiveTab(ExchangePageTabType tabType, bool isPlaySE = true)
    {
        // Requests for tabs without a toggle, including None, are ignored.
        if (false == s_tabRootNodeName.ContainsKey(tabType))
        {
            return;
        }

        // An empty tab is replaced by the first tab, in enum order, that has a key in m_itemList;
        // for example, with Item empty and both Energy and Limited present, Energy is shown.
        if (GetItemCount(tabType) <= 0)
        {
            // アイテムがゼロ個なら
            if (null == m_itemList || m_itemList.Any() == false)
            {
                return;
            }

            ExchangePageTabType setTab = ExchangePageTabType.None;
            foreach (var type in System.Enum.GetValues(typeof(ExchangePageTabType)))
            {
                var tabtype = (ExchangePageTabType)type;
                // A key in m_itemList is enough here, because Init only adds a key together with
                // an entry.
                if (m_itemList.ContainsKey(tabtype) && m_itemList.Any())
                {
                    setTab = tabtype;
                    break;
                }
            }
            if (ExchangePageTabType.None == setTab)
            {
                // できることがない
                return;
            }

            tabType = setTab;
        }

        // タブボタン切り替え
        var toggle = this.GetComponentFromName<Toggle>(s_tabRootNodeName[tabType]);
        // If the toggle was off and InitToggle's listener is attached, setting isOn raises
        // onValueChanged, which calls back into this method for the same tab; that nested call
        // finds the toggle already on.
        if (toggle)
        {
            toggle.isOn = true;
        }

        // タブコンテンツ切り替え
        foreach (var list in s_listRootNodeName)
        {
            // Exactly one list root ends up active: the one whose key matches the chosen tab.
            var liast = this.GetComponentFromName<Transform>(list.Value);
            if (null != liast)
            {
                liast.gameObject.SetActive(tabType == list.Key);
            }
        }

        // isPlaySE lets callers switch tabs silently, for example when setting the first tab.
        if (isPlaySE)
        {
            SEManager.Play("se105");
        }
    }

    /// <summary>
    /// バックボタンの状態更新
    /// </summary>
    /// <param name="backSceneType"></param>
    public void UpdateBackButton(SceneLoader_Shop_Exchange.BackSceneType backSceneType)
    {
        // Old handlers are removed first so repeated calls do not stack several navigation actions
        // on one button.
        this.GetComponentFromName<Button>("@BackButton").onClick.RemoveAllListeners();

        switch (backSceneType)
        {
            case SceneLoader_Shop_Exchange.BackSceneType.None:
                {
                    this.GetComponentFromName<Button>("@BackButton").gameObject.SetActive(false);
                }
                break;
            case SceneLoader_Shop_Exchange.BackSceneType.Ranking:
                {
                    // モーダル表示用データを保持しておく
                    var rankingData = HERO.Net.Master.MasterDataManager.Master.m_ranking.GetLatestRankingData();
                    // The ranking and battle data are read once here, when the button is set up,
                    // and the click uses those captured values.
                    var exBattleData = HERO.Net.Master.MasterDataManager.Master.m_ex_battle.GetDataRankingFromTradeEnd();

                    // Ranking and Home each attach one handler and show the button; None hides it.
                    this.GetComponentFromName<Button>("@BackButton").onClick.AddListener(
                        () =>
                        {
                            SEManager.Play("se101");
                            SceneLoader_Town.LoadFromRanking(rankingData, exBattleData);
                        });

                    this.GetComponentFromName<Button>("@BackButton").gameObject.SetActive(true);
                }
                break;
            case SceneLoader_Shop_Exchange.BackSceneType.Home:
                {
                    this.GetComponentFromName<Button>("@BackButton").onClick.AddListener(
                        () =>
                        {
                            SEManager.Play("se101");
                            SceneLoader_Home.Load();
                        });

                    this.GetComponentFromName<Button>("@BackButton").gameObject.SetActive(true);
                }
                break;
            // Any other value leaves the button's visibility unchanged, with no handler attached.
            default:
                break;
        }
    }

    /// <summary>
    /// 購入個数選択スクロールを全て未選択に初期化する
    /// </summary>
    public void InitCounterSelectorAll()
    {
        // Goes through every tab with a content parent, whether or not it has entries.
        foreach (var index in System.Enum.GetValues(typeof(ExchangePageTabType)))
        {
            ExchangePageTabType tabType = (ExchangePageTabType)index;
            string contentName = string.Empty;

            if (false == s_contentParentNodeName.ContainsKey(tabType))
            {
                continue;
            }

            contentName = s_contentParentNodeName[tabType];
            var tabContent = this.GetComponentFromName<Transform>(contentName);
            if (null == tabContent)
            {
                continue;
            }

            // Only direct children of the content parent are checked, which is where
            // CreateItemList puts each row.
            foreach (Transform content in tabContent)
            {
                var item = content.GetComponent<ItemBuyListItem>();
                if (null != item)
                {
                    item.InitCounterSelector();
                }
            }
        }
    }
}
