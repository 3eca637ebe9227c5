/*
 * Lists the energies that can still be powered up, with sort and filter buttons, and exposes
 * static accessors for its row items. InitList sets the sort defaults, registers this instance in
 * a static field, sizes the scroll view, builds the shown list through filter, sort and the
 * power-up check, and wires the filter, sort and back buttons. Rows read entries through
 * GetEnergyDataFromIndex and report taps through EnergySelect. EnergySelect hands the tapped
 * EnergyID and scroll position to the stored callback and destroys the screen. The statics work
 * only after InitList has set the instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HERO;
using HERO.Net;
using HERO.Net.Master;
using OneP.InfinityScrollView;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rファクター強化エネルギー一覧
/// </summary>
public class EnergyPowerUpList : UIBase
{
	/// <summary>
	/// The list currently shown; row indexes refer to it, so it is replaced after each filter or
	/// sort.
	/// </summary>
	List<HERO.EnergyData> m_energyList;	                // エネルギー一覧
    Action<int, float> m_onSelectCallback;              // 決定を押した時のコールバック
	bool m_isInit;                                      // 初期化済みフラグ
	private const int COLUMN_COUNT = 5;
	/// <summary>
	/// Set by InitList; both static accessors need it to have run.
	/// </summary>
	static EnergyPowerUpList m_instance;                // インスタンス

    /// <summary>
    /// エネルギーデータ取得
    /// </summary>
    public static EnergyData GetEnergyDataFromIndex(int index)
    {
        // Out-of-range indexes give null so trailing slots of the last row are hidden: with 12
        // entries and 5 columns there are 3 rows, and indexes 12 to 14 return null.
        if(index < 0)
            return null;
        if (index >= m_instance.m_energyList.Count)
            return  null;
        return m_instance.m_energyList[index];
    }

    /// <summary>
    /// エネルギー選択
    /// </summary>
    public static void EnergySelect(CommonIcon icon)
    {
        m_instance.SelectBase(icon);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public IEnumerator InitList(Action<int, float> onSelectCallback, bool isSceneBack,float scroll = 1.0f)
    {
        // 初回デフォルト
        SortFilterManager.SharedInstance.DefaultAttributes = SortFilterManager.Attr.GET;
        SortFilterManager.SharedInstance.DefaultOrder = SortFilterManager.Order.DESC;

        // SortFilterManagerに前回の設定を代入
        SortFilterManager.SharedInstance.ActiveAttributes = SortFilterManager.SharedInstance.OldAttributes;
        // The last used sort is restored; when it has no attribute the sort falls back to GET and
        // DESC, the same as the defaults.
        SortFilterManager.SharedInstance.ActiveOrder = SortFilterManager.SharedInstance.OldOrder;

        if (SortFilterManager.SharedInstance.ActiveAttributes == SortFilterManager.Attr.NONE)
        {
            SortFilterManager.SharedInstance.ActiveAttributes = SortFilterManager.Attr.GET;
            SortFilterManager.SharedInstance.ActiveOrder = SortFilterManager.Order.DESC;
        }

        // キャンバスのカメラ・ソーティングオーダー初期化
        GetComponent<Canvas>().worldCamera = Camera.main;
        GetComponent<Canvas>().sortingOrder = 1;

        // インスタンス取得
        m_instance = this;

        // リスト生成
        m_energyList = new List<HERO.EnergyData>(HERONetwork.EnergyInfo.EnergyList);
        // Done once: the view builds ceil(count / 5) rows but at most 10, e.g. 23 energies give 5
        // rows and 80 give 16, capped to 10. This uses the unfiltered count; later Setup calls use
        // the filtered count.
        if(!m_isInit) {
            // 生成する行数は最大10行
            GetComponentFromName<InfinityScrollView>("@ScrollView").itemGenerate = 10;
            if (Mathf.Ceil(m_energyList.Count / (float)COLUMN_COUNT) < 10) {
                GetComponentFromName<InfinityScrollView>("@ScrollView").itemGenerate = (int)Mathf.Ceil(m_energyList.Count / (float)COLUMN_COUNT);
            }

            // アイテム画像表示個数
            GetComponentFromName<InfinityScrollView>("@ScrollView").Setup((int)Mathf.Ceil(m_energyList.Count / (float)COLUMN_COUNT)); 
            m_isInit = true;
        }
        
        // CreateEnergies drops maxed energies and sets up rows. EnergyFilter then rebuilds from
        // the full energy list through filter, sort and the same check, so its result is what is
        // shown.
        CreateEnergies(m_energyList);
        // エネルギーフィルター
        EnergyFilter();

        // Called by SelectBase with the tapped EnergyID and the current scroll position.
        m_onSelectCallback = onSelectCallback;
        SetFilterButton();
        // The filter handler is cleared with RemoveAllOnClickAction, like the sort and back
        // buttons, so each InitList call leaves a single handler.
        GetComponentFromName<ButtonEx>("@Filter").RemoveAllOnClickAction();
        GetComponentFromName<ButtonEx>("@Filter").AddOnClickAction(() =>
        {
            SEManager.Play("se101");
            // When the popup closes, the button tint and the list are refreshed and the popup is
            // destroyed.
            var filter = SortFilterManager.SharedInstance.ShowFilterPopup();
            filter.SetCallBack(() =>
            {
                SetFilterButton();
                EnergyFilter();
                Destroy(filter.gameObject);
            });
        });


        // ソート
        SetSortButton();
        GetComponentFromName<ButtonEx>("@Sort").RemoveAllOnClickAction();
        GetComponentFromName<ButtonEx>("@Sort").AddOnClickAction(() =>
        {
            SEManager.Play("se101");
            SortPopup popup = SortFilterManager.SharedInstance.ShowSortPopup();
            popup.SetCallBack(() =>
            {
                SetSortButton();
                EnergyFilter();
                Destroy(popup.gameObject);
            });
        });


        // Without a back button the coroutine ends here, so the scroll position below is not
        // restored.
        var button = GetComponentFromName<ButtonEx>("@BackBtn");
        if (button == null)
        {
            yield break;
        }
        button.RemoveAllOnClickAction();
        button.AddOnClickAction(() =>
        {
	        SEManager.Play("se102");
	        // Chooses between returning to the previous scene and loading the deck scene.
	        if (true == isSceneBack)
	        {
	        	SceneLoader.Back();
	        }
	        else
	        {
	        	SceneLoader_Deck.Load();
	        }
        });
        // Restores the position passed in, e.g. the value SelectBase handed to the callback; the
        // default 1 is the top of the list.
        GetComponentFromName<ScrollRect>("@ScrollView").verticalNormalizedPosition = scroll;
        // The back button stays non-interactable until the coroutine resumes on the next frame.
        button.interactable = false;
        yield return null;
        button.interactable = true;
    }

    /// <summary>
    /// エネルギー作成
    /// </summary>
    void CreateEnergies(List<EnergyData> energyList = null)
    {
        // Null means all owned energies.
        if (null == energyList)
        {
            energyList = HERONetwork.EnergyInfo.EnergyList;
        }

        // スキルアップ可否による絞込
        m_energyList = this.GetPowerUpList(energyList);

        // 内容なしラベル非表示
        this.GetComponentFromName<Text>("@Nothing").gameObject.SetActive(false);
        // An empty result shows the label with its fixed text, and Setup below then gets ceil(0 /
        // 5) = 0 rows.
        if (m_energyList.Count == 0)
        {
            // 対象アイテムがない場合はラベルを表示
            this.GetComponentFromName<Text>("@Nothing").gameObject.SetActive(true);
            this.GetComponentFromName<Text>("@Nothing").text = "強化できるRファクターがありません";
        }

        // アイテム画像表示個数
        this.GetComponentFromName<InfinityScrollView>("@ScrollView").Setup((int)Mathf.Ceil(m_energyList.Count / (float)COLUMN_COUNT)); 
    }

    // スキルアップ可能な物かを絞り込み
    List<EnergyData> GetPowerUpList(List<EnergyData> energyList)
    {
        // An energy is dropped only when fully maxed: its Level has reached MaxLevel and, if its
        // skill has level data, SkillLevel has reached the highest level in that data. E.g. Level
        // 30 of 30 with SkillLevel 3 of max 5 is kept, while 5 of 5 is dropped; with no skill
        // data, Level alone decides.
        List<EnergyData> resultList = new List<EnergyData>();

        foreach (EnergyData energyData in energyList)
        {
            var skillDataList = MasterDataManager.Master.m_skill.GetAllLevelDataFromCN(energyData.SkillCN);
            if (0 < skillDataList.Count)
            {
                if (energyData.Level >= energyData.MaxLevel && energyData.SkillLevel >= skillDataList.Max(i => i.level))
                {
                    continue;
                }
            }
            else
            {
                if(energyData.Level >= energyData.MaxLevel)
                    continue;
            }

            resultList.Add(energyData);
        }

        return resultList;
    }


    /// <summary>
    /// 選択した時にポップアップ表示処理
    /// </summary>
    void SelectBase(CommonIcon icon)
    {
        SEManager.Play("se101");
        // The icon name holds the EnergyID set by EnergyPowerUpListItemSet, and a non-numeric name
        // makes int.Parse throw. The screen destroys itself after handing the ID and scroll
        // position to the caller.
        m_onSelectCallback(int.Parse(icon.name), GetComponentFromName<ScrollRect>("@ScrollView").verticalNormalizedPosition);
        Destroy(gameObject);
    }

    /// <summary>
    /// エネルギーフィルター
    /// </summary>
    void EnergyFilter(List<EnergyData> list = null)
    {
        // Without an argument, filter, sort and the power-up check run on a fresh copy of the full
        // energy list.
        if (null == list)
        {
            list = new List<EnergyData>(HERONetwork.EnergyInfo.EnergyList);
        }
        List<EnergyData> resultList = new List<EnergyData>();

        // リストのクローンをもとにフィルター処理
        m_energyList = list;
        resultList = SortFilterManager.SharedInstance.EnergyFilter(list);
        resultList = SortFilterManager.SharedInstance.EnergySort(resultList);
        // スキルアップ可能の絞込
        resultList = GetPowerUpList(resultList);

        // 内容なしラベル非表示
        this.GetComponentFromName<Text>("@Nothing").gameObject.SetActive(false);
        // With nothing left, the label is shown, the view is set to zero rows, and m_energyList
        // keeps the unfiltered copy assigned above.
        if (resultList.Count == 0)
        {
            // 対象アイテムがない場合はラベルを表示
            this.GetComponentFromName<Text>("@Nothing").gameObject.SetActive(true);

            // アイテム画像表示個数
            this.GetComponentFromName<InfinityScrollView>("@ScrollView").Setup(0);
            return;
        }

        // CreateEnergies runs the power-up check again, which leaves this list unchanged, and
        // resets the row count; InternalReload then redraws the visible rows.
        m_energyList = resultList;

        // エネルギー生成
        CreateEnergies(m_energyList);
        // リロード
        this.GetComponentFromName<InfinityScrollView>("@ScrollView").InternalReload();
    }

    /// <summary>
    /// フィルター表示でのアクティブ判定
    /// </summary>
    void SetFilterButton()
    {
        // Tinted with activeColor when any filter, rarity or equipment filter is on, and white
        // otherwise.
        if(SortFilterManager.SharedInstance.IsAnyActiveFilter || SortFilterManager.SharedInstance.IsAnyActiveRarity || SortFilterManager.SharedInstance.IsAnyActiveEquips)
        {
            this.GetComponentFromName<Image>("@Filter").color = SortFilterManager.SharedInstance.activeColor;
        }
        else
        {
            this.GetComponentFromName<Image>("@Filter").color = Color.white;
        }
    }

    void SetSortButton()
    {
        // ボタンの色設定
        if (SortFilterManager.SharedInstance.ActiveAttributes != SortFilterManager.Attr.NONE
            || SortFilterManager.SharedInstance.ActiveOrder != SortFilterManager.Order.NONE)
        {
            this.GetComponentFromName<Image>("@Sort").color = SortFilterManager.SharedInstance.activeColor;
        }
        else
        {
            this.GetComponentFromName<Image>("@Sort").color = Color.white;
        }


        // ボタンテキストの設定
        string sortText = string.Empty;
        // The label is an up arrow for ascending, a down arrow for descending and nothing
        // otherwise, followed by the attribute text.
        if (SortFilterManager.SharedInstance.ActiveOrder == SortFilterManager.Order.ASC)
        {
            sortText += "▲";
        }
        else if (SortFilterManager.SharedInstance.ActiveOrder == SortFilterManager.Order.DESC)
        {
            sortText += "▼";
        }

        sortText += SortFilterManager.SharedInstance.GetSortAttrTxt();
        // The label is the child named Text under the @Sort image's object.
        AppUtil.FindObjectFromName<Text>(this.GetComponentFromName<Image>("@Sort").gameObject, "Text").text = sortText;
    }
}
