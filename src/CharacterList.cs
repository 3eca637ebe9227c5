/*
 * Builds the character screen: a scrolling list of every character model whose prefab asset
 * exists, where owned models show an evolve control and unowned models show a get control, both
 * priced through price master records and the player's item counts. Start reads which screen
 * opened this one, resets the default sort, builds the list, wires the Back, Sort and Filter
 * buttons, fills the rows, updates the owned count, then fades in. CharacterFilter and the static
 * RefreshList rebuild in the same order: generate, filter, sort, fill the rows, recount.
 * GenerateList fixes a bucket order before SortFilterManager filters and sorts the result. The
 * static m_instance lets RefreshList run without a reference to the screen.
 */
using System.Collections;
using System.Collections.Generic;
using HERO;
using HERO.Net.Master;

using UnityEngine;
using UnityEngine.UI;

using HERO.Net;
using static HERO.Net.Master.MstModel;
using static HERO.Net.Master.MstPrice;
using Model = HERO.Net.Master.MstModel.Model;

public class CharacterList : UIBase
{
	/// <summary>
	/// Colour for a row's item count while the player cannot afford the evolve or get cost;
	/// affordable and max-rarity rows switch it to white.
	/// </summary>
	public Color missingMedalColor;

	List<Model> m_characterList;
	/// <summary>
	/// Both flags are set in Start from the scene loader and only choose where Back goes; if no
	/// loader is found both stay false.
	/// </summary>
	bool fromShop;		//ショップからの遷移
	bool fromGasha;     //ガチャからの遷移

	/// <summary>
	/// Shown in a PopupOK when an evolve or get button is tapped without enough items.
	/// </summary>
	const string NOBADGE_MSG = "キャラバッジが不足しています。";

	/// <summary>
	/// Only the first Awake assigns it, so a later instance does not replace it; RefreshList and
	/// CharacterFilter find the row container through it.
	/// </summary>
	private static CharacterList m_instance;

	void Awake()
	{
		if (m_instance == null)
		{
			m_instance = this;
		}
	}

	/// <summary>
	/// Runs as a coroutine so the fade-in starts only after every row is built, and the tutorial
	/// check waits for the fade to finish.
	/// </summary>
	IEnumerator Start()
	{
		SceneLoader loader = SceneLoader.GetLoader<SceneLoader_CharacterList>();
		if (loader != null)
		{
			fromShop = loader.GetBool("fromShop");
			fromGasha = loader.GetBool("fromGasha");
		}
		BGMManager.Play("4");
		// SetSortButton compares the current sort against NONE and ASC to decide whether to
		// highlight the button.
		SortFilterManager.SharedInstance.DefaultCharacterSortParam = SortFilterManager.CharacterSort.NONE;
		SortFilterManager.SharedInstance.DefaultCharacterSortOrder = SortFilterManager.Order.ASC;

		// GenerateList groups the models into buckets, then the manager's filter and sort run on
		// that ordered list.
		m_characterList = GenerateList();
		m_characterList = SortFilterManager.SharedInstance.CharacterListFilter(m_characterList);
		m_characterList = SortFilterManager.SharedInstance.CharacterListSort(m_characterList);

		GetComponentFromName<Button>("@Back").onClick.AddListener(() =>
		{
			SEManager.Play("se102");
			// Shop is checked first, so if both flags were true Back goes to the shop exchange
			// screen.
			if (fromShop)
				SceneLoader_Shop_Exchange.Load(Shop_ExchangeScene.ShopExchangeSceneTabType.Exchange, PageManagerExchange.ExchangePageTabType.Limited, SceneLoader_Shop_Exchange.BackSceneType.Home);
			else if (fromGasha)
                SceneLoader_Gasha.LoadFromBanner(1);
			else
				SceneLoader_Deck.Load();
		});

		SetSortButton();
		GetComponentFromName<ButtonEx>("@Sort").AddOnClickAction(() =>
		{
			SEManager.Play("se101");
			var sort = SortFilterManager.SharedInstance.ShowCharacterSortPopup();
			// After the popup closes, the button look and the list are rebuilt from the new
			// settings before the popup is destroyed.
			sort.SetCallBack(() =>
			{
				SetSortButton();
				CharacterFilter();
				Destroy(sort.gameObject);
			});
		});

		SetFilterButton();
		GetComponentFromName<ButtonEx>("@Filter").AddOnClickAction(() =>
		{
			SEManager.Play("se101");
			var filter = SortFilterManager.SharedInstance.ShowCharacterFilterPopup();
			filter.SetCallBack(() =>
			{
				SetFilterButton();
				CharacterFilter();
				Destroy(filter.gameObject);
			});
		});

		SetContents(m_characterList);

		GetComponentFromName<Image>("@ScrollView").enabled = false;
		GetComponentFromName<Image>("@ScrollView").enabled = true;

		SetModelCount();

		yield return FadeManager.FadeIn();

		// Plays the tutorial only until it is marked clear.
		if (!TutorialManager.IsClear(HERO.Tutorial.CharacterList))
		{
			TutorialManager.Play(HERO.Tutorial.CharacterList);
		}
	}

	/// <summary>
	/// Same rebuild as RefreshList but without toggling the scroll view Image. Unity's Destroy
	/// takes effect at the end of the frame, so the old rows are removed after the new ones are
	/// added.
	/// </summary>
	void CharacterFilter()
	{
		m_characterList = GenerateList();
		m_characterList = SortFilterManager.SharedInstance.CharacterListFilter(m_characterList);
		m_characterList = SortFilterManager.SharedInstance.CharacterListSort(m_characterList);
		foreach (Transform t in m_instance.GetComponentFromName<RectTransform>("@Content").transform)
		{
			Destroy(t.gameObject);
		}
		SetContents(m_characterList);
		SetModelCount();
	}
	/// <summary>
	/// Static entry point for rebuilding the list from outside; it works on m_instance, so Awake
	/// must already have run.
	/// </summary>
	public static void RefreshList()
	{
		foreach (Transform t in m_instance.GetComponentFromName<RectTransform>("@Content").transform)
		{
			Destroy(t.gameObject);
		}
		m_instance.m_characterList = m_instance.GenerateList();
		m_instance.m_characterList = SortFilterManager.SharedInstance.CharacterListFilter(m_instance.m_characterList);
		m_instance.m_characterList = SortFilterManager.SharedInstance.CharacterListSort(m_instance.m_characterList);
		m_instance.SetContents(m_instance.m_characterList);

		m_instance.GetComponentFromName<Image>("@ScrollView").enabled = false;
		m_instance.GetComponentFromName<Image>("@ScrollView").enabled = true;

		m_instance.SetModelCount();
	}

	/// <summary>
	/// With no argument it scans the master model list; a given list is copied into checkList.
	/// Buckets are joined in this order: affordable unowned, affordable evolvable owned,
	/// unaffordable owned, owned at max rarity, unaffordable unowned.
	/// </summary>
	List<Model> GenerateList(List<Model> list = null)
	{
		List<Model> enableList = new List<Model>();

		List<Model> haveOkList = new List<Model>();
		List<Model> haveLovList = new List<Model>();
		List<Model> haveLastList = new List<Model>();
		List<Model> notHaveOkList = new List<Model>();
		List<Model> notHaveNgList = new List<Model>();

		List<HERO.Net.Master.MstModel.Model> checkList = new List<HERO.Net.Master.MstModel.Model>();
		if (list == null)
			checkList = MasterDataManager.Master.m_model.data.model;
		else
			foreach (var d in list)
			checkList.Add(d);


		//MstModelから、テーブルを作る
		foreach (Model getModel in checkList)
		{
			string path;
			// For example, model_path "abc" gives "Character/abc.prefab"; models without that
			// asset never appear.
			path = "Character/" + getModel.model_path + ".prefab";
			// 必要なモデルがない場合、描画が出来ない場合スキップする
			if (!AssetBundleManager.IsAssetExists(path))
				continue;

			if (IsExistModel(getModel))   //モデルを持っているなら
			{
				if (IsRarityMax(getModel))  //レアリティが最大なら、進化なし
				{
					haveLastList.Add(getModel);
				}
				else if (IsPossibleToEvolution(getModel))   //進化ボタンを押せるなら
				{
					haveOkList.Add(getModel);
				}
				else                    //進化ボタンを押せないなら
				{
					haveLovList.Add(getModel);
				}
			}
			else
			{
				// An unowned model with unlock_price_cn 0 is left out. Owned models stay
				// regardless, and SetModelCount's total uses the same zero rule.
				if (getModel.unlock_price_cn == 0) continue;

				if (IsPossibleToGet(getModel))  //モデルを持っていない かつ 獲得ボタンを押せるなら
				{
					notHaveOkList.Add(getModel);
				}
				else                    //モデルを持っていない かつ 獲得ボタンを押せないなら
				{
					notHaveNgList.Add(getModel);
				}
			}
		}
		enableList.AddRange(notHaveOkList);
		enableList.AddRange(haveOkList);
		enableList.AddRange(haveLovList);
		enableList.AddRange(haveLastList);
		enableList.AddRange(notHaveNgList);
		return enableList;
	}

	private void SetContents(List<Model> list)
	{
		foreach (Model m in list)
		{
			//ModelCNから、該当のModelを入手できるか?
			//Modelを持っている：モデルを所持数0で渡す
			//モデルを持っていない：〇で渡す
			int medal_count = 0;
			int need_medal = 0;
	
			{
				Debug.Log("***ModelCN:" + m.model_cn);
				// Owned rows replace this with the network data; unowned rows pass this CN-only
				// instance to the get popup.
				var modelData = new ModelData(m.model_cn);

				if (IsExistModel(m))
				{
					modelData = HERONetwork.ModelInfo.GetDataFromCN(m.model_cn);
					//プレハブ化
					GameObject obj = Instantiate(GetObject("listItemCharacterEvo") as GameObject, GetComponentFromName<RectTransform>("@Content"));

					//各パーツに代入
					//キャラ画像
					LoadIconTexture(obj, modelData.IconAssetPath);
					//レアリティ星
					UpdateRarity(obj, modelData.Rarity, modelData.RarityMax);
					//キャラ名
					AppUtil.FindObjectFromName<Text>(obj, "@Name").text = m.name;
					//コスチューム名
					AppUtil.FindObjectFromName<Text>(obj, "@Dress").text = string.Empty;
					// A non-empty costume_ver is shown in parentheses, e.g. "(Summer)".
					if (m.costume_ver.Length > 0)
						AppUtil.FindObjectFromName<Text>(obj, "@Dress").text = "(" + m.costume_ver + ")";
					//進化ボタン
					AppUtil.FindObjectFromName<Button>(obj, "@Evolution").gameObject.SetActive(false);
					//所有数
					AppUtil.FindObjectFromName<Text>(obj, "@Medal").text = "0";
					AppUtil.FindObjectFromName<Text>(obj, "@Medal").color = missingMedalColor;
					//必要数
					AppUtil.FindObjectFromName<Text>(obj, "@EvoNum").text = "必要数:" + 0;

					// Evolution cost comes from the price record named by the current rarity's
					// EvolutionPriceCN.
					var costData = MasterDataManager.Master.m_price.GetDataFromPriceCN(modelData.EvolutionPriceCN);

					if (costData != null)
					{
						need_medal = costData.num;
						var itemData = HERONetwork.ItemInfo.GetDataFromCN(costData.content_cn);
						if (itemData != null)
						{
							medal_count = itemData.Count;
						}
						AppUtil.FindObjectFromName<Text>(obj, "@Medal").text = medal_count.ToString();

						// Display is capped, e.g. 12000 items show "9999", while the popup still
						// receives 12000.
						if (medal_count > 9999)
						{
							AppUtil.FindObjectFromName<Text>(obj, "@Medal").text = "9999";
						}

						AppUtil.FindObjectFromName<Text>(obj, "@EvoNum").text = "必要数:" + need_medal;

						// Max rarity keeps the evolve button hidden; an affordable row opens
						// PopupCharacterList with true as the last argument; otherwise the button
						// shows but only opens the shortage message.
						if (IsRarityMax(m))  //レアリティが最大なら、進化なし
						{
							AppUtil.FindObjectFromName<Text>(obj, "@Medal").color = Color.white;
						}
						else if (IsPossibleToEvolution(m))   //進化ボタンを押せるなら
						{
							AppUtil.FindObjectFromName<Text>(obj, "@Medal").color = Color.white;
							AppUtil.FindObjectFromName<Button>(obj, "@Evolution").gameObject.SetActive(true);
							AppUtil.FindObjectFromName<Image>(obj, "@IconEvolution").gameObject.SetActive(true);
							AppUtil.FindObjectFromName<ButtonEx>(obj, "@Evolution").AddOnClickAction(() =>
							{
								SEManager.Play("se101");
								var p = Instantiate(GetObject("PopupCharacterList") as GameObject, transform);
								p.GetComponent<PopupCharacterList>().Init(modelData, medal_count, need_medal, true);
							});
						}
						else                    //進化ボタンを押せないなら
						{
							AppUtil.FindObjectFromName<Button>(obj, "@Evolution").gameObject.SetActive(true);
							AppUtil.FindObjectFromName<ButtonEx>(obj, "@Evolution").AddOnClickAction(() =>
							{
								SEManager.Play("se101");
								var p = PopupManager.Create<PopupOK>("PopupOK");
								p.Init(NOBADGE_MSG);
							});
						}
						// The label names the next rarity, e.g. Rarity 3 gives "★4進化".
						AppUtil.FindObjectFromName<Text>(obj, "@EvolutionText").text = "★" + (modelData.Rarity + 1) + "進化";
					}
					// At max rarity the count shown is for the item of the last evolution step,
					// found by building ModelData at RarityMax - 1; e.g. RarityMax 6 reads the
					// price of the 5-to-6 step. This runs even when the earlier price record was
					// missing.
					if (IsRarityMax(m))  //レアリティが最大なら、進化なし
					{
						var lastModelData = new ModelData(m.model_cn, modelData.RarityMax - 1);
						var lastCostData = MasterDataManager.Master.m_price.GetDataFromPriceCN(lastModelData.EvolutionPriceCN);
						var lastItemData = lastCostData != null ? HERONetwork.ItemInfo.GetDataFromCN(lastCostData.content_cn) : null;
						AppUtil.FindObjectFromName<Text>(obj, "@Medal").text = (lastItemData != null ? lastItemData.Count : 0).ToString();
						AppUtil.FindObjectFromName<Text>(obj, "@Medal").color = Color.white;
					}
					AppUtil.FindObjectFromName<ButtonEx>(obj, "@DetailBtn").AddOnClickAction(() =>
					{
						SEManager.Play("se101");
						ShowDetail(modelData);
					});

				}
				else
				{
					// Repeats the rule from GenerateList so lists from other sources also skip
					// models with no unlock price.
					if (m.unlock_price_cn == 0)
					{
						continue;
					}
					//プレハブ化
					GameObject obj = Instantiate(GetObject("listItemCharacterGet") as GameObject, GetComponentFromName<RectTransform>("@Content"));
					//キャラ名
					AppUtil.FindObjectFromName<Text>(obj, "@Name").text = m.name;
					//コスチューム名
					AppUtil.FindObjectFromName<Text>(obj, "@Dress").text = string.Empty;
					if (m.costume_ver.Length > 0)
						AppUtil.FindObjectFromName<Text>(obj, "@Dress").text = "(" + m.costume_ver + ")";
					//獲得ボタン
					AppUtil.FindObjectFromName<Button>(obj, "@Get").gameObject.SetActive(false);
					//所有数
					AppUtil.FindObjectFromName<Text>(obj, "@Medal").text = "0";
					AppUtil.FindObjectFromName<Text>(obj, "@Medal").color = missingMedalColor;
					//必要数
					AppUtil.FindObjectFromName<Text>(obj, "@GetNum").text = "必要数:" + 0;

					// Unowned rows are priced by the master model's unlock_price_cn, not an
					// evolution price.
					var costData = MasterDataManager.Master.m_price.GetDataFromPriceCN(m.unlock_price_cn);
					if (costData != null)
					{
						need_medal = costData.num;
						var itemData = HERONetwork.ItemInfo.GetDataFromCN(costData.content_cn);
						if (itemData != null)
						{
							medal_count = itemData.Count;
						}
						AppUtil.FindObjectFromName<Text>(obj, "@Medal").text = medal_count.ToString();
						if (medal_count > 9999)
						{
							AppUtil.FindObjectFromName<Text>(obj, "@Medal").text = "9999";
						}
						AppUtil.FindObjectFromName<Text>(obj, "@GetNum").text = "必要数:" + need_medal;

						// Same shape as the evolve branch, except PopupCharacterList gets false as
						// its last argument.
						if (IsPossibleToGet(m))  //モデルを持っていない かつ 獲得ボタンを押せるなら
						{
							AppUtil.FindObjectFromName<Text>(obj, "@Medal").color = Color.white;
							AppUtil.FindObjectFromName<Button>(obj, "@Get").gameObject.SetActive(true);
							AppUtil.FindObjectFromName<Image>(obj, "@IconGet").gameObject.SetActive(true);
							AppUtil.FindObjectFromName<ButtonEx>(obj, "@Get").AddOnClickAction(() =>
							{
								SEManager.Play("se101");
								var p = Instantiate(GetObject("PopupCharacterList") as GameObject, transform);
								p.GetComponent<PopupCharacterList>().Init(modelData, medal_count, need_medal, false);
							});
						}
						else                    //モデルを持っていない かつ 獲得ボタンを押せないなら
						{
							AppUtil.FindObjectFromName<Button>(obj, "@Get").gameObject.SetActive(true);
							AppUtil.FindObjectFromName<ButtonEx>(obj, "@Get").AddOnClickAction(() =>
							{
								SEManager.Play("se101");
								var p = PopupManager.Create<PopupOK>("PopupOK");
								p.Init(NOBADGE_MSG);
							});
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The icon loads asynchronously, so the row may show its prefab default until the callback
	/// fires; on error it keeps that default.
	/// </summary>
	void LoadIconTexture(GameObject parent, string path)
	{
		AssetBundleManager.GetAssetAsync(path, (asset, error) =>
		{
			// Unity's overloaded equality reports a destroyed component as null, so a late
			// callback after this screen is gone does nothing.
			if (this == null)
				return;

			if (error)
			{
				return;
			}

			AppUtil.FindObjectFromName<RawImage>(parent, "@CharacterIcon").texture = asset as Texture;
		});
	}

	void UpdateRarity(GameObject parent, int rarity, int rarityMax)
	{
		//レア度を設定
		AppUtil.FindObjectFromName<RectTransform>(parent, "@Rarity").gameObject.SetActive(true);
		// Star images are named @Rarity01 to @Rarity06, and each one whose index is not above
		// rarity is shown; e.g. rarity 3 shows 01 to 03.
		for (int i = 1; i <= 6; ++i)
		{
			// The "d2" format pads to two digits, so 1 becomes "01".
			AppUtil.FindObjectFromName<Image>(parent, "@Rarity" + i.ToString("d2")).gameObject.SetActive(rarity >= i);
		}
	}

	/// <summary>
	/// 渡されたMstModelからModelが持っているか？
	/// </summary>
	/// <param name="mstModel"></param>
	/// <returns>持っている場合：true 持っていない場合：false</returns>
	private bool IsExistModel(Model mstModel)
	{
		// Ownership means the network model info has a record for this model_cn.
		ModelData modelData = HERONetwork.ModelInfo.GetDataFromCN(mstModel.model_cn);
		if (modelData != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 渡されたキャラクターが既にMAXレアリティかどうか決められたデータから算出
	/// </summary>
	/// <param name="mstModel"></param>
	/// <returns></returns>
	private bool IsRarityMax(Model mstModel)
	{
		// modelData is used without a null check, so callers use this only after IsExistModel
		// returns true.
		ModelData modelData = HERONetwork.ModelInfo.GetDataFromCN(mstModel.model_cn);
		if (modelData.Rarity == modelData.RarityMax)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 進化が出来るか？
	/// </summary>
	/// <param name="mstModel"></param>
	/// <returns>できる：true、できない：false</returns>
	private bool IsPossibleToEvolution(Model mstModel)
	{
		//まずデータを取得する
		ModelData modelData = HERONetwork.ModelInfo.GetDataFromCN(mstModel.model_cn);

		//データから、どのくらいのアイテムが必要かへ変換 する
		Price costData = MasterDataManager.Master.m_price.GetDataFromPriceCN(modelData.EvolutionPriceCN);
		// True only when the price record exists, its num is above zero and the owned count
		// reaches it; e.g. num 50 with 50 items is true, with 49 false.
		if (costData != null)
		{
			if (costData.num > 0)
			{
				//次に、そのアイテムが足りているかを判定する
				int itemNum = HERONetwork.ItemInfo.GetCountFromCN(costData.content_cn);
				if (itemNum >= costData.num)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				//0で設定されているならば、進化できない
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// キャラ獲得が出来るか？
	/// </summary>
	/// <param name="mstModel"></param>
	/// <returns>できる：true、できない：false</returns>
	private bool IsPossibleToGet(Model mstModel)
	{
		//データから、どのくらいのアイテムが必要かへ変換
		Price costData = MasterDataManager.Master.m_price.GetDataFromPriceCN(mstModel.unlock_price_cn);
		// The same rule as IsPossibleToEvolution, applied to the unlock price of an unowned model.
		if (costData != null)
		{
			if (costData.num > 0)
			{
				//次に、そのアイテムが足りているかを判定する
				int itemNum = HERONetwork.ItemInfo.GetCountFromCN(costData.content_cn);
				if (itemNum >= costData.num)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				//0で設定されているならば、獲得できない
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// モデル所持カウントの反映
	/// </summary>
	private void SetModelCount()
	{
		// The owned count covers only the currently filtered list, but the total counts every
		// master model with a nonzero unlock_price_cn; e.g. 10 shown with 4 owned and 30
		// unlockable gives "4/30".
		int count = 0;
		foreach (var character in m_characterList)
		{
			if (HERONetwork.ModelInfo.ModelList.Find(i => i.ModelCN == character.model_cn) != null) count++;
		}
		GetComponentFromName<Text>("@CharacterNum").text = count + "/" + MasterDataManager.Master.m_model.data.model.FindAll(i => i.unlock_price_cn != 0).Count;
	}
	/// <summary>
	/// The detail popup is parented to this screen's transform.
	/// </summary>
	private void ShowDetail(ModelData modelData)
	{
		var p = Instantiate(GetObject("PopupCharacterDetail") as GameObject, transform);
		p.GetComponent<PopupCharacterDetail>().Init(modelData);
	}


	/// <summary>
	/// Highlights the Filter button when either filter setting is neither its ALL value nor the
	/// enum default.
	/// </summary>
	private void SetFilterButton()
	{
		if((SortFilterManager.SharedInstance.CharacterFilterParam != SortFilterManager.CharacterFilter.ALL && SortFilterManager.SharedInstance.CharacterFilterParam != default(SortFilterManager.CharacterFilter)) || (SortFilterManager.SharedInstance.CharacterFilterPositionParam != SortFilterManager.CharacterFilterPosition.POSITIONALL && SortFilterManager.SharedInstance.CharacterFilterPositionParam != default(SortFilterManager.CharacterFilterPosition)))
		{
			GetComponentFromName<Image>("@Filter").color = SortFilterManager.SharedInstance.activeColor;
		}
		else
		{
			GetComponentFromName<Image>("@Filter").color = Color.white;
		}
	}
	/// <summary>
	/// Highlights the Sort button whenever the sort differs from NONE ascending.
	/// </summary>
	private void SetSortButton()
	{
		if (SortFilterManager.SharedInstance.CharacterSortParam != SortFilterManager.CharacterSort.NONE || SortFilterManager.SharedInstance.CharacterSortOrder != SortFilterManager.Order.ASC)
		{
			GetComponentFromName<Image>("@Sort").color = SortFilterManager.SharedInstance.activeColor;
		}
		else
		{
			GetComponentFromName<Image>("@Sort").color = Color.white;
		}

		string txt = string.Empty;
		// ASC adds "▲" and DESC adds "▼"; any other order adds no arrow before the sort attribute
		// text.
		if (SortFilterManager.SharedInstance.CharacterSortOrder == SortFilterManager.Order.ASC)
			txt += "▲";
		else if (SortFilterManager.SharedInstance.CharacterSortOrder == SortFilterManager.Order.DESC)
			txt += "▼";

		txt += SortFilterManager.SharedInstance.GetCharacterSortAttrTxt();

		// The label is the child named "Text" under the @Sort object.
		AppUtil.FindObjectFromName<Text>(GetComponentFromName<Image>("@Sort").gameObject, "Text").text = txt;
	}

}
