/*
 * Drives the energy upgrade screen: the player first picks a base energy from a list, then picks
 * material energies and items up to SELECT_MAX, and the screen previews the resulting level, skill
 * level, stats and coin cost before sending the upgrade request. Start shows the base list and
 * hands it Init as its callback; Init builds all UI for the chosen base and wires the buttons.
 * Selection handlers then recompute through CalcEnergyLevel, UpdateNextStatus, UpdateUI and
 * CheckMaxSelect. Selection state lives in m_selectedEnergy, m_selectedItem and m_coin, which must
 * change together. After a successful request, the result popup either returns to the base list or
 * rebuilds the screen through RefreshUI.
 */
using OneP.InfinityScrollView;
using HERO;
using HERO.Net;
using HERO.Net.Master;
using static HERO.Net.Master.MstEnergy;
using static HERO.Net.Master.MstItem;
using static HERO.Net.Master.MstPrice;
using static HERO.Net.Master.MstSkill;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnergyPowerUp : UIBase
{
    /// <summary>
    /// Number of icons per row in the energy scroll view; the row counts passed to
    /// InfinityScrollView.Setup are the energy count divided by this and rounded up.
    /// </summary>
    private const int COLUMN_COUNT = 5;
    /// <summary>
    /// Cap on selected energies plus distinct selected item kinds; an item chosen several times
    /// still counts once, because the checks use m_selectedItem.Count.
    /// </summary>
    private const int SELECT_MAX = 20;

    /// <summary>
    /// Preview level the base energy would reach with the current materials; CalcEnergyLevel
    /// recomputes it from the base level each time, and several checks compare it with GetMaxLevel.
    /// </summary>
    public int Level { get; private set; }

    /// <summary>
    /// When true, GetSkillLevel adds one level and GetAllCoin adds the skill-up coin cost; it is
    /// sent to the server as 0 or 1. Init, the back button and the post-upgrade popup reset it to
    /// false.
    /// </summary>
    public bool IsSkillUp { get; set; }
    /// <summary>
    /// Normalized scroll position handed to the base list; it starts at 1 and is replaced by the
    /// value Init receives.
    /// </summary>
    private float m_scroll = 1f;

    /// <summary>
    /// Maps an item CN to how many of it are selected; an entry is removed when its count drops to
    /// exactly zero.
    /// </summary>
    private Dictionary<int, int> m_selectedItem;
    /// <summary>
    /// Holds one coin entry per energy selection and per positive AddItemCount call, and is used as
    /// a stack: deselecting pops the last entry. Every entry comes from GetMaterialCoin of the base
    /// level, which does not change during selection, so all entries are equal and popping the last
    /// one gives the same total as removing any other.
    /// </summary>
    private List<int> m_coin;

    /// <summary>
    /// Selected material energy IDs in tap order; that order drives the numbers on the check badges
    /// and the order sent to the server.
    /// </summary>
    private List<int> m_selectedEnergy;
    private List<EnergyData> m_energyList;
    /// <summary>
    /// Base energy being upgraded; RefreshUI re-reads it from EnergyInfo by its ID.
    /// </summary>
    private EnergyData m_baseEnergyData;

    /// <summary>
    /// Base exp, level and skill level before the request; SendRequest refreshes them right before
    /// sending so the result popup can show the before values.
    /// </summary>
    private int m_baseExp;
    private int m_needExp;
    private int m_baseLevel;
    private int m_baseSkillLevel;

    /// <summary>
    /// Gates the energy/item toggle handlers so they ignore value changes until Init has finished
    /// setting up the scroll view.
    /// </summary>
    private bool m_isInit;
    /// <summary>
    /// Read from the scene loader's "isBack" value and passed on to the base list.
    /// </summary>
    private bool m_isSceneBack;

    /// <summary>
    /// Gives the scroll view entry for a list position; returns null for a negative or past-the-end
    /// index, or when EnergyInfo has no entry for that energy's ID.
    /// </summary>
    public EnergyData GetEnergyDataFromIndex(int index)
    {
        if (index < 0)
        {
            return null;
        }

        if (index >= m_energyList.Count)
        {
            return null;
        }

        if (HERONetwork.EnergyInfo.GetDataFromID(m_energyList[index].EnergyID) == null)
        {
            return null;
        }

        return m_energyList[index];
    }

    /// <summary>
    /// Returns the zero-based position in the selection order, or -1 when the energy is not
    /// selected, as List.IndexOf does.
    /// </summary>
    public int IsSelected(EnergyData energyData)
    {
        return m_selectedEnergy.IndexOf(energyData.EnergyID);
    }

    /// <summary>
    /// Public entry point for icons; the tap handling itself is in TapEnergyCard.
    /// </summary>
    public void EnergySelect(CommonIcon icon)
    {
        TapEnergyCard(icon);
    }

    /// <summary>
    /// 引数のエナジーがスキル強化用かを判定する
    /// </summary>
    /// <param name="energyCN">The energy to check</param>
    /// <returns>Can Skill up</returns>
    public bool IsSkillUpEnergy(int energyCN)
    {
        // Two energies count as skill-up material when their EnergyInitCN values match;
        // GetEnergyList, GetSkillLevel and the disable checks all rely on this test.
        EnergyData targetEnergy = HERONetwork.EnergyInfo.GetDataFromCN(energyCN);
        return m_baseEnergyData.EnergyInitCN == targetEnergy.EnergyInitCN;
    }

    // ボタンを無効にする際はこちらのメソッドを呼んでください
    public bool CheckDisabled(int energyID)
    {
        // Forwards to CheckDisabledEnergy, which applies the SELECT_MAX and max-level rules.
        return CheckDisabledEnergy(energyID);
    }

    /// <summary>
    /// スキルレベルが上限に到達しているか
    /// </summary>
    /// <returns>The skill level  max  or   not.</returns>
    public bool IsSkillLevelMax()
    {
        // Uses the base energy's stored skill level, not the preview from GetSkillLevel, so
        // selected materials do not affect the result.
        return m_baseEnergyData.SkillLevel == GetMaxSkillLv();
    }

    /// <summary>
    /// コルーチン処理１：ベースとなるエナジーのセットアップ系
    /// </summary>
    private IEnumerator Start()
    {
        // When no loader is found, m_isSceneBack keeps its default of false.
        var loader = SceneLoader.GetLoader<SceneLoader_EnergyPowerUp>();
        if (loader != null)
        {
            m_isSceneBack = loader.GetBool("isBack");
        }

        // The base selection list is built before the fade so it is in place when the screen
        // becomes visible.
        ShowEnergyBaseList();

        BGMManager.Play("4", true);

        // The tutorial check waits until the fade-in coroutine finishes.
        yield return FadeManager.FadeIn(0.3f, null);

        if (!TutorialManager.IsClear(Tutorial.EnergyPowerUp))
        {
            TutorialManager.Play(Tutorial.EnergyPowerUp, null);
        }
    }

    private void ShowEnergyBaseList()
    {
        // Destroys any earlier base list so only one exists after returning from the material
        // screen.
        EnergyPowerUpList[] energyBaseList = GetComponentsInChildren<EnergyPowerUpList>();
        foreach (EnergyPowerUpList energy in energyBaseList)
        {
            Destroy(energy.gameObject);
        }

        GameObject light = Instantiate(GetObject("EnergyPowerUpList") as GameObject, transform);
        EnergyPowerUpList energyBase = light.GetComponent<EnergyPowerUpList>();
        // Init is passed as the callback that receives the chosen base energy ID and scroll
        // position; the material screen is set up only when that callback runs.
        StartCoroutine(energyBase.InitList(Init, m_isSceneBack, m_scroll));
    }

    /// <summary>
    /// コルーチン処理２：各種データのセットアップ系
    /// </summary>
    private void Init(int base_id, float scroll)
    {
        // ソートフィルターのセットアップ
        SortFilterManager.SharedInstance.ActiveAttributes = SortFilterManager.Attr.NONE;
        // Resets the shared SortFilterManager to no attribute and descending order, for both the
        // active and default settings, each time a base is chosen.
        SortFilterManager.SharedInstance.DefaultAttributes = SortFilterManager.Attr.NONE;
        SortFilterManager.SharedInstance.ActiveOrder = SortFilterManager.Order.DESC;
        SortFilterManager.SharedInstance.DefaultOrder = SortFilterManager.Order.DESC;

        // Fresh collections drop any selection left over from a previous base energy.
        m_selectedItem = new Dictionary<int, int>();
        m_coin = new List<int>();
        m_selectedEnergy = new List<int>();
        // Because m_isInit is cleared here, the scroll view setup block below runs on every call
        // to Init.
        m_isInit = false;
        IsSkillUp = false;
        m_scroll = scroll;

        // ベースとなるエナジーのセットアップ
        SetBaseEnergy(base_id);

        // 各種ステータスのセットアップ
        SetStatus();

        // 素材エナジーのロード&セットアップ
        m_energyList = GetEnergyList();
        // GetEnergyList already sorts each group; this applies EnergySort again to the combined
        // list.
        m_energyList = SortFilterManager.SharedInstance.EnergySort(m_energyList);
        if (!m_isInit)
        {
            // itemGenerate is 10 unless the energy count is smaller. For an integer count,
            // Ceil(count - 0.2) equals the count itself: 7 gives Ceil(6.8) = 7, and 0 gives 0.
            GetComponentFromName<InfinityScrollView>("@EnergyView").itemGenerate = 10;
            if (Mathf.Ceil(HERONetwork.EnergyInfo.EnergyList.Count - 0.2f) < 10)
            {
                GetComponentFromName<InfinityScrollView>("@EnergyView").itemGenerate = (int)Mathf.Ceil(HERONetwork.EnergyInfo.EnergyList.Count - 0.2f);
            }
            // This first Setup uses the full energy count; CreateEnergies below calls Setup again
            // with the row count.
            GetComponentFromName<InfinityScrollView>("@EnergyView").Setup((int)Mathf.Ceil(HERONetwork.EnergyInfo.EnergyList.Count - 0.2f));
            m_isInit = true;
        }
        // Only decides whether to show the empty placeholder and sets the row count; no icons are
        // instantiated here.
        CreateEnergies(m_energyList);

        // アイテムのロード&セットアップ
        CreateItems();

        // 関連UIの初期化・遷移系
        UpdateUI();
        // CheckMaxSelect runs last so the interactable states match the freshly reset selection.
        CheckMaxSelect();
        // The toggles are set before the new listeners are attached further down.
        GetComponentFromName<Toggle>("@ItemToggle").isOn = false;
        GetComponentFromName<Toggle>("@EnergyToggle").isOn = true;

        // 強化ボタン
        GetComponentFromName<ButtonEx>("@Done").RemoveAllOnClickAction(0);
        // Existing click actions in slot 0 are removed first so that repeated Init calls do not
        // stack handlers.
        GetComponentFromName<ButtonEx>("@Done").AddOnClickAction(() =>
        {
            SEManager.Play("se101");
            // The confirmation text gains a warning when any selected energy has rarity 3 or
            // higher, as checked by CheckRarity.
            string mes = "強化しますか?";
            if (CheckRarity())
            {
                mes += "\n\n※レアなRファクターが\n含まれています。";
            }
            PopupManager.Create<PopupYN>().Init(mes, () =>
            {
                // The coin check runs only after the player confirms; with too few coins an error
                // popup appears and no request is sent.
                if (GetAllCoin() > HERONetwork.UserData.AppMoney)
                {
                    PopupManager.Create<PopupOK>().Init(
                        "ヒーローコインが不足しています。"
                    );
                }
                else
                {
                    // SendRequest itself ignores the tap while TapBlockManager is enabled.
                    StartCoroutine(SendRequest());
                }
            });
        }, 0);
        GetComponentFromName<ButtonEx>("@Done").interactable = false;

        // 「選択をやめる」ボタンのセットアップ
        GetComponentFromName<Button>("@BackPopupBtn").onClick.RemoveAllListeners();
        // Clears the whole selection and goes back to the base list, removing the base card from
        // both @H and @V and scrolling the energy view to the top.
        GetComponentFromName<Button>("@BackPopupBtn").onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            m_selectedEnergy.Clear();
            m_selectedItem.Clear();
            m_coin.Clear();
            IsSkillUp = false;
            // With m_isInit false and the toggle listeners removed, toggle changes do nothing
            // until the next Init.
            m_isInit = false;
            GetComponentFromName<Toggle>("@EnergyToggle").onValueChanged.RemoveAllListeners();
            GetComponentFromName<Toggle>("@ItemToggle").onValueChanged.RemoveAllListeners();
            ChangeContents("Energy");
            ShowEnergyBaseList();
            foreach (Transform child in GetComponentFromName<RectTransform>("@H").transform)
            {
                Destroy(child.gameObject);
            }
            foreach (Transform child in GetComponentFromName<RectTransform>("@V").transform)
            {
                Destroy(child.gameObject);
            }
            // In Unity's normalized vertical scroll position, 1 is the top.
            GetComponentFromName<ScrollRect>("@EnergyView").verticalNormalizedPosition = 1f;
            return;
        });

        // フィルター
        SetFilterButton();
        // The captured local keeps one popup open at a time; once the callback destroys it,
        // Unity's null comparison on the destroyed object returns true and the button can open a
        // new one.
        FilterPopup filter = null;
        GetComponentFromName<Button>("@EnergyFilter").onClick.RemoveAllListeners();
        GetComponentFromName<Button>("@EnergyFilter").onClick.AddListener(delegate () {
            SEManager.Play("se101");
            if (filter == null)
            {
                filter = SortFilterManager.SharedInstance.ShowFilterPopup();
                filter.SetCallBack(() =>
                {
                    SetFilterButton();
                    // Rebuilds the material list with the new filter and reloads the scroll view.
                    EnergyFilter(GetEnergyList());
                    Destroy(filter.gameObject);
                });
            }
        });

        // ソート
        SetSortButton();
        // Same one-popup guard as the filter button.
        SortPopup popup = null;
        GetComponentFromName<Button>("@EnergySort").onClick.RemoveAllListeners();
        GetComponentFromName<Button>("@EnergySort").onClick.AddListener(delegate () {
            SEManager.Play("se101");
            if (popup == null)
            {
                popup = SortFilterManager.SharedInstance.ShowSortPopup();
                popup.SetCallBack(() =>
                {
                    SetSortButton();
                    EnergyFilter(GetEnergyList());
                    Destroy(popup.gameObject);
                });
            }
        });

        // 「選択したエナジーを解除する」ボタンのセットアップ
        GetComponentFromName<Button>("@SelectClear").onClick.RemoveAllListeners();
        GetComponentFromName<Button>("@SelectClear").onClick.AddListener(() =>
        {
            SEManager.Play("se102");

            // エナジーの選択マークを削除
            foreach (int index in m_selectedEnergy)
            {
                if (AppUtil.FindObjectFromName<CommonIcon>(GetComponentFromName<RectTransform>("@EnergyContent").gameObject, index.ToString()) != null)
                {
                    var icon = AppUtil.FindObjectFromName<CommonIcon>(GetComponentFromName<RectTransform>("@EnergyContent").gameObject, index.ToString()).gameObject;
                    AppUtil.FindObjectFromName<RectTransform>(icon, "@Chack").gameObject.SetActive(false);
                    AppUtil.FindObjectFromName<RectTransform>(icon, "@ChackNum").gameObject.SetActive(false);
                }
            }

            // 素材リストを解除
            m_selectedEnergy.Clear();
            m_selectedItem.Clear();
            m_coin.Clear();
            // Resets each item widget's own counter to match the emptied dictionary.
            ItemClear();

            // Recomputes Level and m_needExp with an empty selection.
            CalcEnergyLevel();
            SetSelectCount();
            UpdateNextStatus();
            UpdateUI();
            CheckMaxSelect();
        });

        // エナジー・アイテム切り替え
        GetComponentFromName<Toggle>("@EnergyToggle").onValueChanged.RemoveAllListeners();
        GetComponentFromName<Toggle>("@ItemToggle").onValueChanged.RemoveAllListeners();
        GetComponentFromName<Toggle>("@EnergyToggle").onValueChanged.AddListener((bool isOn) => {
            if (isOn && m_isInit)
            {
                SEManager.Play("se105");
                ChangeContents("Energy");
            }
        });
        GetComponentFromName<Toggle>("@ItemToggle").onValueChanged.AddListener((bool isOn) => {
            if (isOn && m_isInit)
            {
                SEManager.Play("se105");
                ChangeContents("Item");
            }
        });
    }

    /// <summary>
    /// Builds the material list: copies EnergyInfo, applies the shared filter and sort, and drops
    /// the base energy. Energies sharing the base's EnergyInitCN come first, then the rest, and
    /// each group is ordered by EnergyBaseSort descending.
    /// </summary>
    private List<EnergyData> GetEnergyList()
    {
        List<EnergyData> list = new List<EnergyData>();
        // Copied so the filter and sort receive a separate list rather than EnergyInfo.EnergyList
        // itself.
        List<EnergyData> allList = new List<EnergyData>(HERONetwork.EnergyInfo.EnergyList);
        allList = SortFilterManager.SharedInstance.EnergyFilter(allList);
        allList = SortFilterManager.SharedInstance.EnergySort(allList);
        List<EnergyData> skillList = new List<EnergyData>();
        List<EnergyData> levelList = new List<EnergyData>();
        // ベースエナジーは除外
        foreach (EnergyData energy in allList)
        {
            if (energy.EnergyID == m_baseEnergyData.EnergyID)
            {
                continue;
            }

            if (IsSkillUpEnergy(energy.EnergyCN))
            {
                skillList.Add(energy);
            }
            else
            {
                levelList.Add(energy);
            }
        }

        // スキル上げ対象が上・Lv上げ対象が下でレアリティ高→低の順
        skillList = SortFilterManager.SharedInstance.EnergyBaseSort(skillList, SortFilterManager.Order.DESC);
        levelList = SortFilterManager.SharedInstance.EnergyBaseSort(levelList, SortFilterManager.Order.DESC);
        list.AddRange(skillList);
        list.AddRange(levelList);

        return list;
    }

    private void SetStatus()
    {
        if (m_baseEnergyData.IsHorizontal)
        {
            GameObject card_H = Instantiate(GetObject("CommonCard_H") as GameObject, GetComponentFromName<RectTransform>("@H").transform);
            card_H.name = "CommonCard_H";
            card_H.GetComponent<CommonCard>().Init(m_baseEnergyData, null);
        }
        else
        {
            GameObject card_V = Instantiate(GetObject("CommonCard_V") as GameObject, GetComponentFromName<RectTransform>("@V").transform);
            card_V.name = "CommonCard_V";
            card_V.GetComponent<CommonCard>().Init(m_baseEnergyData, null);
        }
        GetComponentFromName<Text>("@EnergyLv").text = m_baseEnergyData.Level.ToString() + "/" + GetMaxLevel();

        GetComponentFromName<Text>("@EnergyTitle").text = m_baseEnergyData.Name;

        // ステータス
        GetComponentFromName<Text>("@EnergyHP").text = m_baseEnergyData.HP.ToString();
        GetComponentFromName<Text>("@EnergySP").text = m_baseEnergyData.SP.ToString();
        GetComponentFromName<Text>("@EnergyATK").text = m_baseEnergyData.Atk.ToString();
        GetComponentFromName<Text>("@EnergyDEF").text = m_baseEnergyData.Def.ToString();
        GetComponentFromName<Text>("@EnergyHIT").text = m_baseEnergyData.Hit.ToString();
        GetComponentFromName<Text>("@EnergyAVO").text = m_baseEnergyData.Avo.ToString();
        GetComponentFromName<Text>("@EnergyLUK").text = m_baseEnergyData.Luk.ToString();
        // Progress inside the current level, with need_exp rows acting as cumulative thresholds:
        // with Exp 170, need 100 for this level and 250 for the next, (170 - 100) / (250 - 100) is
        // about 0.47. After SetBaseEnergy, Level equals the stored level.
        GetComponentFromName<Image>("@FillExp").fillAmount = (float)(m_baseEnergyData.Exp - GetExpForLevel(Level)) / (float)(GetExpForLevel(Level + 1) - GetExpForLevel(Level));
        // Stays 0 at max level, so the next-level label shows 0.
        m_needExp = 0;
        if (m_baseEnergyData.Level < m_baseEnergyData.MaxLevel)
        {
            m_needExp = GetExpForLevel(m_baseEnergyData.Level + 1) - m_baseEnergyData.Exp;
        }
        GetComponentFromName<Text>("@NextLevelExp").text = m_needExp.ToString();

        GetComponentFromName<Text>("@NextEnergyLv").gameObject.SetActive(false);
        GetComponentFromName<Text>("@ArrowLv").gameObject.SetActive(false);
        GetComponentFromName<Text>("@ArrowHP").gameObject.SetActive(false);
        GetComponentFromName<Text>("@ArrowSP").gameObject.SetActive(false);
        GetComponentFromName<Text>("@ArrowATK").gameObject.SetActive(false);
        GetComponentFromName<Text>("@ArrowDEF").gameObject.SetActive(false);
        GetComponentFromName<Text>("@ArrowHIT").gameObject.SetActive(false);
        GetComponentFromName<Text>("@ArrowAVO").gameObject.SetActive(false);
        GetComponentFromName<Text>("@ArrowLUK").gameObject.SetActive(false);
        GetComponentFromName<Text>("@NextEnergyHP").gameObject.SetActive(false);
        GetComponentFromName<Text>("@NextEnergySP").gameObject.SetActive(false);
        GetComponentFromName<Text>("@NextEnergyATK").gameObject.SetActive(false);
        GetComponentFromName<Text>("@NextEnergyDEF").gameObject.SetActive(false);
        GetComponentFromName<Text>("@NextEnergyHIT").gameObject.SetActive(false);
        GetComponentFromName<Text>("@NextEnergyAVO").gameObject.SetActive(false);
        GetComponentFromName<Text>("@NextEnergyLUK").gameObject.SetActive(false);

        GetComponentFromName<Text>("@SkillName").text = m_baseEnergyData.SkillData.Name;
        GetComponentFromName<Text>("@SkillLv").text = m_baseEnergyData.SkillLevel.ToString();
        GetComponentFromName<Text>("@SkillDetail").text = m_baseEnergyData.SkillData.Detail;
        GetComponentFromName<RawImage>("@SkillGenusIcon").texture = AttributeManager.GetTexture(m_baseEnergyData.SkillData.Attr);

        // スキル詳細
        GetComponentFromName<Text>("@ArrowSkill").gameObject.SetActive(false);
        GetComponentFromName<Text>("@NextSkillLv").gameObject.SetActive(false);

        // At max level the exp bar is shown full and the level label is swapped for the max
        // marker.
        if (isMaxLevel(Level))
        {
            GetComponentFromName<Text>("@MaxLv").gameObject.SetActive(true);
            GetComponentFromName<Text>("@EnergyLv").gameObject.SetActive(false);
            GetComponentFromName<Image>("@FillExp").fillAmount = 1.0f;
        }
        else
        {
            GetComponentFromName<Text>("@MaxLv").gameObject.SetActive(false);
            GetComponentFromName<Text>("@EnergyLv").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// True when any selected energy has rarity 3 or higher; used only to extend the confirmation
    /// message.
    /// </summary>
    private bool CheckRarity()
    {
        foreach (int id in m_selectedEnergy)
        {
            EnergyData baseEnergy = HERONetwork.EnergyInfo.GetDataFromID(id);
            if (baseEnergy.Rarity >= 3)
            {
                return true;
            }
        }
        return false;
    }

    #region アイテム関連メソッド

    /// <summary>
    /// 引数のアイテムをリストに追加
    /// </summary>
    public void AddItemCount(int item_cn, int num)
    {
        SEManager.Play("se101");
        // A new item CN starts at num; later calls add to it.
        if (!m_selectedItem.ContainsKey(item_cn))
        {
            m_selectedItem.Add(item_cn, num);
        }
        else
        {
            m_selectedItem[item_cn] += num;
        }

        // コインも追加
        if (num > 0)
        {
            // 追加（レベルUP時はLvUP用）
            m_coin.Add(GetMaterialCoin(m_baseEnergyData.Level));
        }

        // Only one coin entry is pushed per call, whatever num is; the calls below then refresh
        // level, preview, counters and button states, in that order.
        CalcEnergyLevel();
        UpdateNextStatus();
        UpdateUI();
        CheckMaxSelect();
    }

    /// <summary>
    /// 引数のアイテムをリストから削除
    /// </summary>
    public void SubItemCount(int item_cn, int num)
    {
        SEManager.Play("se101");
        // An unselected item is ignored, so the coin stack is left alone.
        if (!m_selectedItem.ContainsKey(item_cn))
        {
            return;
        }

        // An entry is dropped only when its count reaches exactly 0.
        m_selectedItem[item_cn] -= num;

        // 0なら削除
        if (m_selectedItem[item_cn] == 0)
        {
            m_selectedItem.Remove(item_cn);
        }

        // コインも削除
        if (num > 0)
        {
            // レベルUPの場合
            m_coin.RemoveAt(m_coin.Count - 1);
        }

        // m_coin was popped above when num is positive, mirroring the push in AddItemCount.
        CalcEnergyLevel();
        UpdateNextStatus();
        UpdateUI();
        CheckMaxSelect();
    }
    #endregion

    /// <summary>
    /// エナジーIDからベースのエナジーを取得
    /// </summary>
    private void SetBaseEnergy(int energy_id)
    {
        // Level and the three m_base fields all start from the stored base energy, so the preview
        // starts with no gain.
        m_baseEnergyData = HERONetwork.EnergyInfo.GetDataFromID(energy_id);
        Level = m_baseEnergyData.Level;

        m_baseExp = m_baseEnergyData.Exp;
        m_baseLevel = m_baseEnergyData.Level;
        m_baseSkillLevel = m_baseEnergyData.SkillLevel;
    }

    /// <summary>
    /// Unknown names change nothing. Turning a view off before turning it on puts it through a
    /// disable and enable cycle even when it was already visible.
    /// </summary>
    private void ChangeContents(string name)
    {
        switch (name)
        {
            // アイテム一覧を表示、エナジー一覧を非表示
            case "Item":
                GetComponentFromName<RectTransform>("@ItemView").gameObject.SetActive(false);
                GetComponentFromName<RectTransform>("@ItemView").gameObject.SetActive(true);
                GetComponentFromName<RectTransform>("@EnergyView").gameObject.SetActive(false);
                break;

            // エナジー一覧を表示、アイテム一覧を非表示
            case "Energy":
                GetComponentFromName<RectTransform>("@EnergyView").gameObject.SetActive(false);
                GetComponentFromName<RectTransform>("@EnergyView").gameObject.SetActive(true);
                GetComponentFromName<RectTransform>("@ItemView").gameObject.SetActive(false);
                break;
        }
    }

    private void CreateItems()
    {
        // 一覧のキャラが存在するなら削除する
        foreach (Transform child in GetComponentFromName<RectTransform>("@ItemContent").transform)
        {
            Destroy(child.gameObject);
        }

        // アイテムの生成
        List<ItemData> itemList = GetItemList();
        bool isExist = false;
        foreach (ItemData data in itemList)
        {
            if (data.Count <= 0)
            {
                continue;
            }

            // レベルアイテムを生成
            if (data.ItemType == 1)
            {
                GameObject item = Instantiate(GetObject("LevelItemBase") as GameObject, GetComponentFromName<RectTransform>("@ItemContent").transform);
                item.name = data.ItemCN.ToString();
                LevelUpItem levelItem = item.GetComponent<LevelUpItem>();
                levelItem.Init(data, this);
                isExist = true;
            }

            // スキルアイテムを生成
            else if (data.ItemType == 3)
            {
                GameObject item = Instantiate(GetObject("SkillItemBase") as GameObject, GetComponentFromName<RectTransform>("@ItemContent").transform);
                item.name = data.ItemCN.ToString();
                SkillUpItem skillItem = item.GetComponent<SkillUpItem>();
                // The skill item receives the base skill and whether it is already capped, taken
                // from the stored values rather than the preview.
                skillItem.Init(m_baseEnergyData.SkillCN, m_baseEnergyData.SkillLevel, data, IsSkillLevelMax(), this);
                isExist = true;
            }
        }

        if (!isExist)
        {
            GetComponentFromName<Image>("@ItemNot").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// アイテムリストを取得して返す
    /// </summary>
    /// <returns>The item list.</returns>
    private List<ItemData> GetItemList()
    {
        // Keeps only item types 1 and 3, sorted by CN ascending, then moves those whose Attr
        // matches the base energy's attribute to the front, keeping CN order inside each group.
        // For CNs 3, 5 and 8 with only 8 matching, the result is 8, 3, 5.
        List<ItemData> backUpList = new List<ItemData>();
        // アイテム一覧を取得
        foreach (ItemData target in HERONetwork.ItemInfo.ItemList)
        {
            if (target.ItemType != 1 && target.ItemType != 3)
            {
                continue;
            }
            backUpList.Add(target);
        }
        backUpList.Sort((ItemData a, ItemData b) => { return a.ItemCN - b.ItemCN; });

        // 同属性のアイテムを上にソートしていく
        List<ItemData> list = new List<ItemData>();
        List<ItemData> restList = new List<ItemData>();
        foreach (ItemData data in backUpList)
        {
            if (data.Attr == (int)m_baseEnergyData.Attr)
            {
                list.Add(data);
            }
            else
            {
                restList.Add(data);
            }
        }
        list.AddRange(restList);

        return list;
    }

    private void CreateEnergies(List<EnergyData> energyList = null)
    {
        if (energyList == null)
        {
            energyList = HERONetwork.EnergyInfo.EnergyList;
        }

        bool isExist = false;
        foreach (EnergyData data in energyList)
        {
            // ベースとなるエナジーはスキップする
            if (data.EnergyID == m_baseEnergyData.EnergyID)
            {
                continue;
            }

            isExist = true;
        }
        GetComponentFromName<Image>("@EnergyNot").gameObject.SetActive(false);
        if (!isExist)
        {
            GetComponentFromName<Image>("@EnergyNot").gameObject.SetActive(true);
        }
        GetComponentFromName<InfinityScrollView>("@EnergyView").Setup((int)Mathf.Ceil(energyList.Count / (float)COLUMN_COUNT));

    }

    /// <summary>
    /// The icon's GameObject name is its energy ID. Tapping a selected icon deselects it and pops
    /// one coin entry; tapping an unselected one selects it only while below SELECT_MAX, pushing a
    /// coin entry and showing the check marks.
    /// </summary>
    private void TapEnergyCard(CommonIcon icon)
    {
        SEManager.Play("se101");

        string name = icon.name;
        if (m_selectedEnergy.Contains(int.Parse(name)))
        {
            // 選択を外す
            m_selectedEnergy.Remove(int.Parse(name));
            m_coin.RemoveAt(m_coin.Count - 1);
            icon.GetComponentFromName<RectTransform>("@Chack").gameObject.SetActive(false);
            icon.GetComponentFromName<RectTransform>("@ChackNum").gameObject.SetActive(false);
            CalcEnergyLevel();
        }
        else
        {
            if (m_selectedItem.Count + m_selectedEnergy.Count < SELECT_MAX)
            {
                m_selectedEnergy.Add(int.Parse(name));
                m_coin.Add(GetMaterialCoin(m_baseEnergyData.Level));
                icon.GetComponentFromName<RectTransform>("@Chack").gameObject.SetActive(true);
                icon.GetComponentFromName<RectTransform>("@ChackNum").gameObject.SetActive(true);
            }
            // Level is recomputed only while it is below max; once the preview has reached max,
            // extra materials leave Level as it was.
            if (Level < GetMaxLevel())
            {
                CalcEnergyLevel();
            }
        }
        // SetSelectCount renumbers the badges so the numbers close up after a deselection.
        SetSelectCount();
        UpdateNextStatus();
        UpdateUI();
        CheckMaxSelect();
    }

    private bool IsEquip(int energyID)
    {
        return HERONetwork.TeamInfo.IsEquip(energyID);
    }

    /// <summary>
    /// Re-applies an icon's state after its long-tap popup closes: a protected energy becomes
    /// untappable and is removed from the selection, an equipped one gets the disabled overlay, and
    /// any other has its button enabled.
    /// </summary>
    public void DidCloseEnergyLongTapPopup(CommonIcon icon)
    {
        if (icon.EnergyData.Protect)
        {
            // 選択不可
            icon.TapInteractable = false;
            if (m_selectedEnergy.Contains(int.Parse(icon.name)))
            {
                // 選択を外す
                m_selectedEnergy.Remove(int.Parse(icon.name));
                m_coin.RemoveAt(m_coin.Count - 1);
                icon.GetComponentFromName<RectTransform>("@Chack").gameObject.SetActive(false);
                icon.GetComponentFromName<RectTransform>("@ChackNum").gameObject.SetActive(false);
                CalcEnergyLevel();
            }
        }
        else if (IsEquip(icon.EnergyData.EnergyID))
        {
            // 装備中のため無効表示
            icon.GetComponentFromName<Image>("@Disabled").gameObject.SetActive(true);
        }
        else
        {
            // 選択起動
            icon.GetComponent<Button>().interactable = true;
        }
        SetSelectCount();
        UpdateNextStatus();
        UpdateUI();
        CheckMaxSelect();
    }

    /// <summary>
    /// そのエナジーがタップできない状態かを調べて返す
    /// </summary>
    private bool CheckDisabledEnergy(int energyID)
    {
        // 最大に達していたら
        if (m_selectedEnergy.Count + m_selectedItem.Count == SELECT_MAX)
        {
            // 選択されてなく装備してない
            if (!m_selectedEnergy.Contains(energyID) && !IsEquip(energyID))
            {
                // 選択不可
                return true;
            }
        }
        else if (Level == GetMaxLevel())
        {
            // At max preview level, same-base materials stay tappable until the previewed skill
            // level hits its cap, after which only already-selected ones do; any other unselected,
            // unequipped energy is blocked because more exp cannot raise Level.
            EnergyData checkEnergy = HERONetwork.EnergyInfo.GetDataFromID(energyID);
            // スキルアップ時で
            if (IsSkillUpEnergy(checkEnergy.EnergyCN) && !IsEquip(energyID))
            {
                if (GetSkillLevel() == GetMaxSkillLv() && !m_selectedEnergy.Contains(checkEnergy.EnergyID))
                {
                    return true;
                }
            }
            else if (!m_selectedEnergy.Contains(energyID) && !IsEquip(energyID))
            {
                return true;
            }
        }

        // Equipped energies are never reported disabled here, and below max level with room left
        // in the selection nothing is.
        return false;
    }

    /// <summary>
    /// Sets the interactable state of every energy icon and item widget in one of four cases,
    /// checked in order: selection full, preview level at max, skill level capped, or none of
    /// these. A final pass then hides or shows the skill-up markers on every icon.
    /// </summary>
    private void CheckMaxSelect()
    {
        if (m_selectedEnergy.Count + m_selectedItem.Count == SELECT_MAX)
        {
            // エナジー
            foreach (CommonIcon icon in GetComponentFromName<RectTransform>("@EnergyContent").GetComponentsInChildren<CommonIcon>())
            {
                // When the selection is full, only unselected, unequipped, unprotected icons are
                // locked; selected ones stay tappable so they can be removed.
                if (!m_selectedEnergy.Contains(int.Parse(icon.name)) && !IsEquip(int.Parse(icon.name)) && !icon.EnergyData.Protect)
                {
                    icon.TapInteractable = false;
                }
                icon.CancelHideSkillUpTemporarily();
            }
            // アイテム
            foreach (Transform child in GetComponentFromName<RectTransform>("@ItemContent").transform)
            {
                // Children are named by item CN, matching the dictionary keys; widgets for items
                // the player owns none of are skipped.
                if (!m_selectedItem.ContainsKey(int.Parse(child.name)))
                {
                    if (child.GetComponent<LevelUpItem>() != null && child.GetComponent<LevelUpItem>().GetPossession() == 0)
                    {
                        continue;
                    }
                    else if (child.GetComponent<SkillUpItem>() != null && child.GetComponent<SkillUpItem>().GetPossession() == 0)
                    {
                        continue;
                    }
                    child.Find("@Disabled").gameObject.SetActive(true);
                    if (child.Find("@SkillUp") != null)
                    {
                        child.Find("@SkillUp").GetComponent<MultiImageButton>().interactable = false;
                    }
                    if (child.Find("@Right") != null)
                    {
                        child.Find("@Right").GetComponent<Button>().interactable = false;
                    }
                }
            }
        }
        else if (Level == GetMaxLevel())
        {
            // At max level, same-base icons stay tappable until the previewed skill level reaches
            // the cap; other unselected icons are locked because more exp cannot raise Level.
            foreach (CommonIcon icon in GetComponentFromName<RectTransform>("@EnergyContent").GetComponentsInChildren<CommonIcon>())
            {
                EnergyData icData = HERONetwork.EnergyInfo.GetDataFromID(int.Parse(icon.name));
                if (IsSkillUpEnergy(icData.EnergyCN) && !IsEquip(int.Parse(icon.name)) && !icon.EnergyData.Protect)
                {
                    // スキルアップで レベルマックス時は最大まで上げた時も完了していない時も押下できなくする
                    if (GetSkillLevel() == GetMaxSkillLv() && !m_selectedEnergy.Contains(int.Parse(icon.name)))
                    {
                        icon.TapInteractable = false;
                    }
                    // 上記以外は押すことが可能
                    else
                    {
                        icon.TapInteractable = true;
                    }
                }
                else if (!m_selectedEnergy.Contains(int.Parse(icon.name)) && !IsEquip(int.Parse(icon.name)) && !icon.EnergyData.Protect)
                {
                    icon.TapInteractable = false;
                }
                icon.CancelHideSkillUpTemporarily();
            }
            // アイテム
            foreach (Transform child in GetComponentFromName<RectTransform>("@ItemContent").transform)
            {
                if (!m_selectedItem.ContainsKey(int.Parse(child.name)))
                {
                    if (child.GetComponent<LevelUpItem>() != null && child.GetComponent<LevelUpItem>().GetPossession() == 0)
                    {
                        continue;
                    }
                    else if (child.GetComponent<SkillUpItem>() != null && child.GetComponent<SkillUpItem>().GetPossession() == 0)
                    {
                        continue;
                    }
                    // Unselected items are disabled once either the stored or the previewed skill
                    // level is capped. Otherwise only skill items are enabled, with their skill-up
                    // button active only when enough are owned; level items are disabled since
                    // Level is already at max.
                    if (m_baseEnergyData.SkillLevel >= GetMaxSkillLv() || GetSkillLevel() >= GetMaxSkillLv())
                    {
                        child.Find("@Disabled").gameObject.SetActive(true);
                    }
                    else if (child.GetComponent<SkillUpItem>() != null)
                    {
                        child.Find("@Disabled").gameObject.SetActive(false);
                        if (child.GetComponent<SkillUpItem>().GetPossession() >= child.GetComponent<SkillUpItem>().GetNeedCount())
                        {
                            child.Find("@SkillUp").GetComponent<MultiImageButton>().interactable = true;
                        }
                    }
                    else
                    {
                        child.Find("@Disabled").gameObject.SetActive(true);
                    }
                    if (child.Find("@Left") != null)
                    {
                        child.Find("@Left").GetComponent<Button>().interactable = false;
                    }
                }
                // At max level the increase button is disabled on every item, selected or not.
                if (child.Find("@Right") != null)
                {
                    child.Find("@Right").GetComponent<Button>().interactable = false;
                }
            }
        }
        else if (m_baseEnergyData.SkillLevel >= GetMaxSkillLv() || GetSkillLevel() >= GetMaxSkillLv())
        {
            // エナジー
            foreach (CommonIcon icon in GetComponentFromName<RectTransform>("@EnergyContent").GetComponentsInChildren<CommonIcon>())
            {
                // Skill capped but level below max: unselected free icons become tappable again
                // and their skill-up markers are hidden.
                if (!m_selectedEnergy.Contains(int.Parse(icon.name)) && !IsEquip(int.Parse(icon.name)) && !icon.EnergyData.Protect)
                {
                    icon.TapInteractable = true;
                }
                icon.HideSkillUpTemporarily();
            }
            // アイテム
            foreach (Transform child in GetComponentFromName<RectTransform>("@ItemContent").transform)
            {
                if (!m_selectedItem.ContainsKey(int.Parse(child.name)))
                {
                    if (child.GetComponent<LevelUpItem>() != null && child.GetComponent<LevelUpItem>().GetPossession() == 0)
                    {
                        continue;
                    }
                    else if (child.GetComponent<SkillUpItem>() != null && child.GetComponent<SkillUpItem>().GetPossession() == 0)
                    {
                        continue;
                    }

                    // 非表示
                    if (child.GetComponent<SkillUpItem>() != null)
                    {
                        // Skill items are disabled and their skill-up button locked; level items
                        // are enabled again.
                        child.Find("@Disabled").gameObject.SetActive(true);
                        child.Find("@SkillUp").GetComponent<MultiImageButton>().interactable = false;
                    }
                    else
                    {
                        child.Find("@Disabled").gameObject.SetActive(false);
                    }
                    if (child.Find("@Left") != null)
                    {
                        child.Find("@Left").GetComponent<Button>().interactable = true;
                    }
                }
                // The LevelUpItem lookup expects any child that has @Right to carry a LevelUpItem.
                if (child.Find("@Right") != null && child.GetComponent<LevelUpItem>().GetPossession() > 0)
                {
                    child.Find("@Right").GetComponent<Button>().interactable = true;
                }
            }
        }
        else
        {
            // エナジー
            foreach (CommonIcon icon in GetComponentFromName<RectTransform>("@EnergyContent").GetComponentsInChildren<CommonIcon>())
            {
                // Default case: unselected free icons become tappable, and skill items with enough
                // copies get an active skill-up button.
                if (!m_selectedEnergy.Contains(int.Parse(icon.name)) && !IsEquip(int.Parse(icon.name)) && !icon.EnergyData.Protect)
                {
                    icon.TapInteractable = true;
                }
                icon.CancelHideSkillUpTemporarily();
            }
            // アイテム
            foreach (Transform child in GetComponentFromName<RectTransform>("@ItemContent").transform)
            {
                if (!m_selectedItem.ContainsKey(int.Parse(child.name)))
                {
                    if (child.GetComponent<LevelUpItem>() != null && child.GetComponent<LevelUpItem>().GetPossession() == 0)
                    {
                        continue;
                    }
                    else if (child.GetComponent<SkillUpItem>() != null && child.GetComponent<SkillUpItem>().GetPossession() == 0)
                    {
                        continue;
                    }
                    if (child.GetComponent<SkillUpItem>() != null && child.GetComponent<SkillUpItem>().GetPossession() >= child.GetComponent<SkillUpItem>().GetNeedCount())
                    {
                        // スキルアップ
                        child.Find("@SkillUp").GetComponent<MultiImageButton>().interactable = true;
                    }
                    if (child.Find("@Disabled") != null)
                    {
                        child.Find("@Disabled").gameObject.SetActive(false);
                    }
                }
                if (child.Find("@Right") != null && child.GetComponent<LevelUpItem>().GetPossession() > 0)
                {
                    child.Find("@Right").GetComponent<Button>().interactable = true;
                }
            }
        }


        // スキルアップできないエナジーは隠す
        foreach (CommonIcon icon in GetComponentFromName<RectTransform>("@EnergyContent").GetComponentsInChildren<CommonIcon>())
        {
            // Skill-up markers are hidden whenever either the stored or the previewed skill level
            // is at the cap, overriding the per-branch calls above.
            if (m_baseEnergyData.SkillLevel >= GetMaxSkillLv() || GetSkillLevel() >= GetMaxSkillLv())
            {
                icon.HideSkillUpTemporarily();
            }
            else
            {
                icon.CancelHideSkillUpTemporarily();
            }
        }
    }



    /// <summary>
    /// Writes each selected icon's badge number as its 1-based position in m_selectedEnergy;
    /// GameObject.Find searches active objects in the whole scene by name, so icons that are not
    /// currently built are skipped.
    /// </summary>
    private void SetSelectCount()
    {
        foreach (int id in m_selectedEnergy)
        {
            if (GameObject.Find(id.ToString()) != null)
            {
                GameObject obj = GameObject.Find(id.ToString()).gameObject;
                // With selection [42, 7, 19], the icon named 7 shows 2.
                obj.transform.Find("@ChackNum").transform.Find("TextNum").GetComponent<Text>().text = (m_selectedEnergy.IndexOf(id) + 1).ToString();
            }
        }
    }

    /// <summary>
    /// Calls Clear on each item widget's component; the dictionary itself is cleared by the caller.
    /// </summary>
    private void ItemClear()
    {
        foreach (Transform child in GetComponentFromName<RectTransform>("@ItemContent").transform)
        {
            if (child.GetComponent<LevelUpItem>() != null)
            {
                child.GetComponent<LevelUpItem>().Clear();
            }
            if (child.GetComponent<SkillUpItem>() != null)
            {
                child.GetComponent<SkillUpItem>().Clear();
            }
        }
    }

    /// <summary>
    /// エナジーのレベルを計算
    /// </summary>
    private void CalcEnergyLevel()
    {
        // 合計経験値
        int totalExp = GetAllExp();
        // Total exp is base exp plus material exp and is compared directly with need_exp rows, so
        // those rows act as cumulative thresholds.
        totalExp += m_baseEnergyData.Exp;

        // 現在のレベル
        Level = m_baseEnergyData.Level;

        // 最大レベルに到達していたら計算しない
        if (Level >= m_baseEnergyData.MaxLevel)
        {
            return;
        }

        // Base Level 1 with Exp 50, need_exp 100 for level 2 and 250 for level 3, and materials
        // worth 120: the total of 170 passes 100, so Level becomes 2; 170 < 250 then ends the
        // loop, leaving m_needExp = 80.
        int level_exp = GetExpForLevel(Level + 1);

        // ループしてレベル計算
        while (totalExp >= level_exp)
        {
            Level += 1;

            // A missing master row gives 0, which every non-negative total would pass, so the loop
            // stops after this increment.
            if (level_exp == 0)
            {
                break;
            }
            if (totalExp <= 0)
            {
                break;
            }
            // Level never passes GetMaxLevel. At max, level_exp stays at the threshold just
            // reached, so m_needExp is zero or negative and is clamped to 0 below.
            if (Level == GetMaxLevel())
            {
                break;
            }
            level_exp = GetExpForLevel(Level + 1);
        }
        m_needExp = level_exp - totalExp;  // 次のレベルまでの必要経験値

        if (m_needExp < 0)
        {
            m_needExp = 0;
        }
    }

    /// <summary>
    /// 素材の数を数えて返す
    /// </summary>
    private int GetTotalMaterialCount()
    {
        // Sums item counts plus the energy count. Unlike UpdateUI's counter, repeated items count
        // each copy: 3 of one item and 2 energies give 5 here but 3/20 on screen.
        int count = 0;
        if (m_selectedItem.Count > 0)
        {
            foreach (KeyValuePair<int, int> pair in m_selectedItem)
            {
                count += pair.Value;
            }
        }
        count += m_selectedEnergy.Count;

        return count;
    }

    /// <summary>
    /// 必要な強化金を取得
    /// </summary>
    private int GetAllCoin()
    {
        // Total cost is the skill-up coin, only when IsSkillUp is set, plus every m_coin entry.
        int coin = 0;

        // スキルアップで必要なコイン
        if (IsSkillUp)
        {
            // The skill-up price is taken at the base's stored skill level.
            coin += GetNeedSkillCoin(m_baseEnergyData.SkillLevel);
        }

        // リストから合計を計算
        foreach (int addValue in m_coin)
        {
            coin += addValue;
        }

        return coin;
    }

    /// <summary>
    /// レベルにあった必要コインを取ってくる
    /// </summary>
    private int GetMaterialCoin(int level)
    {
        // Finds the row for the base rarity whose level matches and returns its price num; returns
        // 0 when no row matches.
        List<EnergyLevel> list = MasterDataManager.Master.m_energy.GetAllLevelDataFromRarity(m_baseEnergyData.Rarity);
        foreach (EnergyLevel energyLevel in list)
        {
            if (energyLevel.level == level)
            {
                Price price = MasterDataManager.Master.m_price.GetDataFromPriceCN(energyLevel.pow_price_cn);
                return price.num;
            }
        }

        return 0;
    }

    /// <summary>
    /// スキルレベルアップ分のコインを取ってくる
    /// </summary>
    private int GetNeedSkillCoin(int level)
    {
        // Looks up the master row for the base skill at the given level, then adds the amounts of
        // the two price rows it references.
        SkillLevel skillLevel = MasterDataManager.Master.m_skill.GetLevelDataFromCN(m_baseEnergyData.SkillCN, level, 1);
        // A missing coin row counts as no cost.
        Price priceHero = MasterDataManager.Master.m_price.GetDataFromPriceCNAndContentCN(skillLevel.pow_price_cn, 1);
        Price priceItem = MasterDataManager.Master.m_price.GetDataFromPriceCNAndContentCN(skillLevel.pow_item_price_cn, 1);
        return (priceHero != null ? priceHero.num : 0) + (priceItem != null ? priceItem.num : 0);
    }

    /// <summary>
    /// 合計経験値取得
    /// </summary>
    /// <returns>合計経験値</returns>
    private int GetAllExp()
    {   // 合計経験値
        // Item exp is effect_val times quantity, with a 1.5x bonus rounded up when the item's
        // effect_cn equals the base attribute; the grouping in GetItemList uses Attr instead.
        // Energy exp comes from GetEnergyExp.
        int totalExp = 0;
        foreach (KeyValuePair<int, int> pair in m_selectedItem)
        {
            Item item = MasterDataManager.Master.m_item.GetDataFromCN(pair.Key);
            // 同属性の時は持つ経験値が1.5倍
            if ((int)m_baseEnergyData.Attr == item.effect_cn)
            {
                // Rounding applies to the whole product, so 15 exp times 3 gives ceil(67.5) = 68
                // rather than 3 times ceil(22.5) = 69.
                totalExp += Mathf.CeilToInt(GetItemExp(pair.Key) * pair.Value * 1.5f);
            }
            else
            {
                totalExp += GetItemExp(pair.Key) * pair.Value;
            }
        }
        foreach (int energyID in m_selectedEnergy)
        {
            totalExp += GetEnergyExp(energyID);
        }

        return totalExp;
    }

    /// <summary>
    /// 引数のIDのExpを取得
    /// </summary>
    private int GetEnergyExp(int energy_id)
    {
        // Uses the material's rarity and current level to find its material_exp, with a 1.5x bonus
        // rounded up when its master attr matches the base attribute, so 45 becomes 68; returns 0
        // when no row matches.
        EnergyData data = HERONetwork.EnergyInfo.GetDataFromID(energy_id);
        List<EnergyLevel> list = MasterDataManager.Master.m_energy.GetAllLevelDataFromRarity(data.Rarity);
        foreach (EnergyLevel level in list)
        {
            if (level.level == data.Level)
            {
                if ((int)m_baseEnergyData.Attr == (int)MasterDataManager.Master.m_energy.GetDataFromCN(data.EnergyCN).attr)
                {
                    return Mathf.CeilToInt(level.material_exp * 1.5f);
                }
                return level.material_exp;
            }
        }
        return 0;
    }
    private int GetItemExp(int item_cn)
    {
        // Only type 1 items give exp, through effect_val; every other type yields 0, so skill
        // items add no exp.
        Item data = MasterDataManager.Master.m_item.GetDataFromCN(item_cn);
        if (data.type != 1)
        {
            return 0;
        }
        return data.effect_val;
    }

    /// <summary>
    /// 必要経験値計算式
    /// </summary>
    private int GetExpForLevel(int level)
    {
        // Returns need_exp for the base rarity at that level, or 0 when the master has no row,
        // which CalcEnergyLevel treats as a stop.
        EnergyLevel target = MasterDataManager.Master.m_energy.GetLevelDataFromRarity(m_baseEnergyData.Rarity, level);
        if (target != null)
        {
            return target.need_exp;
        }
        return 0;
    }

    /// <summary>
    /// Read from the stored base energy, so it reflects the data RefreshUI re-reads.
    /// </summary>
    public int GetMaxLevel()
    {
        return m_baseEnergyData.MaxLevel;
    }

    /// <summary>
    /// スキルレベルを取得して返す
    /// </summary>
    private int GetSkillLevel()
    {
        // Starts at the stored skill level, adds one per selected same-base energy and one for
        // IsSkillUp, then clamps to the cap: base 2 with two matches and skill-up pressed gives 5,
        // clamped to 4 when the cap is 4.
        int nextSkillLevel = m_baseEnergyData.SkillLevel;
        foreach (int id in m_selectedEnergy)
        {
            EnergyData e = HERONetwork.EnergyInfo.GetDataFromID(id);
            if (IsSkillUpEnergy(e.EnergyCN))
            {
                nextSkillLevel += 1;
            }
        }

        // スキルアップが押されていたら
        if (IsSkillUp)
        {
            nextSkillLevel += 1;
        }

        // 最大値を調べる
        int maxSkillLv = GetMaxSkillLv();
        if (nextSkillLevel > maxSkillLv)
        {
            nextSkillLevel = maxSkillLv;
        }

        return nextSkillLevel;
    }

    private int GetMaxSkillLv()
    {
        // The cap is the highest level among the skill's master rows, with a floor of 1, so an
        // empty list yields 1.
        int maxSkillLv = 1;
        List<SkillLevel> list = MasterDataManager.Master.m_skill.GetAllLevelDataFromCN(m_baseEnergyData.SkillCN);
        foreach (SkillLevel level in list)
        {
            maxSkillLv = Mathf.Max(level.level, maxSkillLv);
        }
        return maxSkillLv;
    }

    /// <summary>
    /// 素材選択時の次のステータスを取ってくる
    /// </summary>
    private void UpdateNextStatus()
    {
        // Builds a preview EnergyData from the base CN, the preview Level and the preview skill
        // level; the next-value labels read their stats from it.
        EnergyData next = new EnergyData(m_baseEnergyData.EnergyCN, Level, GetSkillLevel());  // 次のデータ

        // 最大レベルならマックス表記
        if (isMaxLevel(Level))
        {
            // At max the bar is full; below max it is (base exp + material exp - need at Level)
            // over the width of the current level, as in SetStatus.
            GetComponentFromName<Image>("@FillExp").fillAmount = 1.0f;
        }
        else
        {
            // 合計経験値
            GetComponentFromName<Image>("@FillExp").fillAmount = (float)(GetAllExp() + m_baseEnergyData.Exp - GetExpForLevel(Level)) / (GetExpForLevel(Level + 1) - GetExpForLevel(Level));
        }
        GetComponentFromName<Text>("@EnergyLv").text = m_baseEnergyData.Level.ToString() + "/" + GetMaxLevel();
        // The next level is shown in green rich text; the skill level and detail below use the
        // same tag.
        GetComponentFromName<Text>("@NextEnergyLv").text = "<color=#00FF95FF>" + Level + "</color> /" + GetMaxLevel();
        GetComponentFromName<Text>("@NextLevelExp").text = m_needExp.ToString();

        GetComponentFromName<Text>("@NextEnergyHP").text = next.HP.ToString();
        GetComponentFromName<Text>("@NextEnergySP").text = next.SP.ToString();
        GetComponentFromName<Text>("@NextEnergyATK").text = next.Atk.ToString();
        GetComponentFromName<Text>("@NextEnergyDEF").text = next.Def.ToString();
        GetComponentFromName<Text>("@NextEnergyHIT").text = next.Hit.ToString();
        GetComponentFromName<Text>("@NextEnergyAVO").text = next.Avo.ToString();
        GetComponentFromName<Text>("@NextEnergyLUK").text = next.Luk.ToString();

        // All arrows and next values are hidden first, and only those that improve are shown
        // again, so no arrow from an earlier selection remains.
        GetComponentFromName<Text>("@NextEnergyLv").gameObject.SetActive(false);
        GetComponentFromName<Text>("@ArrowLv").gameObject.SetActive(false);
        GetComponentFromName<Text>("@ArrowHP").gameObject.SetActive(false);
        GetComponentFromName<Text>("@ArrowSP").gameObject.SetActive(false);
        GetComponentFromName<Text>("@ArrowATK").gameObject.SetActive(false);
        GetComponentFromName<Text>("@ArrowDEF").gameObject.SetActive(false);
        GetComponentFromName<Text>("@ArrowHIT").gameObject.SetActive(false);
        GetComponentFromName<Text>("@ArrowAVO").gameObject.SetActive(false);
        GetComponentFromName<Text>("@ArrowLUK").gameObject.SetActive(false);
        GetComponentFromName<Text>("@NextEnergyHP").gameObject.SetActive(false);
        GetComponentFromName<Text>("@NextEnergySP").gameObject.SetActive(false);
        GetComponentFromName<Text>("@NextEnergyATK").gameObject.SetActive(false);
        GetComponentFromName<Text>("@NextEnergyDEF").gameObject.SetActive(false);
        GetComponentFromName<Text>("@NextEnergyHIT").gameObject.SetActive(false);
        GetComponentFromName<Text>("@NextEnergyAVO").gameObject.SetActive(false);
        GetComponentFromName<Text>("@NextEnergyLUK").gameObject.SetActive(false);

        // スキル詳細
        GetComponentFromName<Text>("@ArrowSkill").gameObject.SetActive(false);
        GetComponentFromName<Text>("@NextSkillLv").gameObject.SetActive(false);
        GetComponentFromName<Text>("@SkillDetail").text = m_baseEnergyData.SkillData.Detail;

        // Stat arrows appear only when the preview level is above the stored level, and then only
        // for stats that increase.
        if (m_baseEnergyData.Level < Level)
        {
            GetComponentFromName<Text>("@NextEnergyLv").gameObject.SetActive(true);
            GetComponentFromName<Text>("@ArrowLv").gameObject.SetActive(true);
            if (m_baseEnergyData.HP < next.HP)
            {
                GetComponentFromName<Text>("@ArrowHP").gameObject.SetActive(true);
                GetComponentFromName<Text>("@NextEnergyHP").gameObject.SetActive(true);
            }
            if (m_baseEnergyData.SP < next.SP)
            {
                GetComponentFromName<Text>("@ArrowSP").gameObject.SetActive(true);
                GetComponentFromName<Text>("@NextEnergySP").gameObject.SetActive(true);
            }
            if (m_baseEnergyData.Atk < next.Atk)
            {
                GetComponentFromName<Text>("@ArrowATK").gameObject.SetActive(true);
                GetComponentFromName<Text>("@NextEnergyATK").gameObject.SetActive(true);
            }
            if (m_baseEnergyData.Def < next.Def)
            {
                GetComponentFromName<Text>("@ArrowDEF").gameObject.SetActive(true);
                GetComponentFromName<Text>("@NextEnergyDEF").gameObject.SetActive(true);
            }
            if (m_baseEnergyData.Hit < next.Hit)
            {
                GetComponentFromName<Text>("@ArrowHIT").gameObject.SetActive(true);
                GetComponentFromName<Text>("@NextEnergyHIT").gameObject.SetActive(true);
            }
            if (m_baseEnergyData.Avo < next.Avo)
            {
                GetComponentFromName<Text>("@ArrowAVO").gameObject.SetActive(true);
                GetComponentFromName<Text>("@NextEnergyAVO").gameObject.SetActive(true);
            }
            if (m_baseEnergyData.Luk < next.Luk)
            {
                GetComponentFromName<Text>("@ArrowLUK").gameObject.SetActive(true);
                GetComponentFromName<Text>("@NextEnergyLUK").gameObject.SetActive(true);
            }
        }
        // The skill preview depends only on the skill level and shows the next skill's detail
        // text.
        if (m_baseEnergyData.SkillLevel < GetSkillLevel())
        {
            GetComponentFromName<Text>("@ArrowSkill").gameObject.SetActive(true);
            GetComponentFromName<Text>("@NextSkillLv").gameObject.SetActive(true);
            GetComponentFromName<Text>("@NextSkillLv").text = "<color=#00FF95FF>" + GetSkillLevel() + "</color>";
            GetComponentFromName<Text>("@SkillDetail").text = "<color=#00FF95FF>" + next.SkillData.Detail + "</color>";
        }
    }

    private void UpdateUI()
    {
        // Counts distinct item kinds, not quantities, plus energies.
        GetComponentFromName<Text>("@SelectCount").text = (m_selectedItem.Count + m_selectedEnergy.Count) + "/" + SELECT_MAX;
        // "#,0" adds the current culture's group separators and no decimals.
        GetComponentFromName<Text>("@Coin").text = GetAllCoin().ToString("#,0");
        if (m_selectedItem.Count + m_selectedEnergy.Count > 0)
        {
            GetComponentFromName<ButtonEx>("@Done").interactable = true;
        }
        else
        {
            GetComponentFromName<ButtonEx>("@Done").interactable = false;
        }
    }

    /// <summary>
    /// True at or above the base's MaxLevel.
    /// </summary>
    private bool isMaxLevel(int level)
    {
        // レベルマックスチェック
        if (level >= GetMaxLevel())
        {
            return true;
        }

        return false;
    }

    #region API系処理

    /// <summary>
    /// UIのリフレッシュをかける
    /// </summary>
    private void RefreshUI()
    {
        // Re-reads the base energy from EnergyInfo so the rebuilt screen shows the post-upgrade
        // values.
        m_baseEnergyData = HERONetwork.EnergyInfo.GetDataFromID(m_baseEnergyData.EnergyID);

        // ソートフィルターのセットアップ
        m_energyList = GetEnergyList();
        // Rebuilds in the same order as Init: materials, items, status panel, then counters and
        // button states.
        m_energyList = SortFilterManager.SharedInstance.EnergySort(m_energyList);

        // エナジーのロード
        CreateEnergies(m_energyList);

        // アイテムのロード
        CreateItems();

        // ステータスセットアップ
        SetStatus();

        // 各種UIのリフレッシュ
        UpdateUI();
        CheckMaxSelect();
    }

    /// <summary>
    /// コルーチン処理３：APIに突っ込んで結果をもらう
    /// </summary>
    private IEnumerator SendRequest()
    {
        // TapBlockManager.IsEnabled also serves as a busy flag: a second tap while a request is
        // running returns at once, and the flag is cleared only after ExecAPI finishes.
        if (TapBlockManager.IsEnabled)
        {
            yield break;
        }

        // APIを投げる前に必要な値を保持
        m_baseExp = m_baseEnergyData.Exp;
        m_baseLevel = m_baseEnergyData.Level;
        m_baseSkillLevel = m_baseEnergyData.SkillLevel;

        TapBlockManager.IsEnabled = true;

        yield return StartCoroutine(ExecAPI());

        TapBlockManager.IsEnabled = false;
    }

    private IEnumerator ExecAPI()
    {
        bool isError = false;

        // Sends the base ID, the selected energies in tap order, the selected items with nonzero
        // counts, and the skill-up flag.
        ReqEnergyPowerUp api = new ReqEnergyPowerUp();

        //　パラメータセットアップ
        api.base_energy_id = m_baseEnergyData.EnergyID;
        api.material_energy_list = GetEnergyListForAPI();
        api.material_item_list = GetItemListForAPI();
        // Convert.ToInt32 maps true to 1 and false to 0.
        api.skill_up_item = Convert.ToInt32(IsSkillUp);

        // 成功時の処理を追加
        api.OnFinishEvent += (bool bError) =>
        {

            // Runs when the request finishes; on success it refreshes TeamInfo without waiting and
            // opens the result popup with the before values.
            isError = bError;

            if (!isError)
            {
                // TeamInfoを取り直す
                StartCoroutine(ExecTeamInfo());

                GameObject obj = Instantiate(GetObject("PopupPowerUPEvent") as GameObject, transform);
                // On popup close the selection is cleared. If the preview level and the skill
                // level are both at their caps, the screen returns to the base list; otherwise it
                // rebuilds in place with RefreshUI.
                obj.GetComponent<PopupPowerUpEvent>().Init(m_baseEnergyData, m_baseExp, m_baseLevel, m_baseSkillLevel, () =>
                {
                    // 必要な値をリセット
                    m_selectedEnergy.Clear();
                    m_selectedItem.Clear();
                    m_coin.Clear();
                    IsSkillUp = false;

                    // Level is still the preview computed before the request, while the skill
                    // check reads m_baseEnergyData.SkillLevel.
                    if (Level >= GetMaxLevel() && m_baseEnergyData.SkillLevel >= GetMaxSkillLv())
                    {

                        ShowEnergyBaseList();
                        foreach (Transform child in GetComponentFromName<RectTransform>("@H").transform)
                        {
                            Destroy(child.gameObject);
                        }
                        foreach (Transform child in GetComponentFromName<RectTransform>("@V").transform)
                        {
                            Destroy(child.gameObject);
                        }
                        GetComponentFromName<Toggle>("@EnergyToggle").onValueChanged.RemoveAllListeners();
                        GetComponentFromName<Toggle>("@ItemToggle").onValueChanged.RemoveAllListeners();
                        ChangeContents("Energy");
                    }
                    else
                    {
                        RefreshUI();
                    }
                    // The scroll view reloads only when the material list is not empty.
                    if (m_energyList.Count > 0)
                    {
                        GetComponentFromName<InfinityScrollView>("@EnergyView").InternalReload();
                    }
                    return;
                });
            }
        };

        NetworkManager.ConnectBy(api);

        // Polls once per frame until NetworkManager reports no request in progress.
        while (NetworkManager.IsExec)
        {
            yield return null;
        }

        // エラーがあったか返す
        yield return !isError;
    }

    private ReqEnergyPowerUp.MaterialItemList[] GetItemListForAPI()
    {
        List<ReqEnergyPowerUp.MaterialItemList> list = new List<ReqEnergyPowerUp.MaterialItemList>();
        // Returns an empty array rather than null when nothing is selected.
        if (m_selectedItem == null || m_selectedItem.Count == 0)
        {
            return list.ToArray();
        }

        foreach (KeyValuePair<int, int> pair in m_selectedItem)
        {
            if (pair.Value == 0)
            {
                // 数値0は除外
                continue;
            }
            ReqEnergyPowerUp.MaterialItemList data = new ReqEnergyPowerUp.MaterialItemList();
            data.item_cn = pair.Key;
            data.num = pair.Value;

            list.Add(data);
        }

        return list.ToArray();
    }

    private ReqEnergyPowerUp.MaterialEnergyList[] GetEnergyListForAPI()
    {
        List<ReqEnergyPowerUp.MaterialEnergyList> list = new List<ReqEnergyPowerUp.MaterialEnergyList>();
        if (m_selectedEnergy == null || m_selectedEnergy.Count == 0)
        {
            return list.ToArray();
        }

        // One entry per ID, in tap order.
        foreach (int id in m_selectedEnergy)
        {
            ReqEnergyPowerUp.MaterialEnergyList data = new ReqEnergyPowerUp.MaterialEnergyList();
            data.energy_id = id;
            list.Add(data);
        }

        return list.ToArray();
    }

    private void EnergyFilter(List<EnergyData> list = null)
    {
        if (list == null)
        {
            list = new List<EnergyData>(HERONetwork.EnergyInfo.EnergyList);
        }

        List<EnergyData> backUpList = new List<EnergyData>();
        m_energyList = list;
        backUpList = SortFilterManager.SharedInstance.EnergyFilter(list);
        backUpList = SortFilterManager.SharedInstance.EnergySort(backUpList);
        GetComponentFromName<Image>("@EnergyNot").gameObject.SetActive(false);
        if (backUpList.Count == 0)
        {
            GetComponentFromName<Image>("@EnergyNot").gameObject.SetActive(true);
            GetComponentFromName<InfinityScrollView>("@EnergyView").Setup(0);
            return;
        }
        m_energyList = backUpList;
        GetComponentFromName<InfinityScrollView>("@EnergyView").Setup((int)Mathf.Ceil(m_energyList.Count / (float)COLUMN_COUNT));
        GetComponentFromName<InfinityScrollView>("@EnergyView").InternalReload();
    }

    private void SetFilterButton()
    {
        // Tinted with the shared active color when any filter, rarity or equip filter is on; white
        // otherwise.
        if (SortFilterManager.SharedInstance.IsAnyActiveFilter || SortFilterManager.SharedInstance.IsAnyActiveRarity || SortFilterManager.SharedInstance.IsAnyActiveEquips)
        {
            GetComponentFromName<Image>("@EnergyFilter").color = SortFilterManager.SharedInstance.activeColor;
        }
        else
        {
            GetComponentFromName<Image>("@EnergyFilter").color = Color.white;
        }
    }

    private void SetSortButton()
    {
        // Tinted when an attribute or order is active; Init sets the order to DESC, so the button
        // starts tinted.
        if (SortFilterManager.SharedInstance.ActiveAttributes != SortFilterManager.Attr.NONE || SortFilterManager.SharedInstance.ActiveOrder != SortFilterManager.Order.NONE)
        {
            GetComponentFromName<Image>("@EnergySort").color = SortFilterManager.SharedInstance.activeColor;
        }
        else
        {
            GetComponentFromName<Image>("@EnergySort").color = Color.white;
        }
        string buttontxt = string.Empty;
        // The label is an order arrow, ▲ for ascending or ▼ for descending, followed by the
        // attribute text from SortFilterManager.
        if (SortFilterManager.SharedInstance.ActiveOrder == SortFilterManager.Order.ASC)
        {
            buttontxt += "▲";
        }
        else if (SortFilterManager.SharedInstance.ActiveOrder == SortFilterManager.Order.DESC)
        {
            buttontxt += "▼";
        }
        buttontxt += SortFilterManager.SharedInstance.GetSortAttrTxt();
        AppUtil.FindObjectFromName<Text>(GetComponentFromName<Image>("@EnergySort").gameObject, "Text").text = buttontxt;
    }

    /// <summary>
    /// プレイヤー操作でのコルーチン処理３：エナジー強化終了後の連続処理
    /// </summary>
    private IEnumerator ExecTeamInfo()
    {
        // Re-fetches team data after an upgrade; it is started without being awaited, and the
        // caller does not read its result.
        bool isError = false;

        ReqTeamInfo api = new ReqTeamInfo();
        // 成功時の処理を追加
        api.OnFinishEvent += (bool bError) =>
        {
            isError = bError;
        };
        NetworkManager.ConnectBy(api);

        // Waits on the same NetworkManager.IsExec flag as ExecAPI.
        while (NetworkManager.IsExec)
        {
            yield return null;
        }

        // エラーがあったか返す
        yield return !isError;
    }
    #endregion
}
