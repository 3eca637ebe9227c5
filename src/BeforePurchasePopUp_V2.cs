/*
 * Builds a purchase confirmation for several goods. It returns early when data, its shop or its
 * goods list is missing or empty, and in that case no callbacks are stored and no buttons are
 * wired. Otherwise it creates one exchange row per goods entry under the Content transform,
 * initialized in before-buy mode, and fills the body from the shop type's verb. It then fills the
 * cost section from the shop's price record: the price content's name, the total cost, which of
 * two cost icons is active, and the holding before and after paying.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net.Master;
using static HERO.Net.Master.MstPrice;
using static HERO.Net.Master.MstShop;
using LitJson;
using HERO.Net.ServerDefine;

public class BeforePurchasePopUp_V2 : PopupYN
{
    /// <summary>
    /// buyNum scales both the goods amount in every row and the total cost.
    /// </summary>
    public void Init(ShopInfoData data, int buyNum, System.Action didTapYes = null, System.Action didTapNo = null)
    {
        if(data == null)
        {
            return;
        }
        if(data.shop == null)
        {
            return;
        }
        if(data.shop_goods == null ||
            data.shop_goods.Any() == false)
        {
            return;
        }

        m_didTapYes = didTapYes;
        m_didTapNo = didTapNo;

        var contentTrans = GetComponentFromName<Transform>("Content");
        foreach(var goods in data.shop_goods)
        {
            GameObject itemObj = base.InstantiatePrefab(contentTrans.gameObject, "@BaseExchangeItem_V2");
            BaseExchangeItem_V2 item = itemObj.GetComponent<BaseExchangeItem_V2>();
            if(item != null)
            {
                // Passing true makes each row show the holding after the purchase instead of the
                // current one.
                item.Init(goods, data.shop.type, buyNum, true);
            }
        }

        string buyStr = MstShopDefine.BuyStrByType((MstShopDefine.ShopType)data.shop.type);
        var bodyTextObj = GetComponentFromName<Text>("@BodyText");
        if(bodyTextObj != null)
        {
            string bodyStr = bodyTextObj.text;
            bodyTextObj.text = string.Format(bodyStr, buyStr);
        }

        // Without a price record the whole cost section keeps its prefab text, but the buttons are
        // still wired below.
        var price = MasterDataManager.Master.m_price.GetDataFromCN(data.shop.price_cn);
        if (price != null)
        {
            var priceMasterData = HeroContent.GetContentInfo(price.content_type, price.content_cn);
            int priceCount = 0;
            if (priceMasterData != null)
            {
                priceCount = priceMasterData.Count;
            }

            // Each cost widget is checked for null, so the popup still fills when the prefab lacks
            // some of them.
            var costTextObj = GetComponentFromName<Text>("@CostText", false);
            if(costTextObj != null && priceMasterData != null)
            {
                costTextObj.text = priceMasterData.Name;
            }

            // The total cost is price num times buyNum; for example, 200 times 3 is 600. With
            // 1,000 held, the before and after texts show 1,000 and 400, and a shortfall shows a
            // negative after value.
            int useTotalNum = price.num * buyNum;
            var costNumObj = GetComponentFromName<Text>("@CostNum", false);
            if(costNumObj != null)
            {
                string sCostnum = costNumObj.text;
                costNumObj.text = string.Format(sCostnum, useTotalNum);
            }

            // The two cost icons are toggled oppositely: @SoulIcon2 shows when the price
            // content_type is 10, and otherwise @ItemIcon2 shows and loads the price content's
            // icon.
            bool isSoul = (price.content_type == 10);
            var soulIcon2Obj = GetComponentFromName<RawImage>("@SoulIcon2", false);
            if(soulIcon2Obj != null)
            {
                soulIcon2Obj.gameObject.SetActive(isSoul);
            }
            var itemIcon2Obj = GetComponentFromName<RawImage>("@ItemIcon2", false);
            if (itemIcon2Obj != null)
            {
                itemIcon2Obj.gameObject.SetActive(!isSoul);
                if(isSoul == false)
                {
                    MstContentBase priceContent = MstContentBase.GetContentMst(price.content_type, price.content_cn);
                    if(priceContent != null)
                    {
                        LoadApplyImage loadApplyImage = itemIcon2Obj.GetComponent<LoadApplyImage>();
                        if(loadApplyImage != null)
                        {
                            loadApplyImage.LoadIcon(priceContent, null);
                        }
                    }
                }
            }

            var beforePosNumObj = GetComponentFromName<Text>("@BeforePosNum", false);
            if(beforePosNumObj != null)
            {
                beforePosNumObj.text = string.Format("{0:#,0}", priceCount);
            }

            var afterPosNumObj = GetComponentFromName<Text>("@AfterPosNum", false);
            if(afterPosNumObj != null)
            {
                afterPosNumObj.text = string.Format("{0:#,0}", (priceCount - useTotalNum));
            }
        }

        // Listeners are appended, so calling Init again on the same popup stacks handlers.
        GetComponentFromName<Button>("@YesButton").onClick.AddListener(DidTapYes);
        GetComponentFromName<Button>("@NoButton").onClick.AddListener(DidTapNo);
    }

}
