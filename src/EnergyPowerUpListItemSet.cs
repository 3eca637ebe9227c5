/*
 * Fills one row of the EnergyPowerUpList scroll view, laid out like EnergyPowerUpItemSet. It reads
 * entries through the static EnergyPowerUpList accessor and shows only the equipment, lock and new
 * flags. A tap is routed to EnergyPowerUpList.EnergySelect, which reads the EnergyID stored in the
 * icon name. An EnergyPowerUp must still exist among the parents, or ReloadIcon returns before
 * touching the slot.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net;
using HERO.Net.Master;

/// <summary>
/// Rファクター強化アイテム一セット
/// </summary>
public class EnergyPowerUpListItemSet : OneP.InfinityScrollView.InfinityBaseItem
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
            // Flat index row by row, e.g. row 2 with five slots covers entries 10 to 14.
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
            // Only gates the reload; no data is read from it here.
            m_parentEnergyPowerUp = AppUtil.FindComponentFromParent<EnergyPowerUp>(transform);
            if (m_parentEnergyPowerUp == null)
            {
                return;
            }
        }

        var item = EnergyPowerUpList.GetEnergyDataFromIndex(index);
        var icon = commonIconTargetList[no].GetComponentInChildren<CommonIcon>(true);

        // データがなければ非表示
        commonIconTargetList[no].gameObject.SetActive(true);
        // Null past the end of the shown list hides the slot; the slot was reactivated first
        // because rows are reused.
        if (item == null)
        {
            commonIconTargetList[no].gameObject.SetActive(false);
            return;
        }

        icon.VisibleEquipment = HERONetwork.TeamInfo.IsEquip(item.EnergyID);
        icon.VisibleLock = item.Protect;
        icon.VisibleNew = item.IsNew;

        // 引数指定の番号は設置オブジェクトに、アイテムデータのアルファベットオーダー番号はCommonIconに名前として登録
        commonIconTargetList[no].name = "icon" + index.ToString();
        // SelectBase parses this name back to the EnergyID with int.Parse.
        icon.name = item.EnergyID.ToString();

        // アイコンを表示
        icon.Init(item, EnergyPowerUpList.EnergySelect, (CommonIcon target) =>
        {
            // The long-tap close callback only hides the icon's @Disabled child.
            icon.transform.Find("@Disabled").gameObject.SetActive(false);
        });
    }
}
