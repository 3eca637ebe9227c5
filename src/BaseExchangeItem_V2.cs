/*
 * Fills one row of an exchange list from a shop goods record. It looks up the content master for
 * the goods and, if there is none, returns at once and leaves every text as it is. Otherwise it
 * moves the shared icon under one of two anchors, depending on whether the icon shows a level, and
 * fills the title, count and total texts. Several texts use their current scene text as a format
 * pattern, so a second Init on the same row would format text that is already filled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HERO;
using static HERO.Net.Master.MstPrice;
using static HERO.Net.Master.MstShop;
using LitJson;
using HERO.Net.ServerDefine;

public class BaseExchangeItem_V2 : UIBase
{
    public void Init(ShopGoods goodsData, int shopType, int buyNum, bool beforeBuy = false)
    {
        HERO.Net.Master.MstContentBase contentMst = HERO.Net.Master.MstContentBase.GetContentMst(goodsData.content_type, goodsData.content_cn);
        if (contentMst == null)
        {
            return;
        }

        CommonIcon commonIconObj = GetComponentFromName<CommonIcon>("CommonIcon");
        if (commonIconObj != null)
        {
            commonIconObj.Init(goodsData.content_type, goodsData.content_cn, null);
            // The icon is moved with worldPositionStays false, so it takes the anchor's local
            // layout instead of keeping its old screen position.
            Transform attachParentTrans = null;
            if (commonIconObj.GetVisibleLevel() == true)
            {
                attachParentTrans = GetComponentFromName<Transform>("Lv_display_pos");
            }
            else
            {
                attachParentTrans = GetComponentFromName<Transform>("Lv_non_display_pos");
            }
            commonIconObj.transform.SetParent(attachParentTrans, false);
        }

        Text titleTextObj = GetComponentFromName<Text>("@TitleText");
        if (titleTextObj != null)
        {
            string titleText = titleTextObj.text;
            titleTextObj.text = string.Format(titleText, contentMst.Name, goodsData.num);
        }

        string buyStr = MstShopDefine.BuyStrByType((MstShopDefine.ShopType)shopType);
        Text useNumObj = GetComponentFromName<Text>("@UseNum");
        if (useNumObj != null)
        {
            string sUseNum = useNumObj.text;
            useNumObj.text = string.Format(sUseNum, buyNum);
        }

        Text afterTotalObj = GetComponentFromName<Text>("@AfterTotal");

        if (afterTotalObj)
        {
            afterTotalObj.text = string.Format("{0}後の所持数", buyStr);
        }

        // Each purchase grants goodsData.num units, so the total is their product; for example,
        // buyNum 3 and num 50 give 150.
        int useTotalNum = buyNum * goodsData.num;
        Text useTotalNumObj = GetComponentFromName<Text>("@UseTotalNum");
        if (useTotalNumObj != null)
        {
            useTotalNumObj.text = string.Format("{0:#,0}", useTotalNum);
        }

        Text totalNumObj = GetComponentFromName<Text>("@TotalNum");
        if (totalNumObj != null)
        {
            int setCn = goodsData.content_cn;
            // For content_type 10 the holding is looked up with content number 0 instead of the
            // goods' own number.
            if (goodsData.content_type == 10)
            {
                setCn = 0;
            }
            var contentData = HeroContent.GetContentInfo(goodsData.content_type, setCn);
            int total_num = 0;
            // A missing content record counts as holding zero.
            if (contentData != null)
            {
                total_num = contentData.Count;
            }

            // With beforeBuy set, the shown holding is the predicted count after the purchase; for
            // example, 40 held plus 150 shows 190.
            if (beforeBuy == true)
            {
                total_num = total_num + useTotalNum;
            }
            totalNumObj.text = string.Format("{0:#,0}", total_num);
        }
    }

}
