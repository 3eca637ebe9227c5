/*
 * Shows the player's energies as a five-column grid in an infinite scroll view, with sort, filter,
 * shop and back buttons. Start restores the earlier sort settings, sizes the grid, applies the
 * filter and sort, and wires the buttons. Each sort or filter popup callback reruns EnergyFilter
 * and refreshes the count label. The instance set in Awake exposes the current filtered and sorted
 * list to row items through GetEnergyDataFromIndex, so the list must be replaced before the scroll
 * view reloads its rows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using OneP.InfinityScrollView;
using System.Collections.Generic;
using System;
using HERO;
using HERO.Net;

public class EnergyList : UIBase
{
    /// <summary>
    /// Display list: a copy of the network list that is replaced by the filtered and sorted result
    /// whenever that result is non-empty. Row items read it by flat index.
    /// </summary>
    private List<HERO.EnergyData> m_energyList;

    private const int COLUMN_COUNT = 5;

    /// <summary>
    /// Guards the first-time sizing of the scroll view's generated rows. Only Start sets it.
    /// </summary>
    private bool IsInit;

    /// <summary>
    /// Set in Awake. GetEnergyDataFromIndex reads through it, so that call needs a live instance
    /// whose list Start has built.
    /// </summary>
    private static EnergyList m_instance;

    /// <summary>
    /// Maps a flat grid index (row × 5 + column) to an entry. Negative or past-the-end indexes
    /// return null, which row items use to hide the empty slots in the last row.
    /// </summary>
    public static HERO.EnergyData GetEnergyDataFromIndex(int index)
    {
        if (index < 0) { return null; }
        if (index >= m_instance.m_energyList.Count) { return null; }

        return m_instance.m_energyList[index];
    }

    private void Awake()
    {
        m_instance = this;
    }

    private IEnumerator Start()
    {
        // Brings back the sort attribute and order saved from an earlier screen, and makes GET
        // descending this screen's default.
        SortFilterManager.SharedInstance.ActiveAttributes = SortFilterManager.SharedInstance.OldAttributes;
        SortFilterManager.SharedInstance.ActiveOrder = SortFilterManager.SharedInstance.OldOrder;
        SortFilterManager.SharedInstance.DefaultAttributes = SortFilterManager.Attr.GET;
        SortFilterManager.SharedInstance.DefaultOrder = SortFilterManager.Order.DESC;

        // With no saved sort attribute, falls back to GET descending, so the list always opens
        // sorted.
        if (SortFilterManager.SharedInstance.ActiveAttributes == SortFilterManager.Attr.NONE)
        {
            SortFilterManager.SharedInstance.ActiveAttributes = SortFilterManager.Attr.GET;
            SortFilterManager.SharedInstance.ActiveOrder = SortFilterManager.Order.DESC;
        }
        BGMManager.Play("4");
        this.m_energyList = new List<HERO.EnergyData>(HERONetwork.EnergyInfo.EnergyList);

        // Each row holds five energies, rounded up: 12 energies give ceil(12 / 5) = 3 rows. At
        // most 10 row objects are generated, and fewer when there are fewer rows.
        if (!IsInit)
        {
            GetComponentFromName<InfinityScrollView>("@ScrollView", true).itemGenerate = 10;
            if ((int)Mathf.Ceil((float)this.m_energyList.Count / (float)COLUMN_COUNT) < 10)
            {
                GetComponentFromName<InfinityScrollView>("@ScrollView", true).itemGenerate = (int)Mathf.Ceil((float)this.m_energyList.Count / (float)COLUMN_COUNT);
            }
            GetComponentFromName<InfinityScrollView>("@ScrollView", true).Setup((int)Mathf.Ceil((float)this.m_energyList.Count / (float)COLUMN_COUNT));
            this.IsInit = true;
        }
        // CreateEnergies sizes the grid for the unfiltered list, then EnergyFilter applies the
        // active filter and sort and sizes the grid again for the result.
        CreateEnergies(this.m_energyList);
        this.EnergyFilter();
        // Shows the owned count over box capacity with thousands separators, e.g. 1,234/2,000.
        this.GetComponentFromName<Text>("@EnergyNum", true).text = this.m_energyList.Count.ToString("#,0") + "/" + HERONetwork.UserData.BoxmaxEnergy.ToString("#,0");

        this.GetComponentFromName<Button>("@ExtendBox", true).onClick.AddListener(delegate
        {
            SEManager.Play("se101");
            ShowShop();
        });


        this.SetFilterButton();
        this.GetComponentFromName<ButtonEx>("@Filter", true).AddOnClickAction(delegate
        {
            SEManager.Play("se101");
            var filter = SortFilterManager.SharedInstance.ShowFilterPopup();
            // After the popup reports back, the button tint, the list and the count label are
            // refreshed before the popup object is destroyed.
            filter.SetCallBack(delegate
            {
                this.SetFilterButton();
                this.EnergyFilter();
                this.GetComponentFromName<Text>("@EnergyNum", true).text = this.m_energyList.Count.ToString("#,0") + "/" + HERONetwork.UserData.BoxmaxEnergy.ToString("#,0");
                Destroy(filter.gameObject);
            }, null);
        }, 0);

        this.SetSortButton();
        this.GetComponentFromName<ButtonEx>("@Sort", true).AddOnClickAction(delegate
        {
            SEManager.Play("se101");
            var sort = SortFilterManager.SharedInstance.ShowSortPopup();
            sort.SetCallBack(delegate
            {
                this.SetSortButton();
                this.EnergyFilter();
                this.GetComponentFromName<Text>("@EnergyNum", true).text = this.m_energyList.Count.ToString("#,0") + "/" + HERONetwork.UserData.BoxmaxEnergy.ToString("#,0");
                Destroy(sort.gameObject);
            }, null);
        }, 0);


        this.GetComponentFromName<Button>("@Back", true).onClick.AddListener(delegate
        {
            SEManager.Play("se102");
            SceneLoader_Deck.Load();
        });

        // Disabling and then enabling the scroll view object makes Unity rerun its OnDisable and
        // OnEnable handlers after the rows are set up.
        this.GetComponentFromName<ScrollRect>("@ScrollView", true).gameObject.SetActive(false);

        this.GetComponentFromName<ScrollRect>("@ScrollView", true).gameObject.SetActive(true);

        // The tutorial starts only after the fade-in finishes, and only until it has been cleared.
        yield return FadeManager.FadeIn(0.3f);
        if (!TutorialManager.IsClear(Tutorial.EnergyList)) {
            TutorialManager.Play(Tutorial.EnergyList);
        }
    }

    private void CreateEnergies(List<HERO.EnergyData> energyList = null)
    {
        if (energyList == null)
        {
            energyList = HERONetwork.EnergyInfo.EnergyList;
        }

        this.GetComponentFromName<Text>("@Nothing", true).gameObject.SetActive(false);
        if (energyList.Count <= 0)
        {
            this.GetComponentFromName<Text>("@Nothing", true).gameObject.SetActive(true);
        }

        this.GetComponentFromName<InfinityScrollView>("@ScrollView", true).Setup((int)Mathf.Ceil((float)energyList.Count / (float)COLUMN_COUNT));

    }
    /// <summary>
    /// Always starts from a fresh copy of the network list, filters it, then sorts the filtered
    /// result. When nothing passes the filter, the grid gets zero rows and m_energyList keeps the
    /// unfiltered copy.
    /// </summary>
    private void EnergyFilter()
    {
        this.m_energyList = new List<HERO.EnergyData>(HERONetwork.EnergyInfo.EnergyList);
        List<HERO.EnergyData> filteredList = new List<HERO.EnergyData>();
        filteredList = SortFilterManager.SharedInstance.EnergyFilter(this.m_energyList);
        filteredList = SortFilterManager.SharedInstance.EnergySort(filteredList);
        this.GetComponentFromName<Text>("@Nothing", true).gameObject.SetActive(false);
        if (filteredList.Count == 0)
        {
            this.GetComponentFromName<Text>("@Nothing", true).gameObject.SetActive(true);
            this.GetComponentFromName<InfinityScrollView>("@ScrollView", true).Setup(0);
            return;
        }

        this.m_energyList = filteredList;

        // The row count uses the same ceiling as Start. InternalReload then makes the visible rows
        // read the new list.
        this.GetComponentFromName<InfinityScrollView>("@ScrollView", true).Setup((int)Mathf.Ceil((float)this.m_energyList.Count / COLUMN_COUNT));
        this.GetComponentFromName<InfinityScrollView>("@ScrollView", true).InternalReload();
    }

    /// <summary>
    /// Opens the detail popup for the energy bound to the tapped icon.
    /// </summary>
    private void ShowDetail(CommonIcon icon)
    {
        var popup = PopupManager.Create<PopupEnergyDetail>("PopupEnergyDetail");
        popup.Init(icon.EnergyData);
    }

    private void ShowShop()
    {
        SceneLoader_Shop_Exchange.Load();
    }

    /// <summary>
    /// Tints the filter button with the active colour when any filter, rarity or equip selection is
    /// active, and white otherwise.
    /// </summary>
    private void SetFilterButton()
    {
        if (SortFilterManager.SharedInstance.IsAnyActiveFilter
            || SortFilterManager.SharedInstance.IsAnyActiveRarity
            || SortFilterManager.SharedInstance.IsAnyActiveEquips) {

            this.GetComponentFromName<Image>("@Filter", true).color = SortFilterManager.SharedInstance.activeColor;
        }
        else {

            this.GetComponentFromName<Image>("@Filter", true).color = Color.white;
        }
    }

    private void SetSortButton()
    {
        if (SortFilterManager.SharedInstance.ActiveAttributes != SortFilterManager.Attr.NONE
            || SortFilterManager.SharedInstance.ActiveOrder != SortFilterManager.Order.NONE)
        {

            this.GetComponentFromName<Image>("@Sort", true).color = SortFilterManager.SharedInstance.activeColor;
        }
        else
        {
            this.GetComponentFromName<Image>("@Sort", true).color = Color.white;
        }
        string str = string.Empty;
        if (SortFilterManager.SharedInstance.ActiveOrder == SortFilterManager.Order.ASC)
        {
            str += "▲";
        }
        else if (SortFilterManager.SharedInstance.ActiveOrder == SortFilterManager.Order.DESC)
        {
            str += "▼";
        }
        str += SortFilterManager.SharedInstance.GetSortAttrTxt();
        AppUtil.FindObjectFromName<Text>(this.GetComponentFromName<Image>("@Sort", true).gameObject, "Text", true).text = str;
    }
}
