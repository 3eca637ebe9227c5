/*
 * Runs a popup where the player picks energies for the numbered equip slots of one team character,
 * previews the stat change they bring, and passes the chosen energy IDs and an attribute to a
 * callback. Init reads the character, the model's rarity table and the team's saved equips. It
 * wires every button, bucket-sorts, filters and sorts the owned energies into m_energyList, and
 * sizes the infinite scroll view in rows of five. The shared state is the current slot number
 * m_index and the slot-to-energy maps m_selectEnergies and m_selectEnergyIDs. Handlers change them
 * and then rerun the same redraws: check mark, equip marks, highlight, attribute counts, stat
 * deltas and counters. Static accessors reach the live popup through m_instance, which Init sets,
 * and all but GetSelectCharacterData dereference it without a null check, so Init must run first.
 */
using System;
using System.Linq;
using OneP.InfinityScrollView;
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net;
using HERO.Net.Master;
using HERO.Net.ServerDefine;

/// <summary>
/// Scene objects are reached by name through GetComponentFromName and AppUtil.FindObjectFromName,
/// so the strings used below have to match the popup's hierarchy. Slot buttons are named "Equip_"
/// plus a two-digit number ("d2" turns 3 into "Equip_03"), and list rows are looked up by their
/// EnergyID text.
/// </summary>
public class EnergySelectPopup : UIBase
{
	/// <summary>
	/// Text colors for positive and negative stat deltas in SetTextAfterStatusParam; Init replaces
	/// either one only when a value is passed for it.
	/// </summary>
	public Color upGradeColor;
	public Color downGradeColor;

	/// <summary>
	/// The popup that last ran Init; every static accessor at the bottom of the class reads and
	/// changes state through this reference.
	/// </summary>
	static EnergySelectPopup m_instance = null;

	/// <summary>装備枠</summary>
	int m_position = 0;
	/// <summary>編成データ</summary>
	TeamData m_teamData = null;
	/// <summary>検索に使用するエナジーリスト</summary>
	System.Collections.Generic.List<EnergyData> m_energyList = null;
    /// <summary>モデルの装備枠開放上限のリスト</summary>
    System.Collections.Generic.List<MstModel.ModelRarity> m_mstModelRarity = null;
    /// <summary>確定時コールバック</summary>
    Action<int, int[]> doneCallback = null;
	/// <summary>キャラクターのスクラップ</summary>
	CharData m_charData = null;
	/// <summary>キャラクターデータ</summary>
	CharacterData m_characterData = null;

	/// <summary>属性指定インデックス</summary>
	int m_attr = 0;

	/// <summary>初期化完了フラグ</summary>
	bool IsInit = false;


	/// <summary>
	/// Energies per scroll row, so the row count is the energy count divided by five, rounded up:
	/// 12 energies give 3 rows and 10 give 2.
	/// </summary>
	const int COLUMN_COUNT = 5;

	/// <summary>選択したエナジーリスト</summary>
    System.Collections.Generic.Dictionary<int, EnergyData> m_selectEnergies = new System.Collections.Generic.Dictionary<int, EnergyData>();
	/// <summary>選択したエナジーリスト</summary>
    System.Collections.Generic.Dictionary<int, int> m_selectEnergyIDs = new System.Collections.Generic.Dictionary<int, int>();

	/// <summary>既存装備ID </summary>
	System.Collections.Generic.List<int> m_existEquipID = new System.Collections.Generic.List<int>();

	/// <summary>装備したエナジーのステータスtmp</summary>
	int m_afterHP = 0;
	/// <summary>
	/// Each m_after* field holds the delta last shown for its stat, so the next SetAfterStatus
	/// tween starts from the old value rather than from zero.
	/// </summary>
	int m_afterSP = 0;
	int m_afterATK = 0;
	int m_afterDEF = 0;
	int m_afterHIT = 0;
	int m_afterAVO = 0;
	int m_afterLUK = 0;

    /// <summary>装備したエナジーのステータスの演出の時間</summary>
	const float STATUS_TWEEN_DURATION = 0.3f;

	/// <summary>選択中の番号</summary>
    int m_index = 0;

	/// <summary>イベントボーナスのパーセンテージ保持</summary>
	System.Collections.Generic.Dictionary<EventBonusType, int> m_eventBonusRateDic;

	/// <summary>ポップアップ生成フラグ</summary>
    bool isShowPopup = false;

    /// <summary>
    /// selectIndex is the slot to start on; 0 lets Init pick the first empty opened slot, falling
    /// back to slot 1. Call SetCallback before the player can press OK or Auto, since both invoke
    /// doneCallback directly.
    /// </summary>
    public void Init(TeamData teamData, int position, int selectIndex = 0, Color? upColor = null, Color? downColor = null)
    {
		// Nullable arguments let callers keep the inspector colors by passing nothing.
		if (upColor != null)
		{
			this.upGradeColor = upColor.Value;
		}
		if (downColor != null)
		{
			this.downGradeColor = downColor.Value;
		}

		//ソートフィルター設定初期化
		SortFilterManager.SharedInstance.ActiveAttributes = SortFilterManager.Attr.NONE;
		SortFilterManager.SharedInstance.DefaultAttributes = SortFilterManager.Attr.NONE;
		SortFilterManager.SharedInstance.ActiveOrder = SortFilterManager.Order.DESC;
		SortFilterManager.SharedInstance.DefaultOrder = SortFilterManager.Order.DESC;

		// Set before the scroll view is configured, so static accessors resolve to this popup from
		// here on; it is assigned again further down with the same value.
		m_instance = this;
		m_teamData = teamData;
		m_position = position;
		m_characterData = m_teamData.GetCharacterDataFromPosition(m_position);
		m_charData = HERONetwork.CharInfo.GetDataFromCN((int)m_teamData.GetCharacterDataFromPosition(m_position).CharacterCN);
        // Rarity rows for this character's model; GetEquipRarity scans them to label locked slots.
        m_mstModelRarity = HERO.Net.Master.MasterDataManager.Master.m_model.GetAllRarityDataFromCN(m_characterData.ModelData.ModelCN);

		// Starting attribute is the character's own; SetExistEquip overwrites it with the
		// attribute saved for this position, if there is one.
		m_attr = (int)m_characterData.Attr;
        m_index = selectIndex;

		// Adds up event bonus rates per bonus type for this character. For example, two HP entries
		// of 10 and 5 leave HP mapped to 15, and a type with no entry has no key at all.
		m_eventBonusRateDic = new System.Collections.Generic.Dictionary<EventBonusType, int>();
		System.Collections.Generic.List<EventBonusData> bonusData = m_characterData.GetEventBonusEnergyList(EventBonusGetter.GetEventBonusEnergyList());
		foreach (EventBonusData item in bonusData)
		{
			if (!m_eventBonusRateDic.ContainsKey(item.BonusType))
			{
				m_eventBonusRateDic.Add(item.BonusType, 0);
			}
			// The key is created with 0 just above, so the += never hits a missing key, even on
			// the first entry of a type.
			m_eventBonusRateDic[item.BonusType] += item.BonusRate;
		}

		// UnityEventにメソッドを登録
        GetComponentFromName<Button>("@Clear").onClick.AddListener(() =>
        {
			// Clear empties every slot. It hides the check and equipped marks on the rows of the
			// chosen energies and hides the check and icon on all ten slot buttons. It turns off
			// the attribute toggles, makes slot 1 current with no attribute, and then reruns the
			// redraw chain.
			SEManager.Play("se102");

			GameObject content = GetComponentFromName<RectTransform>("@Content").gameObject;
			foreach (var item in m_selectEnergies.Values)
			{
				if (item != null)
				{
					// A list row is found by its EnergyID name; a row that is not currently built
					// gives null and is skipped.
					RectTransform rect = AppUtil.FindObjectFromName<RectTransform>(content, item.EnergyID.ToString(), false);
                    if (rect != null)
                    {
                        AppUtil.FindObjectFromName<RectTransform>(rect.gameObject, "@Chack").gameObject.SetActive(false);
                        rect.transform.Find("@DeckEquip").gameObject.SetActive(false);
                    }
				}
			}

			// 編成枠のチェック削除
            content = GetComponentFromName<RectTransform>("EquipBtn_set").gameObject;
			for (int i = 1; i <= 10; ++i)
			{
				GameObject go = AppUtil.FindObjectFromName<MultiImageButton>(content, "Equip_" + i.ToString("d2")).gameObject;
				AppUtil.FindObjectFromName<RectTransform>(go, "Check").gameObject.SetActive(false);
				AppUtil.FindObjectFromName<RectTransform>(go, "commonicon_in").gameObject.SetActive(false);
			}

			// 属性フィルタのチェック解除
            GetComponentFromName<ToggleGroup>("Attrs").SetAllTogglesOff();
			// m_index is set to 1 before SetEquipCheckMark(1), so that call hides and then reshows
			// slot 1's check and does not read a stale slot number.
			m_index = 1;
			m_attr = 0;

			// Clearing both maps resets GetTmpStatus to the bare model stats, so SetAfterStatus
			// shows the delta with nothing equipped.
			m_selectEnergies.Clear();
			m_selectEnergyIDs.Clear();
			SetEquipCheckMark(1);

			SetAttrCount();
			SetAfterStatus();
			CheckMaxSelect();
			UpdateUI();
		});

		// 決定ボタン
		GetComponentFromName<ButtonEx>("@OK").AddOnClickAction(() =>
		{
			SEManager.Play("se101");
			// Packs the slots into an array of the model's EquipMax length, with slot key k stored
			// at element k-1 and empty slots left 0. For example, EquipMax 4 with slots 1 and 3
			// filled gives [idA, 0, idC, 0].
			int[] energyIDList = new int[m_characterData.ModelData.EquipMax];
            foreach (var item in m_selectEnergies)
			{
				if (item.Value != null)
				{
					energyIDList[item.Key - 1] = item.Value.EnergyID;
				}
			}
			int attr = 0;
			// Scans attribute toggles 1 to 5, and the highest-numbered one that is on wins; with
			// none on, 0 is reported.
			for (int i = 1; i <= 5; i++)
			{
				Toggle toggle = GetComponentFromName<Toggle>("@Attr_" + i.ToString("d2"));
				if (toggle.isOn)
				{
					attr = i;
				}
			}

            // The popup is not destroyed here; closing is left to the callback's owner.
            doneCallback(attr, energyIDList);
		}, 0);

		// 閉じるボタン
        GetComponentFromName<Button>("@Close").onClick.AddListener(() =>
        {
			SEManager.Play("se102");
			// Close drops the selection and destroys the popup without calling doneCallback, so
			// nothing is saved.
			m_selectEnergies.Clear();
			m_selectEnergyIDs.Clear();
            GameObject.Destroy(gameObject);
        });


		// 編成枠のOnClick設定
		for (int i = 1; i <= 10; ++i)
		{
			// All ten slot buttons get an icon copy and a lock label. Only slots up to the
			// character's EquipMax are unlocked and get click and long-press handlers; the rest
			// stay locked and hit the continue below.
			GameObject panel_set = GetComponentFromName<RectTransform>("EquipBtn_set").gameObject;
			MultiImageButton equip_icon = AppUtil.FindObjectFromName<MultiImageButton>(panel_set, "Equip_" + i.ToString("d2"));
			RectTransform commonIconRecttransform = AppUtil.FindObjectFromName<RectTransform>(equip_icon.gameObject, "commonicon_in");
			GameObject eIcon = Instantiate(GetObject("CommonIcon") as GameObject, commonIconRecttransform);
			eIcon.name = "CommonIcon";
			eIcon.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
			eIcon.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
			// Turning raycastTarget off on the icon graphics keeps them from catching touches, so
			// clicks and long presses reach the slot button under them.
			foreach (var item in eIcon.GetComponentsInChildren<Image>(true))
			{
				item.raycastTarget = false;
			}
			foreach (var item in eIcon.GetComponentsInChildren<RawImage>(true))
			{
				item.raycastTarget = false;
			}
			// Every slot starts locked with its frame hidden; opened slots undo both just below.
			GameObject rankLock = AppUtil.FindObjectFromName<Image>(equip_icon.gameObject, "@Unopened").gameObject;
            rankLock.SetActive(true);
            AppUtil.FindObjectFromName<RectTransform>(rankLock, "@Conditions").anchoredPosition = Vector2.zero;
			// The label shows a star and the rarity that opens this slot; GetEquipRarity returns 0
			// when no rarity row reaches the slot.
			AppUtil.FindObjectFromName<Text>(rankLock, "@Conditions").text = "★" + GetEquipRarity(i) + "<size=24>で\n開放 </size>";
            AppUtil.FindObjectFromName<Image>(equip_icon.gameObject, "waku").gameObject.SetActive(false);

            //opened
            if (i <= m_characterData.EquipMax)
            {
                AppUtil.FindObjectFromName<Image>(equip_icon.gameObject, "@Unopened").gameObject.SetActive(false);
                AppUtil.FindObjectFromName<Image>(equip_icon.gameObject, "waku").gameObject.SetActive(true);
            }
            else
            {
                continue;
            }

			// A per-iteration copy of i: a C# for loop shares one variable across iterations, so
			// lambdas capturing i directly would all see 11 after the loop.
			int index = i;
			equip_icon.onClick.AddListener(() =>
			{
				SEManager.Play("se105");

				// タッチしたIconが「選択中index」だったら、見かけ上でエナジーを削除する
				if (m_index == index)
				{
					// Tapping the slot that is already current empties it and clears its row
					// marks; tapping any other slot only makes that slot current.
					if (m_selectEnergies.ContainsKey(index) && m_selectEnergies[index] != null)
					{
						GameObject content = GetComponentFromName<RectTransform>("@Content").gameObject;

						if (AppUtil.FindObjectFromName<RectTransform>(content, m_selectEnergies[index].EnergyID.ToString(), false) != null)
						{
							GameObject go = AppUtil.FindObjectFromName<RectTransform>(content, m_selectEnergies[index].EnergyID.ToString(), false).gameObject;
							AppUtil.FindObjectFromName<RectTransform>(go.gameObject, "@Chack").gameObject.SetActive(false);
							go.transform.Find("@DeckEquip").gameObject.SetActive(false);
						}
					}
					// Writing the entry adds the key if it was missing; every reader treats a null
					// value the same as an absent key.
					m_selectEnergies[m_index] = null;
					m_selectEnergyIDs[m_index] = 0;
					SetEquipIcon(m_index);
				}

				// In both cases the tapped slot becomes current, and the attribute counts, stat
				// deltas and counters are redrawn.
				SetEquipCheckMark(index);
				SetAttrCount();
				SetAfterStatus();
				UpdateUI();
			});
			// Long press works only on a filled slot. It opens the energy detail popup and
			// disables itself until that popup's close callback runs.
			UILongPress longTapIcon = AppUtil.FindObjectFromName<UILongPress>(panel_set, "Equip_" + i.ToString("d2"));
			longTapIcon.Init(() =>
			{
				if (m_selectEnergies.ContainsKey(index) && m_selectEnergies[index] != null)
				{
					var content = GetComponentFromName<RectTransform>("@Content").gameObject;
					SEManager.Play("se101");
					longTapIcon.IsEnabled = false;
					// On close, the callback re-reads the slot's energy and refreshes that row's
					// New mark and its Lock mark from Protect, since the detail popup may have
					// changed them.
					PopupManager.Create<PopupEnergyDetail>("PopupEnergyDetail").Init(m_selectEnergies[index], () =>
					{
						RectTransform rect = AppUtil.FindObjectFromName<RectTransform>(content, m_selectEnergies[index].EnergyID.ToString(), false);
						if (rect != null)
						{
							if (AppUtil.FindObjectFromName<Image>(rect.gameObject, "@New") != null)
							{
								AppUtil.FindObjectFromName<Image>(rect.gameObject, "@New").gameObject.SetActive(false);
							}
							if (AppUtil.FindObjectFromName<Image>(rect.gameObject, "@Lock") != null)
							{
								AppUtil.FindObjectFromName<Image>(rect.gameObject, "@Lock").gameObject.SetActive(m_selectEnergies[index].Protect);
							}
						}
						longTapIcon.IsEnabled = true;
					});
				}
			});
		}

		// 起動初期の場合のみ、一度だけインスタンスを生成して初期化する
		m_instance = this;
		// エナジー一覧作成
		m_energyList = new System.Collections.Generic.List<EnergyData>(HERONetwork.EnergyInfo.EnergyList);

        // Only the first Init sizes the scroll view, from the unfiltered count. itemGenerate is 5,
        // or the row count when there are fewer rows: 7 energies give 2 rows and itemGenerate 2.
        if (!IsInit)
        {
			int rowCount = Mathf.CeilToInt((float)m_energyList.Count / COLUMN_COUNT);
			GetComponentFromName<InfinityScrollView>("@ScrollView").itemGenerate = 5;
			if (rowCount < 5)
			{
				GetComponentFromName<InfinityScrollView>("@ScrollView").itemGenerate = rowCount;
			}
			GetComponentFromName<InfinityScrollView>("@ScrollView").Setup(rowCount);
			IsInit = true;
        }

		// Bucket-sorts by skill kind first, then applies the manager's sort, which starts as
		// descending with no attribute after the reset at the top of Init.
		m_energyList = GetEnergyList(m_energyList);
		// 受け取ったフィルター設定でソートをかけておく
		m_energyList = SortFilterManager.SharedInstance.EnergySort(m_energyList);

		// 装備済みのEnergyを取得する。
		SetExistEquip();

		// スクロールビュー用リストにエナジーデータを配置する
		CreateEnergies(m_energyList);

		// フィルタリングデータの初期化 Sort/Filterで使用する
        EnergyFilter(m_energyList);

        // With no requested slot, the first empty opened slot becomes current. If none is empty,
        // m_index stays 0 and becomes 1.
        if (m_index == 0)
        {
		    MoveEquipCheckMark();
			if (m_index == 0)
			{
				m_index = 1;
			}
        }

		// 表示初期化
		SetCharaIcon();
		SetEquipIconInit();
		SetEquipCheckMark(m_index);
		SetAttrCount();
		// SetStatus shows base stats and blanks the delta labels; SetAfterStatus is not called
		// here, so deltas for pre-equipped energies appear only after the first change.
		SetStatus();
        CheckMaxSelect();
		UpdateUI();

		// フィルタボタンへの参照を取得し、OnClickを設定する
		SetFilterButton();
		GetComponentFromName<Button>("@Filter").onClick.AddListener(() =>
		{
            // isShowPopup lets only one Filter, Sort or Auto popup open at a time; both the
            // confirm and cancel callbacks clear it.
            if (this.isShowPopup)
            {
                return;
            }
            this.isShowPopup = true;
            SEManager.Play("se101");
		        // フィルタボタン
			FilterPopup filter = SortFilterManager.SharedInstance.ShowFilterPopup();
			filter.SetCallBack(() =>
			{
				SetFilterButton();
				// EnergyFilter with no argument rebuilds from the full owned list, so the new
				// filter applies to every energy and not to the current view.
				EnergyFilter();
				UpdateUI();
				Destroy((filter).gameObject);
                this.isShowPopup = false;
			},
			() =>
			{
                this.isShowPopup = false;
			}
			);
		});

		// ソートのダイアログを表示するボタン処理を追加
		SetSortButton();
		// Same guard and flow as Filter; confirming updates the sort button's arrow and label
		// before rebuilding the list.
		GetComponentFromName<Button>("@Sort").onClick.AddListener(() =>
		{
            if (this.isShowPopup)
            {
                return;
            }
            this.isShowPopup = true;
            SEManager.Play("se101");
            SortPopup sort = SortFilterManager.SharedInstance.ShowSortPopup();
			sort.SetCallBack(() =>{
				SetSortButton();
				EnergyFilter();
				UpdateUI();
				Destroy((sort).gameObject);
                this.isShowPopup = false;
			},
			() =>
			{
                this.isShowPopup = false;
			}
			);
		});

		// 自動編成ボタン
		GetComponentFromName<Button>("@Auto").onClick.AddListener(() =>
		{
            // Blocks the auto-selection popup while another popup from this screen is open.
            if (this.isShowPopup)
            {
                return;
            }
            this.isShowPopup = true;
            SEManager.Play("se101");
			// The auto-selection popup is created next to this one under the same parent. Its
			// result goes straight to doneCallback, without touching this popup's slots.
			GameObject autoSelectEnergy = Instantiate(GetObject("PopupAutoSelectEnergy") as GameObject, transform.parent);
			autoSelectEnergy.GetComponent<PopupAutoSelectEnergy>().Init(m_teamData, m_position, (energies, selectAttr) =>
			{
				// Same packing as OK: slot key k goes to element k-1, with the attribute chosen in
				// the auto popup.
				int[] energyIDList = new int[m_characterData.ModelData.EquipMax];
				foreach (var item in energies)
				{
					if (item.Value != null)
					{
						energyIDList[item.Key - 1] = item.Value.EnergyID;
					}
				}
				int attr = selectAttr;
				doneCallback(attr, energyIDList);
                this.isShowPopup = false;
			},
			() =>
			{
                this.isShowPopup = false;
			}
			);
		});
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// After destruction, asks Unity to unload assets nothing references any more, such as
		// textures this popup loaded.
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// 装備枠を開放するレアリティを取得
	/// </summary>
	/// <param name="equip_no"> 装備箇所 </param>
	/// <returns></returns>
	int GetEquipRarity(int equip_no)
	{
		// Returns the rarity of the first row, in stored order, whose equip_max reaches the slot.
		// With rows (rarity 3, max 4) and (rarity 4, max 6), slot 5 gives 4 and slot 7 gives 0.
		foreach (var model in m_mstModelRarity)
        {
			// 厳密には装備枠が開放されているのではなく、指定した数をインデックスに持つ上限が生成されているだけ。
            if (model.equip_max >= equip_no)
            {
                return model.rarity;
		    }
		}
        return 0;
	}

	/// <summary>
	/// 自動でソートしたエナジーリスト取得
	/// </summary>
	/// <param name="list"> ソート対象のリスト </param>
	/// <returns>ソート済みのリスト </returns>
	System.Collections.Generic.List<EnergyData> GetEnergyList(System.Collections.Generic.List<EnergyData> list)
	{
		// Sorts energies into seven lists. Energies whose skill is valid for this character go
		// into 1 to 6 by kind: ULTIMATE without IsUltimate, SP, ULTIMATE with IsUltimate, AUTO,
		// PASSIVE_POSITIVE, and any other kind. Energies with an invalid skill go into list 7.
		System.Collections.Generic.List<EnergyData>	energyList_result = new System.Collections.Generic.List<EnergyData>();
		System.Collections.Generic.List<EnergyData>	energyList_1_result = new System.Collections.Generic.List<EnergyData>();
		System.Collections.Generic.List<EnergyData>	energyList_2_result = new System.Collections.Generic.List<EnergyData>();
		System.Collections.Generic.List<EnergyData>	energyList_3_result = new System.Collections.Generic.List<EnergyData>();
		System.Collections.Generic.List<EnergyData>	energyList_4_result = new System.Collections.Generic.List<EnergyData>();
		System.Collections.Generic.List<EnergyData>	energyList_5_result = new System.Collections.Generic.List<EnergyData>();
		System.Collections.Generic.List<EnergyData>	energyList_6_result = new System.Collections.Generic.List<EnergyData>();
		System.Collections.Generic.List<EnergyData>	energyList_7_result = new System.Collections.Generic.List<EnergyData>();

		foreach (var item in list)
		{
			if (item.SkillData.IsValidSkill(m_characterData))
			{
				switch (item.SkillData.Kind)
				{
					case MstType.SKILL_KIND.SP:
						energyList_2_result.Add(item);
						break;
					case MstType.SKILL_KIND.ULTIMATE:
						// The ULTIMATE kind is split by the IsUltimate flag: flagged ones go to
						// list 3, the rest to list 1.
						if (item.SkillData.IsUltimate)
						{
							energyList_3_result.Add(item);
						}
						else
						{
							energyList_1_result.Add(item);
						}
						break;
					case MstType.SKILL_KIND.AUTO:
						energyList_4_result.Add(item);
						break;
					case MstType.SKILL_KIND.PASSIVE_POSITIVE:
						energyList_5_result.Add(item);
						break;
					default:
						energyList_6_result.Add(item);
						break;
				}
			}
			else
			{
				energyList_7_result.Add(item);
			}
		}

		// 整理したそれぞれのリストを推奨でソート
		energyList_1_result = RecommendSort(energyList_1_result);
		energyList_3_result = RecommendSort(energyList_3_result);
		energyList_2_result = RecommendSort(energyList_2_result);
		energyList_5_result = RecommendSort(energyList_5_result);
		energyList_4_result = RecommendSort(energyList_4_result);
		energyList_6_result = RecommendSort(energyList_6_result);
		energyList_7_result = RecommendSort(energyList_7_result);
		energyList_result.AddRange(energyList_1_result);
		energyList_result.AddRange(energyList_3_result);
		energyList_result.AddRange(energyList_2_result);
		energyList_result.AddRange(energyList_5_result);
		energyList_result.AddRange(energyList_4_result);
		energyList_result.AddRange(energyList_6_result);
		energyList_result.AddRange(energyList_7_result);

		// Reversing the joined list puts list 7, the invalid-skill energies, first and list 1
		// last, and also flips the order inside each list.
		energyList_result.Reverse();
		return energyList_result;
	}

    /// <summary>
    /// 強化される前提の並び方を行うための推奨ソート
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    System.Collections.Generic.List<EnergyData> RecommendSort(System.Collections.Generic.List<EnergyData> list)
    {
        // Sorts a copy, so the caller's list keeps its order.
        System.Collections.Generic.List<EnergyData> resultList = new System.Collections.Generic.List<EnergyData>(list);
        resultList.Sort(delegate (EnergyData a, EnergyData b)
        {
            // The ascending keys are Level, then Rarity, then Attr descending, then kind
            // descending, then the IsUltimate flag, then EnergyCN. Example: levels 10 and 20 sort
            // 10 first, and after the reverse below, 20 comes first.
            int result = (int)a.Level - (int)b.Level;
            if (result == 0)
            {
                result = (int)a.Rarity - (int)b.Rarity;
            }
            if (result == 0)
            {
                result = (int)b.Attr - (int)a.Attr;
            }
            if (result == 0)
            {
                result = b.SkillData.Kind - a.SkillData.Kind;
                if (result == 0)
                {
                    if (b.SkillData.Kind == MstType.SKILL_KIND.ULTIMATE)
                    {
                        // When the kinds are equal and both are ULTIMATE, an ultimate ranks above
                        // a non-ultimate, and two with the same flag compare as equal here.
                        result = (a.SkillData.IsUltimate == true ? 1 : 0) - (b.SkillData.IsUltimate == true ? 1 : 0);
                    }
                }
            }
            if (result == 0)
            {
                result = a.EnergyCN - b.EnergyCN;
            }
            return result;
        });
        // The reverse makes the final order highest Level first, ties broken by higher Rarity,
        // then lower Attr, then lower kind, then higher EnergyCN.
        resultList.Reverse();
        return resultList;
    }

	/// <summary>
	/// コールバック登録
	/// </summary>
	/// <param name="action"> コールバック </param>
	public void SetCallback(Action<int, int[]> action)
	{
		// The callback gets the attribute index (0 when none) and one energy ID per slot, with 0
		// for empty slots; OK and Auto both call it.
		doneCallback = action;
	}

	/// <summary>
	/// 編成画面で選択しているキャラのアイコンを設定
	/// </summary>
	void SetCharaIcon()
    {
        // アイコン
        LoadCharacterIcon(m_characterData.IconAssetPath);

		// レアリティ
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt rarity = m_characterData.Rarity;
		// Adds one star per rarity point without clearing earlier ones, so each call appends more
		// stars.
		for (int i = 0; i < rarity; ++i)
		{
			Instantiate(GetObject("listitem_Rarity"), GetComponentFromName<GridLayoutGroup>("@Rarity").transform);
		}
	}

	/// <summary>
	/// キャラクターアイコンのロード
	/// </summary>
	/// <param name="path"> アイコンのパス </param>
	void LoadCharacterIcon(string path)
    {
        // The icon stays hidden until the asynchronous load succeeds, so no empty or stale texture
        // shows.
        GetComponentFromName<RawImage>("CommonChara_in").gameObject.SetActive(false);
        AssetBundleManager.GetAssetAsync(path, (UnityEngine.Object asset, bool error) =>
        {
            // Unity's overloaded == is true for a destroyed object, so a load that finishes after
            // the popup closed does nothing.
            if (this == null) {
                return;
            }
            // On a load error the icon simply stays hidden.
            if (error)
            {
                return;
            }
            GetComponentFromName<RawImage>("CommonChara_in").gameObject.SetActive(true);
            GetComponentFromName<RawImage>("CommonChara_in").texture = asset as Texture;
        });
    }

	/// <summary>
	/// エナジーリスト生成
	/// </summary>
	/// <param name="energyList"> エナジーリスト </param>
	void CreateEnergies(System.Collections.Generic.List<EnergyData> energyList = null)
	{
        // With no list given, the owned list is used as is.
        if (energyList == null) {
			energyList = HERONetwork.EnergyInfo.EnergyList;
		}
		GetComponentFromName<Text>("@Nothing").gameObject.SetActive(false);
		if (energyList.Count <= 0)
		{
			GetComponentFromName<Text>("@Nothing").gameObject.SetActive(true);
		}

		// The view is sized in rows of five; an empty list gives 0 rows and shows the "@Nothing"
		// label.
		GetComponentFromName<InfinityScrollView>("@ScrollView").Setup(Mathf.CeilToInt((float)energyList.Count / COLUMN_COUNT));
	}

	 /// <summary>
    /// エナジーの絞り込み
    /// </summary>
	void EnergyFilter(System.Collections.Generic.List<EnergyData> list = null)
	{
        // With no list given, a copy of the full owned list is used; EnergyFilter(m_energyList) in
        // Init passes the already sorted list instead.
        if (list == null) {
		    list = new System.Collections.Generic.List<EnergyData>(HERONetwork.EnergyInfo.EnergyList);
        }

        // 絞り込み(フィルターダイアログでの入力を使用)
		System.Collections.Generic.List<EnergyData>	energyList_result = new System.Collections.Generic.List<EnergyData>();
        // The order is bucket sort, then the manager's filter, then the manager's sort.
        // m_energyList holds the bucket-sorted, unfiltered list until a non-empty result replaces
        // it.
        list = GetEnergyList(list);
		m_energyList = list;
		energyList_result = SortFilterManager.SharedInstance.EnergyFilter(list);
		energyList_result = SortFilterManager.SharedInstance.EnergySort(energyList_result);

        // エナジーリスト更新、なければヌケ表示
        GetComponentFromName<Text>("@Nothing").gameObject.SetActive(false);
        // When nothing passes the filter, the view is set to 0 rows and m_energyList keeps the
        // unfiltered list.
        if (energyList_result.Count == 0)
        {
            GetComponentFromName<Text>("@Nothing").gameObject.SetActive(true);

            // エナジー一覧にヌケを表示
            GetComponentFromName<InfinityScrollView>("@ScrollView").Setup(0);
            return;
        }

        // エナジー一覧リストデータを置き換える
        m_energyList = energyList_result;
        GetComponentFromName<InfinityScrollView>("@ScrollView").Setup(Mathf.CeilToInt((float)m_energyList.Count / COLUMN_COUNT));
        GetComponentFromName<InfinityScrollView>("@ScrollView").InternalReload();
	}



	/// <summary>
	/// エナジー選択
	/// </summary>
	/// <param name="icon"> CommonIcon </param>
	void SelectEnergy(CommonIcon icon)
	{
		SEManager.Play("se101");

		// An energy already in a slot is handled by where it sits: in the current slot it is
		// removed; in another slot it moves to the current slot and swaps with whatever was there.
		if (m_selectEnergies.ContainsValue(icon.EnergyData))
		{
			// First finds the slot that holds this energy; the ContainsValue check above makes
			// sure one exists.
			int index = m_selectEnergies.First(i => i.Value == icon.EnergyData).Key;
			if (index == m_index)
			{
				// 無効化処理
				m_selectEnergies[index] = null;
				m_selectEnergyIDs[index] = 0;
			}
			else
			{
				// 入れ替え処理

                // 現在選択している瞬間には表示枠にないからif分岐
				if (m_selectEnergies.ContainsKey(m_index))
				{
					// エナジー入れ替え処理
					EnergyData tmpEnergyData = m_selectEnergies[m_index];
					// Swap example: slot 2 holds A, slot 4 holds B and slot 4 is current. Tapping
					// A leaves slot 4 with A and slot 2 with B.
					m_selectEnergies[m_index] = m_selectEnergies[index];
					m_selectEnergies[index] = tmpEnergyData;
				}
				else
				{
					// 1からつけていって今のインデックスを付けて、取ってきたインデックスを空欄にする
					m_selectEnergies[m_index] = m_selectEnergies[index];
					m_selectEnergies[index] = null;
				}

				SetEquipIcon(index);
			}

			SetEquipIcon(m_index);
		}
		else
		{
			// A new energy goes into the current slot and replaces any energy already there.
			m_selectEnergies[m_index] = icon.EnergyData;
			m_selectEnergyIDs[m_index] = icon.EnergyData.EnergyID;
			SetEquipIcon(m_index);
		}

		// 装備枠初期indexへ
		MoveEquipCheckMark();

		// The current slot has just moved to the first empty opened slot, so repeated taps fill
		// slots from left to right; when none is empty it stays where it was.
		SetEquipMark();
		SetSelectEnergyFrame();
		SetAttrCount();
		SetAfterStatus();
		CheckMaxSelect();
		UpdateUI();
	}

	/// <summary>
	/// 空いているチェック先に移動する
	/// </summary>
	void MoveEquipCheckMark()
	{
        // 衝突する予定がない場合は処理
        // エナジーを選択していない枠を表示
		for (int i = 1; i <= m_characterData.EquipMax; i++)
        {
			// A missing key and a null value both count as empty; only slots 1 to the character's
			// EquipMax are scanned.
			if (!m_selectEnergies.ContainsKey(i) || m_selectEnergies[i] == null)
            {
				//空いている枠を一番左から探す
				SetEquipCheckMark(i);
				break;
			}
		}
	}

	/// <summary>
	/// 編成枠チェックマーク描画
	/// </summary>
	/// <param name="index"> 編成枠の番号 </param>
	void SetEquipCheckMark(int index = 1)
	{
		GameObject panel_set = GetComponentFromName<RectTransform>("EquipBtn_set").gameObject;

		// 前にチェック付いているやつ削除
		if (m_index > 0)
		{
			// m_index is 0 only before the first slot is chosen in Init, and then there is no old
			// check to hide.
			GameObject go = AppUtil.FindObjectFromName<Image>(panel_set, "Equip_" + m_index.ToString("d2")).gameObject;
			AppUtil.FindObjectFromName<Image>(go, "Check").gameObject.SetActive(false);
		}

		// チェック付け替える
		GameObject go2 = AppUtil.FindObjectFromName<Image>(panel_set, "Equip_" + index.ToString("d2")).gameObject;
		AppUtil.FindObjectFromName<Image>(go2, "Check").gameObject.SetActive(true);

		// Updates the current slot and then the list highlight, which follows the current slot's
		// energy.
		m_index = index;
        SetSelectEnergyFrame();
	}

	/// <summary>
	/// 初期表示時の編成枠のエナジー描画
	/// </summary>
	void SetEquipIconInit()
	{
		// イベント補正キャラのcharacter_cnをisEventBonusEnergy()に渡したい
		int charaCN = 0;
		// A missing character passes 0 to SetEventBonus.
		if (m_characterData != null)
		{
			charaCN = (int)m_characterData.CN;
		}

		for (int i = 1; i <= 10; ++i)
		{
			// Draws only filled slots among the ten; the icon shows no level and is made
			// non-interactive so taps go to the slot button.
			if (m_selectEnergies.ContainsKey(i) && m_selectEnergies[i] != null)
			{
                GameObject panelSet = GetComponentFromName<RectTransform>("EquipBtn_set").gameObject;
                GameObject go = AppUtil.FindObjectFromName<Image>(panelSet, "Equip_" + i.ToString("d2")).gameObject;
                AppUtil.FindObjectFromName<RectTransform>(go, "commonicon_in").gameObject.SetActive(true);
				GameObject go2 = AppUtil.FindObjectFromName<RectTransform>(go, "commonicon_in").gameObject;
				CommonIcon equipIcon = AppUtil.FindObjectFromName<CommonIcon>(go2, "CommonIcon");
				equipIcon.Init(m_selectEnergies[i]);
				equipIcon.SetEventBonus(EventBonusGetter.GetEventBonusEnergyList(), charaCN);
                AppUtil.FindObjectFromName<RectTransform>(equipIcon.gameObject, "@Lv").gameObject.SetActive(false);
				equipIcon.GetComponent<Button>().interactable = false;
				
				SetSkillIcon(equipIcon.gameObject, i);
			}
		}
	}

	/// <summary>
	/// 編成枠のIcon描画
	/// </summary>
	/// <param name="index"> 編成枠の番号 </param>
	void SetEquipIcon(int index)
	{
		// 空の場合処理スルー
		GameObject panelSet = GetComponentFromName<RectTransform>("EquipBtn_set").gameObject;
		GameObject go = AppUtil.FindObjectFromName<Image>(panelSet, "Equip_" + index.ToString("d2")).gameObject;

		// Callers write the slot entry before calling, since the dictionary indexer throws on a
		// missing key; a null entry hides the slot icon.
		if (m_selectEnergies[index] == null)
		{
			AppUtil.FindObjectFromName<RectTransform>(go, "commonicon_in").gameObject.SetActive(false);
		}
		else
		{
			// イベント補正キャラのcharacter_cnをisEventBonusEnergy()に渡したい
			int charaCN = 0;
			if (m_characterData != null)
			{
				charaCN = (int)m_characterData.CN;
			}

			AppUtil.FindObjectFromName<RectTransform>(go, "commonicon_in").gameObject.SetActive(true);
			GameObject go2 = AppUtil.FindObjectFromName<RectTransform>(go, "commonicon_in").gameObject;
			CommonIcon equipIcon = AppUtil.FindObjectFromName<CommonIcon>(go2, "CommonIcon");
            equipIcon.Init(m_selectEnergies[index]);
            equipIcon.SetEventBonus(EventBonusGetter.GetEventBonusEnergyList(), charaCN);
            AppUtil.FindObjectFromName<RectTransform>(equipIcon.gameObject, "@Lv").gameObject.SetActive(false);
			equipIcon.GetComponent<Button>().interactable = false;
			SetSkillIcon(equipIcon.gameObject, index);
		}
	}

	/// <summary>
	/// エナジー選択表示時の編成枠の上のボタンにスキルマーク表示
	/// </summary>
	/// <param name="icon"> 編成枠にある、エナジーIcon </param>
	/// <param name="index"> 編成枠の番号 </param>
	void SetSkillIcon(GameObject icon, int index)
	{
		// スキル表示
		if (!IsSkill(m_selectEnergies[index]))
			return;

		// SP and ULTIMATE play the special-attack animation on the slot icon, PASSIVE_POSITIVE
		// shows the passive mark, and other kinds show nothing; IsSkill screens out energies
		// first.
		switch (m_selectEnergies[index].SkillData.Kind)
		{
			case MstType.SKILL_KIND.SP:	// スペシャル (SP)
			case MstType.SKILL_KIND.ULTIMATE:	// 奥義
				AppUtil.FindObjectFromName<Animation>(icon, "@SpAttack").Play();
				break;
			case MstType.SKILL_KIND.PASSIVE_POSITIVE:	// 特性 (ポジティブ)
				AppUtil.FindObjectFromName<RectTransform>(icon, "@CharaPassive").gameObject.SetActive(true);
				break;
		}
	}

	/// <summary>
	/// ハイライトするかどうかの判定
	/// </summary>
	/// <param name="energy"> 一覧にあるCommonIconのEnergyData </param>
	/// <returns></returns>
	bool CheckSelectEnergyFrame(EnergyData energy)
	{
		// True only for the energy in the current slot; scroll rows ask through IsSelectWaku.
		if (m_selectEnergies.ContainsKey(m_index) && m_selectEnergies[m_index] == energy)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// エナジー一覧でエナジーを選択時のハイライト処理
	/// </summary>
	void SetSelectEnergyFrame()
	{
		// Hides the highlight on every built row, then shows it on the current slot's energy row
		// if that row is built.
		GameObject content = GetComponentFromName<RectTransform>("@Content").gameObject;
		CommonIcon[] list = content.GetComponentsInChildren<CommonIcon>();
		foreach (var item in list)
		{
			AppUtil.FindObjectFromName<RectTransform>(item.gameObject, "@Chack").gameObject.SetActive(false);
		}
		// Rows scrolled out of the built set are skipped here; IsSelectWaku lets them set their
		// highlight when they are built.
		if (m_selectEnergies.ContainsKey(m_index) && m_selectEnergies[m_index] != null)
		{
			RectTransform rect = AppUtil.FindObjectFromName<RectTransform>(content, m_selectEnergies[m_index].EnergyID.ToString(), false);
			if (rect != null)
			{
				AppUtil.FindObjectFromName<RectTransform>(rect.gameObject, "@Chack").gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// 装備中マーク
	/// </summary>
	void SetEquipMark()
	{
		// Resets the equipped mark on every built row, then sets it on the row of each energy in
		// any slot.
		GameObject content = GetComponentFromName<RectTransform>("@Content").gameObject;

		// 装備中マークの剥奪
		foreach (var item in content.GetComponentsInChildren<CommonIcon>())
		{
			item.transform.Find("@DeckEquip").gameObject.SetActive(false);
		}
		// 装備中マークの再描画
		foreach (var item in m_selectEnergies.Values)
		{
			if (item != null)
			{
				Transform icon = AppUtil.FindObjectFromName<Transform>(content, item.EnergyID.ToString(), false);
				if (icon != null)
				{
					CommonIcon commonIcon = icon.GetComponentInChildren<CommonIcon>();
					icon = commonIcon.GetComponentFromName<Transform>("@DeckEquip");
					icon.gameObject.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// 属性数ラベル更新
	/// </summary>
	void SetAttrCount()
	{
		// Turns all attribute toggles off and disables them; the count pass below re-enables only
		// the attributes present.
		GetComponentFromName<ToggleGroup>("Attrs").SetAllTogglesOff();
		// 属性カウントリセット
		for (int j = 1; j <= 5; j++)
		{
			GetComponentFromName<Image>("@Attr_" + j.ToString("d2")).transform.Find("@AttrCount").GetComponent<Text>().text = "×0";
			foreach (Transform item in GetComponentFromName<ToggleGroup>("Attrs").transform)
			{
				item.GetComponent<Toggle>().interactable = false;
			}
		}
		// dic maps each attribute to its count among filled slots. The labels are reset to "×0"
		// above in the same call, so reading and rewriting them gives a fresh count.
		System.Collections.Generic.Dictionary<int, int> dic = new System.Collections.Generic.Dictionary<int, int>();
		foreach (var item in m_selectEnergies.Values)
		{
			if (item != null)
			{
				// Example: selected attributes 1, 1 and 2 turn the labels into ×2 and ×1 and leave
				// dic as {1: 2, 2: 1}.
				int tmp = System.Int32.Parse(GetComponentFromName<Image>("@Attr_" + item.Attr.ToString("d2")).transform.Find("@AttrCount").GetComponent<Text>().text.Replace("×", string.Empty));
				GetComponentFromName<Image>("@Attr_" + item.Attr.ToString("d2")).transform.Find("@AttrCount").GetComponent<Text>().text = "×" + (tmp + 1);
				GetComponentFromName<Image>("@Attr_" + item.Attr.ToString("d2")).GetComponent<Toggle>().interactable = true;
				dic[(int)item.Attr] = tmp + 1;
			}
		}

		// A kept attribute that no selected energy has any more is dropped.
		if (m_selectEnergies.Count == 0 || !dic.ContainsKey(m_attr))
		{
			m_attr = 0;
		}
		// Finds the most common attribute; on a tie the one met first while going through dic
		// wins, since only a strictly larger count replaces it.
		int maxAttrCN = 0;
		int maxAttr = 0;
		foreach (var item in dic)
		{
			if (item.Value > maxAttr)
			{
				maxAttr = item.Value;
				maxAttrCN = item.Key;
			}
		}
		// With no kept attribute, the most common one's toggle is turned on while m_attr stays 0.
		// With no energies selected, no toggle is turned on.
		if (m_attr == 0)
		{
			if (maxAttrCN > 0)
			{
				GetComponentFromName<Image>("@Attr_" + maxAttrCN.ToString("d2")).GetComponent<Toggle>().isOn = true;
			}
		}
		else
		{
			GetComponentFromName<Image>("@Attr_" + m_attr.ToString("d2")).GetComponent<Toggle>().isOn = true;
		}
	}


	/// <summary>
	/// スキルデータ描画
	/// </summary>
	void SetSkillData()
	{
		for (int i = 1; i <= 3; i++)
		{
			GetComponentFromName<RectTransform>(i.ToString("d2")).transform.Find("listitemSpAttack").gameObject.SetActive(false);
			GetComponentFromName<RectTransform>(i.ToString("d2")).transform.Find("@Change").GetComponent<Button>().interactable = false;
		}
		int number = 1;
		for (int i = 0; i < m_selectEnergies.Count; i++)
		{
			// SPスキルか奥義かの判定
			if (!m_selectEnergies[i].SkillData.IsValidSkill(m_teamData.GetCharacterDataFromPosition(m_position)))
			{
				continue;
			}
			if (m_selectEnergies[i].SkillData.Kind == MstType.SKILL_KIND.SP
				|| m_selectEnergies[i].SkillData.Kind == MstType.SKILL_KIND.ULTIMATE)
			{
				// 3個以降は表示しない
				if (number <= 3)
				{
					// スキルデータ描画
					GetComponentFromName<RectTransform>(number.ToString("d2")).transform.Find("listitemSpAttack").gameObject.SetActive(true);
					Transform spAttack = GetComponentFromName<RectTransform>(number.ToString("d2")).transform.Find("listitemSpAttack");
					spAttack.transform.Find("@SpAttack_01").GetComponent<Text>().text = m_selectEnergies[i].SkillData.Name;
					spAttack.transform.Find("@SpAttack_01").transform.Find("@SP").GetComponent<Text>().text = "SP" + m_selectEnergies[i].SkillData.SP;
					spAttack.transform.Find("@SpAttack_01").transform.Find("@GenusIcon").GetComponent<RawImage>().texture = AttributeManager.GetTexture(m_selectEnergies[i].SkillData.Attr);
				}
				number++;
			}
		}
	}

	/// <summary>
	/// ステータス描画
	/// </summary>
	void SetStatus()
	{
		// ステータスデータ
		if (m_characterData == null)
		{
			return;
		}

		// Returns early when there is no character, leaving the labels untouched.
		GetComponentFromName<Text>("@Name").text = m_characterData.Name;
		GetComponentFromName<Text>("@CostumeName").text = m_characterData.ModelData.Costume;

		// ステータスの表示
		int HP = (int)MstSkillDefine.GetParametorAfterCalcBonusRate((int)m_characterData.HP, m_eventBonusRateDic, EventBonusType.HP);
		// Each base stat includes this character's event bonus from m_eventBonusRateDic.
		GetComponentFromName<Text>("@HP").text = HP.ToString();

		int SP = (int)MstSkillDefine.GetParametorAfterCalcBonusRate((int)m_characterData.SP, m_eventBonusRateDic, EventBonusType.SP);
		GetComponentFromName<Text>("@SP").text = SP.ToString();

		int Atk = (int)MstSkillDefine.GetParametorAfterCalcBonusRate((int)m_characterData.Atk, m_eventBonusRateDic, EventBonusType.ATK);
		GetComponentFromName<Text>("@ATK").text = Atk.ToString();

		int Def = (int)MstSkillDefine.GetParametorAfterCalcBonusRate((int)m_characterData.Def, m_eventBonusRateDic, EventBonusType.DEF);
		GetComponentFromName<Text>("@DEF").text = Def.ToString();

		int Hit = (int)MstSkillDefine.GetParametorAfterCalcBonusRate((int)m_characterData.Hit, m_eventBonusRateDic, EventBonusType.HIT);
		GetComponentFromName<Text>("@HIT").text = Hit.ToString();

		int Avo = (int)MstSkillDefine.GetParametorAfterCalcBonusRate((int)m_characterData.Avo, m_eventBonusRateDic, EventBonusType.AVO);
		GetComponentFromName<Text>("@AVO").text = Avo.ToString();

		int Luk = (int)MstSkillDefine.GetParametorAfterCalcBonusRate((int)m_characterData.Luk, m_eventBonusRateDic, EventBonusType.LUK);
		GetComponentFromName<Text>("@LUK").text = Luk.ToString();

		// Delta labels are blanked, and the m_after* fields keep their values.
		GetComponentFromName<Text>("@afterHP").text = string.Empty;
		GetComponentFromName<Text>("@afterSP").text = string.Empty;
		GetComponentFromName<Text>("@afterATK").text = string.Empty;
		GetComponentFromName<Text>("@afterDEF").text = string.Empty;
		GetComponentFromName<Text>("@afterHIT").text = string.Empty;
		GetComponentFromName<Text>("@afterAVO").text = string.Empty;
		GetComponentFromName<Text>("@afterLUK").text = string.Empty;
	}

	/// <summary>
	/// エナジー装備時のステータス描画
	/// </summary>
	void SetAfterStatus()
	{
		// Each call stores the new delta so the next tween starts from it.
		m_afterHP = SetTextAfterStatusParam("HP", m_afterHP, (int)m_characterData.HP, EventBonusType.HP);
		m_afterSP = SetTextAfterStatusParam("SP", m_afterSP, (int)m_characterData.SP, EventBonusType.SP);
		m_afterATK = SetTextAfterStatusParam("ATK", m_afterATK, (int)m_characterData.Atk, EventBonusType.ATK);
		m_afterDEF = SetTextAfterStatusParam("DEF", m_afterDEF, (int)m_characterData.Def, EventBonusType.DEF);
		m_afterHIT = SetTextAfterStatusParam("HIT", m_afterHIT, (int)m_characterData.Hit, EventBonusType.HIT);
		m_afterAVO = SetTextAfterStatusParam("AVO", m_afterAVO, (int)m_characterData.Avo, EventBonusType.AVO);
		m_afterLUK = SetTextAfterStatusParam("LUK", m_afterLUK, (int)m_characterData.Luk, EventBonusType.LUK);
	}

	/// <summary>
	/// ステータス演出設定
	/// </summary>
	/// <param name="paramName"> パラメータ名 </param>
	/// <param name="currentAllParam"> 現在のステータスパラメータ値 </param>
	/// <param name="characterParam"> キャラ別ステータスパラメータ値 </param>
	/// <returns></returns>
	int SetTextAfterStatusParam(string paramName, int currentAllParam, int characterParam, EventBonusType eventBonusType)
	{
		// 計算後の値はtmp*((tmp_Percent + 100)/100) ▼ 元の値characterParam*((characterParam_Percent+100)/100)
		float tmpPercent = (GetTmpEventBunosRate(eventBonusType) + 100) / 100.0f;
		float characterParamPercent = 1.0f;
		if (m_eventBonusRateDic.ContainsKey(eventBonusType))
		{
			characterParamPercent = (m_eventBonusRateDic[eventBonusType] + 100) / 100.0f;
		}
		// Example: model plus energies give HP 1200 with a 10% energy bonus, so 1320, and the
		// character HP is 1000 with a 20% bonus, so 1200. The label tweens to "+120" in the up
		// color.
		int gradeText = (int)(GetTmpStatus(paramName) * tmpPercent - characterParam * characterParamPercent);
		Text txtAfterStatus = GetComponentFromName<Text>("@after" + paramName);
		if (txtAfterStatus != null)
		{
			txtAfterStatus.text = string.Empty;
			// A delta of 0 leaves the label blank with no tween, and the color is not changed.
			if (gradeText > 0)
			{
				AppUtil.TweenText(txtAfterStatus, currentAllParam, gradeText, STATUS_TWEEN_DURATION, "+");
				txtAfterStatus.color = upGradeColor;
			}
			else if (gradeText < 0)
			{
				AppUtil.TweenText(txtAfterStatus, currentAllParam, gradeText, STATUS_TWEEN_DURATION);
				txtAfterStatus.color = downGradeColor;
			}
		}
		return gradeText;
	}

	/// <summary>
	/// 装備から一時的に取得したステータスパラメータ
	/// </summary>
	/// <param name="status"> パラメータ名 </param>
	/// <returns> 取得した現状のステータスパラメータ値 </returns>
	int GetTmpStatus(string status)
	{
		// Sums the named stat over the filled slots and adds the character's model value for that
		// stat; an unknown name gives 0.
		switch (status)
		{
			case "HP":
				int HP = 0;
				foreach (var item in m_selectEnergies.Values)
				{
					if (item != null)
					{
						HP += (int)item.HP;
					}
				}
				// Energy stats are added to ModelHP, not to the character's HP, so the base the
				// delta is measured against is left out.
				return HP + (int)m_characterData.ModelHP;

			case "SP":
				int SP = 0;
				foreach (var item in m_selectEnergies.Values)
				{
					if (item != null)
					{
						SP += (int)item.SP;
					}
				}
				return SP + (int)m_characterData.ModelSP;

			case "ATK":
				int Atk = 0;
				foreach (var item in m_selectEnergies.Values)
				{
					if (item != null)
					{
						Atk += (int)item.Atk;
					}
				}
				return Atk + (int)m_characterData.ModelAtk;

			case "DEF":
				int Def = 0;
				foreach (var item in m_selectEnergies.Values)
				{
					if (item != null)
					{
						Def += (int)item.Def;
					}
				}
				return Def + (int)m_characterData.ModelDef;

			case "HIT":
				int Hit = 0;
				foreach (var item in m_selectEnergies.Values)
				{
					if (item != null)
					{
						Hit += (int)item.Hit;
					}
				}
				return Hit + (int)m_characterData.ModelHit;

			case "AVO":
				int Avo = 0;
				foreach (var item in m_selectEnergies.Values)
				{
					if (item != null)
					{
						Avo += (int)item.Avo;
					}
				}
				return Avo + (int)m_characterData.ModelAvo;

			case "LUK":
				int Luk = 0;
				foreach (var item in m_selectEnergies.Values)
				{
					if (item != null)
					{
						Luk += (int)item.Luk;
					}
				}
				return Luk + (int)m_characterData.ModelLuk;
		}
		return 0;
	}

	/// <summary>
	/// 装備から一時的に取得したステータス上昇パーセンテージ
	/// </summary>
	/// <param name="type"> イベントボーナスの種類 </param>
	/// <returns> 取得した現状のステータスパーセンテージ値 </returns>
	int GetTmpEventBunosRate(EventBonusType type)
	{
		// Adds up the bonus rate of the given type for every filled slot; a null bonus list gives
		// 0.
		int result = 0;
		System.Collections.Generic.List<EventBonusData> eventBonusDataList = EventBonusGetter.GetEventBonusEnergyList();
		if (eventBonusDataList == null)
		{
			return result;
		}
		foreach (var energy in m_selectEnergies.Values)
		{
			if (energy == null)
			{
				continue;
			}
			// Find takes only the first matching entry for an energy's CN. Two selected energies
			// with the same CN each add that rate.
			EventBonusData data = eventBonusDataList.Find(x => (x.EnergyCN == energy.EnergyCN) && (x.BonusType == type));
			if (data != null)
			{
				result += data.BonusRate;
			}
		}

		return result;
	}

	/// <summary>
	/// スキル情報の確認。
	/// すでにスキルが入っている順に並び替える
	/// </summary>
	void CheckSkillData()
	{
		int number = 1;
		System.Collections.Generic.List<EnergyData> skillList = new System.Collections.Generic.List<EnergyData>();
		System.Collections.Generic.List<EnergyData> nonSkillList = new System.Collections.Generic.List<EnergyData>();
		for (int i = 1; i <= m_selectEnergies.Count; i++)
		{
            // SPスキルか奥義かの判定
			if (!m_selectEnergies[i].SkillData.IsValidSkill(m_teamData.GetCharacterDataFromPosition(m_position)))
			{
				nonSkillList.Add(m_selectEnergies[i]);
				continue;
			}
			if (m_selectEnergies[i].SkillData.Kind == MstType.SKILL_KIND.SP
				|| m_selectEnergies[i].SkillData.Kind == MstType.SKILL_KIND.ULTIMATE)
			{
				// 3個以降は表示しない
				if (number <= 3)
				{
					// スキルデータ描画
					GetComponentFromName<RectTransform>(number.ToString("d2")).transform.Find("listitemSpAttack").gameObject.SetActive(true);
					Transform spAttack = GetComponentFromName<RectTransform>(number.ToString("d2")).transform.Find("listitemSpAttack");
					spAttack.transform.Find("@SpAttack_01").GetComponent<Text>().text = m_selectEnergies[i].SkillData.Name;
					spAttack.transform.Find("@SpAttack_01").transform.Find("@SP").GetComponent<Text>().text = "SP"+m_selectEnergies[i].SkillData.SP;
					spAttack.transform.Find("@SpAttack_01").transform.Find("@GenusIcon").GetComponent<RawImage>().texture = AttributeManager.GetTexture(m_selectEnergies[i].SkillData.Attr);
				}

				skillList.Add(m_selectEnergies[i]);

				number++;
			}
			else
			{
				nonSkillList.Add(m_selectEnergies[i]);
			}
		}
		skillList.AddRange(nonSkillList);
		for (int i = 0; i < skillList.Count; i++)
		{
			m_selectEnergies[i] = skillList[i];
		}
	}

	/// <summary>
	/// 編成枠の選択数表示
	/// </summary>
	void SetSelectCount()
	{
		GameObject content = GetComponentFromName<RectTransform>("@Content").gameObject;

		foreach (var item in m_selectEnergyIDs.Values)
		{
			if (AppUtil.FindObjectFromName<RectTransform>(content, item.ToString()) != null)
			{
				RectTransform rect = AppUtil.FindObjectFromName<RectTransform>(content, item.ToString());
				rect.transform.Find("@ChackNum").transform.Find("TextNum").GetComponent<Text>().text = (m_selectEnergyIDs.First(i => i.Value == item).Key + 1).ToString();
			}
		}
	}

	/// <summary>
	/// 編成済みエナジー情報の取得
	/// </summary>
	void SetExistEquip()
	{
		// For this character's position, the saved attribute and slot energies are restored and ID
		// 0 is skipped. IDs equipped at other positions go into m_existEquipID, which marks them
		// as used elsewhere.
		if (m_teamData.EquipList.Count > 0)
		{
			foreach (var item in m_teamData.EquipList)
			{
				if (item.Position == m_position)
				{
					m_attr = item.Attr;
					// Reads slot keys from 1 up to the dictionary's entry count and skips any key
					// that is absent.
					for (int i = 1; i <= item.EnergyIDList.Count; i++)
					{
						if (item.EnergyIDList.ContainsKey(i))
						{
                            int energyId = item.EnergyIDList[i];
                            if (energyId == 0) {
                                continue;
                            }
						    m_selectEnergies[i] = HERONetwork.EnergyInfo.GetDataFromID(energyId);
							m_selectEnergyIDs[i] = energyId;
                        }
					}
				}
				else
				{
					foreach (var energy in item.EnergyIDList)
					{
						if (energy.Value == 0)
						{
							continue;
						}
						m_existEquipID.Add(energy.Value);
					}
				}
			}
		}
	}

	/// <summary>
	/// スキル変更ポップアップ表示
	/// </summary>
	/// <param name="skillPosition"> どのスキルの欄で表示しているか </param>
	void ShowSkillPopup(int skillPosition)
	{
		GameObject eSkillPopup = Instantiate(GetObject("EnergySkillPopup") as GameObject);
		System.Collections.Generic.List<EnergyData> energyList = new System.Collections.Generic.List<EnergyData>();
		foreach (var item in m_selectEnergies.Values)
		{
			if (item != null)
			{
				energyList.Add(item);
			}
		}
		// eSkillPopupはこちら側で破棄される想定なので、続く方もNullを前提に書き進めること。
		eSkillPopup.GetComponent<EnergySkillPopup>().Init(energyList, m_teamData.GetCharacterDataFromPosition(m_position), skillPosition, ChangeList);
	}

	/// <summary>
	/// スキル表示ポップアップでエナジーを1つ編成枠から外した時のフラグを渡す先
	/// </summary>
	/// <param name="position"> ポジション </param>
	/// <param name="energy_id"> エナジーの識別ID </param>
	void ChangeList(int position, int energy_id)
	{
		int index = m_selectEnergyIDs.First(i => i.Value == energy_id).Key;
		EnergyData tmpEnergyData = m_selectEnergies[position];
		m_selectEnergies[position] = m_selectEnergies[index];
		m_selectEnergies[index] = tmpEnergyData;

		// 枠内表示順の転写
		for (int i = 0; i < m_selectEnergyIDs.Count; ++i)
		{
			m_selectEnergyIDs[i] = m_selectEnergies[i].EnergyID;
		}
	}

	/// <summary>
	/// エナジー選択UIの表示更新
	/// </summary>
	void UpdateUI()
	{
		// エナジー数と表示更新
		int count = 0;
		// Counts only non-null slots, because emptied slots stay in the map with a null value.
		foreach (var item in m_selectEnergies.Values)
		{
            if (item != null) {
                count++;
            }
		}
		// Shows filled slots against the model's EquipMax, such as "3/5".
		GetComponentFromName<Text>("@SelectCount").text = count + "/" + m_characterData.ModelData.EquipMax;
		// Shows the list count against the energy box limit with thousands grouping, so 1234
		// becomes "1,234".
		GetComponentFromName<Text>("@EnergyNum").text = m_energyList.Count.ToString("#,0") + "/" + HERONetwork.UserData.BoxmaxEnergy.ToString("#,0");
	}

	/// <summary>
	/// 属性とスキル表示データの初期化機能
	/// </summary>
	void CheckMaxSelect()
	{
	}

	/// <summary>
	/// 選択中のエナジー一覧に含まれていないエナジーのみ編成可能判定
	/// </summary>
	/// <param name="energyID"> Prefab発生元エナジーの識別ID </param>
	/// <returns></returns>
	bool CheckDistabledEnergy(int energyID)
	{
		// Returns true only when filled slots equal EquipMax and the ID is in neither
		// m_selectEnergyIDs nor m_existEquipID. Rows use this to grey out further energies once
		// the character is full.
		int count = 0;
		foreach (var item in m_selectEnergies.Values)
		{
			if (item != null)
			{
				count++;
			}
		}
        if (count == m_characterData.ModelData.EquipMax
			&& !m_selectEnergyIDs.ContainsValue(energyID) 
			&& !m_existEquipID.Contains(energyID))
		{
			return true;
		}
		return false;
	}

    /// <summary>
    /// 現在選択されているエナジーのデータを取得する
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public static EnergyData GetEnergyDataFromIndex(int index)
	{
		// Indexes the list the scroll view is showing; an index outside it gives null, which
		// allows a partly filled last row.
		if (index < 0)
		{
			return null;
		}
		if (index >= m_instance.m_energyList.Count)
		{
			return null;
		}
		return m_instance.m_energyList[index];
	}

    /// <summary>
    /// 表示枠を選択しているどうかを返す。
    /// </summary>
    /// <param name="energyData"></param>
    /// <returns></returns>
    public static bool IsSelected(EnergyData energyData)
	{
		// True when the energy is in any slot, not only the current one.
		return m_instance.m_selectEnergies.ContainsValue(energyData);
	}

    /// <summary>
    /// 各エナジーブロックで選ばれているかどうか判断するための関数
    /// </summary>
    /// <param name="energyData"></param>
    /// <returns></returns>
    public static bool IsSelectWaku(EnergyData energyData)
	{
		// Highlight test for a row: true when the energy sits in the current slot.
		return m_instance.CheckSelectEnergyFrame(energyData);
	}

    /// <summary>
    /// エナジーブロックが選ばれた時、リストの変更を行う。
    /// </summary>
    /// <param name="icon"></param>
    public static void EnergySelect(CommonIcon icon)
	{
		// A row tap goes through the same add, remove or swap logic as SelectEnergy.
		m_instance.SelectEnergy(icon);
	}

    /// <summary>
    /// 各エナジーブロックで、編成に含まれているかどうか判断するための関数
    /// </summary>
    /// <param name="energyID"></param>
    /// <returns></returns>
    public static bool IsEquip(int energyID)
	{
		// True when the energy is equipped at another position of this team.
		return m_instance.m_existEquipID.Contains(energyID);
	}

    /// <summary>
    /// そのエナジーにスキルがあるかの判断
    /// </summary>
    /// <param name="energyData"></param>
    /// <returns></returns>
    public static bool IsSkill(EnergyData energyData)
	{
		// Checks the skill against this popup's character.
		if (energyData.SkillData.IsValidSkill(m_instance.m_characterData))
		{
			// A skill tied to neither a character nor a model (both CNs 0) counts as no skill, so
			// SetSkillIcon shows no mark.
			if (energyData.SkillData.CharacterCN == 0 && energyData.SkillData.ModelCN == 0)
			{
				return false;
			}

			return true;
		}
		return false;
	}

    /// <summary>
    /// 各エナジーブロックが選択中のエナジーから計算してチェックする。
    /// </summary>
    /// <param name="energyID"></param>
    /// <returns></returns>
    public static bool CheckDisabled(int energyID)
	{
		// Row-facing wrapper for CheckDistabledEnergy.
		return m_instance.CheckDistabledEnergy(energyID);
	}

	/// <summary>
	/// 装備取り外し
	/// </summary>
	public static void RemoveEquip()
	{
		// Empties the current slot without moving the current slot, then reruns the same redraws
		// as a selection.
		int index = m_instance.m_index;
		m_instance.m_selectEnergies[index] = null;
		m_instance.m_selectEnergyIDs[index] = 0;
		m_instance.SetEquipIcon(index);

		m_instance.SetEquipMark();
		m_instance.SetSelectEnergyFrame();
		m_instance.SetAttrCount();
		m_instance.SetAfterStatus();
		m_instance.CheckMaxSelect();
		m_instance.UpdateUI();
	}

    /// <summary>
    /// 編成画面で選択してから開いたエナジー選択への受け渡し
    /// </summary>
    public static CharacterData GetSelectCharacterData()
	{
		// The only accessor that tolerates a missing popup; it returns null before any Init.
		if (m_instance == null)
		{
			return null;
		}

		return m_instance.m_characterData;
	}

    /// <summary>
    /// フィルタールの設定をアイコンに設定する
    /// </summary>
    void SetFilterButton()
    {
        Image filterImage = GetComponentFromName<Image>("@Filter");
        // The filter button is tinted with the manager's active color when any attribute, rarity
        // or equip filter is on, and is white otherwise.
        if (SortFilterManager.SharedInstance.IsAnyActiveFilter || SortFilterManager.SharedInstance.IsAnyActiveRarity || SortFilterManager.SharedInstance.IsAnyActiveEquips)
        {
            filterImage.color = SortFilterManager.SharedInstance.activeColor;
        }
        else
        {
            filterImage.color = Color.white;
        }
    }

    /// <summary>
    /// ソートの設定をアイコンに設定する
    /// </summary>
    void SetSortButton()
    {
        Image sortImage = GetComponentFromName<Image>("@Sort");
		string attrTxt = string.Empty;
		// The label is an arrow for the order (▲ ascending, ▼ descending, none otherwise) followed
		// by the manager's text for the sort attribute.
		if ((SortFilterManager.SharedInstance.ActiveOrder == SortFilterManager.Order.ASC))
		{
			attrTxt += "▲";
		}
		else if ((SortFilterManager.SharedInstance.ActiveOrder == SortFilterManager.Order.DESC))
		{
			attrTxt += "▼";
		}
		attrTxt += SortFilterManager.SharedInstance.GetSortAttrTxt();
		AppUtil.FindObjectFromName<Text>(sortImage.gameObject, "Text").text = attrTxt;

        // The sort button is tinted when either the sort attribute or the order differs from NONE;
        // after Init's reset to DESC it starts tinted.
        if ((SortFilterManager.SharedInstance.ActiveAttributes != SortFilterManager.Attr.NONE) ||
                (SortFilterManager.SharedInstance.ActiveOrder != SortFilterManager.Order.NONE))
        {
            sortImage.color = SortFilterManager.SharedInstance.activeColor;
        }
        else
        {
            sortImage.color = Color.white;
        }
	}
}
