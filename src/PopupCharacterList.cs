/*
 * Shows one character's icon, rarity stars, stats, skill and medal counts, and offers either
 * obtaining it or raising its rarity, chosen by the isEvolution flag. Init stores the data, fills
 * the panel through LoadData, and wires the close button and whichever action button applies.
 * Confirming in a PopupYN starts a request coroutine that holds TapBlockManager.IsEnabled as a
 * busy flag and waits on NetworkManager.IsExec. On success it refreshes CharacterList and shows an
 * event popup. When that popup closes, RefreshUI re-reads the medal counts and calls Init again in
 * evolution mode, so an obtained character's panel turns into the evolve view.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
/// <summary>
/// 獲得キャラクター一覧
/// </summary>
public class PopupCharacterList : UIBase
{
	/// <summary>
	/// 進化かどうか
	/// </summary>
	private bool IsEvolution;
	/// <summary>
	/// 所持数
	/// </summary>
	private int m_medal;
	/// <summary>
	/// 必要数
	/// </summary>
	private int m_needMedal;
	/// <summary>
	/// キャラクター
	/// </summary>
	private HERO.ModelData m_modelData;

	/// <summary>
	///初期化(総当たり)
	/// </summary>
	/// <param name="modelData">キャラクター</param>
	/// <param name="medal">所持数</param>
	/// <param name="need_medal">必要数</param>
	public void Init(HERO.ModelData modelData,int medal ,int need_medal,bool isEvolution = false)
	{
		// The canvas is bound to the main camera one unit in front of it on every Init.
		GetComponent<Canvas>().worldCamera = Camera.main;
		GetComponent<Canvas>().planeDistance = 1.0f;
		GetComponent<Canvas>().sortingOrder = 2;	/// シーンにあるカメラより手前に表示する.

		// Must be set before LoadData, which reads IsEvolution to decide whether to show the
		// next-rarity row and stat gains.
		IsEvolution = isEvolution;
		m_modelData = modelData;
		m_medal = medal;
		m_needMedal = need_medal;
		LoadData(m_modelData);
		// Init runs again on the same popup through RefreshUI, so existing listeners are cleared
		// first; otherwise each re-init would stack another close handler.
		GetComponentFromName<Button>("@Close", true).onClick.RemoveAllListeners();
		GetComponentFromName<Button>("@Close", true).onClick.AddListener(() =>
		{
			SEManager.Play("se102");
			Destroy(gameObject);
		});

		if(IsEvolution)
		{
			GetComponentFromName<Text>("@Message", true).text = "キャラクターを進化しますか?";
			GetComponentFromName<Button>("@GetModel", true).gameObject.SetActive(false);
			GetComponentFromName<Button>("@EvoModel", true).gameObject.SetActive(true);
			// Slot 0 handlers are cleared for the same reason as the close button, before the
			// evolve action is added.
			GetComponentFromName<ButtonEx>("@EvoModel", true).RemoveAllOnClickAction(0); 
			GetComponentFromName<ButtonEx>("@EvoModel", true).AddOnClickAction(() =>
			{
				SEManager.Play("se101");
				PopupYN popup = PopupManager.Create<PopupYN>("PopupYN");
				popup.Init("キャラクターを進化します。\nよろしいですか?",()=> {
					// Rarity-up is keyed by ModelID, while obtaining is keyed by ModelCN.
					StartCoroutine(ExecRankUpAPI(m_modelData.ModelID));
				});
			},0);

			// The button stays visible but is disabled when medals are short or rarity is already
			// at its maximum; for example 3 medals against a need of 5 disables it.
			if(m_medal < m_needMedal || m_modelData.Rarity == m_modelData.RarityMax)
			{
				GetComponentFromName<Button>("@EvoModel", true).interactable = false;
			}
		}else
		{
			GetComponentFromName<Text>("@Message", true).text = "キャラクターを入手しますか?";
			GetComponentFromName<Button>("@EvoModel", true).gameObject.SetActive(false);
			GetComponentFromName<Button>("@GetModel", true).gameObject.SetActive(true);
			GetComponentFromName<ButtonEx>("@GetModel", true).RemoveAllOnClickAction(0);
			GetComponentFromName<ButtonEx>("@GetModel", true).AddOnClickAction(() =>
			{
				SEManager.Play("se101");
				string dress = string.Empty;
				// The costume line is added only when there is one, giving for example
				// "Name\n(Costume)\n" before the question; with no costume the second slot is
				// empty.
				if (!string.IsNullOrEmpty(m_modelData.Costume))
				{
					dress = string.Format("({0})\n", m_modelData.Costume);
				}
				PopupYN popup = PopupManager.Create<PopupYN>("PopupYN");
				popup.Init(string.Format("{0}\n{1}を入手します。\nよろしいですか?", m_modelData.Name, dress), () =>
				{
					StartCoroutine(ExecUnlockAPI(m_modelData.ModelCN));
				});
			},0);
		}
	}
	
	/// <summary>
	///キャラデータセット(総当たり)
	/// </summary>
	/// <param name="modelData">キャラ</param>
	private void LoadData(HERO.ModelData modelData)
	{
		LoadIconTexture(modelData.IconAssetPath);
		UpdateRarity(modelData.Rarity, modelData.RarityMax, GetComponentFromName<RectTransform>("@Rarity", true).gameObject);

		// The arrow and next-rarity row start hidden and are shown only in evolution mode below
		// maximum rarity.
		GetComponentFromName<Text>("@Arrow", true).gameObject.SetActive(false);
		GetComponentFromName<RectTransform>("@RarityNext", true).gameObject.SetActive(false);
		if (IsEvolution && modelData.Rarity < modelData.RarityMax)
		{
			GetComponentFromName<Text>("@Arrow", true).gameObject.SetActive(true);
			GetComponentFromName<RectTransform>("@RarityNext", true).gameObject.SetActive(true);
			// Shows the rarity one step up; with Rarity 3 and RarityMax 5 the second row shows 4
			// of 5 lit.
			UpdateRarity(modelData.Rarity + 1, modelData.RarityMax, GetComponentFromName<RectTransform>("@RarityNext", true).gameObject);
		}

		GetComponentFromName<Text>("@Name", true).text = modelData.Name;
		GetComponentFromName<Text>("@Dress", true).text = modelData.Costume;
		GetComponentFromName<Text>("@HP", true).text = modelData.HP.ToString();
		GetComponentFromName<Text>("@SP", true).text = modelData.SP.ToString();
		GetComponentFromName<Text>("@ATK", true).text = modelData.Atk.ToString();
		GetComponentFromName<Text>("@DEF", true).text = modelData.Def.ToString();
		GetComponentFromName<Text>("@HIT", true).text = modelData.Hit.ToString();
		GetComponentFromName<Text>("@AVO", true).text = modelData.Avo.ToString();
		GetComponentFromName<Text>("@LUK", true).text = modelData.Luk.ToString();
		GetComponentFromName<Text>("@RFactor", true).text = modelData.EquipMax.ToString();

		// After-values are cleared on every call so values from an earlier Init do not remain.
		GetComponentFromName<Text>("@afterHP", true).text = string.Empty;
		GetComponentFromName<Text>("@afterSP", true).text = string.Empty;
		GetComponentFromName<Text>("@afterATK", true).text = string.Empty;
		GetComponentFromName<Text>("@afterDEF", true).text = string.Empty;
		GetComponentFromName<Text>("@afterHIT", true).text = string.Empty;
		GetComponentFromName<Text>("@afterAVO", true).text = string.Empty;
		GetComponentFromName<Text>("@afterLUK", true).text = string.Empty;
		GetComponentFromName<Text>("@afterRFactor", true).text = string.Empty;

		// All stat arrows are reset to hidden before the evolution comparison below may turn some
		// on.
		AppUtil.FindObjectFromName<Text>(GetComponentFromName<Text>("@HP", true).gameObject, "Arrow").gameObject.SetActive(false);
		AppUtil.FindObjectFromName<Text>(GetComponentFromName<Text>("@SP", true).gameObject, "Arrow").gameObject.SetActive(false);
		AppUtil.FindObjectFromName<Text>(GetComponentFromName<Text>("@ATK", true).gameObject, "Arrow").gameObject.SetActive(false);
		AppUtil.FindObjectFromName<Text>(GetComponentFromName<Text>("@DEF", true).gameObject, "Arrow").gameObject.SetActive(false);
		AppUtil.FindObjectFromName<Text>(GetComponentFromName<Text>("@HIT", true).gameObject, "Arrow").gameObject.SetActive(false);
		AppUtil.FindObjectFromName<Text>(GetComponentFromName<Text>("@AVO", true).gameObject, "Arrow").gameObject.SetActive(false);
		AppUtil.FindObjectFromName<Text>(GetComponentFromName<Text>("@LUK", true).gameObject, "Arrow").gameObject.SetActive(false);
		AppUtil.FindObjectFromName<Text>(GetComponentFromName<Text>("@RFactor", true).gameObject, "Arrow").gameObject.SetActive(false);
		if(IsEvolution && modelData.Rarity < modelData.RarityMax)
		{
			// Master data row for the same character CN at the next rarity.
			HERO.Net.Master.MstModel.ModelRarity evomodel = HERO.Net.Master.MasterDataManager.Master.m_model.GetRarityDataFromCN(modelData.ModelCN, (modelData.Rarity + 1));
			// Each arrow and after-value appears only when the next rarity raises that stat; for
			// example HP 1200 against 1350 shows the arrow and "1350", while an equal value stays
			// hidden.
			if((int)modelData.HP < (int)evomodel.hp)
			{
				AppUtil.FindObjectFromName<Text>(GetComponentFromName<Text>("@HP", true).gameObject, "Arrow").gameObject.SetActive(true);
				GetComponentFromName<Text>("@afterHP", true).gameObject.SetActive(true);
				GetComponentFromName<Text>("@afterHP", true).text = evomodel.hp.ToString();
			}
			if ((int)modelData.SP < (int)evomodel.sp)
			{
				AppUtil.FindObjectFromName<Text>(GetComponentFromName<Text>("@SP", true).gameObject, "Arrow").gameObject.SetActive(true);
				GetComponentFromName<Text>("@afterSP", true).gameObject.SetActive(true);
				GetComponentFromName<Text>("@afterSP", true).text = evomodel.sp.ToString();
			}
			if ((int)modelData.Atk < (int)evomodel.atk)
			{
				AppUtil.FindObjectFromName<Text>(GetComponentFromName<Text>("@ATK", true).gameObject, "Arrow").gameObject.SetActive(true);
				GetComponentFromName<Text>("@afterATK", true).gameObject.SetActive(true);
				GetComponentFromName<Text>("@afterATK", true).text = evomodel.atk.ToString();
			}
			if ((int)modelData.Def < (int)evomodel.def)
			{
				AppUtil.FindObjectFromName<Text>(GetComponentFromName<Text>("@DEF", true).gameObject, "Arrow").gameObject.SetActive(true);
				GetComponentFromName<Text>("@afterDEF", true).gameObject.SetActive(true);
				GetComponentFromName<Text>("@afterDEF", true).text = evomodel.def.ToString();
			}
			if ((int)modelData.Hit < (int)evomodel.hit)
			{
				AppUtil.FindObjectFromName<Text>(GetComponentFromName<Text>("@HIT", true).gameObject, "Arrow").gameObject.SetActive(true);
				GetComponentFromName<Text>("@afterHIT", true).gameObject.SetActive(true);
				GetComponentFromName<Text>("@afterHIT", true).text = evomodel.hit.ToString();
			}
			if ((int)modelData.Avo < (int)evomodel.avo)
			{
				AppUtil.FindObjectFromName<Text>(GetComponentFromName<Text>("@AVO", true).gameObject, "Arrow").gameObject.SetActive(true);
				GetComponentFromName<Text>("@afterAVO", true).gameObject.SetActive(true);
				GetComponentFromName<Text>("@afterAVO", true).text = evomodel.avo.ToString();
			}
			if ((int)modelData.Luk < (int)evomodel.luk)
			{
				AppUtil.FindObjectFromName<Text>(GetComponentFromName<Text>("@LUK", true).gameObject, "Arrow").gameObject.SetActive(true);
				GetComponentFromName<Text>("@afterLUK", true).gameObject.SetActive(true);
				GetComponentFromName<Text>("@afterLUK", true).text = evomodel.luk.ToString();
			}
			if (modelData.EquipMax < (int)evomodel.equip_max)
			{
				AppUtil.FindObjectFromName<Text>(GetComponentFromName<Text>("@RFactor", true).gameObject, "Arrow").gameObject.SetActive(true);
				GetComponentFromName<Text>("@afterRFactor", true).gameObject.SetActive(true);
				GetComponentFromName<Text>("@afterRFactor", true).text = evomodel.equip_max.ToString();
			}
		}
		// The character skill is shown at level 1.
		HERO.SkillData skillData = new HERO.SkillData(modelData.CharacterSkillCN, 1);
		if (skillData != null)
		{
			GetComponentFromName<Text>("@SkillName", true).text = skillData.Name;
			GetComponentFromName<Text>("@SkillDetail", true).text = skillData.Detail;
		}
		// Medal counts come from the values passed to Init, not from a fresh lookup.
		GetComponentFromName<Text>("@MedalNum", true).text = m_medal.ToString();
		GetComponentFromName<Text>("@NeedMedal", true).text = m_needMedal.ToString();
	}

	/// <summary>
	/// アイコンテクスチャロード(総当たり)
	/// </summary>
	/// <param name="path">アイコンパス</param>
	/// <param name="rarity">レアリティ</param>
	private void LoadIconTexture(string path,int rarity = 0)
	{
		AssetBundleManager.GetAssetAsync(path, (asset, error) =>
		{
			// A popup closed before the icon finishes loading is skipped through Unity's
			// destroyed-object null check.
			if(this == null)
			{
				return;
			}
			if(error)
			{
				return;
			}
			// An asset that is not a Texture leaves the image with a null texture.
			GetComponentFromName<RawImage>("@CharaImage", true).texture = asset as Texture;
		}, true);
	}

	/// <summary>
	/// レアリティ表示更新(総当たり)
	/// </summary>
	/// <param name="rarity">美化度</param>
	/// <param name="rarityMax">美化度最大数</param>
	/// <param name="root">親</param>
	private void UpdateRarity(int rarity, int rarityMax,GameObject root = null)
	{
		if (root == null)
		{
			root = this.gameObject;
		}
		// There are six fixed slots: slots above rarityMax are hidden, and a slot's "on" child is
		// lit when i <= rarity. With rarity 3 and max 5, slots 01 to 05 show, 01 to 03 are lit and
		// 06 is hidden ("d2" turns 1 into "01").
		for (int i = 1; i <= 6; i++)
		{
			GetComponentFromName<Image>("@Rarity" + i.ToString("d2"), true).gameObject.SetActive(i <= rarityMax);
			// The lit marker is found under root, so the same method drives both the "@Rarity" and
			// "@RarityNext" groups, while slot visibility is looked up by name on this popup.
			AppUtil.FindObjectFromName<Image>(root.transform.Find("@Rarity" + i.ToString("d2")).gameObject, "on").gameObject.SetActive(i <= rarity);
		}
	}

	/// <summary>
	/// 表示更新(総当たり)
	/// </summary>
	/// <param name="modelData">キャラ</param>
	private void RefreshUI(HERO.ModelData modelData)
	{
		// If no price row or item exists, both stay 0; then 0 < 0 is false in Init, and only
		// maximum rarity disables the evolve button.
		int medalnum = 0;
		int neednum = 0;
		HERO.Net.Master.MstPrice.Price priceData = HERO.Net.Master.MasterDataManager.Master.m_price.GetDataFromPriceCN(modelData.EvolutionPriceCN);
		if(priceData != null)
		{
			neednum = priceData.num;
			// Medals held are counted as the stock of the item that the evolution price consumes.
			HERO.ItemData itemData = HERO.Net.HERONetwork.ItemInfo.GetDataFromCN(priceData.content_cn);
			if (itemData != null)
			{
				medalnum = itemData.Count;
			}
		}
		// Always re-enters Init in evolution mode with freshly counted medals.
		Init(modelData, medalnum, neednum, true);
	}

	/// <summary>
	/// 取得演出(総当たり)
	/// </summary>
	/// <param name="model_cn">CN</param>
	private IEnumerator ExecUnlockAPI(int model_cn)
	{
		// A request already holding the busy flag makes this tap do nothing; the flag stays set
		// until the network manager is idle.
		if (TapBlockManager.IsEnabled)
		{
			yield break;
		}

		TapBlockManager.IsEnabled = true;

		bool isError = false;

		var api = new HERO.Net.ReqModelUnlock();
		api.model_cn = model_cn;
		// Runs when the request finishes; isError is captured so the coroutine can report it at
		// the end.
		api.OnFinishEvent += (bool bError) =>
		{
			isError = bError;
			if(!isError)
			{
				CharacterList.RefreshList();
				HERO.ModelData modelData = m_modelData;
				// The event popup is created under the same parent as this one.
				GameObject popup = Instantiate(GetObject("PopupCharacterGetEvent") as GameObject, transform.parent);
				popup.GetComponent<PopupCharacterGetEvent>().Init(modelData, () =>
				{
					// Model data is fetched again from ModelInfo so the rebuilt panel shows the
					// obtained character's current state.
					RefreshUI(HERO.Net.HERONetwork.ModelInfo.GetDataFromCN(m_modelData.ModelCN));
					GetComponentFromName<Text>("@Message", true).text = "キャラクターを入手しました";
					// m_medal and m_needMedal were just reset by RefreshUI's Init, so the extra
					// prompt reflects the refreshed counts.
					if (m_medal >= m_needMedal)
					{
						GetComponentFromName<Text>("@Message", true).text += "\n<color=\"red\">さらに進化しますか?</color>";
					}
				});
			}
		};

		HERO.Net.NetworkManager.ConnectBy(api);
		// Polls once per frame until the network manager reports no request running, then releases
		// the busy flag.
		while (HERO.Net.NetworkManager.IsExec)
		{
			yield return null;
		}

		TapBlockManager.IsEnabled = false;

		// The final yielded value is the success flag; callers here start the coroutine with
		// StartCoroutine and do not read it.
		yield return !isError;
	}

	/// <summary>
	/// 進化演出(総当たり)
	/// </summary>
	/// <param name="model_id">ID</param>
	private IEnumerator ExecRankUpAPI(int model_id)
	{
		if (TapBlockManager.IsEnabled)
		{
			yield break;
		}

		TapBlockManager.IsEnabled = true;

		bool isError = false;

		var api = new HERO.Net.ReqModelRarityUp();
		api.model_id = model_id;
		api.OnFinishEvent += (bool bError) =>
		{
			isError = bError;
			if (!isError)
			{
				// Team info is refreshed as a separate coroutine that does not take the busy flag.
				StartCoroutine(ExecTeamInfo());
				CharacterList.RefreshList();
				HERO.ModelData modelData = m_modelData;
				GameObject popup = Instantiate(GetObject("PopupCharacterEvolutionEvent") as GameObject, transform.parent);
				popup.GetComponent<PopupCharacterEvolutionEvent>().Init(modelData, () =>
				{
					RefreshUI(HERO.Net.HERONetwork.ModelInfo.GetDataFromCN(m_modelData.ModelCN));

					GetComponentFromName<Text>("@Message", true).text = "キャラクターを進化しました";
					// At maximum rarity, the medal count is recomputed from the price of the model
					// one rarity below the maximum, the step just taken; with RarityMax 5 that is
					// the rarity 4 price.
					if (m_modelData.Rarity >= m_modelData.RarityMax)
					{
						HERO.ModelData evoedneed_model = new HERO.ModelData(m_modelData.ModelCN, m_modelData.RarityMax - 1);
						HERO.Net.Master.MstPrice.Price priceData = HERO.Net.Master.MasterDataManager.Master.m_price.GetDataFromPriceCN(evoedneed_model.EvolutionPriceCN);
						HERO.ItemData itemData = priceData != null ? HERO.Net.HERONetwork.ItemInfo.GetDataFromCN(priceData.content_cn) : null;
						GetComponentFromName<Text>("@MedalNum", true).text = (itemData != null ? itemData.Count : 0).ToString();
					}else if (m_medal >= m_needMedal)
					{
						GetComponentFromName<Text>("@Message", true).text += "\n<color=\"red\">さらに進化しますか?</color>";
					}
				});
			}
		};

		HERO.Net.NetworkManager.ConnectBy(api);
		while (HERO.Net.NetworkManager.IsExec)
		{
			yield return null;
		}

		TapBlockManager.IsEnabled = false;

		yield return !isError;
	}

	/// <summary>
	/// ユーザー情報(総当たり)
	/// </summary>
	private IEnumerator ExecInfo()
	{
		// Refreshes model data from the server, then updates the character list and rebuilds this
		// panel; this one does not take the busy flag.
		bool isError = false;

		var api = new HERO.Net.ReqModelInfo();
		api.OnFinishEvent += (bool bError) =>
		{
			isError = bError;
			if (!isError)
			{
				CharacterList.RefreshList();
				RefreshUI(HERO.Net.HERONetwork.ModelInfo.GetDataFromCN(m_modelData.ModelCN));
			}
		};

		HERO.Net.NetworkManager.ConnectBy(api);
		while (HERO.Net.NetworkManager.IsExec)
		{
			yield return null;
		}

		yield return !isError;
	}

	/// <summary>
	/// パーティー情報(総当たり)
	/// </summary>
	private IEnumerator ExecTeamInfo()
	{
		// Only records whether the team info request failed.
		bool isError = false;

		var api = new HERO.Net.ReqTeamInfo();
		api.OnFinishEvent += (bool bError) =>
		{
			isError = bError;
		};

		HERO.Net.NetworkManager.ConnectBy(api);
		while (HERO.Net.NetworkManager.IsExec)
		{
			yield return null;
		}

		yield return !isError;
	}
}
