/*
 * One grid row for the energy list screen. Awake gives each slot its own icon instance, and Reload
 * binds slot i of row r to the EnergyList entry at r × slot count + i. Bound icons show lock and
 * new markers and open a detail popup on tap. Slots with no entry are hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO.Net;
using HERO;
using OneP.InfinityScrollView;

public class EnergyListItemBase : InfinityBaseItem
{

    public GameObject[] m_commonIconList;
    public GameObject commonIcon;

    /// <summary>
    /// Each slot gets a copy of the icon prefab, anchored at the slot's centre. ReloadIcon later
    /// finds it with GetComponentInChildren.
    /// </summary>
    void Awake()
    {
        for (int i = 0; i < m_commonIconList.Length; i++)
        {
            GameObject c;
            c = UnityEngine.Object.Instantiate(commonIcon, m_commonIconList[i].transform);
            c.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            c.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
        }
    }

	public override void Reload(InfinityScrollView _infinity, int _index)
	{
		base.Reload(_infinity, _index);

		for (int i = 0; i < m_commonIconList.Length; i++) {
			// With five slots, row 2, slot 3 reads index 2 × 5 + 3 = 13.
			this.ReloadIcon(i, _index * m_commonIconList.Length + i);
		}
	}

	private void ReloadIcon(int no, int index) {
		HERO.EnergyData energyData  = 		EnergyList.GetEnergyDataFromIndex(index);
		CommonIcon commonIcon = m_commonIconList[no].GetComponentInChildren<CommonIcon>(true);

		// The slot is reactivated first because an earlier reload of this recycled row may have
		// hidden it.
		m_commonIconList[no].gameObject.SetActive(true);


        if (energyData == null) {

            m_commonIconList[no].gameObject.SetActive(false);

            return;
        }

        AppUtil.FindObjectFromName<RectTransform>(commonIcon.gameObject, "@Lock", true).gameObject.SetActive(false);
        if (energyData.Protect) {
            AppUtil.FindObjectFromName<RectTransform>(commonIcon.gameObject, "@Lock", true).gameObject.SetActive(true);
        }

        AppUtil.FindObjectFromName<RectTransform>(commonIcon.gameObject, "@New", true).gameObject.SetActive(false);
        if (energyData.IsNew)
        {
            AppUtil.FindObjectFromName<RectTransform>(commonIcon.gameObject, "@New", true).gameObject.SetActive(true);
        }

		m_commonIconList[no].name = "icon" + index.ToString();
		commonIcon.name = energyData.EnergyID.ToString();


		commonIcon.Init (energyData
		                 ,(icon) => {
            SEManager.Play("se101");
			var popup = PopupManager.Create<PopupEnergyDetail>("PopupEnergyDetail");
			// When the popup reports back and the energy ID is not 0, the slot's New marker is
			// cleared and its Lock marker follows the energy's current Protect flag.
			popup.Init(icon.EnergyData, () => {
                if (icon.EnergyData.EnergyID != 0)
                {
                    AppUtil.FindObjectFromName<RectTransform>(m_commonIconList[no].gameObject, "@New", true).gameObject.SetActive(false);
                    AppUtil.FindObjectFromName<RectTransform>(m_commonIconList[no].gameObject, "@Lock", true).gameObject.SetActive(icon.EnergyData.Protect);
                }
            });
		}
		,null);
	}
	
}
