/*
 * Holds one active skill as synced key-value data and builds local skill and energy objects from
 * it. Every constructor fills the synced fields, from JSON, a dictionary or explicit values, and
 * then calls Init. Init builds SkillData and EnergyData and totals StateAbnormalValue.
 */
using System.Collections.Generic;

using UnityEngine;
using HERO;

public class SyncData_ActiveSkill : PhotonSyncData
{
	#region Property

	/// <summary>
	/// Each field is stored under a one-character key; these keys are what the dictionary and JSON
	/// forms carry, so both sides must use the same ones.
	/// </summary>
	public string SyncKey { get { return GetString("0"); } set { SetData("0", value); } }
	public int CN { get { return GetInt("1"); } set { SetData("1", value); } }
	public int LV { get { return GetInt("2"); } set { SetData("2", value); } }
	public int Attr { get { return GetInt("3"); } set { SetData("3", value); } }
	public int EnergyCN { get { return GetInt("4"); } set { SetData("4", value); } }

	#endregion
	#region Variable

	public int StateAbnormalValue = 0;

	HERO.SkillData m_skillData = null;
	public HERO.SkillData SkillData { get { return m_skillData; } }
	HERO.EnergyData m_energyData = null;
	public HERO.EnergyData EnergyData { get { return m_energyData; } }

	#endregion
	#region Constructor

	public SyncData_ActiveSkill(string json)
	{
		UpdateFromJson(json);
		Init();
	}

	public SyncData_ActiveSkill(Dictionary<string, object> obj)
	{
		UpdateFromDictionary(obj);
		Init();
	}

	public SyncData_ActiveSkill(string key, int cn, int lv, int attr)
	{
		this.SyncKey = key;
		this.CN = cn;
		this.LV = lv;
		this.Attr = attr;
		Init();
	}

	public SyncData_ActiveSkill(string key, HERO.SkillData skillData, HERO.EnergyData energyData = null)
	{
		this.SyncKey = key;
		this.CN = skillData.CN;
		this.LV = skillData.LV;
		this.Attr = skillData.Attr;

		if (energyData != null)
		{
			this.EnergyCN = energyData.EnergyCN;
		}
		Init();
	}

	void Init()
	{
		m_skillData = new HERO.SkillData(CN, LV);
		m_skillData.UpdateAttr(Attr);

		// An EnergyCN of 0 means no energy data, and EnergyData then stays null.
		if (EnergyCN != 0)
		{
			m_energyData = new HERO.EnergyData(EnergyCN, 1, 1);
		}

		// Adds the tactics score of each sub-skill's effect type found in the table; for example,
		// scores 3 and 5 give 8, and types not in the table add nothing.
		foreach(var skill in m_skillData.SkillList)
		{
			if(StageCharacter.TacticsStateAbnormalScore.ContainsKey((HERO.SkillEffectType)skill.EffectType))
			{
				StateAbnormalValue += StageCharacter.TacticsStateAbnormalScore[(HERO.SkillEffectType)skill.EffectType];
			}
		}
	}

	#endregion
}
