/*
 * Fills a purchase-result popup from an offer's first goods row: its icon, name and total amount,
 * with a different body line for some price types. It stores the OK callback and binds the OK
 * button to it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HERO.Net.Master;
using HERO;

public class PurchasedPopUp : PopupOK
{
    public void Init(ShopInfoData shopInfoData, int buyCount, Action didTapOk = null)
    {
        //表示を変えたいのでInitのOkActionに合わせました
        this.m_didTapOk = didTapOk;

        // Only the first goods row is shown, so shop_goods must not be empty.
        var shopGoods = shopInfoData.shop_goods[0];

        GameObject itemInfomation = GetComponentFromName<Transform>("@ItemInfomation", true).gameObject;
        itemInfomation.GetComponentInChildren<CommonIcon>().Init(shopGoods.content_type, shopGoods.content_cn);
        // UIBase is added so the title text can be found by name under the info object.
        itemInfomation.AddComponent<UIBase>();
        MstPrice.Price price = MasterDataManager.Master.m_price.GetDataFromCN(shopInfoData.shop.price_cn);
        // Returning here when master data is missing leaves the texts unset and the OK button
        // without a listener.
        if (price == null) {
            return;
        }
        MstContentBase mstContent = MstContentBase.GetContentMst(shopGoods.content_type, shopGoods.content_cn);
        if (mstContent == null) {
            return;
        }
        Text itemTitleText = itemInfomation.GetComponent<UIBase>().GetComponentFromName<Text>("@ItemTitleText", true);
        Text itemNumText = GetComponentFromName<Text>("@ItemNumText", true);
        itemTitleText.text = mstContent.Name;
        // The total is per-goods num times buyCount; 100 per purchase bought 3 times shows 300
        // followed by the unit.
        itemNumText.text = string.Format("{0:#,0}{1}", shopGoods.num * buyCount, mstContent.Unit);

        if (price.content_type != 90 && price.content_type != (int)ContentType.SOUL) {
            Text bodyText = GetComponentFromName<Text>("@BodyText", true);
            bodyText.text = "を交換しました！";
        }

        GetComponentFromName<Button>("@OkButton", true).onClick.AddListener(DidTapOk);
    }
}
