/*
 * One grid row of energy icons for the sample scene: slot i of row r shows the entry at r × slot
 * count + i from EnergyList_SampleScene, and the slot is hidden when that index has no entry.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net;
using OneP.InfinityScrollView;

public class EnergyListItem : InfinityBaseItem
{

	public CommonIcon[] m_commonIconList;

	public override void Reload(InfinityScrollView _infinity, int _index)
	{
		base.Reload(_infinity, _index);

		for (int i = 0; i < m_commonIconList.Length; i++) {
			this.ReloadIcon(i, _index * m_commonIconList.Length + i);
		}
	}

	private void ReloadIcon(int no, int index) {
		HERO.EnergyData energyData  = EnergyList_SampleScene.GetEnergyDataFromIndex(index);
		
		if (energyData == null) {
			m_commonIconList[no].gameObject.SetActive(false);
			return;
		}
		m_commonIconList[no].gameObject.SetActive(true);

		m_commonIconList[no].Init (energyData, null,null);
	}

	
}
