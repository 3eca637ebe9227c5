/*
 * Three initializers fill a yes/no confirmation popup for different shop flows. Each one stores
 * the caller's callbacks and then wires the buttons to the base class's DidTapYes and DidTapNo.
 * SoulPerchase_Init and Perchase_Init preview what is held after buying, and EnergyExchange_Init
 * previews how much of the price content is left after paying for exchangeCount exchanges. Only
 * the first shop_goods entry is read, so the list must hold at least one entry. @AfterText is a
 * five-slot pattern taken from the scene, filled with an action word, a content name, a color hex,
 * the resulting count and a unit.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HERO;
using HERO.UI;
using HERO.Net;
using HERO.Net.Master;
using static HERO.Net.Master.MstPrice;
using static HERO.Net.Master.MstShop;
using LitJson;

public class BeforePurchasePopUp : PopupYN
{
	public void SoulPerchase_Init(ShopInfoData data, System.Action didTapYes = null, System.Action didTapNo = null)
	{
		m_didTapYes = didTapYes;
		m_didTapNo = didTapNo;

		GetComponentFromName<Text>("@ItemNameText").text = data.shop.name;
		GetComponentFromName<CommonIcon>("CommonIcon").Init(data.shop_goods[0].content_type, data.shop_goods[0].content_cn);
		GetComponentFromName<Text>("@ItemNumText").text = string.Format("{0:#,0}個", data.shop_goods[0].num);

		// The preview is PayMoney plus the goods amount; for example, 1,200 held and 300 bought
		// shows 1,500. The name and unit in the after text are fixed literals, not master lookups.
		int afterHaveNum = HERONetwork.UserData.PayMoney + data.shop_goods[0].num;

		string str = GetComponentFromName<Text>("@AfterText").text;
		str = string.Format(str, "購入", "英雄魂", "0095FFFF", afterHaveNum, "個");
		GetComponentFromName<Text>("@AfterText").text = str;

		// AddListener appends, so each Init call on the same popup adds another pair of handlers
		// to the buttons.
		GetComponentFromName<Button>("@YesButton").onClick.AddListener(DidTapYes);
		GetComponentFromName<Button>("@NoButton").onClick.AddListener(DidTapNo);
	}
	public void Perchase_Init(ShopInfoData data, System.Action didTapYes = null, System.Action didTapNo = null)
	{
		m_didTapYes = didTapYes;
		m_didTapNo = didTapNo;
		// itemMaster may be null, and each use below falls back to an empty name or unit.
		var itemMaster = MasterDataManager.Master.m_item.GetDataFromCN(data.shop_goods[0].content_cn);
		GetComponentFromName<Text>("@ItemNameText").text = data.shop.name;
		GetComponentFromName<CommonIcon>("CommonIcon").Init(data.shop_goods[0].content_type, data.shop_goods[0].content_cn);
		// Content type 50 uses a fixed counter suffix instead of the item master's unit.
		if (data.shop_goods[0].content_type != 50)
		{
			GetComponentFromName<Text>("@ItemNumText").text = string.Format("{0:#,0}", data.shop_goods[0].num)
			+ (itemMaster != null ? itemMaster.unit : "");
		}
		else
		{
			GetComponentFromName<Text>("@ItemNumText").text = string.Format("{0:#,0}枚", data.shop_goods[0].num);
		}
		// The body shows the num of the price record for the shop's price_cn, inside a rich-text
		// color tag.
		GetComponentFromName<Text>("@BodyText").text = string.Format("英雄魂<color=\"#DC143CFF\">{0:#,0}</color>個を使用して\n購入しますか?", MasterDataManager.Master.m_price.GetDataFromPriceCN(data.shop.price_cn).num)
		;

		string str = GetComponentFromName<Text>("@AfterText").text;
		// The resulting count is how much of this content number is currently held plus the goods
		// amount.
		str = string.Format(str, "購入", itemMaster != null ? itemMaster.name : "", "0095FFFF", HERONetwork.ItemInfo.GetCountFromCN(data.shop_goods[0].content_cn) + data.shop_goods[0].num, itemMaster != null ? itemMaster.unit : "");
		GetComponentFromName<Text>("@AfterText").text = str;

		GetComponentFromName<Button>("@YesButton").onClick.AddListener(DidTapYes);
		GetComponentFromName<Button>("@NoButton").onClick.AddListener(DidTapNo);
	}

    public void EnergyExchange_Init(ShopInfoData data, int exchangeCount, System.Action didTapYes = null, System.Action didTapNo = null)
    {
        m_didTapYes = didTapYes;
        m_didTapNo = didTapNo;

        // Each failed master lookup below returns after the callbacks are stored but before the
        // buttons are wired, and it leaves every text untouched.
        var price = MasterDataManager.Master.m_price.GetDataFromCN(data.shop.price_cn);
        if(price == null)
        {
            return;
        }
        var priceContent = HERO.Net.Master.MstContentBase.GetContentMst(price.content_type, price.content_cn);
        if(priceContent == null)
        {
            return;
        }
        var shopContent = HERO.Net.Master.MstContentBase.GetContentMst(data.shop_goods[0].content_type, data.shop_goods[0].content_cn);
        if (shopContent == null)
        {
            return;
        }

        // A missing content record means zero of the price content is held.
        var priceMasterData = HeroContent.GetContentInfo(price.content_type, price.content_cn);
        int priceCount = 0;
        if (priceMasterData != null)
        {
            priceCount = priceMasterData.Count;
        }

        GetComponentFromName<Text>("@ItemNameText").text = data.shop.name;
        GetComponentFromName<CommonIcon>("CommonIcon").Init(data.shop_goods[0].content_type, data.shop_goods[0].content_cn);
        // The goods amount and the price both grow linearly with exchangeCount. With price num 5
        // and exchangeCount 3, the body shows 15 and the remainder is priceCount minus 15, which
        // goes negative when less than 15 is held.
        GetComponentFromName<Text>("@ItemNumText").text = string.Format("{0:#,0}{1}", (data.shop_goods[0].num * exchangeCount), shopContent.Unit);
        GetComponentFromName<Text>("@BodyText").text = string.Format(priceContent.Name + "<color=\"#DC143CFF\">{0:#,0}</color>" + priceContent.Unit + "と\n交換しますか?", (price.num * exchangeCount))
            ;

        string str = GetComponentFromName<Text>("@AfterText").text;
        str = string.Format(str, "交換", priceContent.Name, "DC143CFF", priceCount - (price.num * exchangeCount), priceContent.Unit);
        GetComponentFromName<Text>("@AfterText").text = str;

        GetComponentFromName<Button>("@YesButton").onClick.AddListener(DidTapYes);
        GetComponentFromName<Button>("@NoButton").onClick.AddListener(DidTapNo);
    }

}
