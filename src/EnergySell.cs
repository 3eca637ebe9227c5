/*
 * Runs the energy-selling screen. Start sets default sort settings, copies the user's energy list,
 * sizes a five-column infinite scroll view and wires the filter, sort, clear, sell and back
 * buttons. Scroll rows call GetEnergyDataFromIndex, GetSelectIndex and IsSelectableEnergy to draw
 * each icon, and report taps through DidTapEnergyCard. Selected IDs are kept in tap order while
 * m_coin and m_medal hold running reward totals. Selling confirms through a yes/no popup and sends
 * every selected ID in one request under a tap block, then removes the sold IDs locally and
 * rebuilds the list.
 */
using HERO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnergySell : UIBase
{
	/// <summary>
	/// The list the scroll view reads by index. EnergyFilter replaces it with a filtered, sorted
	/// copy, so indexes follow display order, not the network list.
	/// </summary>
	private List<HERO.EnergyData> m_energyList;

	/// <summary>
	/// Running fragment total for the current selection. It stays correct only because SelectEnergy
	/// and CancelSelectEnergy add and subtract the same sales entries.
	/// </summary>
	private int m_medal;

	/// <summary>
	/// Running coin total for the current selection, kept in step the same way as m_medal.
	/// </summary>
	private int m_coin;

	private bool IsInit;

	/// <summary>
	/// Read from the scene loader; decides whether Back returns to the shop exchange or to the deck
	/// scene.
	/// </summary>
	private bool fromShop;

	/// <summary>
	/// Selected energy IDs in tap order; an entry's position plus one is the number shown on its
	/// icon.
	/// </summary>
	private List<int> m_selectedEnergy = new List<int>();

	/// <summary>
	/// Icons per scroll row; row counts in this class are computed as ceil(count / 5).
	/// </summary>
	private const int COLUMN_COUNT = 5;

	/// <summary>
	/// Cap on simultaneous selections, adjustable in the inspector; 20 unless changed there.
	/// </summary>
	[SerializeField]
	private int SELECT_MAX = 20;

	/// <summary>
	/// Returns null for any index outside m_energyList, which row items treat as an empty slot to
	/// hide. For example, 12 energies fill three rows of 5, and indexes 12 to 14 return null.
	/// </summary>
	public HERO.EnergyData GetEnergyDataFromIndex(int index)
	{
		if (index < 0)
		{
			return null;
		}
		if (index >= this.m_energyList.Count)
		{
			return null;
		}
		return this.m_energyList[index];
	}

	/// <summary>
	/// Returns the energy's 0-based selection position, or -1 when it is not selected.
	/// </summary>
	public int GetSelectIndex(HERO.EnergyData energyData)
	{
		return this.m_selectedEnergy.IndexOf(energyData.EnergyID);
	}

	private IEnumerator Start()
	{
		SortFilterManager.SharedInstance.DefaultAttributes = SortFilterManager.Attr.GET;
		SortFilterManager.SharedInstance.DefaultOrder = SortFilterManager.Order.DESC;

		// Seeds the active sort only when none is set, so a sort chosen earlier is kept.
		if (SortFilterManager.SharedInstance.ActiveAttributes == SortFilterManager.Attr.NONE)
		{
			SortFilterManager.SharedInstance.ActiveAttributes = SortFilterManager.Attr.GET;
			SortFilterManager.SharedInstance.ActiveOrder = SortFilterManager.Order.DESC;
		}

		SceneLoader loader = SceneLoader.GetLoader<SceneLoader_EnergySell>();
		if (loader != null)
		{
			this.fromShop = loader.GetBool("fromShop");
		}

		BGMManager.Play("4", true);
		// Works on a copy, so filtering and sorting never reorder the network-held list.
		this.m_energyList = new List<HERO.EnergyData>(HERO.Net.HERONetwork.EnergyInfo.EnergyList);

		if (!this.IsInit)
		{
			base.GetComponentFromName<OneP.InfinityScrollView.InfinityScrollView>("@ScrollView").itemGenerate = 10;
			// Pools at most 10 row objects, fewer when there are fewer rows. For example, 23
			// energies give ceil(23/5) = 5 rows, so 5 are generated.
			if ((int)UnityEngine.Mathf.Ceil((float)this.m_energyList.Count / 5f) < 10)
			{
				base.GetComponentFromName<OneP.InfinityScrollView.InfinityScrollView>("@ScrollView").itemGenerate = (int)UnityEngine.Mathf.Ceil((float)this.m_energyList.Count / 5f);
			}
			base.GetComponentFromName<OneP.InfinityScrollView.InfinityScrollView>("@ScrollView").Setup((int)Mathf.Ceil((float)this.m_energyList.Count / 5f));
			this.IsInit = true;
		}
		this.CreateEnergies(this.m_energyList);
		EnergyFilter();

		// Owned count over box capacity with thousands separators, e.g. 1,234/2,000.
		base.GetComponentFromName<Text>("@EnergyNum").text = this.m_energyList.Count.ToString("#,0") + "/" + HERO.Net.HERONetwork.UserData.BoxmaxEnergy.ToString("#,0");
		base.GetComponentFromName<Text>("@MedalNum").text = HERO.Net.HERONetwork.ItemInfo.GetCountFromCN(5).ToString("#,0");

		SetFilterButton();
		base.GetComponentFromName<ButtonEx>("@Filter").AddOnClickAction(delegate
		{
			SEManager.Play("se101");

			FilterPopup filter = SortFilterManager.SharedInstance.ShowFilterPopup();
			// The callback runs when the popup closes. It re-tints the button, re-filters the
			// list, updates the count and destroys the popup object.
			filter.SetCallBack(delegate
			{
				// 閉じるときに実行
				SetFilterButton();
				EnergyFilter();

				base.GetComponentFromName<Text>("@EnergyNum").text = this.m_energyList.Count.ToString("#,0") + "/" + HERO.Net.HERONetwork.UserData.BoxmaxEnergy.ToString("#,0");
				Destroy(filter.gameObject);
			}, null);
		}, 0);

		SetSortButton();
		base.GetComponentFromName<ButtonEx>("@Sort").AddOnClickAction(delegate
		{
			SEManager.Play("se101");

			SortPopup sort = SortFilterManager.SharedInstance.ShowSortPopup();
			sort.SetCallBack(delegate
			{
				// 閉じるときに実行
				SetSortButton();
				EnergyFilter();

				base.GetComponentFromName<Text>("@EnergyNum").text = this.m_energyList.Count.ToString("#,0") + "/" + HERO.Net.HERONetwork.UserData.BoxmaxEnergy.ToString("#,0");
				Destroy(sort.gameObject);
			}, null);
		}, 0);

		base.GetComponentFromName<Button>("@SelectClear").onClick.AddListener(delegate
		{
			SEManager.Play("se102");

			// Only spawned icons can be found by their ID name. Icons not in the scene need no
			// reset, because ReloadIcon recomputes their number when they come into view.
			foreach (int num in this.m_selectedEnergy)
			{
				if (GameObject.Find(num.ToString()) != null)
				{
					GameObject gameObject = GameObject.Find(num.ToString());
					AppUtil.FindObjectFromName<RectTransform>(gameObject, "@Chack", true).gameObject.SetActive(false);
					AppUtil.FindObjectFromName<RectTransform>(gameObject, "@ChackNum", true).gameObject.SetActive(false);
				}
			}
			// Totals are reset to zero rather than recomputed, since an empty selection earns
			// nothing.
			this.m_selectedEnergy.Clear();
			this.m_coin = 0;
			this.m_medal = 0;
			SetVisibleSelectableEnergyAll();
			this.RefreshUI();
		});

		base.GetComponentFromName<ButtonEx>("@Sell").AddOnClickAction(delegate
		{
			SEManager.Play("se101");

			PopupYN popup = PopupManager.Create<PopupYN>("PopupYN", null);
			string alertExchange = "獲得ファクターのカケラ：" + this.m_medal.ToString("#,0") + "個\n獲得ヒーローコイン：" + this.m_coin.ToString("#,0") + "枚";

			string strLimitAlert = this.GetLimitAlert();
			// The overflow warning makes the message long, so best fit is turned on to keep the
			// text inside the popup.
			if (strLimitAlert.Length > 0)
			{
				alertExchange += strLimitAlert;
				AppUtil.FindObjectFromName<Text>(popup.gameObject, "@Text", true).resizeTextForBestFit = true;
			}
			alertExchange += this.GetRarityAlert();

			alertExchange += "\n\n売却してよろしいですか?";

			popup.Init(alertExchange, delegate
			{
				// Goes through SendRequest so that taps arriving while a request is in flight are
				// ignored.
				base.StartCoroutine(SendRequest());
			}, null);
		}, 0);
		// Starts disabled; RefreshUI enables it once something is selected.
		base.GetComponentFromName<ButtonEx>("@Sell").interactable = false;

		base.GetComponentFromName<Button>("@Back").onClick.AddListener(delegate
		{
			SEManager.Play("se102");

			if (this.fromShop)
			{
				SceneLoader_Shop_Exchange.Load(Shop_ExchangeScene.ShopExchangeSceneTabType.Exchange, PageManagerExchange.ExchangePageTabType.Limited, SceneLoader_Shop_Exchange.BackSceneType.Home);
			}
			else
			{
				SceneLoader_Deck.Load();
			}
		});

		// ソートバグ修正のため
		base.GetComponentFromName<ScrollRect>("@ScrollView").gameObject.SetActive(false);//チュートリアル内容に影響が出ないように
		// Turning the scroll view off and on again puts its components through their disable and
		// enable callbacks after the list has been rebuilt.
		base.GetComponentFromName<ScrollRect>("@ScrollView").gameObject.SetActive(true);//チュートリアル内容に影響が出ないように

		this.RefreshUI();

		// The tutorial starts only after the fade-in finishes, and only until it has been cleared.
		yield return FadeManager.FadeIn(0.3f, null);

		if (!TutorialManager.IsClear(Tutorial.EnergySell))
		{
			TutorialManager.Play(Tutorial.EnergySell, null);
		}

		yield break;
	}

	/// <summary>
	/// Toggles the empty notice and sizes the scroll view to ceil(count/5) rows. A null argument
	/// falls back to the full network list.
	/// </summary>
	private void CreateEnergies(List<EnergyData> energyList = null)
	{
		if (energyList == null)
		{
			energyList = HERO.Net.HERONetwork.EnergyInfo.EnergyList;
		}
		base.GetComponentFromName<Text>("@Nothing").gameObject.SetActive(false);
		if (energyList.Count <= 0)
		{
			base.GetComponentFromName<Text>("@Nothing").gameObject.SetActive(true);
		}
		base.GetComponentFromName<OneP.InfinityScrollView.InfinityScrollView>("@ScrollView").Setup((int)Mathf.Ceil((float)energyList.Count / 5f));
	}

	private void EnergyFilter()
	{
		// Always restarts from the full network list, so filters never compound across calls.
		this.m_energyList = new List<HERO.EnergyData>(HERO.Net.HERONetwork.EnergyInfo.EnergyList);
		List<EnergyData> energyList = new List<EnergyData>();
		energyList = SortFilterManager.SharedInstance.EnergyFilter(this.m_energyList);
		energyList = SortFilterManager.SharedInstance.EnergySort(energyList);

		base.GetComponentFromName<Text>("@Nothing").gameObject.SetActive(false);
		// With no matches the view shows zero rows, while m_energyList keeps the unfiltered copy
		// made above.
		if (energyList.Count == 0)
		{
			base.GetComponentFromName<Text>("@Nothing").gameObject.SetActive(true);
			base.GetComponentFromName<OneP.InfinityScrollView.InfinityScrollView>("@ScrollView").Setup(0);
			return;
		}
		this.m_energyList = energyList;
		base.GetComponentFromName<OneP.InfinityScrollView.InfinityScrollView>("@ScrollView").Setup((int)Mathf.Ceil((float)this.m_energyList.Count / 5f));
		// Reloading redraws the rows already spawned so they show the new order.
		base.GetComponentFromName<OneP.InfinityScrollView.InfinityScrollView>("@ScrollView").InternalReload();
	}

	private void RefreshUI()
	{
		// 現在登録画数
		base.GetComponentFromName<Text>("@EnergyNum").text = this.m_energyList.Count.ToString("#,0") + "/" + HERO.Net.HERONetwork.UserData.BoxmaxEnergy.ToString("#,0");

		// ファクターのカケラ
		base.GetComponentFromName<Text>("@MedalNum").text = HERO.Net.HERONetwork.ItemInfo.GetCountFromCN(5).ToString("#,0");

		// 選択数
		base.GetComponentFromName<Text>("@SelectCount").text = m_selectedEnergy.Count + "/" + SELECT_MAX.ToString();

		//ファクターのカケラ
		base.GetComponentFromName<Text>("@GetEnergyMedal").text = m_medal.ToString("#,0");

		//ヒーローコイン
		base.GetComponentFromName<Text>("@GetCoin").text = m_coin.ToString("#,0");

		// Selling is possible only while at least one energy is selected.
		if (this.m_selectedEnergy.Count == 0)
		{
			base.GetComponentFromName<ButtonEx>("@Sell").interactable = false;
		}
		else
		{
			base.GetComponentFromName<ButtonEx>("@Sell").interactable = true;
		}
	}

	public void DidTapEnergyCard(CommonIcon icon)
	{
		// Locked energies ignore taps entirely: no sound and no change to the selection.
		if (icon.EnergyData.Protect)
		{
			return;
		}

		SEManager.Play("se101");
		if (this.m_selectedEnergy.Contains(icon.EnergyID))
		{
			this.CancelSelectEnergy(icon);
		}
		else
		{
			this.SelectEnergy(icon);
		}
		// After any change, visible icons are renumbered and their tappability recomputed;
		// reaching the cap disables unselected icons. The counters are updated last.
		SetSelectCount();
		this.SetVisibleSelectableEnergyAll();
		this.RefreshUI();
	}

	private void SelectEnergy(CommonIcon icon)
	{
		// At the cap the tap is dropped, leaving the selection and totals unchanged.
		if (this.m_selectedEnergy.Count >= this.SELECT_MAX)
		{
			return;
		}

		this.m_selectedEnergy.Add(icon.EnergyID);
		// The new ID is last in the list, so its number is the list count; the third selection
		// shows 3.
		icon.SelectNumber = this.m_selectedEnergy.Count;

		HERO.EnergyData energyData = icon.EnergyData;
		// Only sales entries of content type 30 count toward the totals. Amounts add per entry, so
		// two coin entries of 100 and 50 add 150.
		foreach (HERO.Net.Master.MstSales.Sales sales in energyData.SalesList)
		{
			if (sales.content_type == 30)
			{
				if (sales.content_cn == 1)
				{
					// ヒーローコイン
					this.m_coin += sales.num;
				}
				else if (sales.content_cn == 5)
				{
					// ファクターのカケラ
					this.m_medal += sales.num;
				}
			}
		}
	}

	private void CancelSelectEnergy(CommonIcon icon)
	{
		// Removing an ID shifts later entries down, and SetSelectCount then renumbers them:
		// cancelling #2 of 3 turns #3 into #2.
		this.m_selectedEnergy.Remove(icon.EnergyID);
		icon.VisibleSelect = false;

		HERO.EnergyData energyData = icon.EnergyData;
		foreach (HERO.Net.Master.MstSales.Sales sales in energyData.SalesList)
		{
			if (sales.content_type != 30)
			{
				continue;
			}
			if (sales.content_cn == 1)
			{
				// ヒーローコイン
				this.m_coin -= sales.num;
			}
			else if (sales.content_cn == 5)
			{
				// ファクターのカケラ
				this.m_medal -= sales.num;
			}
		}
	}

	/// <summary>
	/// Re-checks the energy after its long-tap popup closes. A locked energy is dropped from the
	/// selection; otherwise tappability follows its equip state.
	/// </summary>
	public void DidCloseLongTapPopupEnergyCard(CommonIcon icon)
	{
		//選択解除
		if (icon.EnergyData.Protect)
		{
			// ReloadIcon names each icon with its energy ID, so parsing the name gives the ID.
			if (this.m_selectedEnergy.Contains(int.Parse(icon.name)))
			{
				this.CancelSelectEnergy(icon);
			}
		}
		else
		{
			icon.TapInteractable = !icon.EnergyData.IsEquip;
		}
		SetSelectCount();
		this.SetVisibleSelectableEnergyAll();
		this.RefreshUI();
	}

	/// <summary>
	/// Finds each selected icon by its ID name and writes its 1-based position into the number
	/// label; icons not in the scene are skipped.
	/// </summary>
	private void SetSelectCount()
	{
		//　選択中に番号を　005 -> 5
		foreach (int id in m_selectedEnergy)
		{
			if (GameObject.Find(id.ToString()) != null)
			{
				GameObject icon = GameObject.Find(id.ToString()).gameObject;
				icon.transform.Find("@ChackNum").transform.Find("TextNum").GetComponent<Text>().text = (m_selectedEnergy.IndexOf(id) + 1).ToString();
			}
		}
	}

	/// <summary>
	/// Equipped or locked energies are never selectable. Once the cap is reached, only
	/// already-selected energies stay selectable, so they can still be deselected.
	/// </summary>
	public bool IsSelectableEnergy(HERO.EnergyData energyData)
	{
		if (energyData == null)
		{
			return false;
		}
		if (energyData.IsEquip)
		{
			return false;
		}
		if (energyData.Protect)
		{
			return false;
		}
		if (this.IsMaxSelected() && this.GetSelectIndex(energyData) < 0)
		{
			return false;
		}
		return true;
	}

	private bool IsMaxSelected()
	{
		return this.m_selectedEnergy.Count >= this.SELECT_MAX;
	}

	private void SetVisibleSelectableEnergyAll()
	{
		bool flag = this.IsMaxSelected();
		// Only the spawned icons under @Content are updated here; others get the same check from
		// ReloadIcon when drawn.
		CommonIcon[] componentsInChildren = base.GetComponentFromName<RectTransform>("@Content", true).GetComponentsInChildren<CommonIcon>();
		foreach (CommonIcon commonIcon in componentsInChildren)
		{
			bool tapInteractable = this.IsSelectableEnergy(commonIcon.EnergyData);
			commonIcon.TapInteractable = tapInteractable;
		}
	}

	/// <summary>
	/// True as soon as any selected energy, looked up by ID in the network data, is rarity R or
	/// higher; this adds the rare warning to the sell prompt.
	/// </summary>
	private bool CheckRarity()
	{
		foreach (int id in m_selectedEnergy)
		{
			EnergyData data = HERO.Net.HERONetwork.EnergyInfo.GetDataFromID(id);
			if (data.Rarity >= Def.RARITY_TYPE.R)
			{
				return true;
			}
		}

		return false;
	}

	private System.Collections.IEnumerator SendRequest()
	{
		// If a tap block is already active the request is skipped. Otherwise the block is held for
		// the whole request and released afterwards.
		if (TapBlockManager.IsEnabled)
		{
			yield break;
		}
		TapBlockManager.IsEnabled = true;
		yield return StartCoroutine(ExecAPI());
		TapBlockManager.IsEnabled = false;
		yield break;
	}

	private IEnumerator ExecAPI()
	{
		bool isError = false;
		HERO.Net.ReqAssetsSell api = new HERO.Net.ReqAssetsSell();
		api.energy_list = this.GetEnergyListForAPI();
		api.OnFinishEvent += delegate (bool bError)
		{
			isError = bError;
			if (!isError)
			{
				// Sold IDs are removed from the network-held list before the selection is cleared,
				// so EnergyFilter below rebuilds from the remaining energies.
				foreach (int num in this.m_selectedEnergy)
				{
					HERO.Net.HERONetwork.EnergyInfo.RemoveEnergyFromID(num);
				}

				m_selectedEnergy.Clear();
				m_coin = 0;
				m_medal = 0;
				this.CreateEnergies(this.m_energyList);
				if (this.m_energyList.Count > 0)
				{
					base.GetComponentFromName<OneP.InfinityScrollView.InfinityScrollView>("@ScrollView").InternalReload();
				}
				EnergyFilter();
				RefreshUI();
				SEManager.Play("se106");
				PopupManager.Create<PopupOK>("PopupOK", null).Init("売却完了しました。", null);
			}
		};
		HERO.Net.NetworkManager.ConnectBy(api);
		while (HERO.Net.NetworkManager.IsExec)
		{
			yield return null;
		}
		yield return !isError;
		yield break;
	}

	private HERO.Net.ReqAssetsSell.SellEnergyList[] GetEnergyListForAPI()
	{
		List<HERO.Net.ReqAssetsSell.SellEnergyList> list = new List<HERO.Net.ReqAssetsSell.SellEnergyList>();
		// An empty selection gives an empty array, not null.
		if (this.m_selectedEnergy == null || this.m_selectedEnergy.Count == 0)
		{
			return list.ToArray();
		}

		foreach (int num in this.m_selectedEnergy)
		{
			HERO.Net.ReqAssetsSell.SellEnergyList sellEnergyList = new HERO.Net.ReqAssetsSell.SellEnergyList();
			sellEnergyList.energy_id = num;
			list.Add(sellEnergyList);
		}
		return list.ToArray();
	}


	private string GetRarityAlert()
	{
		string strAlert = string.Empty;
		if (CheckRarity())
		{
			strAlert += "\n\n※レアなRファクターが\n含まれています。";
		}

		return strAlert;
	}

	/// <summary>
	/// Warns when the owned count plus this sale's reward exceeds the item's limit_num, reporting
	/// the excess. For example, owning 990 fragments with a limit of 999 and selling for 20 gives
	/// 1010, so 11 are reported.
	/// </summary>
	private string GetLimitAlert()
	{
		string strAlert = string.Empty;

		// ファクターのカケラ
		{
			int count = HERO.Net.HERONetwork.ItemInfo.GetCountFromCN(5) + this.m_medal;
			HERO.Net.Master.MstItem.Item item = HERO.Net.Master.MasterDataManager.Master.m_item.GetDataFromCN(5);
			if(count > item.limit_num)
			{
				strAlert += string.Format("ファクターのカケラ：<size=30>{0}個</size>\n", (count - item.limit_num));
			}
		}
		
		// ヒーローコイン
		{
			int count = HERO.Net.HERONetwork.ItemInfo.GetCountFromCN(1) + this.m_coin;
			HERO.Net.Master.MstItem.Item item = HERO.Net.Master.MasterDataManager.Master.m_item.GetDataFromCN(1);
			if (count > item.limit_num)
			{
				strAlert += string.Format("ヒーローコイン：<size=30>{0}枚</size>\n", (count - item.limit_num));
			}
		}

		if (strAlert.Length > 0)
		{
			// The red header is added only when some item overflows, so an empty result means no
			// warning.
			strAlert = "\n\n<color=\"red\">※下記のアイテムは所持数オーバーのため\n廃棄されます。\n\n" + strAlert + "</color>";
		}

		return strAlert;
	}

	private void SetFilterButton()
	{
		// The button is tinted if any filter, rarity or equip condition is active; otherwise it is
		// white.
		if (SortFilterManager.SharedInstance.IsAnyActiveFilter ||
			SortFilterManager.SharedInstance.IsAnyActiveRarity ||
			SortFilterManager.SharedInstance.IsAnyActiveEquips)
		{
			base.GetComponentFromName<Image>("@Filter").color = SortFilterManager.SharedInstance.activeColor;
		}
		else
		{
			base.GetComponentFromName<Image>("@Filter").color = Color.white;
		}
	}

	private void SetSortButton()
	{
		if (SortFilterManager.SharedInstance.ActiveAttributes != SortFilterManager.Attr.NONE ||
			SortFilterManager.SharedInstance.ActiveOrder != SortFilterManager.Order.NONE)
		{
			base.GetComponentFromName<Image>("@Sort").color = SortFilterManager.SharedInstance.activeColor;
		}
		else
		{
			base.GetComponentFromName<Image>("@Sort").color = Color.white;
		}

		// The label is an order arrow (▲ ascending, ▼ descending, none otherwise) followed by the
		// sort attribute's text.
		string str = "";
		if (SortFilterManager.SharedInstance.ActiveOrder == SortFilterManager.Order.ASC)
		{
			str += "▲";
		}
		else if (SortFilterManager.SharedInstance.ActiveOrder == SortFilterManager.Order.DESC)
		{
			str += "▼";
		}
		str += SortFilterManager.SharedInstance.GetSortAttrTxt();
		AppUtil.FindObjectFromName<Text>(base.GetComponentFromName<Image>("@Sort").gameObject, "Text", true).text = str;
	}
}
