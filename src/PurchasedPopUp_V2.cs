/*
 * Shows every goods row of an offer in a purchase-result popup and fills the body text with the
 * buy phrase for the shop type. Null or empty data returns before anything is set, including the
 * OK listener.
 */
using System.Linq;
using HERO.Net.Master;
using HERO.Net.ServerDefine;
using UnityEngine;
using UnityEngine.UI;

public class PurchasedPopUp_V2 : PopupOK 
{
    public void Init(ShopInfoData data, int buyNum, System.Action didTapOk = null) 
    { 
        if(data == null) {
            return;
        }
        if(data.shop == null) {
            return;
        }
        if(data.shop_goods == null || !data.shop_goods.Any()) {
            return;
        }

        // 表示を変えたいのでInitのOkActionに合わせました
        this.m_didTapOk = didTapOk;

        var contentBase = GetComponentFromName<Transform>("Content", true).gameObject;
        // Creates one prefab per goods row, each given the shop type and buyNum; a row lacking
        // BaseExchangeItem_V2 is left uninitialised.
        for(int index =0; index < data.shop_goods.Count; index++) {
            var goods = data.shop_goods[index];
            var goodsObject = InstantiatePrefab(contentBase, "@BaseExchangeItem_V2");
            var exchangeIcon = goodsObject.GetComponent<BaseExchangeItem_V2>();
            if(exchangeIcon != null) {
                exchangeIcon.Init(goods, data.shop.type, buyNum);
            }
        }

        string buyMsg = MstShopDefine.BuyStrByType((MstShopDefine.ShopType)data.shop.type);

        var bodyText = GetComponentFromName<Text>("@BodyText", true);
        if(bodyText != null) {
            var work = bodyText.text;
            // The body text already in place is used as the format string, so it must contain {0}
            // for the phrase to appear.
            bodyText.text = string.Format(work, buyMsg);
        }

        GetComponentFromName<Button>("@OkButton", true).onClick.AddListener(DidTapOk);
    }
}
