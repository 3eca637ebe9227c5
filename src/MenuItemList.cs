/*
 * Shows the player's items in an infinite scroll view, one category tab at a time. Start registers
 * the icon prefab, sets up the scroll view, selects the medal tab and wires the close button and
 * tab toggles. SetItem rebuilds m_itemList for the chosen tab and resets the scroll view, whose
 * rows then read entries through GetItemDataFromIndex. SetTab keeps the chosen toggle on and locks
 * it.
 */
using DG.Tweening;
using HERO;
using HERO.Net;
using OneP.InfinityScrollView;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Object = UnityEngine.Object;

public class MenuItemList : UIBase
{
    /// <summary>
    /// Values 0 to 4 are matched against ItemData.ItemType, while TutorialTicket is matched against
    /// ItemCN.
    /// </summary>
    private enum ITEM_TYPE
    {
        Normal,
        Enhanced,
        Evolution,
        SkilEnhanced,
        Medal,
        TutorialTicket = 999999
    }
    private List<ItemData> m_itemList;

    private InfinityScrollView scrollViewObj;
    private const string CharaMedalTabName = "CharaMedalTab";
    private const string ConsumptionTabName = "ConsumptionItemTab";
    private const string MaterialTabName = "MaterialTab";
    private string oldTab = string.Empty;

    /// <summary>
    /// Keys double as the names of the tab toggles, and each key maps to the item types that tab
    /// lists.
    /// </summary>
    private readonly Dictionary<string, int[]> itemTypeList = new Dictionary<string, int[]>()
    {
            {CharaMedalTabName, new int[] { (int)ITEM_TYPE.Medal }},
            {MaterialTabName, new int[] { (int)ITEM_TYPE.Evolution, (int)ITEM_TYPE.Enhanced, (int)ITEM_TYPE.SkilEnhanced }},
            {ConsumptionTabName, new int[] { (int)ITEM_TYPE.Normal }},
        };

    /// <summary>
    /// Returns null for any index outside the current list, which a row treats as an empty slot.
    /// </summary>
    public ItemData GetItemDataFromIndex(int index)
    {
        if (index < 0)
        {
            return null;
        }
        if (index >= m_itemList.Count)
        {
            return null;
        }
        return m_itemList[index];
    }

    void Start()
    {
        // 各アイコンのプレハブを登録しておきます 
        InstantiatePrefab(GetComponentFromName<RectTransform>("CommonIcon_In",true).gameObject, "CommonIcon");

        // リストをロードします
        m_itemList = new List<ItemData>(HERONetwork.ItemInfo.ItemList);

        // Scroll初期化
        scrollViewObj = GetComponentFromName<InfinityScrollView>("@ScrollView", true);
        ScrollViewInit();

        // 初期値
        SetItem(CharaMedalTabName);
        // Runs before the tab listeners are added, so switching the first toggle on here does not
        // trigger SetItem a second time.
        SetTab(CharaMedalTabName);

        // 閉じるボタン
        GetComponentFromName<Button>("Close", true).onClick.AddListener(delegate
        {
            SEManager.Play("se102");
            SceneLoader.Unload<SceneLoader_ItemList>();
        });

        // タブの選択
        foreach (var key in itemTypeList.Keys)
        {
            GetComponentFromName<Toggle>(key, true).onValueChanged.AddListener((value) =>
            {
                // ON
                if (value)
                {
                    SEManager.Play("se105");
                    SetItem(key);
                    SetTab(key);
                }
            });
        }
    }
    // Scroll初期化 
    private void ScrollViewInit()
    {
        scrollViewObj.itemGenerate = 10;
        // Caps generated rows at 10, so 4 items give 4 rows; this count comes from the full list,
        // before any tab filter.
        if (m_itemList.Count < 10)
        {
            scrollViewObj.itemGenerate = m_itemList.Count;
        }

        scrollViewObj.Setup(m_itemList.Count);
    }

    // item 取り込んで描画しよう
    private void SetItem(string key)
    {
        // レイアウトの初期化
        GetComponentFromName<ScrollRect>("@ScrollView",true).verticalNormalizedPosition = 1f;

        List<ItemData> newItemData = new List<ItemData>();

        var types = itemTypeList[key];
        // Filters from the network list rather than m_itemList, so switching tabs never loses
        // items that an earlier filter dropped.
        foreach (var item in HERONetwork.ItemInfo.ItemList)
        {
            // チュートリアル用アイテムはここでパス
            if (item.ItemCN == (int)ITEM_TYPE.TutorialTicket)
            {
                continue;
            }

            // Items the player holds zero of are left out.
            if (item.Count != 0 && types.Contains(item.ItemType))
            {
                newItemData.Add(item);
            }
        }

        // アイテムがない時に文言を出す処理
        GetComponentFromName<Text>("@Nothing", true).gameObject.SetActive(false);
        if (newItemData.Count <= 0)
        {
            GetComponentFromName<Text>("@Nothing",true).gameObject.SetActive(true);
        }

        m_itemList = newItemData;
        m_itemList.Sort((a, b) =>
        {
            // Sorts ascending by ItemCN, so row order follows that number.
            return a.ItemCN - b.ItemCN;
        });
        // アイテムリストを描画
        scrollViewObj.Setup(m_itemList.Count);
    }

    private void SetTab(string nowTab)
    {
        // Choosing the tab that is already selected changes nothing; oldTab is empty only before
        // the first call.
        if (nowTab != oldTab)
        {
            if (oldTab != string.Empty) {
                GetComponentFromName<Toggle>(oldTab, true).enabled = true;
                GetComponentFromName<Toggle>(oldTab, true).isOn = false;
            }
            // Disabling the selected toggle stops it from being switched off. Turning the old
            // toggle off fires its listener with false, which is ignored.
            GetComponentFromName<Toggle>(nowTab, true).enabled = false;
            GetComponentFromName<Toggle>(nowTab, true).isOn = true;
            oldTab = nowTab;
        }
    }
}
