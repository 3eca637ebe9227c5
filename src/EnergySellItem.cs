/*
 * One row of the energy-sell scroll view, holding a fixed set of icon slots. Awake clones the icon
 * prefab into each slot once. Reload maps each slot to a flat index, row × slot count + slot, and
 * ReloadIcon fetches that energy from the parent EnergySell. Slots past the end of the list are
 * hidden; the others get their equip, lock, new, tappable and selection state.
 */
using HERO;
using OneP.InfinityScrollView;
using UnityEngine;
using UnityEngine.UI;

public class EnergySellItem : InfinityBaseItem
{
	public GameObject[] m_commonIconList;
	public GameObject commonIcon;

	private EnergySell m_parentEnergySell;

	private void Awake()
	{
		for (int i = 0; i < m_commonIconList.Length; i++)
		{
			GameObject tmpGameObject = Instantiate(commonIcon, m_commonIconList[i].transform);
			// Centred anchors keep each cloned icon in the middle of its slot.
			tmpGameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
			tmpGameObject.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
		}
	}

	public override void Reload(InfinityScrollView _infinity, int _index)
	{
		base.Reload(_infinity, _index);

		for (int i = 0; i < m_commonIconList.Length; i++)
		{
			// With 5 slots, row 2 slot 3 reads index 2×5+3 = 13.
			ReloadIcon(i, _index * m_commonIconList.Length + i);
		}
	}

	private void ReloadIcon(int no, int index)
	{
		if (m_parentEnergySell == null)
		{
			// The parent is looked up on the first reload and cached; if none is found the slot is
			// left untouched.
			m_parentEnergySell = AppUtil.FindComponentFromParent<EnergySell>(this.transform);
			if (m_parentEnergySell == null)
			{
				return;
			}
		}
		EnergyData energyData = m_parentEnergySell.GetEnergyDataFromIndex(index);
		CommonIcon icon = m_commonIconList[no].GetComponentInChildren<CommonIcon>(true);
		m_commonIconList[no].gameObject.SetActive(true);

		if (energyData == null)
		{
			m_commonIconList[no].gameObject.SetActive(false);
			return;
		}

		//EnergyDataから要素を取る
		icon.VisibleEquipment = energyData.IsEquip;
		icon.VisibleLock = energyData.Protect;
		icon.TapInteractable = m_parentEnergySell.IsSelectableEnergy(energyData);
		int selectIndex = m_parentEnergySell.GetSelectIndex(energyData);
		// An unselected energy gives -1, so its number is 0.
		icon.SelectNumber = selectIndex + 1;

		icon.VisibleNew = energyData.IsNew;

		m_commonIconList[no].name = "icon" + index;
		// Naming the icon by its energy ID lets EnergySell find it with GameObject.Find and parse
		// the ID back from the name.
		icon.name = energyData.EnergyID.ToString();
		icon.Init(energyData, m_parentEnergySell.DidTapEnergyCard, m_parentEnergySell.DidCloseLongTapPopupEnergyCard);
	}
}
