/*
 * Drives the shop page. Init sorts a shop list into soul, item and system lists by the content
 * type of each entry's first goods. It then builds one row per visible soul or item entry and
 * picks the box-expansion offer from the system list. Later purchases update those lists by shop
 * id through ChangeParamOfList, IncrementBuyCount and the Decrease methods. The box button checks
 * the capacity cap and the user's money, confirms through a popup and sends a ReqShopBuy from a
 * coroutine. A server-time string saved under Shop_UpdateKey when the item panel opens is compared
 * with item start times on the next build, to light the parent scene's notice icons.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using HERO;
using HERO.Net;
using HERO.Net.ServerDefine;
using HERO.Net.Master;
using UnityEngine.UI;
using System.Linq;

public class PageManagerShop : PageManagerBase
{
    /////////////////// 
    // inner class
    [Serializable]
    private class LimitationShopItem
    {
        [SerializeField]
        private ItemCN item_cn;
        [SerializeField]
        private List<MstQuestRank.Type> questRankType;

        public ItemCN ItemCN
        {
            get { return item_cn; }
        }

        public List<MstQuestRank.Type> QuestRankType
        {
            get { return questRankType; }
        }
    }

    [SerializeField]
    private List<LimitationShopItem> s_limitationByRankItem; // !=null:ランク制限アイテムr

    /////////////////// 
    // public
    public List<ShopInfoData> HeroSoulList = new List<ShopInfoData>(); //英雄の魂リスト
    public List<ShopInfoData> ItemList_shop = new List<ShopInfoData>(); //ショップリスト
    public List<ShopInfoData> SystemList_shop = new List<ShopInfoData>();
    /// <summary>
    /// ObscuredPrefs key for the server time string written by ItemPurchaseButton_OnClick and read
    /// by CreateItemList; while it is absent the read falls back to "First".
    /// </summary>
    public static string Shop_UpdateKey = "HERO2_Shop_Update";

    /////////////////// 
    // private
    private ShopInfoData BoxExpand_data = new ShopInfoData(); //Box拡張枠

    /// <summary>
    /// Can only hide the sale icon: it is turned off when no soul row under the content reports
    /// IsSale, while Start is what turns it on during sale time.
    /// </summary>
    public void SaleCheck()
    {
        bool hasSale = false;

        // GetComponentsInChildren without the includeInactive flag looks only at active rows.
        foreach (SoulPurchaseListItem content
            in GetComponentFromName<RectTransform>("@SoulPurchaseContent", true).GetComponentsInChildren<SoulPurchaseListItem>()) {

            if (content.IsSale) {
                hasSale = true;
                break;
            }
        }

        if (!hasSale) {
            GetComponentFromName<RectTransform>("@SALE_Icon", true).gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        // Shows the current box capacity, shows the sale icon during sale time, then gives both
        // close buttons their default behaviour.
        BoxNumUpdate();

        if (MasterDataManager.Master.m_shop.IsSaleTime()) {
            GetComponentFromName<RectTransform>("@SALE_Icon", true).gameObject.SetActive(true);
        }

        UpdateSoulBackButton();
        UpdateItemBackButton();
    }

    public void Init(List<ShopInfoData> shopList, Shop_ExchangeScene parentScene)
    {
        ParentScene = parentScene;
        // Entries are sorted by the content type of their first goods only, so each entry needs at
        // least one goods row; entries of any other type are dropped.
        for (int i = 0; i < shopList.Count; i++) {

            switch (shopList[i].shop_goods[0].content_type) {
            case (int)ContentType.SOUL:
                HeroSoulList.Add(shopList[i]);
                break;

            case (int)ContentType.ITEM:
            case (int)ContentType.EQUIP:
                ItemList_shop.Add(shopList[i]);
                break;

            case (int)ContentType.SYSTEM:
                SystemList_shop.Add(shopList[i]);
                break;
            }
        }

        if (HeroSoulList != null) {
            CreateHeroSoulList();
        }

        if (ItemList_shop != null) {
            CreateItemList();
        }

        if (SystemList_shop != null) {
            CreateSystemList();
        } else {
            GetComponentFromName<Button>("BoxExpandButton", true).interactable = false;
        }
        // The box button is wired even when no offer was found; the click handler then returns
        // early.
        SetButtonActionBoxExpand();
    }

    private void CreateHeroSoulList()
    {
        // Orders by pickup descending, then display_order ascending, then id; e.g. pickup 1 comes
        // before pickup 0, and two pickup-0 entries with display_order 2 and 5 come in that order.
        HeroSoulList.Sort((a, b) => {
            var result = b.shop.pickup - a.shop.pickup;
            if (result != 0) return result;

            result = a.shop.display_order - b.shop.display_order;
            if (result != 0) return result;

            return a.shop.id - b.shop.id;
        });

        bool isSale = MasterDataManager.Master.m_shop.IsSaleTime();

        // Iterates a copy because RemoveAll changes HeroSoulList, and changing the list being
        // enumerated would throw on the next step.
        foreach (ShopInfoData data in HeroSoulList.ToList()) {
            // limit_buy is nullable and null means no cap. With limit_buy 3 and buy_count 3 the
            // offer is sold out, and every entry sharing its product_id is removed, not only this
            // one.
            if (data.shop.limit_buy != null && data.shop.limit_buy <= data.buy_count) {
                HeroSoulList.RemoveAll((a) => { return a.shop.product_id == data.shop.product_id; });
            }
        }

        foreach (ShopInfoData info in HeroSoulList) {
            GameObject soulPurchaseItem = InstantiatePrefab(GetComponentFromName<RectTransform>("@SoulPurchaseContent", true).gameObject, "@BaseSoulPurchaseItem");
            soulPurchaseItem.GetComponent<SoulPurchaseListItem>().Init(info, isSale, this);
        }

        // Runs after the rows exist so their IsSale flags can be read.
        SaleCheck();
    }

    /// <summary>
    /// アイテム購入リストの作成
    /// </summary>
    private void CreateItemList()
    {
        ItemList_shop.Sort((a, b) => {
            var result = a.shop.display_order - b.shop.display_order;
            if (result != 0) return result;

            return a.shop.id - b.shop.id;
        });

        // "First" comes back when the key has never been written, and it sends the check below to
        // the branch that lights the notice icons unconditionally.
        string lastTimestamp = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString(Shop_UpdateKey, "First");
        
        foreach (ShopInfoData info in ItemList_shop) {
            // Rank-limited items get no row but stay in ItemList_shop, so the new-item check below
            // still looks at them; equipment entries skip CanBuyItem.
            if (info.shop_goods[0].content_type == (int)ContentType.ITEM
             && !CanBuyItem(info.shop_goods[0].content_cn)) {
                continue;
            }

            GameObject ItemPurchaseItem = InstantiatePrefab(GetComponentFromName<RectTransform>("@ItemPurchaseContent", true).gameObject, "@BasePurchaseItem");
            ItemPurchaseItem.GetComponent<ItemBuyListItem>().Purchase_Init(info, this);
        }

        if (ParentScene != null) {
            if (lastTimestamp != "First") {
                foreach (ShopInfoData data in ItemList_shop) {
                    if (data.shop.start_time == null) continue;
                    // The stored value uses the zero-padded yyyy-MM-dd HH:mm:ss layout, whose text
                    // order follows time order; an item whose start_time sorts after it counts as
                    // new, and one such item is enough to light both icons.
                    if (lastTimestamp.CompareTo(data.shop.start_time) < 0) {
                        ParentScene.GetComponentFromName<RectTransform>("@ShopNoticeIcon", true).gameObject.SetActive(true);
                        ParentScene.GetComponentFromName<RectTransform>("@ShopItemNoticeIcon", true).gameObject.SetActive(true);
                        break;
                    }
                }

            } else {
                ParentScene.GetComponentFromName<RectTransform>("@ShopNoticeIcon", true).gameObject.SetActive(true);
                ParentScene.GetComponentFromName<RectTransform>("@ShopItemNoticeIcon", true).gameObject.SetActive(true);
            }
            
        }
    }

    private void CreateSystemList()
    {
        foreach(ShopInfoData info in SystemList_shop) {
            // Keeps the first system entry whose first goods is FACTOR_CNT_MAX and stops; later
            // matches are ignored.
            if(info.shop_goods[0].content_cn == (int)SystemContents.CN.FACTOR_CNT_MAX) {
                BoxExpand_data = info;
                return;
            } 
        }
    }

    //魂購入エリアの表示・非表示
    public void SetVisibleSoulPurchaseList(bool visible, bool isSoundSE)
    {
        // isSoundSE false lets a restore open the panel silently, as Shop_ExchangeScene does when
        // returning from gasha.
        if(isSoundSE)
            SEManager.Play("se101");

        var go = GetComponentFromName<RectTransform>("@SoulPurchaseScrollview", true).gameObject;
        go.SetActive(visible);
    }

    public void SetVisibleSoulPurchaseList(bool visible)
    {
        // Plays the sound.
        SetVisibleSoulPurchaseList(visible, true);
    }

    /// <summary>
    /// アイテム交換UIが表示された時の処理
    /// </summary>
    public void ItemPurchaseButton_OnClick()
    {
        // Saving the server time now means items whose start_time is at or before this moment no
        // longer count as new the next time CreateItemList runs.
        SEManager.Play("se101");

        // タップしたらポイントを保存
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(Shop_UpdateKey, NetworkManager.ServerTime.ToString("yyyy-MM-dd HH:mm:ss"));

        var go = GetComponentFromName<RectTransform>("@ItemPurchaseScrollview", true).gameObject;
        go.SetActive(true);

        if (ParentScene != null) {
            // Hides both notice icons that CreateItemList may have lit.
            ParentScene.GetComponentFromName<RectTransform>("@ShopNoticeIcon", true).gameObject.SetActive(false);
            ParentScene.GetComponentFromName<RectTransform>("@ShopItemNoticeIcon", true).gameObject.SetActive(false);
        }
    }

    //BOX拡張枠のボタンのセットアップ
    private void SetButtonActionBoxExpand()
    {
        // The lookup may yield null, for example when the button has no ButtonEx; then no click
        // action is attached.
        ButtonEx buttonEx = this.GetComponentFromName<ButtonEx>("BoxExpandButton", true);
        if (buttonEx == null) {
            return;
        }
        buttonEx.AddOnClickAction(BoxExpandButton_OnClick, 0);
    }

    public void BoxExpandButton_OnClick()
    {
        // Still the default instance when CreateSystemList found no offer.
        if (BoxExpand_data.shop == null || BoxExpand_data.shop_goods == null) {
            return;
        }

        // The new capacity must stay within 1000. With BoxmaxEnergy 980, an offer of 20 passes
        // (1000); with 990 it shows the limit popup instead.
        if (HERONetwork.UserData.BoxmaxEnergy + BoxExpand_data.shop_goods[0].num <= 1000) {
            // Money left after paying the price. For example, PayMoney 50 with a price of 60 gives
            // -10, so the yes/no popup offers to jump to the soul purchase page.
            if (HERONetwork.UserData.PayMoney - MasterDataManager.Master.m_price.GetDataFromCN(BoxExpand_data.shop.price_cn).num < 0) //Moneyが足りない場合
            {
                SEManager.Play("se103");
                PopupManager.Create<PopupYN>("PopupYN").Init("英雄魂が不足しています。\n\n英雄魂購入画面に移動しますか？",
                    () =>
                    {
                        if (ParentScene != null) {
                            // Finds this page again through the parent scene's @ShopPage and opens
                            // the soul list there.
                            ParentScene.GetComponentFromName<PageManagerShop>("@ShopPage", true).OpenBuySoulPage();
                        }
                    }, null);
            } else //Moneyが足りてる場合
              {
                SEManager.Play("se101");
                if (ParentScene != null) {
                    // The parent's filter is turned on here and the cancel callback turns it off;
                    // the confirm path goes through ShopBuy instead, whose handlers call
                    // FilterSwitch(false) on this page.
                    ParentScene.FilterSwitch(true);
                }
                PopupManager.Create<RollPopUp>("@RollConfirmPopUp", null).BoxExpand_Init(BoxExpand_data,
                    () =>
                    {
                        StartCoroutine(ShopBuy(BoxExpand_data));
                    },
                    () =>
                    {
                        if (ParentScene != null) {
                            ParentScene.FilterSwitch(false);
                        }
                    }
                );
            }
        } else {
            SEManager.Play("se103");
            PopupManager.Create<PopupOK>("PopupOK").Init("ファクターBOXの拡張枠は\n上限に達しています。", null);
        }
    }

    private IEnumerator ShopBuy(ShopInfoData data)
    {
        // Builds a single-unit purchase request for the given offer.
        ReqShopBuy api = new ReqShopBuy();
        api.shop_cn = data.shop.shop_cn;
        api.approach = 1;
        api.change_cnt = 1;

        // Runs when the request finishes. On success, the capacity label is refreshed only after
        // the user dismisses the success popup.
        api.OnFinishEvent += (isError) =>
        {
            if (isError == false) {
                SEManager.Play("se104");
                PopupManager.Create<PopupOK>("PopupOK").Init("BOXを拡張しました。",
                    () =>
                    {
                        BoxNumUpdate(); // Boxの数量を更新する
                        FilterSwitch(false);
                    });

            } else {
                FilterSwitch(false);
                UnityEngine.Debug.LogError("api.shop_cn : " + api.shop_cn + "  うまくいきませんでした");
            }
        };
        NetworkManager.ConnectBy(api);

        // Keeps the coroutine alive while NetworkManager reports a request in progress; the result
        // itself arrives through OnFinishEvent.
        while (NetworkManager.IsExec) {
            yield return null;
        }
    }

    //決済手段ボタンのセットアップ
    public void SettlementMethodButton_OnClick()
    {
        SEManager.Play("se101");
        WebViewManager.Open(WebViewURLType.PaymentServicesAct);
    }

    //特定商取引法に基づく表記ボタンのセットアップ
    public void TransactionLawButton_OnClick()
    {
        SEManager.Play("se101");
        WebViewManager.Open(WebViewURLType.ActOnSpecifiedCommercialTransactions);
    }

    private void BoxNumUpdate()
    {
        Text nowBoxNumText = GetComponentFromName<Text>("@NowBoxNum", true);
        // #,0 groups thousands, e.g. 1200 shows as 1,200.
        nowBoxNumText.text = $"現在のBOX数容量  {HERONetwork.UserData.BoxmaxEnergy:#,0}枚";
    }

    /// <summary>
    /// 購入回数の変更を反映
    /// </summary>
    public void ChangeParamOfList(int shop_id)
    {
        // Adds one purchase to the first soul entry with this shop id; the item list is searched
        // only when no soul entry matched.
        bool item_flg = false;
        foreach (ShopInfoData info in HeroSoulList) {
            if (info.shop.id == shop_id) {
                info.buy_count += 1;
                item_flg = true;
                break;
            }
        }

        if (item_flg == false) {
            foreach (ShopInfoData info in ItemList_shop) {
                if (info.shop.id == shop_id) {
                    info.buy_count += 1;
                    break;
                }
            }
        }

    }

    public void DecreaseHeroSoulList(int id)
    {
        // The break right after Remove is needed, because continuing a foreach over a List that
        // has changed throws InvalidOperationException; only the first entry with the id is
        // removed.
        foreach(var item in HeroSoulList) {
            if(item.shop.id == id) {
                HeroSoulList.Remove(item);
                break;
            }
        }
    }

    public void DecreaseItemList(int id)
    {
        // Same pattern as DecreaseHeroSoulList: only the first match is removed, and the break
        // avoids enumerating a changed list.
        foreach (var item in ItemList_shop) {
            if (item.shop.id == id) {
                ItemList_shop.Remove(item);
                break;
            }
        }
    }

    //==============================
    // チュートリアル関数
    public void OpenBuySoulPage()
    {
        // Shows the soul list and hides the item list so the two panels are not open together; the
        // box popup's "move" callback uses this.
        var trs = GetComponentFromName<RectTransform>("@SoulPurchaseScrollview", true);
        trs.gameObject.SetActive(true);

        var itemTrs = GetComponentFromName<RectTransform>("@ItemPurchaseScrollview", true);
        itemTrs.gameObject.SetActive(false);
    }

    /// <summary>
    /// ガチャ画面遷移対応
    /// </summary>
    /// <param name="gasha_tab"></param>
    /// <param name="gasha_cn">変更あり</param>
    public void UpdateSoulBackButton(int gasha_tab = -1, int gasha_cn = -1)
    {
        var baseBackButton = GetComponentFromName<Button>("@SoulPurchase_CloseButton", true);
        // Clearing first lets repeated calls replace the behaviour; Start and the scene restore
        // both call this.
        baseBackButton.onClick.RemoveAllListeners();

        // With either argument negative, as with the defaults, the button closes the panel and
        // shows the transaction-law button again; with both set it loads the gasha scene for that
        // tab and cn.
        if (gasha_tab < 0 || gasha_cn < 0) {
            baseBackButton.onClick.AddListener(() => {
                SEManager.Play("se102");
                var purchaseTrs = GetComponentFromName<RectTransform>("@SoulPurchaseScrollview", true);
                purchaseTrs.gameObject.SetActive(false);

                var btnTrs = GetComponentFromName<RectTransform>("@TransactionLawButton", true);
                btnTrs.gameObject.SetActive(true);
            });
        } else {
            baseBackButton.onClick.AddListener(() => {
                SEManager.Play("se102");

                SceneLoader_Gasha.LoadFromShop(gasha_tab, gasha_cn);
            });
        }
    }

    /// <summary>
    /// アイテム交換画面から戻った時の表示状態を設定する
    /// </summary>
    public void UpdateItemBackButton()
    {
        var baseBackButton = GetComponentFromName<Button>("@ItemPurchase_CloseButton", true);
        // The item panel's close action hides the panel and shows the transaction-law button
        // again.
        baseBackButton.onClick.AddListener(() => {
            SEManager.Play("se102");
            var purchaseTrs = GetComponentFromName<RectTransform>("@ItemPurchaseScrollview", true);
            purchaseTrs.gameObject.SetActive(false);

            var btnTrs = GetComponentFromName<RectTransform>("@TransactionLawButton", true);
            btnTrs.gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// アイテム購入できるか
    /// </summary>
    public bool CanBuyItem(int itemCN)
    {
        if (s_limitationByRankItem == null
            || !s_limitationByRankItem.Any()) {
            return true;
        }

        // Find returns the first entry with this CN; an item not listed is purchasable.
        var findItem = s_limitationByRankItem.Find((x) => (int)x.ItemCN == itemCN);
        if (findItem == null) {
            return true;
        }

        // A listed item is buyable only when QuestData.IsLimitationQuestByRank returns false for
        // its rank types.
        return !QuestData.IsLimitationQuestByRank(findItem.QuestRankType);
    }

    public override void IncrementBuyCount(int shop_id, int changeCount)
    {
        ShopInfoData info = null;

        // Unlike ChangeParamOfList, both lists are searched, and a match in each gets changeCount
        // added; e.g. changeCount 3 on buy_count 2 gives 5.
        var findInfo = HeroSoulList.Find((x) => x.shop.id == shop_id);
        if(findInfo != null) {
            findInfo.buy_count += changeCount;
            info = findInfo;
        }

        findInfo = ItemList_shop.Find((x) => x.shop.id == shop_id);
        if (findInfo != null) {
            findInfo.buy_count += changeCount;
            info = findInfo;
        }
    }
}
