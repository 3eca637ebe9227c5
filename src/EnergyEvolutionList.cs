/*
 * Shows a scrollable grid of the energies that can evolve, five per row, filtered and sorted
 * through SortFilterManager. InitList must run first: it builds the list, wires the filter, sort
 * and back buttons, and stores the callback. SelectBase calls that callback with the energy id and
 * scroll position, then destroys this object. Row items read entries by flat index and ask
 * CheckNeedItem whether to flag a material shortage. An energy qualifies only if its master row
 * has a nonzero evo_energy_cn and it has reached MaxLevel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HERO;
using OneP.InfinityScrollView;
using UnityEngine;
using UnityEngine.UI;
using HERO.Net;
using HERO.Net.Master;

public class EnergyEvolutionList : UIBase
  {
    /// <summary>
    /// The entries shown, in display order; CreateEnergies and EnergyFilter replace it and the row
    /// items read it.
    /// </summary>
    private List<HERO.EnergyData> m_energyList;

    private Action<int, float> selectCallBack = null;

    private bool IsInit = false;

    // 1行辺りのエネルギー数
    private const int COLUMN_COUNT = 5;

    private const string STR_NOTHING = "進化できるRファクターがありません。\nRファクターをLvMAXまで強化すると\n進化できます。";

    /// <summary>
    /// Returns null outside 0 to Count-1, and row items treat that as an empty slot.
    /// </summary>
    public EnergyData GetEnergyDataFromIndex(int index)
    {
      if (index < 0)
        return null;
      if (index >= m_energyList.Count)
        return null;
      return m_energyList[index];
    }

    public void EnergySelect(CommonIcon icon)
    {
      this.SelectBase(icon);
    }

    /// <summary>
    /// Returns false on the first price row with content_type 30 whose owned count is below num,
    /// and true otherwise.
    /// </summary>
    public bool CheckNeedItem(EnergyData energyData)
    {
      var energy = MasterDataManager.Master.m_energy.GetDataFromCN(energyData.EnergyCN);
      List<HERO.Net.Master.MstPrice.Price> price = MasterDataManager.Master.m_price.GetAllDataFromPriceCN(energy.evo_price_cn);
      foreach (HERO.Net.Master.MstPrice.Price p in price)
      {
        if (p.content_type == 30)
        {
          var item = MasterDataManager.Master.m_item.GetDataFromCN(p.content_cn);
          if (HERONetwork.ItemInfo.GetCountFromCN(item.item_cn) < p.num)
          {
            return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Sets the defaults to GET descending, but makes them active only when no sort attribute is
    /// active, so a sort chosen earlier is kept.
    /// </summary>
    public IEnumerator InitList(Action<int, float> action, float scroll = 1f)
    {
      SortFilterManager.SharedInstance.DefaultAttributes = SortFilterManager.Attr.GET;

      SortFilterManager.SharedInstance.DefaultOrder = SortFilterManager.Order.DESC;

      if (SortFilterManager.SharedInstance.ActiveAttributes == SortFilterManager.Attr.NONE)
      {
        SortFilterManager.SharedInstance.ActiveAttributes = SortFilterManager.Attr.GET;
        SortFilterManager.SharedInstance.ActiveOrder = SortFilterManager.Order.DESC;
      }

      GetComponent<Canvas>().worldCamera = Camera.main;

      m_energyList = new List<HERO.EnergyData>(HERONetwork.EnergyInfo.EnergyList);

      // Configured on the first call only: at most 10 generated rows, fewer for short lists. Rows
      // are counted from all owned energies, so 23 energies give ceil(23/5) = 5.
      if (!IsInit)
      {
        GetComponentFromName<InfinityScrollView>("@ScrollView", true).itemGenerate = 10;

        if (Mathf.Ceil((float)m_energyList.Count / COLUMN_COUNT) < 10)
        {
          GetComponentFromName<InfinityScrollView>("@ScrollView", true).itemGenerate = (int)Mathf.Ceil((float)m_energyList.Count / COLUMN_COUNT);
        }
        GetComponentFromName<InfinityScrollView>("@ScrollView", true).Setup((int)Mathf.Ceil((float)m_energyList.Count / COLUMN_COUNT));
        IsInit = true;
      }

      // CreateEnergies narrows to eligible entries, then EnergyFilter rebuilds from all energies
      // with the active filter and sort applied.
      this.CreateEnergies(m_energyList);

      this.EnergyFilter(null);

      this.selectCallBack = action;

      this.SetFilterButton();
      this.GetComponentFromName<ButtonEx>("@Filter", true).RemoveAllOnClickAction();
      this.GetComponentFromName<ButtonEx>("@Filter", true).AddOnClickAction(() =>
      {
        SEManager.Play("se101");

        FilterPopup filter = SortFilterManager.SharedInstance.ShowFilterPopup();


        filter.SetCallBack(new Action(() =>
        {
          this.SetFilterButton();
          this.EnergyFilter(null);
          // The popup is destroyed by its own callback once the list is refreshed.
          Destroy(filter.gameObject);
        }));
      });

      this.SetSortButton();
      this.GetComponentFromName<ButtonEx>("@Sort", true).RemoveAllOnClickAction();
      this.GetComponentFromName<ButtonEx>("@Sort", true).AddOnClickAction(() =>
      {
        SEManager.Play("se101");

        var popup = SortFilterManager.SharedInstance.ShowSortPopup();
        popup.SetCallBack(new Action(() =>
        {
          this.SetSortButton();
          this.EnergyFilter(null);
          Destroy(popup.gameObject);
        }));

      });
      var backBtn = GetComponentFromName<Button>("@BackBtn", true);
      if (backBtn == null)
      {
        yield break;
      }
      backBtn.onClick.RemoveAllListeners();
      backBtn.onClick.AddListener(() =>
      {
        SEManager.Play("se102");
        SceneLoader_Deck.Load();
      });

      // Restores the scroll position passed in, which defaults to 1, the top.
      GetComponentFromName<ScrollRect>("@ScrollView", true).verticalNormalizedPosition = scroll;
      // The back button stays disabled for one frame after setup.
      backBtn.interactable = false;
      yield return null;
      backBtn.interactable = true;
    }

    private void CreateEnergies(List<HERO.EnergyData> energyList = null)
    {
      // Null means all owned energies. Setup gets ceil(count / 5) rows, so 11 entries give 3 rows
      // with one icon in the last.
      if (energyList == null) energyList = HERONetwork.EnergyInfo.EnergyList;
      m_energyList = GetEvoutionList(energyList);

      GetComponentFromName<Text>("@Nothing", true).gameObject.SetActive(false);

      if (m_energyList.Count == 0)
      {
        GetComponentFromName<Text>("@Nothing", true).gameObject.SetActive(true);
        GetComponentFromName<Text>("@Nothing", true).text = EnergyEvolutionList.STR_NOTHING;
      }

      GetComponentFromName<InfinityScrollView>("@ScrollView", true).Setup((int)Mathf.Ceil((float)m_energyList.Count / COLUMN_COUNT));
    }

    private List<EnergyData> GetEvoutionList(List<EnergyData> energyList)
    {
      List<EnergyData> list = new List<EnergyData>();

      foreach (EnergyData data in energyList)
      {
        var energy = MasterDataManager.Master.m_energy.GetDataFromCN(data.EnergyCN);
        // Skips energies with no evolved form (evo_energy_cn 0) or below MaxLevel; a 49/50 energy
        // is skipped and a 50/50 one is kept.
        if (energy.evo_energy_cn == 0 || data.Level < data.MaxLevel)
        {
          continue;
        }

        list.Add(data);
      }
      return list;
    }

    private void SelectBase(CommonIcon icon)
    {
      SEManager.Play("se101");

      // The row item names each icon after its energy id, so parsing the name recovers the id.
      this.selectCallBack(int.Parse(icon.name), GetComponentFromName<ScrollRect>("@ScrollView", true).verticalNormalizedPosition);
      Destroy(this.gameObject);
    }

    /// <summary>
    /// Applies the filter, then the sort, then the eligibility check. An empty result shows the
    /// nothing message and sets up zero rows. Otherwise the result replaces m_energyList,
    /// CreateEnergies sets the row count and InternalReload redraws the visible rows.
    /// </summary>
    private void EnergyFilter(List<HERO.EnergyData> list = null)
    {
      if (list == null) list = new List<HERO.EnergyData>(HERONetwork.EnergyInfo.EnergyList);
      List<HERO.EnergyData> rlist = new List<EnergyData>();

      m_energyList = list;

      rlist = SortFilterManager.SharedInstance.EnergyFilter(list);
      rlist = SortFilterManager.SharedInstance.EnergySort(rlist);
      rlist = this.GetEvoutionList(rlist);

      GetComponentFromName<Text>("@Nothing", true).gameObject.SetActive(false);

      if (rlist.Count == 0)
      {
        GetComponentFromName<Text>("@Nothing", true).gameObject.SetActive(true);
        GetComponentFromName<Text>("@Nothing", true).text = EnergyEvolutionList.STR_NOTHING;
        GetComponentFromName<InfinityScrollView>("@ScrollView", true).Setup(0);
        return;
      }

      m_energyList = rlist;


      this.CreateEnergies(m_energyList);

      GetComponentFromName<InfinityScrollView>("@ScrollView", true).InternalReload();
    }

    /// <summary>
    /// Uses activeColor when any filter, rarity or equip restriction is active, and white
    /// otherwise.
    /// </summary>
    private void SetFilterButton()
    {
      if (SortFilterManager.SharedInstance.IsAnyActiveFilter || SortFilterManager.SharedInstance.IsAnyActiveRarity || SortFilterManager.SharedInstance.IsAnyActiveEquips)
        GetComponentFromName<Image>("@Filter", true).color = SortFilterManager.SharedInstance.activeColor;
      else
        GetComponentFromName<Image>("@Filter", true).color = Color.white;
    }

    /// <summary>
    /// Colors the sort button and sets its label to ▲ for ascending or ▼ for descending, followed
    /// by the attribute text.
    /// </summary>
    private void SetSortButton()
    {
      if (SortFilterManager.SharedInstance.ActiveAttributes != SortFilterManager.Attr.NONE || SortFilterManager.SharedInstance.ActiveOrder != SortFilterManager.Order.NONE)
        GetComponentFromName<Image>("@Sort", true).color = SortFilterManager.SharedInstance.activeColor;
      else
        GetComponentFromName<Image>("@Sort", true).color = Color.white;
      string txt = string.Empty;
      if (SortFilterManager.SharedInstance.ActiveOrder == SortFilterManager.Order.ASC)
        txt += "▲";
      else if (SortFilterManager.SharedInstance.ActiveOrder == SortFilterManager.Order.DESC)
        txt += "▼";
      txt += SortFilterManager.SharedInstance.GetSortAttrTxt();
      AppUtil.FindObjectFromName<Text>(GetComponentFromName<Image>("@Sort", true).gameObject, "Text", true).text = txt;
    }
  }
