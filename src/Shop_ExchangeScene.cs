/*
 * Builds the shop and exchange screen. On start it joins the cached shop response with master data
 * into ShopInfoData, splits the result by shop type and hands each part to its page manager. It
 * then restores the tab and back-button state from the scene loader's parameters and wires the two
 * tab toggles. After that it plays music, fades in and starts the shop tutorial if it is not
 * cleared. The pages call back into FilterSwitch and the notice-icon helper.
 */
using HERO;
using HERO.Net;
using HERO.Net.Master;
using HERO.Net.ServerDefine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// モンスター交換所・ショップ画面に使用するUIBase
/// </summary>
public class Shop_ExchangeScene : UIBase
{
    public enum ShopExchangeSceneTabType
    {
        None = 0,
        Shop,
        Exchange,
        /// <summary>
        /// Charge shares Shop's value, so SetActiveTab treats it as the shop tab.
        /// </summary>
        Charge = Shop,  // 英雄魂(チャージ)はショップタブ
    }

    private List<ShopInfoData> m_shopList;
    private List<ShopInfoData> m_exchangeList;

    private IEnumerator Start()
    {
        //---------------------------
        //請求
        //---------------------------
        List<ShopInfoData> baseShopData = new List<ShopInfoData>();

        // Each cached entry is joined with master data by shop_cn, and the user's buy_count comes
        // from the response; entries missing from master data are logged and skipped.
        foreach (var shop in NetworkManager.RecentResponseCache.r_shop_list.ShopLists) {
            MstShop.Shop mShop = MasterDataManager.Master.m_shop.GetShopDataFromCN(shop.shop_cn);
            List<MstShop.ShopGoods> mShopGoods = MasterDataManager.Master.m_shop.GetShopGoodsDataListFromCN(shop.shop_cn);

            if (mShop == null || mShopGoods == null) {
                Debug.LogError(string.Format("not found shop data. shop_cn[{0}]", shop.shop_cn));

            } else {
                baseShopData.Add(new ShopInfoData()
                {
                    shop = mShop,
                    shop_goods = mShopGoods,
                    buy_count = shop.buy_count
                });
            }
        }
        
        // FindAll returns an empty list rather than null, so both pages are initialised even with
        // no entries; other shop types are dropped.
        m_shopList = new List<ShopInfoData>(baseShopData.FindAll(x => x.shop.type == (int)MstShopDefine.ShopType.SHOP));
        m_exchangeList = new List<ShopInfoData>(baseShopData.FindAll(x => x.shop.type == (int)MstShopDefine.ShopType.EXCHANGE));

        //リストパックに渡す
        if (m_shopList != null) {
            GetComponentFromName<PageManagerShop>("@ShopPage", true).Init(m_shopList, this);
        }

        if (m_exchangeList != null) {
            GetComponentFromName<PageManagerExchange>("@ExchangePage", true).Init(m_exchangeList, this);
        }


        //---------------------------
        //各ページの復帰処理
        //---------------------------

        //パラメーター
        SceneLoader loader = SceneLoader.GetLoader<SceneLoader_Shop_Exchange>();
        PageManagerExchange exchangeManager = GetComponentFromName<PageManagerExchange>("@ExchangePage", true);
        PageManagerShop shopManager = GetComponentFromName<PageManagerShop>("@ShopPage", true);

        if (loader != null && exchangeManager != null && shopManager != null) {

            // A zero tab value falls back to Shop, and a zero exchange tab falls back to Item.
            ShopExchangeSceneTabType sceneTab = (ShopExchangeSceneTabType)loader.GetInt(SceneLoader_Shop_Exchange.sceneParamName_sceneTabType);
            if(sceneTab == ShopExchangeSceneTabType.None) {
                sceneTab = ShopExchangeSceneTabType.Shop;
            }

            PageManagerExchange.ExchangePageTabType exchangeTab = (PageManagerExchange.ExchangePageTabType)loader.GetInt(SceneLoader_Shop_Exchange.sceneParamName_exchangeTabType);
            if(exchangeTab == PageManagerExchange.ExchangePageTabType.None) {
                exchangeTab = PageManagerExchange.ExchangePageTabType.Item;
            }

            //タブの切り替え
            this.SetActiveTab(sceneTab, false);
            // Both tabs are restored without sound and before the toggle listeners below are
            // attached, so setting isOn here does not re-enter SetActiveTab.
            exchangeManager.SetActiveTab(exchangeTab, false);

            SceneLoader_Shop_Exchange.BackSceneType back = (SceneLoader_Shop_Exchange.BackSceneType)loader.GetInt(SceneLoader_Shop_Exchange.sceneParamName_backSceneType);

            switch (back)
            {
                case SceneLoader_Shop_Exchange.BackSceneType.Gasha:
                    int gashaCn = loader.GetInt(SceneLoader_Shop_Exchange.sceneParamName_backGashaCN);
                    // Only a positive gasha cn reopens the soul list silently and points its close
                    // button back to that gasha tab.
                    if (0 < gashaCn) {
                        shopManager.SetVisibleSoulPurchaseList(true, false);

                        shopManager.UpdateSoulBackButton(loader.GetInt(SceneLoader_Shop_Exchange.sceneParamName_backGashaTab), gashaCn);
                    }

                    break;

                case SceneLoader_Shop_Exchange.BackSceneType.Ranking:
                    //ランキング画面からの遷移
                    exchangeManager.UpdateBackButton(SceneLoader_Shop_Exchange.BackSceneType.Ranking);
                    break;

                case SceneLoader_Shop_Exchange.BackSceneType.Home:
                    exchangeManager.UpdateBackButton(SceneLoader_Shop_Exchange.BackSceneType.Home);
                    break;
            }
        }

        //---------------------------
        //タブの切り替え
        //---------------------------
        this.GetComponentFromName<Toggle>("@ShopTab", true).onValueChanged.AddListener((value) => {
            // Reacts only when the toggle turns on.
            if (value) {
                SetActiveTab(ShopExchangeSceneTabType.Shop);
            }
        });

        this.GetComponentFromName<Toggle>("@ExchangeTab", true).onValueChanged.AddListener((value) => {
            if (value) {
                SetActiveTab(ShopExchangeSceneTabType.Exchange);
            }
        });

        //各ページのタブ切り替え初期化
        if (m_exchangeList != null && exchangeManager != null) {
            exchangeManager.InitToggle();
        }

        //BGM再生
        BGMManager.Play("4");

        //----------------------------
        //フェードイン
        //----------------------------
        yield return FadeManager.FadeIn(0.3f);

        // Assigned after the fade-in completes, so until then the back key keeps its previous
        // action.
        BackkeyManager.SharedInstance.DefaultBackkeyAction = HomeScene.BackHome;

        //こっからはフェードインしてもずれるやつ
		if (!TutorialManager.IsClear(Tutorial.Shop))
        {
            TutorialManager.Play(HERO.Tutorial.Shop);
        }
    }

    public void FilterSwitch(bool flg)
    {
        // PageManagerShop turns this on before its confirm popup and off when the popup is
        // cancelled.
        GetComponentFromName<RectTransform>("@PurchaseFilter", true).gameObject.SetActive(flg);
    }

    public void VisibleExchangeTabNoticeIcon(bool visible)
    {
        var noticeIcon = GetComponentFromName<RectTransform>("@ExchangeNoticeIcon", true);
        if(noticeIcon != null) {
            noticeIcon.gameObject.SetActive(visible);
        }
    }

    private void SetActiveTab(ShopExchangeSceneTabType tabType, bool isPlaySE = true)
    {
        // None, or any value other than Shop and Exchange, hides both pages.
        bool visibleShop = false;
        bool visibleExchange = false;

        switch (tabType)
        {
            case ShopExchangeSceneTabType.Shop:
                visibleShop = true;
                break;
            case ShopExchangeSceneTabType.Exchange:
                visibleExchange = true;
                break;
        }

        // 同じオブジェクト切り替えだと怪しい挙動がでるの無理矢理
        GetComponentFromName<RectTransform>("@ShopPage", true).gameObject.SetActive(visibleShop);
        GetComponentFromName<RectTransform>("@ExchangePage", true).gameObject.SetActive(visibleExchange);
        // Only the shown tab's toggle is set on; the other toggle is not touched here.
        if (visibleShop) {
            GetComponentFromName<Toggle>("@ShopTab", true).isOn = visibleShop;
        }
        if(visibleExchange) {
            GetComponentFromName<Toggle>("@ExchangeTab", true).isOn = visibleExchange;
        }

        if (isPlaySE) {
            SEManager.Play("se105");
        }
    }
}
