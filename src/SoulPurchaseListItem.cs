/*
 * Fills one shop row with a product's name, store price, sale end time and remaining purchase
 * count, and runs the purchase when its button is tapped. Init sets the labels and binds the
 * button to a confirmation popup whose OK action starts PurchaseCheck. That coroutine asks the
 * server whether the player may buy, handles birthday registration, error text and parental
 * consent, then passes the product id to StoreManager. After a successful purchase Update_BuyLimit
 * lowers the local count and either re-runs Init or removes the row. The parent's filter goes on
 * at the tap and off when the popup that ends the flow is dismissed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO.Net;
using HERO.Net.Master;

public class SoulPurchaseListItem : UIBase
{
    public PageManagerBase ParentManager { get; private set; }
    /// <summary>
    /// Set by Init and cleared by Update_BuyLimit once the purchase limit runs out.
    /// </summary>
    public bool IsSale { get; private set; }

    /// <summary>
    /// 残り回数
    /// </summary>
    private int buy_limit;

    /// <summary>
    /// Can run more than once on the same row: Update_BuyLimit calls it again after a purchase, so
    /// every label and the button action are rewritten here rather than added to.
    /// </summary>
    public void Init(ShopInfoData data,bool Sale ,PageManagerBase parentManager)
    {
        ParentManager = parentManager;

        StoreManager.Init();

        GetComponentFromName<Text>("@SoulAmountText", true).text = data.shop.name;

        // A price of 0 from StoreManager shows "---"; otherwise the amount gets thousands
        // separators, so 1200 becomes ￥1,200.
        if (StoreManager.GetPrice(data.shop.product_id) != 0)
            GetComponentFromName<Text>("@SoulPrice", true).text = string.Format("￥{0:#,0}", StoreManager.GetPrice(data.shop.product_id));
        else
            GetComponentFromName<Text>("@SoulPrice", true).text = "---";



        // Records whether an end time was shown, because the sale badge further down depends on
        // it.
        bool enabledPeriodSrting = false;
        IsSale = false;

        // 販売期間が設定されてる場合は特別デザインを表示する
        System.DateTime end_time;
        if (!string.IsNullOrEmpty(data.shop.end_time) && DateTime.TryParse(data.shop.end_time, out end_time))
        {
            // 終了時刻から1秒引く
            end_time = end_time.Subtract(new TimeSpan(0, 0 , 1));

            // The shown time is one second before the stored end, so an end exactly at midnight
            // displays as 23:59 of the previous day.
            GetComponentFromName<Text>("@PeriodText",true).text = string.Format("{0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2} まで", end_time.Year, end_time.Month, end_time.Day, end_time.Hour, end_time.Minute);
            enabledPeriodSrting = true;
            GetComponentFromName<RectTransform>("@PeriodImage", true).gameObject.SetActive(true);
        }

        /// 残り回数
        if (data.shop.limit_buy != null && 0 < data.shop.limit_buy)
        {
            // Remaining count is the limit minus purchases already made: for limit_buy 3 and
            // buy_count 1 the label reads 2. A missing or non-positive limit stores -1, which
            // Update_BuyLimit treats as unlimited.
            buy_limit = (int)data.shop.limit_buy - data.buy_count;
            GetComponentFromName<Text>("@Buy_Limit", true).text = string.Format("あと{0}回", buy_limit);
            GetComponentFromName<Text>("@Buy_Limit", true).gameObject.SetActive(true);

            // The sale badge needs all three: the caller's Sale flag, a shown end time and a
            // positive purchase limit.
            if (Sale)
            {
                if (enabledPeriodSrting)
                {
                    GetComponentFromName<RectTransform>("@SALE", true).gameObject.SetActive(true);
                    IsSale = true;
                    
                }
            }         
        }
        else
            buy_limit = -1;


        // Clearing first keeps a repeated Init from stacking a second purchase handler on the
        // button.
        GetComponentFromName<ButtonEx>("@PerchaseButton", true).RemoveAllOnClickAction();
        GetComponentFromName<ButtonEx>("@PerchaseButton", true).AddOnClickAction(() =>
        {
            SEManager.Play("se101");
            if (ParentManager != null)
                ParentManager.FilterSwitch(true);
            // The popup's first callback continues into PurchaseCheck; the second is the cancel
            // path, which releases the filter switched on just above.
            PopupManager.Create<BeforePurchasePopUp_V2>("@BeforePurchasePopUp_V2_S")
                .Init(data, 1,
                                () => StartCoroutine(PurchaseCheck(data)),
                                () =>
                                {
                                    if (ParentManager)
                                    {
                                        ParentManager.FilterSwitch(false);
                                    }
                                });
        });

    }

    /// <summary>
    /// Runs as a coroutine on this row: sends the purchase check, waits for the network, picks a
    /// popup from the cached response, and reaches StoreManager.Purchase only when every check
    /// passes.
    /// </summary>
    private IEnumerator PurchaseCheck(ShopInfoData data)
    {



        // 成人チェック
        ReqShopPurchaseCheck api = new ReqShopPurchaseCheck();
        api.shop_cn = data.shop.shop_cn;
        // The approach value comes from the master price entry for the shop's price_cn, not from
        // the shop row itself.
        api.approach = MasterDataManager.Master.m_price.GetDataFromPriceCN(data.shop.price_cn).approach;
        api.OnFinishEvent += (bool bError) =>
        {
            // エラー時は何もしない
            if (!bError)
            {
                return;
            }

        };
        NetworkManager.ConnectBy(api);

        // The result is read afterwards from NetworkManager.RecentResponseCache, so the coroutine
        // polls IsExec each frame until the request finishes.
        while (NetworkManager.IsExec)
        {
            yield return null;
        }

        var Check_data = NetworkManager.RecentResponseCache.r_purchase_check.purchaseChecks;

        // CheckPurchase gives null or empty when the player may buy; any other string is the
        // message text shown in the popup.
        string err = Check_data.CheckPurchase();

        if (err != null && err != string.Empty)
        {
            SEManager.Play("se103");
            
            // An unregistered birthday opens the birthday popup, whose completion restarts this
            // whole check; the filter is released now because this run ends here.
            if (Check_data.birthday_regist != 1)
            {
                PopupManager.Create<BirthDayPopUpManager>("@BirthDayPopUp")
                    .Init(() =>
                    {
                        StartCoroutine(PurchaseCheck(data));
                    });
                if (ParentManager != null)
                {
                    ParentManager.FilterSwitch(false);
                }

                yield break;            
            }
            // Only a minor's spending limit is left to the consent step below; any other failed
            // check stops the purchase here.
            else if(Check_data.purchase_enable != 0 || Check_data.adult != 0)
            {
                PopupManager.Create<PopupOK>("PopupOK")
                .Init(
                    err,
                    () =>
                    {
                        if (ParentManager != null)
                        {
                            ParentManager.FilterSwitch(false);
                        }

                    });

                yield break;
            }
        }


        // Starts true so adults pass straight through the wait loop below; for minors it stays
        // false until the consent popup's yes action sets it.
        bool IsOkTap = true;

        // 成人扱いでないなら親の同意が必要なので親のチェックも実行
        if (Check_data.adult == 0)
        {
            IsOkTap = false;


            // For a minor, purchase_enable 0 means the spending limit is used up; the error branch
            // above lets this case through to here.
            if (Check_data.purchase_enable == 0)
            {
                PopupManager.Create<PopupOK>("PopupOK")
                    .Init(
                        "購入限度額を超過しているため、\n" +
                        "購入いただくことができません。\n" +
                        "\n" +
                        "※ないようがわからないときは、\n" +
                        "おうちのひとにがめんをみせてください。",
                        () =>
                        {
                            if (ParentManager != null)
                            {
                                ParentManager.FilterSwitch(false);
                            }

                        });
                yield break;
            }
            else
            {
                PopupManager.Create<PopupYN>("PopupParentalAgree")
                    .Init(
                        "未成年の方がアプリ専用通貨等を\n" +
                        "購入される場合には、法定代理人\n" +
                        "（ご両親等）の同意を得てから\n" +
                        "購入してください。\n" +
                        "\n" +
                        "※ないようがわからないときは、おうちのひとにがめんをみせてください。",
                        () =>
                        {
                            IsOkTap = true;
                        },
                        () =>
                        {
                            if (ParentManager != null)
                            {
                                ParentManager.FilterSwitch(false);
                            }
                        }
                    );
            }
        }

        // Polled each frame because the consent answer arrives only through the popup's callbacks.
        while (IsOkTap == false)
        {
            yield return null;
        }

        // Tap blocking stays on for the whole store purchase and is cleared first thing in the
        // result callback, whatever the state.
        TapBlockManager.IsEnabled = true;

        // ストア情報取得状態として処理を渡しているのでゲーム内購入ではproduct_idを使用している。
        // 内容理解してない人はbuy_priceなどで処理しない事。
        StoreManager.Purchase(data.shop.product_id, state =>
        {
            TapBlockManager.IsEnabled = false;

            // An uninitialised store is not handled in place; the OK action reloads through
            // SceneLoader_Reboot instead of releasing the filter.
            if (state == StoreManager.ePurchaseState.UnInit)
            {          
                SEManager.Play("se103");
                PopupManager.Create<PopupOK>("PopupOK")
                    .Init(
                        "課金処理の初期化が行われていません\r\n" +
                        "タイトルに戻ります。",
                        () =>
                        {
                            SceneLoader_Reboot.Load();
                        }
                    );
            }
            else if (state == StoreManager.ePurchaseState.PurchaseFailedReceiptCheck)
            {

                SEManager.Play("se103");
                PopupManager.Create<PopupOK>("PopupOK")
                    .Init(
                        "購入の検証に失敗しました。",
                        () =>
                        {
                            if (ParentManager != null)
                            {
                                ParentManager.FilterSwitch(false);
                            }
                        }
                    );
            }
            else if (state != StoreManager.ePurchaseState.Succes)
            {

                // Any state other than success, an uninitialised store or a failed receipt check
                // is reported as a cancellation.
                SEManager.Play("se103");
                PopupManager.Create<PopupOK>("PopupOK")
                    .Init(
                        "購入をキャンセルしました。",
                        () =>
                        {
                            if (ParentManager != null)
                            {
                                ParentManager.FilterSwitch(false);
                            }
                        }
                    );
            }
            else
            {
                // Update_BuyLimit runs before the success popup and may schedule this row's
                // destruction, so the popup is created under the parent scene rather than under
                // the row.
                if (data != null)
                {
                    /// 購入後回数制限更新
                    Update_BuyLimit(data);

                    // 購入完了
                    var obj = InstantiatePrefab(ParentManager.ParentScene.gameObject, "@PurchasedPopUp_V2");
                    if (obj != null)
                    {
                        var manager = obj.GetComponent<PurchasedPopUp_V2>();
                        if (manager != null)
                        {
                            // Releasing the filter is left to the success popup's close action.
                            manager.Init(data, 1, () =>
                            {
                                if (ParentManager != null)
                                {
                                    ParentManager.FilterSwitch(false);
                                }
                            });
                        }
                    }
                }
            }
        });
    }
    

    /// <summary>
    /// 購入回数制限の更新
    /// </summary>
    /// <param name="data"></param>
    private void Update_BuyLimit(ShopInfoData data)
    {
        // -1 marks a row without a purchase limit, so nothing is counted.
        if (buy_limit == -1)
        {
            return;
        }


        // Pre-decrement: with 1 purchase left the count becomes 0 and the row leaves the shop;
        // with 2 left it becomes 1 and the row is refreshed.
        if (--buy_limit <= 0)
        {
            IsSale = false;
            PageManagerShop Shop = ParentManager as PageManagerShop;


            if (Shop != null)
            {
                // The parent container's name tells which shop list holds this row; only the soul
                // list re-runs SaleCheck, and any other name skips the list update.
                switch (transform.parent.name)
                {
                    case "@SoulPurchaseContent":
                        Shop.DecreaseHeroSoulList(data.shop.id);
                        Shop.SaleCheck();
                        break;
                    case "@ItemPurchaseContent":
                        Shop.DecreaseItemList(data.shop.id);
                        break;
                }

                // The row is destroyed only when the parent manager is a PageManagerShop.
                Destroy(gameObject);
            }
        }
        else
        {

            PageManagerShop Shop = ParentManager as PageManagerShop;
            if (Shop != null)
            {
                Shop.ChangeParamOfList(data.shop.id);
                // Re-running Init refreshes every label, rebinds the button and recomputes
                // buy_limit from data.buy_count; IsSale is passed back as the sale flag, so the
                // row keeps its badge only if it already had one.
                Init(data, IsSale, Shop);
            }
            // Without a PageManagerShop parent this is the only refresh, showing the locally
            // decremented count.
            GetComponentFromName<Text>("@Buy_Limit", true).text = string.Format("あと{0}回", buy_limit);
        }
    }
}
