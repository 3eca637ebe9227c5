/*
 * Places an HP bar with state icons over one stage character and keeps both current.
 * HPGaugeManager creates the gauge, calls Init to set the attribute icon, and then calls
 * UpdateHPGauge each frame. That method projects the character's head point into UI space, sets
 * the bar, and passes every passive skill to UpdatePassiveIcon. Icons are cloned from the
 * "@StateIcon" template into "@StateIconGrid" and cached per icon path, so skills sharing a path
 * share one icon, and a PassiveIcon handles its stacking and flashing.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

///////////////////////////////////////////////////////////////////////////////////
//
//	HPGauge
//	ステータス表示
//
///////////////////////////////////////////////////////////////////////////////////
public class HPGauge : UIBase
{
	private PassiveIcon passiveIcon;
	private Dictionary<string, GameObject> m_passiveIconCache = null;
	private Dictionary<int, GameObject> m_passiveIcon = null;

	// Init 初期化
	public void Init(SyncData_Character characterSync)
	{
		GetComponentFromName<RawImage>("@AttrIcon").texture = AttributeManager.GetTexture((int)characterSync.Attr);
	}

	// ステータス更新
	public void UpdateHPGauge(StageCharacter stageCharacter)
	{
		if (stageCharacter == null) { return; }
		if (StageCameraManager.Camera == null) { return; }

		Vector3 charaPos = stageCharacter.LookAtTop.position; // キャラクター座標
		Vector3 viewportPos = StageCameraManager.Camera.WorldToViewportPoint(charaPos); // カメラから見た相対座標(0～1)
		Vector3 uiPos = StageUIManager.UICamera.ViewportToWorldPoint(viewportPos); // UIから見たワールド座標に変換

		// ゲージ
		GetComponentFromName<Slider>("@HPBar").value = (float)(int)stageCharacter.CharacterSync.HP / (float)(int)stageCharacter.CharacterSync.HPMax;
		transform.position = uiPos;

		//アイコン状態
		foreach (var i in stageCharacter.CharacterSync.PassiveSkillList)
		{
			UpdatePassiveIcon(i.Value);
		}
	}

	//アイコン
	void UpdatePassiveIcon(SyncData_PassiveSkill skillData)
	{
		if (m_passiveIconCache == null)
		{
			m_passiveIconCache = new Dictionary<string, GameObject>();
		}
		if (string.IsNullOrEmpty(skillData.IconPath))
		{
			return;
		}
		bool bEnable = skillData.IsEnabled;
		// Only skills with ActivateType 0 can show an icon. Any other type is handled like a
		// disabled skill.
		if (skillData.ActivateType != 0)
		{
			bEnable = false;
		}

		if (bEnable)//表示ONの場合
		{
			// 既にアイコンがある場合
			if (!m_passiveIconCache.ContainsKey(skillData.IconPath))
			{ ; }
			else
			{
				// An existing icon for this path is reused and handed to PassiveIcon, which
				// records the skill and updates the stack and flash animations. A cached entry
				// that compares equal to null falls through, and a new icon is created.
				if (m_passiveIconCache[skillData.IconPath] != null)
				{
					if (passiveIcon == null) { passiveIcon = new PassiveIcon(); }
					passiveIcon.Add(skillData, m_passiveIconCache[skillData.IconPath]);
					return;
				}
			}

			// アイコンを作る
			GameObject obj = Instantiate<GameObject>(GetComponentFromName<RawImage>("@StateIcon").gameObject);
			obj.transform.SetParent(GetComponentFromName<GridLayoutGroup>("@StateIconGrid").transform, false);
			obj.GetComponent<RawImage>().texture = IconManager.GetTexture(skillData.IconPath);
			GetComponentFromName<GridLayoutGroup>("@StateIconGrid").gameObject.SetActive(true);
			obj.SetActive(true);
			// A destroyed icon compares equal to null in Unity. After removal, a later enable
			// therefore creates a fresh icon and overwrites this key.
			m_passiveIconCache[skillData.IconPath] = obj;
		}
		else //表示OFFの場合
		{
			if (!m_passiveIconCache.ContainsKey(skillData.IconPath)) { return; }
			if (m_passiveIconCache[skillData.IconPath] == null) { return; }

			if (passiveIcon == null) { passiveIcon = new PassiveIcon(); }

			// While PassiveIcon still lists skills for this path, one skill is removed by key and
			// the icon stays. The icon is destroyed only when none remain. For example, with two
			// listed skills, two disable calls remove both entries, and a later call for a
			// disabled skill destroys the icon.
			if (passiveIcon.SkillDataCount(skillData.IconPath, m_passiveIconCache[skillData.IconPath]) > 0)//ステータスの数が1以上なら
			{
				//ステータスから一つ消す
				passiveIcon.Remove(skillData.Key);
				return;
			}

			//1以下なら
			// アイコンを消す
			GameObject.Destroy(m_passiveIconCache[skillData.IconPath]);
		}
	}

	void UpdatePassiveIcon(StageCharacter stageCharacter, int effectType)
	{
		UpdatePassiveIcon(effectType, stageCharacter.CharacterSync.IsPassiveSkill(effectType));
	}

	// 効果種別ごとのアイコン
	void UpdatePassiveIcon(int effectType, bool bPassive)
	{
		if (m_passiveIcon == null)
		{
			m_passiveIcon = new Dictionary<int, GameObject>();
		}
		if (bPassive)
		{
			// 既にアイコンがある場合
			if (!m_passiveIcon.ContainsKey(effectType))
			{ ; }
			else
			{
				if (m_passiveIcon[effectType] != null)
				{
					return;
				}
			}

			//アイコン生成
			GameObject obj = Instantiate<GameObject>(GetComponentFromName<RawImage>("@StateIcon").gameObject);

			obj.transform.SetParent(GetComponentFromName<GridLayoutGroup>("@StateIconGrid").transform, false);
			GetComponentFromName<GridLayoutGroup>("@StateIconGrid").gameObject.SetActive(true);

			obj.SetActive(true);
			// Unlike the path-keyed icons, these clones keep the template's texture and are stored
			// in m_passiveIcon by effect type.
			m_passiveIcon[effectType] = obj;
		}
		else
		{
			// アイコンを消す
			if (!m_passiveIcon.ContainsKey(effectType)) { return; }
			if (m_passiveIcon[effectType] == null) { return; }
			GameObject.Destroy(m_passiveIcon[effectType]);
		}
	}
}
