/*
 * Fills a yes/no confirmation popup for two cases: drawing a gasha at a given price, and expanding
 * the box through a shop entry. Both entry points store the callbacks in the inherited
 * m_didTapYes/m_didTapNo, wire the named Yes/No buttons to DidTapYes/DidTapNo, and write the
 * before and after holdings into labels found by name. Init branches on the price's content_type:
 * 10 shows soul icons and one of two currency balances, and 30 shows item icons with the item's
 * inventory count and unit. BoxExpand_Init also shows the box capacity before and after the
 * purchase.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using HERO.Net;
using HERO;
using static HERO.Net.Master.MstGasha;
using static HERO.Net.Master.MstItem;
using static HERO.Net.Master.MstPrice;

public class RollPopUp : PopupYN
{
	public void Init(Gasha gasha, Price price, Action didTapYes = null, Action didTapNo = null)
	{
		this.m_didTapYes = didTapYes;
		this.m_didTapNo = didTapNo;
		this.GetComponentFromName<Button>("@YesButton", true).onClick.AddListener(delegate()
		{
			this.DidTapYes();
		});
		this.GetComponentFromName<Button>("@NoButton", true).onClick.AddListener(delegate()
		{
			this.DidTapNo();
		});
		// Only content types 10 and 30 are handled; any other type leaves the icons and cost texts
		// as they are in the prefab.
		switch (price.content_type)
		{
		case 10:
			this.GetComponentFromName<RectTransform>("@ItemIcon1", true).gameObject.SetActive(false);
			this.GetComponentFromName<RectTransform>("@ItemIcon2", true).gameObject.SetActive(false);
			this.GetComponentFromName<RectTransform>("@SoulIcon1", true).gameObject.SetActive(true);
			this.GetComponentFromName<RectTransform>("@SoulIcon2", true).gameObject.SetActive(true);
			// content_cn picks the balance: 0 uses PayMoney with its free-currency name, and 1
			// uses PayMoneyPaid with the paid name. Other values leave the cost labels untouched.
			if (price.content_cn == 0)
			{
				this.GetComponentFromName<Text>("@BeforePosNum", true).text = string.Format("{0:#,0}", HERONetwork.UserData.PayMoney);
				// The after value is the balance minus price.num and is not clamped. For example,
				// 500 held with num 300 shows "200", and "{0:#,0}" adds group separators, so 1234
				// shows as "1,234".
				this.GetComponentFromName<Text>("@AfterPosNum", true).text = string.Format("<size=30><color=#dc143c>{0:#,0}</color>個</size>", HERONetwork.UserData.PayMoney - price.num);
				this.GetComponentFromName<Text>("@BodyText1", true).text = string.Format("{0}を<size=30><color=#dc143c>{1:#,0}</color></size>個使用して", HERONetwork.UserData.GetPayMoneyFreeName, price.num);
				this.GetComponentFromName<Text>("@CostText", true).text = HERONetwork.UserData.GetPayMoneyFreeName;
			}
			else if (price.content_cn == 1)
			{
				this.GetComponentFromName<Text>("@BeforePosNum", true).text = string.Format("{0:#,0}", HERONetwork.UserData.PayMoneyPaid);
				this.GetComponentFromName<Text>("@AfterPosNum", true).text = string.Format("<size=30><color=#dc143c>{0:#,0}</color>個</size>", HERONetwork.UserData.PayMoneyPaid - price.num);
				this.GetComponentFromName<Text>("@BodyText1", true).text = string.Format("{0}を<size=30><color=#dc143c>{1:#,0}</color></size>個使用して", HERONetwork.UserData.GetPayMoneyPaidName, price.num);
				this.GetComponentFromName<Text>("@CostText", true).text = HERONetwork.UserData.GetPayMoneyPaidName;
			}
			this.GetComponentFromName<Text>("@BodyText2", true).text = string.Format("ガシャを{0}回引きますか？", gasha.draw);
			break;
		case 30:
		{
			Item dataFromCN = HERO.Net.Master.MasterDataManager.Master.m_item.GetDataFromCN(price.content_cn);
			string name = dataFromCN.name;
			this.GetComponentFromName<LoadApplyImage>("@ItemIcon1", true).ItemLoadApply(price.content_cn, string.Empty, null);
			this.GetComponentFromName<LoadApplyImage>("@ItemIcon2", true).ItemLoadApply(price.content_cn, string.Empty, null);
			this.GetComponentFromName<RectTransform>("@ItemIcon1", true).gameObject.SetActive(true);
			this.GetComponentFromName<RectTransform>("@ItemIcon2", true).gameObject.SetActive(true);
			this.GetComponentFromName<RectTransform>("@SoulIcon1", true).gameObject.SetActive(false);
			this.GetComponentFromName<RectTransform>("@SoulIcon2", true).gameObject.SetActive(false);
			this.GetComponentFromName<Text>("@BeforePosNum", true).text = string.Format("{0:#,0}", HERONetwork.ItemInfo.GetCountFromCN(price.content_cn));
			// The item's unit string is concatenated into the format string, so it follows the red
			// remaining count. For example, 12 held with num 5 shows 7 followed by the unit.
			this.GetComponentFromName<Text>("@AfterPosNum", true).text = string.Format("<size=30><color=#dc143c>{0:#,0}</color></size>" + dataFromCN.unit, HERONetwork.ItemInfo.GetCountFromCN(price.content_cn) - price.num);
			this.GetComponentFromName<Text>("@BodyText1", true).text = name + string.Format("を<size=30><color=#dc143c>{0:#,0}</color></size>" + dataFromCN.unit, price.num);
			this.GetComponentFromName<Text>("@CostText", true).text = name;
			this.GetComponentFromName<Text>("@BodyText2", true).text = string.Format("使用してガシャを{0}回引きますか？", gasha.draw);
			break;
		}
		}
		// Gasha with target 2 skip the capacity display; every other target shows the current
		// energy count against the box maximum, e.g. "120 / 200".
		if (gasha.target != 2)
		{
			this.GetComponentFromName<RectTransform>("@Capacity", true).gameObject.SetActive(true);
			this.GetComponentFromName<Text>("@CapacityText", true).text = string.Format("{0:#,0} / {1:#,0}", HERONetwork.EnergyInfo.EnergyList.Count, HERONetwork.UserData.BoxmaxEnergy);
		}
	}

	public void BoxExpand_Init(ShopInfoData data, Action didTapYes = null, Action didTapNo = null)
	{
		this.m_didTapYes = didTapYes;
		this.m_didTapNo = didTapNo;
		// The price comes from the shop entry's price_cn rather than being passed in, unlike in
		// Init.
		Price dataFromCN = HERO.Net.Master.MasterDataManager.Master.m_price.GetDataFromCN(data.shop.price_cn);
		this.GetComponentFromName<Button>("@YesButton", true).onClick.AddListener(delegate()
		{
			this.DidTapYes();
		});
		this.GetComponentFromName<Button>("@NoButton", true).onClick.AddListener(delegate()
		{
			this.DidTapNo();
		});
		this.GetComponentFromName<RectTransform>("@BoxExpand", true).gameObject.SetActive(true);
		this.GetComponentFromName<Text>("@BeforeBoxNum", true).text = string.Format("{0:#,0}", HERONetwork.UserData.BoxmaxEnergy);
		// The new maximum is the current maximum plus the first shop goods entry's num, so
		// shop_goods must have at least one element. For example, 200 plus 10 shows 210.
		this.GetComponentFromName<Text>("@AfterBoxNum", true).text = string.Format("<size=30><color=#00bfff>{0:#,0}</color></size>枚", HERONetwork.UserData.BoxmaxEnergy + data.shop_goods[0].num);
		this.GetComponentFromName<Text>("@BodyText1", true).text = string.Format("英雄魂を<size=30><color=#dc143c>{0:#,0}</color></size>個使用して", dataFromCN.num);
		this.GetComponentFromName<Text>("@BodyText2", true).text = "BOXを拡張しますか？";
		this.GetComponentFromName<Text>("@CostText", true).text = "英雄魂";
		this.GetComponentFromName<RectTransform>("@SoulIcon1", true).gameObject.SetActive(true);
		this.GetComponentFromName<RectTransform>("@SoulIcon2", true).gameObject.SetActive(true);
		this.GetComponentFromName<Text>("@BeforePosNum", true).text = string.Format("{0:#,0}", HERONetwork.UserData.PayMoney);
		// This always reads the PayMoney balance, whatever content type the looked-up price has.
		this.GetComponentFromName<Text>("@AfterPosNum", true).text = string.Format("<size=30><color=#dc143c>{0:#,0}</color></size>個", HERONetwork.UserData.PayMoney - dataFromCN.num);
	}
}
