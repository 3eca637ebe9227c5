/*
 * Fills one row of an infinite scroll view with several energy icons. Awake places one icon prefab
 * under each slot object. Reload turns the row index and slot position into a flat data index, and
 * ReloadIcon reads that entry from the EnergyPowerUp found among the parents, which is looked up
 * once and cached. A slot with no entry is hidden; otherwise its icon gets its flags and is
 * initialised with the parent's select and long-tap-close handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net;
using HERO.Net.Master;

/// <summary>
/// Rファクター強化アイテム一セット
/// </summary>
public class EnergyPowerUpItemSet : OneP.InfinityScrollView.InfinityBaseItem
{
    [SerializeField] GameObject[] commonIconTargetList;  // 表示するCommonIconの設置オブジェクト
    [SerializeField] GameObject commonIconPrefab;        // CommonIconのプレハブ
    EnergyPowerUp m_parentEnergyPowerUp = null;          // EnergyPowerUpのコンポーネント

    void Awake()
    {
        /// 設置オブジェクトの数だけプレハブを設置
        for (int i = 0; i < commonIconTargetList.Length; i++)               
        {
            var obj = Instantiate(commonIconPrefab, commonIconTargetList[i].transform);
            // Both anchors at the centre pin the icon to the middle of its slot instead of
            // stretching it with the slot.
            obj.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            obj.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
        }
    }

    /// <summary>
    /// 画像セット
    /// </summary>
    public override void Reload(OneP.InfinityScrollView.InfinityScrollView _infinity, int _index)
    {
        base.Reload(_infinity, _index);

        for (var i = 0; i < commonIconTargetList.Length; i++)
        {
            // Slots are numbered row by row: with five slots, row 3 slot 2 reads entry 3 * 5 + 2 =
            // 17.
            ReloadIcon(i, _index * commonIconTargetList.Length + i);
        }
    }

    /// <summary>
    /// 画像設定
    /// </summary>
    void ReloadIcon(int no, int index)
    {
        // EnergyPowerUpのコンポーネント取得
        if (m_parentEnergyPowerUp == null)
        {
            // Cached so later reloads skip the search; if no parent is found the slot is left as
            // it was.
            m_parentEnergyPowerUp = AppUtil.FindComponentFromParent<EnergyPowerUp>(transform);
            if (m_parentEnergyPowerUp == null)
            {
                return;
            }
        }
        var item = m_parentEnergyPowerUp.GetEnergyDataFromIndex(index);
        var icon = commonIconTargetList[no].GetComponentInChildren<CommonIcon>(true);


        // データがなければ非表示
        commonIconTargetList[no].gameObject.SetActive(true);
        // Rows are reused, so the slot is reactivated first; a null entry, such as an index past
        // the end of the data, hides it again.
        if(item == null) {
            commonIconTargetList[no].gameObject.SetActive(false);
            return;
        }

        // スキルアップが可能かの判定
        if(HERONetwork.TeamInfo.IsEquip(item.EnergyID)) {
            // The equipped check comes first, so an item that is both equipped and protected shows
            // the equipment mark; equipped and protected items both lose tapping and the skill-up
            // mark.
            icon.VisibleSkillUp = false;
            icon.TapInteractable = false;
            icon.VisibleEquipment = true;
        } else if(item.Protect) {
            icon.VisibleSkillUp = false;
            icon.TapInteractable = false;
            icon.VisibleEquipment = false;
        } else {
            icon.VisibleEquipment = false;
            // Only unequipped, unprotected items ask the parent whether tapping is disabled and
            // whether the skill-up mark applies.
            icon.TapInteractable = !m_parentEnergyPowerUp.CheckDisabled(item.EnergyID);
            icon.VisibleSkillUp = !m_parentEnergyPowerUp.IsSkillLevelMax() && m_parentEnergyPowerUp.IsSkillUpEnergy(item.EnergyCN);
        }
        icon.VisibleLock = item.Protect;

        var selected = m_parentEnergyPowerUp.IsSelected(item);
        // The selection result is shifted by one before it reaches the icon, so a result of 0
        // becomes 1.
        icon.SelectNumber = selected + 1;
        icon.VisibleNew = item.IsNew;

        // 引数指定の番号は設置オブジェクトに、アイテムデータのアルファベットオーダー番号はCommonIconに名前として登録
        commonIconTargetList[no].name = "icon" + index.ToString();
        // The slot is named after the flat index and the icon after the EnergyID, the same naming
        // that EnergyPowerUpList.SelectBase parses back with int.Parse.
        icon.name = item.EnergyID.ToString();

        // アイコンを表示
        icon.Init(item, m_parentEnergyPowerUp.EnergySelect, m_parentEnergyPowerUp.DidCloseEnergyLongTapPopup);
    }
}
