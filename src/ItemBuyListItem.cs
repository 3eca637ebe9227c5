/*
 * Drives one row of a shop or exchange list. It fills the row's icon, name, price, end time and
 * remaining-purchase label from a ShopInfoData, then handles the buy or exchange tap.
 * Purchase_Init or ExchangeItem_Init sets the shared ParentManager and m_shopInfoData that later
 * steps read, so one of them must run before a tap. A tap dims the screen through
 * FilterSwitch(true), then checks holding limits, currency and energy box room, and either shows a
 * blocking popup or opens the confirmation popup. Confirming starts ShopBuy, which sends
 * ReqShopBuy and on success records the purchase, may refresh or destroy the row, and clears the
 * filter when the result popup closes.
 */
using HERO;
using HERO.Net;
using HERO.Net.Master;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アイテム購入用リストアイテム用クラス
/// </summary>
public class ItemBuyListItem : UIBase
{
	/// <summary>
	/// 親のマネージャー
	/// </summary>
	public PageManagerBase ParentManager { get; private set;  }

	/// <summary>
	/// 購入数初期値
	/// </summary>
	[SerializeField]
	private int sf_buyCountDefault = 1;

	/// <summary>
	/// 購入数最小値
	/// </summary>
	[SerializeField]
	private int sf_buyCountMin = 1;

	/// <summary>
	/// 購入数最大値
	/// </summary>
	[SerializeField]
	private int sf_buyCountMax = 100;

	/// <summary>
	/// 商品データ
	/// </summary>
	private ShopInfoData m_shopInfoData = null;

	#region 英雄  カード交換用
	/// <summary>
	/// Sets up the row for the single-unit purchase flow. It returns before storing anything when
	/// data, its shop or its shop_goods is null.
	/// </summary>
	public void Purchase_Init(ShopInfoData data, PageManagerBase parentManager)
	{
		// データ
		if (data == null)
		{
			return;
		}
		if (data.shop == null)
		{
			return;
		}
		if (data.shop_goods == null)
		{
			return;
		}

		ParentManager = parentManager;
		m_shopInfoData = data;

		// アイコン
		CommonIcon commonIcon = GetComponentFromName<CommonIcon>("CommonIcon");
		if (commonIcon != null)
		{
			// Only the first goods entry drives the icon, so shop_goods must hold at least one
			// element here.
			commonIcon.ItemUpdate(data.shop_goods[0].num, null);
			commonIcon.Init(data);
			commonIcon.SetVisibleLevel(false);
		}
		GetComponentFromName<RawImage>("@icon").gameObject.SetActive(true);

		// 名前、値段
		GetComponentFromName<Text>("@ItemTitleText").text = data.shop.name;
		// The label shows only the amount from the price record found by price_cn, with thousands
		// separators, so 1500 becomes ×1,500.
		GetComponentFromName<Text>("@ItemPrice").text =
			string.Format("×{0:#,0}", MasterDataManager.Master.m_price.GetDataFromPriceCN(data.shop.price_cn).num);

		// 期間
		if (!string.IsNullOrEmpty(data.shop.end_time))
		{
			var periodObj = GetComponentFromName<Transform>("@PeriodImage");
			var periodText = GetComponentFromName<Text>("@PeriodText");
			// The period badge is shown only when both objects exist; if end_time does not parse,
			// the badge stays visible with its text unchanged.
			if (periodObj != null && periodText != null)
			{
				periodObj.gameObject.SetActive(true);
				DateTime dt;
				if (DateTime.TryParse(data.shop.end_time, out dt))
				{
					// One second is subtracted so an end at midnight is shown as 23:59 of the
					// previous day, the last minute the offer is still valid.
					dt = dt.Subtract(new TimeSpan(0, 0, 1));
					periodText.text =
						string.Format("{0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2} まで", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute);
				}
			}
		}

		// 残り購入可能回数
		UpdateBuyLimit(data.LimitBuy);

		// 購入ボタン
		GetComponentFromName<ButtonEx>("@PerchaseButton").RemoveAllOnClickAction();
		GetComponentFromName<ButtonEx>("@PerchaseButton").AddOnClickAction(OnTapBuy);
	}

	/// <summary>
	/// 購入ボタンタップしたとき
	/// </summary>
	private void OnTapBuy()
	{
		// The filter blocks further input while popups are open; the branches below leave clearing
		// it to popup callbacks or to ShopBuy.
		FilterSwitch(true);

		// 現在の所持限界カード数を超えるか 抜けたら購入できる
		if (this.CheckOverHaveLimitAfterBuy(this.m_shopInfoData, 1))
		{
			// SE
			SEManager.Play("se103");

			// 数超えたポップアップ
			PopupManager.Create<PopupOK>("PopupOK")
				.Init("最大所持数を超えるため\n購入できません。",
					() =>
					{
						this.FilterSwitch(false);
					});
		}
		else
		{
			// Rファクターが上限を超えるか 抜けたら購入できる
			int getEnergySum = 0;
			// This is reached only when no holding limit is exceeded. Energy overflow is a warning
			// rather than a block: ReceivePopUp lets the user continue to confirmation or cancel.
			if (CheckOverHaveLimitAfterBuyForRFacterBox(this.m_shopInfoData, 1, out getEnergySum))
			{
				//SE
				SEManager.Play("se103");

				// ポップアップ
				PopupManager.Create<ReceivePopUp>("@ReceivePopUp")
					.Init_Over(getEnergySum,
						()=>
						{
							this.ShowPopupConfirmBuy(this.m_shopInfoData, 1);	// 確認画面へ
						},
						()=>
						{
							this.FilterSwitch(false);
						});
			}
			else
			{
				// SE
				SEManager.Play("se101");

				this.ShowPopupConfirmBuy(this.m_shopInfoData, 1);	// 確認画面へ
			}
		}
	}

	/// <summary>
	/// 現在の所持上限カード数を超えるか
	/// </summary>
	/// <param name="data">情報</param>
	/// <param name="buyCount">購入数</param>
	/// <returns>超えるならtrue, そうでなければfalse</returns>
	private bool CheckOverHaveLimitAfterBuy(ShopInfoData data, int buyCount)
	{
		// A null, missing or empty goods list counts as not exceeding, so the purchase may
		// proceed.
		if ( data == null )
			return false;

		if ( data.shop_goods == null )
			return false;

		if ( !data.shop_goods.Any() )
			return false;

		foreach (var goods in data.shop_goods)
		{
            // Current holdings default to 0 when the user has none of that content.
            var heroContent = HeroContent.GetContentInfo(goods.content_type, goods.content_cn);
            int currentCount = 0;
            if (heroContent != null)
			{
				currentCount = heroContent.Count;
			}
            
            var mst = MstContentBase.GetContentMst(goods.content_type, goods.content_cn);
            // With no master entry the limit is int.MaxValue, so the check below cannot trip for
            // that goods.
            int limitCount = int.MaxValue;
            if (mst != null)
            {
                limitCount = mst.LimitCount;
            }
			// For example, goods.num 5 bought 3 times gives 15; with 90 held and a LimitCount of
			// 100, 105 > 100 and the purchase is blocked.
			var newCount = goods.num * buyCount;
            ContentType contentType = (ContentType)goods.content_type;
            // Only Item goods are checked and other content types are skipped; the first Item
            // entry over its limit returns true at once.
            switch (contentType)
            {
                case ContentType.Item:
                    // アイテム
                    if ( newCount + currentCount > limitCount )
						return true;
                    break;
            }
		}

		// 脱出
		return false;
	}

	/// <summary>
	/// エナジーの所持上限を超えるか
	/// </summary>
	/// <param name="data">情報</param>
	/// <param name="buyCount">購入数</param>
	/// <returns>超えるならtrue, そうでなければfalse</returns>
	private bool CheckOverHaveLimitAfterBuyForRFacterBox(ShopInfoData data, int buyCount, out int getEnergySum)
	{
		// getEnergySum is an out parameter, so it is assigned before any early return; callers
		// pass it on to ReceivePopUp.
		getEnergySum = 0;

		if (data == null)
			return false;

		if (data.shop_goods == null)
			return false;

		if (!data.shop_goods.Any())
			return false;

		foreach (var goods in data.shop_goods)
		{
			// エナジー
			if (goods.content_type == (int)ContentType.Energy)
			{
				// Energy is summed across all goods entries and multiplied by the purchase count.
				getEnergySum += goods.num * buyCount;
			}
		}

		// Returns true when box capacity would be reached or passed. For example, BoxmaxEnergy 50
		// with 48 held and 2 incoming gives 50 <= 50, so an exact fill is also reported.
		if (getEnergySum > 0 &&
			HERONetwork.UserData.BoxmaxEnergy <= HERONetwork.EnergyInfo.EnergyList.Count + getEnergySum)
			return true;

		// 脱出
		return false;
	}
	#endregion
	
	/// <summary>
	/// 初期化（交換）
	/// </summary>
	/// <param name="data">情報</param>
	/// <param name="parentManager">親のマネージャー</param>
	public void ExchangeItem_Init(ShopInfoData data, PageManagerBase parentManager)
	{
		// Unlike Purchase_Init, nothing is null-checked here, so data, data.shop, the price record
		// and its item record must all exist.
		ParentManager = parentManager;
		m_shopInfoData = data;

		// The cost is resolved in two steps: price_cn gives a price record, and that record's
		// content_cn names the currency item whose unit text and icon are shown.
		MstPrice.Price priceData = MasterDataManager.Master.m_price.GetDataFromCN(data.shop.price_cn);
		var priceItemData = MasterDataManager.Master.m_item.GetDataFromCN(priceData.content_cn);

		// アイコン
		CommonIcon commonIcon = GetComponentFromName<CommonIcon>("CommonIcon");
		if (commonIcon != null)
		{
			commonIcon.ItemUpdate(data.shop_goods[0].num, null);
			commonIcon.Init(data);
			// The icon is reparented to one of two anchors depending on whether it shows a level;
			// passing false keeps its local layout.
			if (commonIcon.GetVisibleLevel())
			{
				commonIcon.transform.SetParent(GetComponentFromName<Transform>("Lv_display_pos"), false);
			}
			else
			{
				commonIcon.transform.SetParent(GetComponentFromName<Transform>("Lv_non_display_pos"), false);
			}
		}

		// 名前
		GetComponentFromName<Text>("@TitleText").text = data.shop.name;

		// 期間
		SetEndTime(data.shop.end_time);

		// 残り購入可能回数
		UpdateBuyLimit(data.LimitBuy);

		// 値段
		GetComponentFromName<Text>("@Cost").text = string.Format("{0:#,0}{1}",
			priceData.num, priceItemData.unit);
		GetComponentFromName<LoadApplyImage>("@CostIcon")
			.ItemLoadApply(priceItemData.item_cn, string.Empty, null);

		// 個数セレクタ
		InitCounterSelector(data);

		// 交換ボタン
		GetComponentFromName<ButtonEx>("@ExchangeButton").RemoveAllOnClickAction();
		// Clearing existing handlers first stops a re-initialised row from running OnTapExchange
		// more than once per tap.
		GetComponentFromName<ButtonEx>("@ExchangeButton").AddOnClickAction(OnTapExchange);
	}

	/// <summary>
	/// 購入可能数を返す
	/// </summary>
	private int GetBuyCount(ShopInfoData data)
	{
		// Starts from sf_buyCountMax and lowers it by each limit in turn: holding room, affordable
		// count and remaining LimitBuy.
		var value = sf_buyCountMax;

        switch ((ContentType)data.shop_goods[0].content_type)
		{
			case ContentType.Item:
            // Item and Model share the room calculation; Energy and any other type leave the value
            // untouched.
            case ContentType.Model://英雄限度枚数オーバー（カスタム限度枚数）は上のケースにいれる

                // 所持上限 - 現在の所持数 / 必要数
                var item = HERONetwork.ItemInfo.GetDataFromCN(data.shop_goods[0].content_cn);
                var itemCount = 0;
				if ( item != null )
				{
					itemCount = item.Count;
				}
                
                var mst = MstContentBase.GetContentMst(data.shop_goods[0].content_type, data.shop_goods[0].content_cn);
                int itlimitCount = 0;
                if (mst != null)
                {
                    itlimitCount = mst.LimitCount;
                }
				// For example, LimitCount 100 with 70 held and 5 per purchase gives (100-70)/5 =
				// 6; integer division drops partial sets.
				var iCount = itlimitCount - itemCount;
				var iVal = iCount / data.shop_goods[0].num;
				if ( iVal < value )
					value = iVal;
				break;

			case ContentType.Energy:
                break;
		}

		var price = MasterDataManager.Master.m_price.GetDataFromCN(data.shop.price_cn);
		if (price != null)
		{
			var pCount = 0;
            var heroContent = HeroContent.GetContentInfo(price.content_type, price.content_cn);
            if (heroContent != null)
            {
                pCount = heroContent.Count;
            }            
            // Affordability works the same way: 1,000 held at 300 per purchase gives 3.
            var pVal = pCount / price.num;
            if (pVal < value)
                value = pVal;
		}

		// A LimitBuy of 0 is treated as unlimited here, and UpdateBuyLimit likewise hides its
		// label for values that are not positive.
		int i = data.LimitBuy;
		if ( i == 0 )
			i = int.MaxValue;
		if ( i < value )
			value = i;

		// 脱出
		return value;
	}

	/// <summary>
	/// 交換用セレクタ初期化
	/// </summary>
	/// <param name="data">データ</param>
	private void InitCounterSelector(ShopInfoData data)
	{
		// Rows without a CounterGroup selector skip setup entirely.
		ItemBuyCountSelector selector = GetComponentFromName<ItemBuyCountSelector>("CounterGroup", false);
		if (selector == null)
		{
			return;
		}
		var buyCount = GetBuyCount(data);
		// 最大値でキャップしておく
		if ( buyCount > sf_buyCountMax )
			buyCount = sf_buyCountMax;
		
		// The minimum is lowered to buyCount when fewer than sf_buyCountMin can be bought, so min
		// never exceeds max; a buyCount of 0 gives a 0..0 range.
		var aMin = sf_buyCountMin;
		if ( buyCount < aMin )
			aMin = buyCount;
		
		selector.Init(sf_buyCountDefault, aMin, buyCount);
	}

	/// <summary>
	/// Public overload that reruns the selector setup with the row's stored m_shopInfoData, for
	/// callers outside this class.
	/// </summary>
	public void InitCounterSelector()
	{
		InitCounterSelector(m_shopInfoData);
	}

	/// <summary>
	/// 交換ボタンタップしたとき
	/// </summary>
	private void OnTapExchange()
	{
		// Exits before dimming the screen when the data, price record, goods master or selector is
		// missing, so no filter is left on.
		if ( m_shopInfoData == null )
			return;
		var price = MasterDataManager.Master.m_price.GetDataFromCN(m_shopInfoData.shop.price_cn);
		if ( price == null )
			return;

		//今お金がいくつあるか取得
		var price_heroContent = HeroContent.GetContentInfo(price.content_type, price.content_cn);
		int price_num_haveKosuu = 0;
		if ( price_heroContent != null )
		{
			price_num_haveKosuu = price_heroContent.Count;
		}
        

		//お金の名前
		var contentBase_Price = MstContentBase.GetContentMst(price.content_type, price.content_cn);
		string nameZairyou = string.Empty;
		if ( contentBase_Price != null )
			nameZairyou = contentBase_Price.Name;
		
		//今、買える物が何個あるか
		var contentBase_Shop = HeroContent.GetContentInfo (m_shopInfoData.shop_goods [0].content_type, m_shopInfoData.shop_goods [0].content_cn);
		int shop_Kosuu = 0;
		if ( contentBase_Shop != null )
		{
			shop_Kosuu = contentBase_Shop.Count;
		}

		//買う物は存在するのか
		var contentBase_Shop_ = MstContentBase.GetContentMst (m_shopInfoData.shop_goods [0].content_type, m_shopInfoData.shop_goods [0].content_cn);
		if (contentBase_Shop_ == null) {
			return;
		}
		
		//そもさん、何個買おうとしてるねんに
		ItemBuyCountSelector counterSelector = GetComponentFromName<ItemBuyCountSelector>("CounterGroup");
		if (counterSelector == null)
		{
			return;
		}
		
		// Checks run in order: holding limit, then currency, then energy box room, and only the
		// first failure is reported.
		FilterSwitch (true);

		// 現在の所持限界カード数を超えるか 抜けたら購入できる
		if (this.CheckOverHaveLimitAfterBuy(m_shopInfoData, counterSelector.CurrentBuyCount))
		{
			// SE
			SEManager.Play("se103");

			// 数超えたポップアップ
			PopupManager.Create<PopupOK>("PopupOK")
				.Init("最大所持数を超えるため\n交換できません。",
					() =>
					{
						this.FilterSwitch(false);
					});
		}
		else
		{
			//お金が足りてるか確認
			if (price_num_haveKosuu < price.num * counterSelector.CurrentBuyCount)
			{
				//SE
				SEManager.Play("se103");

				string str = string.Empty;
				System.Action action_GoPoint = null;

                // Item currencies with a listed content_cn get an extra hint and a navigation
                // action; any other currency gets only the shortage text.
                switch ( price.content_type )
                {
                    case (int)ContentType.Item:
                        switch ( price.content_cn )
                        {
                            case 5:// ファクターの欠片
                                // R 売却誘導
                                str = "ファクターのカケラはRファクターを\n売却したときに入手できます。\n\n売却画面に移動しますか？";
                                action_GoPoint = () =>
                                {
                                    SceneLoader_EnergySell.Load(true);
                                };
                                break;

                            case 1:// ヒーローコイン
                                // R 売却誘導
                                str = "ヒーローコインはクエストの報酬や、\nRファクターを売却したときに入手できます。\n\n売却画面に移動しますか？";
                                action_GoPoint = () =>
                                {
                                    SceneLoader_EnergySell.Load(true);
                                };
                                break;

                            case 40001:// EXジェム
                                // ランキング 誘導
                                str = "EXジェムはEXバトルで\n入手できます。\n\nランキング画面に移動しますか？";
                                // The ranking scene is offered only when an EX battle of quest
                                // type 41 is open; otherwise the yes action shows a notice and
                                // clears the filter.
                                var rankingData = MasterDataManager.Master.m_ranking.GetLatestRankingData();
                                var exBattleData = MasterDataManager.Master.m_ex_battle.GetDataOpeningExBattleQuestType (41);// ランキング
                                if (exBattleData != null) {
                                    action_GoPoint = () =>
                                    {
                                        SceneLoader_Town.LoadFromRanking(rankingData, exBattleData);
                                    };
                                } else {
                                    action_GoPoint = () =>
                                    {
                                        PopupManager.Create<PopupOK>("PopupOK").Init("現在ランキングは開催しておりません。");
                                        FilterSwitch(false);
                                    };
                                }
                                break;
                        }
                        break;
                }

				var text = nameZairyou + "が\n不足しています。\n\n" + str;

				// With a navigation action a yes/no popup is used and its no branch clears the
				// filter; without one, an OK popup clears it.
				if ( action_GoPoint != null )
				{
					PopupManager.Create<PopupYN>("PopupYN")
						.Init(text, action_GoPoint, () =>
						{
							FilterSwitch(false);
						});
				}
				else
				{
					PopupManager.Create<PopupOK> ("PopupOK").Init (text,
						() => {
							FilterSwitch (false);
						});
				}
			}
			else
			{
				int getEnergySum = 0;
				if (CheckOverHaveLimitAfterBuyForRFacterBox(m_shopInfoData, counterSelector.CurrentBuyCount, out getEnergySum))
				{
					//SE
					SEManager.Play("se103");

					// ポップアップ
					PopupManager.Create<ReceivePopUp>("@ReceivePopUp")
					.Init_Over(getEnergySum,
						() =>
						{
							// The lambda reads CurrentBuyCount again when the user confirms, so it
							// uses the selector's value at that moment.
							this.ShowPopupConfirmBuy(this.m_shopInfoData, counterSelector.CurrentBuyCount);	// 確認画面へ
						},
						() =>
						{
							this.FilterSwitch(false);
						});
				}
				else
				{
					//SE
					SEManager.Play("se101");

					//確認画面へ
					ShowPopupConfirmBuy(m_shopInfoData, counterSelector.CurrentBuyCount);
				}
			}
		}
	}

	/// <summary>
	/// 購入確認のポップアップ表示
	/// </summary>
	/// <param name="data">商品情報</param>
	/// <param name="count">購入数</param>
	private void ShowPopupConfirmBuy(ShopInfoData data, int count)
	{
		// 購入確認表示
		if (ParentManager != null && ParentManager.ParentScene != null)
		{
			// If ParentManager, its ParentScene, the prefab or its component is missing, this
			// method shows nothing.
			var prefabBeforePurchase = InstantiatePrefab(ParentManager.ParentScene.gameObject,
				"@BeforePurchasePopUp_V2_L");
			if (prefabBeforePurchase != null)
			{
				var beforePurchasePopUp = prefabBeforePurchase.GetComponent<BeforePurchasePopUp_V2>();
				if (beforePurchasePopUp != null)
				{
					beforePurchasePopUp.Init(data, count,
						() =>
						{
							// Confirm starts the network purchase coroutine on this row; cancel
							// clears the filter.
							StartCoroutine(ShopBuy(data, count));
						},
						() =>
						{
							FilterSwitch(false);
						});
				}
			}
		}
	}

	/// <summary>
	/// フィルター切り替え
	/// </summary>
	/// <param name="flg">表示するならtrue, 非表示ならfalse</param>
	private void FilterSwitch(bool flg)
	{
		// Forwards to the parent, which forwards to its scene; a row with no parent does nothing.
		if (ParentManager != null)
		{
			ParentManager.FilterSwitch(flg);
		}
	}

	/// <summary>
	/// カウンターセレクター、全て初期化
	/// </summary>
	private void InitCounterSelectorAll()
	{
		// Only an exchange page can reinitialise all selectors; other parent types are ignored.
		var manager = ParentManager as PageManagerExchange;
		if (manager != null)
		{
			manager.InitCounterSelectorAll();
		}
	}

	/// <summary>
	/// 英雄エッセンスが足りるのか判定
	/// </summary>
	private bool IsHeroSoulEnough(int price_cn)
	{
		// Uses the same GetDataFromPriceCN lookup as Purchase_Init's price label; a missing record
		// counts as not enough.
		var priceData = MasterDataManager.Master.m_price.GetDataFromPriceCN(price_cn);
		if (priceData == null)
		{
			return false;
		}

		if (priceData.content_type != (int)ContentType.Pay)
		{
			// PayMoneyではない場合は常に必要エッセンスが足りていることとして扱う
			return true;
		}

		// For example, PayMoney 100 against a price of 120 returns false, and ShopBuy then shows
		// the shortage popup.
		return HERONetwork.UserData.PayMoney >= priceData.num;
	}

	/// <summary>
	/// ショップ購入コルーチン
	/// </summary>
	/// <param name="data">商品データ</param>
	/// <param name="changeCount">購入数</param>
	private IEnumerator ShopBuy(ShopInfoData data, int changeCount)
	{
		// Reads m_shopInfoData rather than the data argument; in this class ShowPopupConfirmBuy is
		// always given m_shopInfoData, so both are the same object.
		if (IsHeroSoulEnough(m_shopInfoData.shop.price_cn) == false)
		{
			// 英雄エッセンスが足りない場合は、購入要求を送らない
			// 仕様書では、とりあえず「サーバー側でエラー返却」とあるが、
			// 英雄編成画面のガチャボタンと同様にして対応

			// SE
			SEManager.Play("se103");

			PopupManager.Create<PopupYN>("PopupYN")
				.Init("英雄魂が不足しています。\n\n英雄魂購入画面に移動しますか？",
					() =>
					{
						// Only a shop page can open the soul purchase page; the filter is cleared
						// either way.
						var manager = ParentManager as PageManagerShop;
						if (manager != null)
						{
							manager.OpenBuySoulPage();
						}
						FilterSwitch(false);
					},
					() =>
					{
						FilterSwitch(false);
					});
		}
		else
		{
			ReqShopBuy api = new ReqShopBuy();
			api.shop_cn = data.shop.shop_cn;
			api.approach = (int)ShopApproach.WEVENT;
			api.change_cnt = changeCount;
			// The callback runs when the request finishes, and bError false means success.
			api.OnFinishEvent += (bool bError) =>
			{
				if (bError == false)
				{
					var manager = ParentManager as PageManagerExchange;
					if (manager != null)
					{
						// ファクター欠片・イベントポイントの更新
						manager.UpdateFactorPiece();
						manager.UpdateEventPoint();
					}

					// SE
					SEManager.Play("se104");

					// 購入処理
					AddBuyCount(data, changeCount);
					// Recomputes the selector range because holdings, currency and remaining
					// purchases have changed.
					InitCounterSelector(data);

					if ( ParentManager != null && ParentManager.ParentScene != null )
					{
						// 購入成功ポップアップ表示
						var prefabPurchased = InstantiatePrefab(ParentManager.ParentScene.gameObject, "@PurchasedPopUp_V2");
						if (prefabPurchased != null)
						{
							var purchasedPopup = prefabPurchased.GetComponent<PurchasedPopUp_V2>();
							if (purchasedPopup != null)
							{
								purchasedPopup.Init(data, changeCount, () =>
								{
									// 購入上限到達などによるカード消失を反映
									InitCounterSelectorAll();
									FilterSwitch(false);
								});
							}
						}
					}
				}

				else
				{
					FilterSwitch(false);
					Debug.LogError("api.shop_cn : " + api.shop_cn.ToString() + "  うまくいきませんでした");
				}
			};

			NetworkManager.ConnectBy(api);
		}

		// Keeps the coroutine alive until NetworkManager reports nothing executing; when no
		// request was sent, it ends as soon as no other request is running.
		while (NetworkManager.IsExec)
		{
			yield return null;
		}
	}

	/// <summary>
	/// 購入数を加算
	/// </summary>
	/// <param name="data">商品データ</param>
	/// <param name="changeCount">購入数</param>
	private void AddBuyCount(ShopInfoData data, int changeCount)
	{
		// 画面更新
		if (data == null)
		{
			return;
		}

		// A null or non-positive limit_buy means unlimited, so no count is recorded and the row
		// stays.
		if ((data.shop.limit_buy ?? 0) <= 0)
		{
			return;
		}

		if (ParentManager == null)
		{
			return;
		}

		// 購入回数を加算
		ParentManager.IncrementBuyCount(data.shop.id, changeCount);

		// 購入可能回数無くなったら消える
		if ( data.LimitBuy <= 0 )
		{
			// The base PageManagerBase.IncrementBuyCount does nothing, so LimitBuy changes only if
			// a subclass override updates the data. For example, LimitBuy 1 bought once reaches 0
			// and the row is destroyed.
			Destroy(gameObject);
		}
		else // 残り購入可能回数を更新
		{
			UpdateBuyLimit(data.LimitBuy);
		}
	}

	/// <summary>
	/// 残り購入可能回数を表示
	/// </summary>
	/// <param name="remainingBuyCount">残り購入可能回数</param>
	private void UpdateBuyLimit(int remainingBuyCount)
	{
		// Shows the count only for positive values; 0, which GetBuyCount treats as unlimited, and
		// negative values hide the label.
		if (0 < remainingBuyCount)
		{
			// テキスト表示
			GetComponentFromName<Text>("@Buy_Limit").gameObject.SetActive(true);
			GetComponentFromName<Text>("@Buy_Limit").text = string.Format("あと{0}",remainingBuyCount);
		}
		else
		{
			// テキスト非表示
			GetComponentFromName<Text>("@Buy_Limit").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 商品の終了日時を設定
	/// </summary>
	/// <param name="endTime">終了日時</param>
	private void SetEndTime(string endTime)
	{
		// Without an end time both the limited icon and the period badge are hidden, which
		// Purchase_Init's inline version does not do.
		if (string.IsNullOrEmpty(endTime) == true)
		{
			GetComponentFromName<Transform>("@IconLimitedImage").gameObject.SetActive(false);
			GetComponentFromName<Transform>("@PeriodImage").gameObject.SetActive(false);
		}
		else
		{
			GetComponentFromName<Transform>("@PeriodImage").gameObject.SetActive(true);

			// 終了日時をパースする
			DateTime dtEndDateTime;
			if (DateTime.TryParse(endTime, out dtEndDateTime))
			{
				// 1秒前に設定
				TimeSpan one = new TimeSpan(0, 0, 1);
				// This is the same one-second shift as in Purchase_Init, so a midnight end shows
				// as 23:59 of the previous day.
				dtEndDateTime = dtEndDateTime.Subtract(one);

				string endTimeString = dtEndDateTime.ToString("yyyy/MM/dd HH:mm まで");
				GetComponentFromName<Text>("@PeriodText").text = endTimeString;
			}
		}
	}
}
