/*
 * Fills one row of the evolution list's infinite scroll view, with one icon per target slot. Awake
 * creates a centered icon in every slot once. Reload maps the row and slot to a flat index and
 * fills or hides each icon from the parent EnergyEvolutionList.
 */
using HERO;
using OneP.InfinityScrollView;
using UnityEngine;
using UnityEngine.UI;
using HERO.Net;

public class EnergyEvolutionItemSet : InfinityBaseItem
{
  [SerializeField]
  private GameObject[] commonIconTargetList;
  [SerializeField]
  private GameObject commonIconPrefab;

  private EnergyEvolutionList m_parentEnergyEvolutionList;

  private void Awake()
  {
    for (int i = 0; i < commonIconTargetList.Length; i++)
    {
      var instance = Instantiate(commonIconPrefab, commonIconTargetList[i].transform);
      instance.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
      instance.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
    }
  }

  public override void Reload(InfinityScrollView _infinity, int _index)
  {
    base.Reload(_infinity, _index);

    // Flat index is row × slot count + slot; with five slots, row 2 slot 3 reads entry 13.
    for (int i = 0; i < commonIconTargetList.Length; i++)
      ReloadIcon(i, _index * commonIconTargetList.Length + i);
  }

  private void ReloadIcon(int no, int index)
  {
    // 親を探す
    if (m_parentEnergyEvolutionList == null)
    {
      m_parentEnergyEvolutionList = this.transform.FindComponentFromParent<EnergyEvolutionList>();
      if (m_parentEnergyEvolutionList == null)
        return;
    }

    HERO.EnergyData energyData = m_parentEnergyEvolutionList.GetEnergyDataFromIndex(index);

    CommonIcon icon = commonIconTargetList[no].GetComponentInChildren<CommonIcon>(true);
    commonIconTargetList[no].gameObject.SetActive(true);
    // The parent returns null past the end of the list, so the slots of a final partial row are
    // hidden.
    if (energyData != null)
    {
      // 装備中かをチェック.
      icon.VisibleEquipment = HERONetwork.TeamInfo.IsEquip(energyData.EnergyID);

      // ロックチェック
      icon.VisibleLock = energyData.Protect;

      // NEW?
      icon.VisibleNew = energyData.IsNew;

      commonIconTargetList[no].name = "icon" + index.ToString();
      // The icon's name holds the energy id, which SelectBase parses back.
      icon.name = energyData.EnergyID.ToString();
      icon.Init(energyData, m_parentEnergyEvolutionList.EnergySelect);

      // 素材不足
      icon.VisibleNotMaterial = !m_parentEnergyEvolutionList.CheckNeedItem(energyData);
    }
    else
      commonIconTargetList[no].gameObject.SetActive(false);
  }
}
