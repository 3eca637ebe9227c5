/*
 * Fills one row of a scrolling list with energy icons that can be picked. Awake places one icon
 * instance under each base in m_commonIconList. Each Reload turns the row index into consecutive
 * flat indices, and ReloadIcon reads that item's data and selection state from EnergySelectPopup's
 * static methods. It then sets the click handler and turns the overlay children, found by name, on
 * or off. A cell whose index has no data is hidden, so the last row can be partly empty.
 */
using UnityEngine;
using UnityEngine.UI;

using OneP.InfinityScrollView;
using HERO;

/// <summary>
/// Rファクターセレクトポップアップのアイテムベース
/// </summary>
public class EnergySelectPopupItemBase : InfinityBaseItem
{
    /// <summary>
    /// 表示するアイコンベースの配列
    /// </summary>
    public GameObject[] m_commonIconList;

    /// <summary>
    /// 生成するアイコン
    /// </summary>
    public GameObject commonIcon;

	/// <summary>
	/// Runs once per item object, so every later Reload reuses the same icon instances. Setting
	/// both anchors to the centre keeps each icon in the middle of its base, whatever size the base
	/// has.
	/// </summary>
	private void Awake()
	{
	    for (int i = 0; i < this.m_commonIconList.Length; i++)
	    {
	        GameObject gameObject = Instantiate<GameObject>(this.commonIcon, this.m_commonIconList[i].transform);
	        gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
	        gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
	    }
	}

    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <param name="_infinity"></param>
    /// <param name="_index"></param>
    public override void Reload(InfinityScrollView _infinity, int _index)
    {
        base.Reload(_infinity, _index);

        for (int i = 0; i < this.m_commonIconList.Length; i++)
        {
            // Row index times the number of icons per row, plus the column, gives the flat list
            // position. For example, with four bases, row 2 fills indices 8, 9, 10 and 11.
            this.ReloadIcon(i, _index * this.m_commonIconList.Length + i);
        }
    }

    /// <summary>
    /// アイコンの表示処理
    /// </summary>
    /// <param name="no">エネルギーリストの位置</param>
    /// <param name="index">エネルギーリストのIndex</param>
    private void ReloadIcon(int no, int index)
    {
        // A null result is treated below as having no item at this position, which hides the whole
        // cell.
        HERO.EnergyData energyData = EnergySelectPopup.GetEnergyDataFromIndex(index);

        // Passing true finds the icon even while its base is inactive. This matters because a base
        // hidden on an earlier Reload is still inactive at this point.
        var commonIcon = this.m_commonIconList[no].GetComponentInChildren<CommonIcon>(true);

        HERO.CharacterData selectCharacterData = EnergySelectPopup.GetSelectCharacterData();

        // Stays 0 when no character is selected. Otherwise the selected character's CN goes to
        // SetEventBonus in both branches below.
        int nProperty = 0;

        if (selectCharacterData != null)
        {
            nProperty = (int)selectCharacterData.CN;
        }

        // このスクロールの表示数に対してデータが存在しない空白を出す対応のため、強制的にonにする
        this.m_commonIconList[no].SetActive(true);

        if (energyData == null)
        {
            // このIndexにデータがないのでボタンさえ表示しないように
            this.m_commonIconList[no].SetActive(false);
            return;
        }

        // 現在有効なイベント補正を取得
        var listEventBonus = HERO.EventBonusGetter.GetEventBonusEnergyList();

        // An item that is already equipped still gets a click handler, but it only plays a sound
        // and opens a message popup instead of selecting the item.
        if (EnergySelectPopup.IsEquip(energyData.EnergyID))
        {
            commonIcon.Init(energyData, (CommonIcon _commonIcon) =>
            {
                SEManager.Play("se101");
                PopupManager.Create<PopupOK>("PopupOK").Init("変更しようとしたRファクターカードは、\nすでに装備されています。");
            });

            commonIcon.SetEventBonus(listEventBonus, nProperty);
        }
        else
        {
            commonIcon.Init(energyData, EnergySelectPopup.EnergySelect);

            commonIcon.SetEventBonus(listEventBonus, nProperty);
        }

        // The equipped state drives the disabled and equipment overlays. Interactable is only set,
        // to true, in the else branch.
        if (EnergySelectPopup.IsEquip(energyData.EnergyID))
        {
            AppUtil.FindObjectFromName<RectTransform>(commonIcon.gameObject, "@Disabled", true).gameObject.SetActive(true);
            AppUtil.FindObjectFromName<RectTransform>(commonIcon.gameObject, "@Equipment", true).gameObject.SetActive(true);
        }
        else
        {
            AppUtil.FindObjectFromName<RectTransform>(commonIcon.gameObject, "@Disabled", true).gameObject.SetActive(false);
            AppUtil.FindObjectFromName<RectTransform>(commonIcon.gameObject, "@Equipment", true).gameObject.SetActive(false);
            commonIcon.GetComponent<Button>().interactable = true;
        }

        if (EnergySelectPopup.IsSelected(energyData) == true)
        {
            AppUtil.FindObjectFromName<RectTransform>(commonIcon.gameObject, "@DeckEquip", true).gameObject.SetActive(true);            
        }
        else
        {
            AppUtil.FindObjectFromName<RectTransform>(commonIcon.gameObject, "@DeckEquip", true).gameObject.SetActive(false);
        }

        if (EnergySelectPopup.IsSelectWaku(energyData) == true)
        {
            AppUtil.FindObjectFromName<RectTransform>(commonIcon.gameObject, "@Chack", true).gameObject.SetActive(true);
        }
        else
        {
            AppUtil.FindObjectFromName<RectTransform>(commonIcon.gameObject, "@Chack", true).gameObject.SetActive(false);            
        }

        // Stopping the animation first means it only runs when this item's own skill kind calls
        // for it below.
        AppUtil.FindObjectFromName<Animation>(commonIcon.gameObject, "@SpAttack", true).Stop();

        if (EnergySelectPopup.IsSkill(energyData) == true)
        {
            switch (energyData.SkillData.Kind)
            {
                case (int)HERO.MST.SkillData.KIND.CT:          //技
                case (int)HERO.MST.SkillData.KIND.BT:          //必殺技
                    AppUtil.FindObjectFromName<Animation>(commonIcon.gameObject, "@SpAttack", true).Play();
                    break;
                case (int)HERO.MST.SkillData.KIND.CP:
                    AppUtil.FindObjectFromName<RectTransform>(commonIcon.gameObject, "@CharaPassive", true).gameObject.SetActive(true);
                    break;
            }
        }

        AppUtil.FindObjectFromName<RectTransform>(commonIcon.gameObject, "@Lock", true).gameObject.SetActive(false);

        if (energyData.Protect == true)
        {
            AppUtil.FindObjectFromName<RectTransform>(commonIcon.gameObject, "@Lock", true).gameObject.SetActive(true);
        }

        AppUtil.FindObjectFromName<RectTransform>(commonIcon.gameObject, "@New", true).gameObject.SetActive(false);

        if (energyData.IsNew == true)
        {
            AppUtil.FindObjectFromName<RectTransform>(commonIcon.gameObject, "@New", true).gameObject.SetActive(true);
        }

        // Both names are rewritten on every Reload, so they follow whichever item the cell
        // currently shows.
        this.m_commonIconList[no].name = "icon" + index;

        commonIcon.name = energyData.EnergyID.ToString();
    }
}
