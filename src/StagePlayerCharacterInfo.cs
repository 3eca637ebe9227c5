/*
 * Shows one character's status item: HP gauge, SP text, plus-ultra gauge, tactic name and a paged
 * grid of passive-skill icons. LateUpdate refreshes all of them each frame from the
 * SyncData_Character given to Init. Each passive icon is cloned from a template once per icon path
 * and cached by that path. When a cached icon is reused, the skill is registered with PassiveIcon.
 * On removal, the icon object is destroyed only when PassiveIcon.SkillDataCount reports nothing
 * for it. The grid shows four icons per page and turns the page every three seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

public class StagePlayerCharacterInfo : UIBase
{
	/// <summary>
	/// Created lazily on first use in UpdatePassiveIcon.
	/// </summary>
	private PassiveIcon passiveIcon;
	
	private SyncData_Character m_characterSync;
	
	/// <summary>
	/// Maps an icon path to its cloned icon. Destroyed icons remain as entries that compare equal
	/// to null; the counting loops skip them, and a later activation replaces them.
	/// </summary>
	private Dictionary<string, GameObject> m_passiveIconCache;
	
	private int m_passiveIconPageNow;
	
	private int m_passiveIconPageMax;
	
	private float m_passiveIconPageTime;
	
	public void Init(SyncData_Character characterSync)
	{
		m_characterSync = characterSync;
		// The gauge button sends plus ultra only when a character with a StageCharacter is set and
		// IsPlusUltrable is true.
		GetComponentFromName<Button>("PUGauge_set", true).onClick.AddListener(()=>{
			if(m_characterSync == null)
				return;
			
			if(m_characterSync.StageCharacter == null)
				return;
				
			if(!m_characterSync.StageCharacter.IsPlusUltrable)
				return;
				
			m_characterSync.StageCharacter.PlusUltraSend();
		});
		(GetComponentFromName<RawImage>("@IconGenus", true).gameObject).AddComponent<StagePlayerAttributeIcon>().Init(m_characterSync, (int)m_characterSync.Attr);
	}
	
	void LateUpdate()
	{		
		if(m_characterSync == null)
			return;
		
		ObscuredInt hp = m_characterSync.HP;
		ObscuredInt hpMax = m_characterSync.HPMax;
		
		// HP fraction for the gauge; for example, 300 of 1200 gives 0.25.
		float hpRate = (float)(int)hp / (float)(int)hpMax;
		
		GetComponentFromName<Image>("@HpGauge", true).fillAmount = hpRate;
		
		float sp = m_characterSync.SP;
		float spMax = m_characterSync.SPMax;
		
		GetComponentFromName<Text>("@TextSP", true).text = string.Format("{0}/{1}", (int)sp, (int)spMax);
		
		// The max marker follows IsPlusUltraMax for an enabled character and is hidden otherwise.
		if(m_characterSync.IsEnabled == true){
			GetComponentFromName<Image>("@SMASHGauge_Max", true).gameObject.SetActive(m_characterSync.IsPlusUltraMax);
		} else {
			GetComponentFromName<Image>("@SMASHGauge_Max", true).gameObject.SetActive(m_characterSync.IsEnabled);
		}
		GetComponentFromName<Image>("@SMASHGauge", true).fillAmount = m_characterSync.PlusUltra;
		
		GetComponentFromName<Text>("@Strategy", true).text = StageCharacter.GetTacticsName((StageCharacter.Tactics)(int)m_characterSync.Tactics);
	
		if(m_passiveIconCache == null){
			m_passiveIconCache = new Dictionary<string, GameObject>();
		}
	
		foreach(KeyValuePair<string, SyncData_PassiveSkill> kv in m_characterSync.PassiveSkillList)
		{
			SyncData_PassiveSkill skillData = kv.Value;
			
			UpdatePassiveIcon(skillData);
		}
		
		int iconCount = 0;
		foreach(GameObject cacheIcon in m_passiveIconCache.Values)
		{
			if(cacheIcon == null)
				continue;
			
			iconCount++;
		}

		// Last page index at four icons per page: 9 icons give (9-1)/4 = 2, so pages 0 to 2. With
		// 0 icons, integer division gives 0.
		m_passiveIconPageMax = (iconCount - 1) / 4;
		
		m_passiveIconPageTime += Time.deltaTime;
		
		// The page advances after 3 seconds of accumulated frame time and wraps to 0 after the
		// last page.
		if(m_passiveIconPageTime >= 3f)
		{
			m_passiveIconPageNow++;
			m_passiveIconPageTime = 0;
		}
		
		if(m_passiveIconPageNow > m_passiveIconPageMax)
			m_passiveIconPageNow = 0;
		
		int showIcon = 0;
		foreach(GameObject cacheIcon in m_passiveIconCache.Values)
		{
			if(cacheIcon == null)
				continue;
			
			// Icons are assigned to pages in cache enumeration order, counting only live icons, so
			// the fifth live icon lands on page 1.
			int page = showIcon / 4;
			showIcon++;
			
			cacheIcon.gameObject.SetActive(page == m_passiveIconPageNow);
		}
	}
	
	private void UpdatePassiveIcon(SyncData_PassiveSkill skillData)
	{
		if(string.IsNullOrEmpty(skillData.IconPath))
			return;
		
		// Only enabled skills of the Passive activate type get an icon; every other skill takes
		// the removal path.
		bool newActive = skillData.IsEnabled;
		if(skillData.ActivateType != HERO.SkillData.ActivateTypeEnum.Passive)
			newActive = false;
		
		if(newActive)
		{
			// A live cached icon for this path is reused and the skill is registered against it,
			// instead of cloning another.
			if(m_passiveIconCache.ContainsKey(skillData.IconPath))
			{
				if(m_passiveIconCache[skillData.IconPath]!=null)
				{
					if(passiveIcon==null)passiveIcon=new PassiveIcon();
					passiveIcon.Add(skillData,m_passiveIconCache[skillData.IconPath]);
					return;
				}
			}
			// Clones the "@StateIcon" template into the grid, keeping its local layout (SetParent
			// with false), and makes sure the grid is shown.
			GameObject iconObject = Instantiate(GetComponentFromName<RawImage>("@StateIcon", true).gameObject);
			iconObject.transform.SetParent(GetComponentFromName<GridLayoutGroup>("@StateIconGrid", true).transform, false);
			iconObject.GetComponent<RawImage>().texture = IconManager.GetTexture(skillData.IconPath);
			GetComponentFromName<GridLayoutGroup>("@StateIconGrid", true).gameObject.SetActive(true);
			iconObject.SetActive(true);
			
			m_passiveIconCache[skillData.IconPath] = iconObject;
		} else {
			if(m_passiveIconCache.ContainsKey(skillData.IconPath) == false)
				return;
			
			if(m_passiveIconCache[skillData.IconPath] == null)
				return;
				
			if(passiveIcon == null)passiveIcon=new PassiveIcon();
			// When PassiveIcon.SkillDataCount reports entries for this path and object, only this
			// skill's key is removed from PassiveIcon. Otherwise the icon object itself is
			// destroyed.
			if(passiveIcon.SkillDataCount(skillData.IconPath,m_passiveIconCache[skillData.IconPath])>0)
			{
				passiveIcon.Remove(skillData.Key);
			} else {
				Destroy(m_passiveIconCache[skillData.IconPath]);
			}
		}
	}
}
