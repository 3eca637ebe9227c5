/*
 * Sample screen that copies the network energy list and sizes an infinite scroll by row count.
 * EnergyListItem rows read entries back through the static GetEnergyDataFromIndex, which needs
 * Awake to have set the instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using OneP.InfinityScrollView;
using System.Collections.Generic;
using System;
using HERO;
using HERO.Net;

public class EnergyList_SampleScene : UIBase {

    private static EnergyList_SampleScene m_instance;

    public static HERO.EnergyData GetEnergyDataFromIndex(int index) {
		if (index < 0) { return null; }
		if (index >= m_instance.m_energyList.Count) { return null; }

		return m_instance.m_energyList[index];
	}

    private List<HERO.EnergyData> m_energyList;

    IEnumerator Start() {
		m_energyList = new List<HERO.EnergyData>();

        foreach (var energy in HERONetwork.EnergyInfo.EnergyList) {
            m_energyList.Add(energy);
        }

		// Integer division plus one: 12 energies give 12 / 5 + 1 = 3 rows, and 10 energies also
		// give 3.
		GetComponentFromName<InfinityScrollView>("@InfinityScroll", true).Setup(m_energyList.Count / 5 + 1);
	    
		yield return null;
    	
    	yield return FadeManager.FadeIn(0.3f);
	}


    private void Awake()
    {
        m_instance = this;
    }

}
