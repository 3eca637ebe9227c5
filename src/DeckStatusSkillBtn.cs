/*
 * Shows one special-attack slot of a character in one of three states, chosen from the EnergyList
 * entry for the slot index. A valid skill shows its name, SP cost, attribute icon and a background
 * set by its kind. An entry with no usable skill shows the empty panel with BG_03, and a slot with
 * no entry shows the "@Equip" view. The skill UI prefab under "on" is created on the first call
 * and reused later, and the click action is replaced on each Init so it reports the slot index.
 */
using System;
using UnityEngine;

public class DeckStatusSkillBtn : UIBase
{
	/// <summary>
	/// Slot number, 1 to 3 as passed by DeckStatusInfo, also used as the key into EnergyList.
	/// </summary>
	private int m_skillIndex;

	#region 初期化
	public void Init(HERO.CharacterData characterData, int skillIndex, Action<int> onTapThis)
	{
		m_skillIndex = skillIndex;
		HERO.SkillData skill = null;
		var skillData = characterData.EnergyList;
		bool isOn = false;
		// isOn is true whenever the slot has an entry, even if its skill is null or fails
		// IsValidSkill, and this separates the empty-panel state from the unequipped one.
		if (skillData.ContainsKey(m_skillIndex))
		{
			isOn = true;
			skill = skillData[m_skillIndex].SkillData;
		}

		// 必殺技
		var spPanel = GetComponentFromName<RectTransform>("on").gameObject;
		// 初めは子供を持ってない状態なので作成する
		GameObject SPUI = null;
		// The prefab is created only when "on" has no child yet, so calling Init again on the same
		// button does not add copies.
		if (spPanel.transform.childCount == 0)
		{
			SPUI = GameObject.Instantiate(GetObject("listitem_SpAttack_UI") as GameObject, spPanel.transform);
		}
		else
		{
			SPUI = spPanel.transform.GetChild(0).gameObject;
		}

		// Whether the skill can be shown is decided by skill.IsValidSkill for this character, not
		// only by the slot having an entry.
		if (skill != null && skill.IsValidSkill(characterData))
		{
			spPanel.gameObject.SetActive(true);
			GetComponentFromName<RectTransform>("@Equip").gameObject.SetActive(false);

			// 必殺技名表示
			AppUtil.FindObjectFromName<UnityEngine.UI.Text>(spPanel, "@TextAttackName").gameObject.SetActive(true);
			// 属性アイコン表示
			AppUtil.FindObjectFromName<RectTransform>(spPanel, "@IconGenus").gameObject.SetActive(true);
			// 消費MP表示
			AppUtil.FindObjectFromName<RectTransform>(spPanel, "@TextNeedMP").gameObject.SetActive(true);

			// 必殺技名表示
			AppUtil.FindObjectFromName<RectTransform>(spPanel, "@TextAttackName").GetComponent<UnityEngine.UI.Text>().text = skill.Name;
			// 消費MP表示
			AppUtil.FindObjectFromName<RectTransform>(spPanel, "@TextNeedMP").GetComponent<UnityEngine.UI.Text>().text = skill.SP.ToString();
			// 属性アイコン表示
			AppUtil.FindObjectFromName<RectTransform>(spPanel, "@IconGenus").GetComponent<UnityEngine.UI.RawImage>().texture = AttributeManager.GetTexture(skill.Attr);

			// X属性演出表示
			var iconGenus = AppUtil.FindObjectFromName<RectTransform>(spPanel, "@IconGenus").gameObject;
			// onの親オブジェクトに設定を入れているので同じ階層のものを指定する。
			AppUtil.FindObjectFromName<RectTransform>(iconGenus, "on").gameObject.SetActive(false);

			// Attack uses BG_02, Buff uses BG_01, and any other kind uses BG_03 and hides the
			// name, icon and SP, the same look as the empty-panel branch below.
			switch (skill.Kind)
			{
				case HERO.SkillData.KindType.Attack:
					AppUtil.FindObjectFromName<UnityEngine.UI.Image>(spPanel, "@BG_01").gameObject.SetActive(false);
					AppUtil.FindObjectFromName<UnityEngine.UI.Image>(spPanel, "@BG_02").gameObject.SetActive(true);
					AppUtil.FindObjectFromName<UnityEngine.UI.Image>(spPanel, "@BG_03").gameObject.SetActive(false);
					// The count badge appears only when more than one attribute matches, so a
					// count of 3 shows "×3" with the sign drawn at size 16 through rich text.
					if (characterData.GetAttrMatchedCount(skill.Attr) > 1)
					{
						AppUtil.FindObjectFromName<RectTransform>(iconGenus, "on").gameObject.SetActive(true);
						AppUtil.FindObjectFromName<UnityEngine.UI.Text>(iconGenus, "@num").text = "<size=16>×</size>" + characterData.GetAttrMatchedCount(skill.Attr);
					}
					else
					{
						AppUtil.FindObjectFromName<RectTransform>(iconGenus, "on").gameObject.SetActive(false);
					}
					break;
				case HERO.SkillData.KindType.Buff:
					AppUtil.FindObjectFromName<UnityEngine.UI.Image>(spPanel, "@BG_01").gameObject.SetActive(true);
					AppUtil.FindObjectFromName<UnityEngine.UI.Image>(spPanel, "@BG_02").gameObject.SetActive(false);
					AppUtil.FindObjectFromName<UnityEngine.UI.Image>(spPanel, "@BG_03").gameObject.SetActive(false);
					if (characterData.GetAttrMatchedCount(skill.Attr) > 1)
					{
						AppUtil.FindObjectFromName<RectTransform>(iconGenus, "on").gameObject.SetActive(true);
						AppUtil.FindObjectFromName<UnityEngine.UI.Text>(iconGenus, "@num").text = "<size=16>×</size>" + characterData.GetAttrMatchedCount(skill.Attr);
					}
					else
					{
						AppUtil.FindObjectFromName<RectTransform>(iconGenus, "on").gameObject.SetActive(false);
					}
					break;
				default:
					// 空の場合
					AppUtil.FindObjectFromName<UnityEngine.UI.Image>(spPanel, "@BG_01").gameObject.SetActive(false);

					// 必殺技名表示
					AppUtil.FindObjectFromName<UnityEngine.UI.Text>(spPanel, "@TextAttackName").gameObject.SetActive(false);

					AppUtil.FindObjectFromName<UnityEngine.UI.Image>(spPanel, "@BG_02").gameObject.SetActive(false);
					AppUtil.FindObjectFromName<UnityEngine.UI.Image>(spPanel, "@BG_03").gameObject.SetActive(true);

					// 属性アイコン表示
					AppUtil.FindObjectFromName<RectTransform>(spPanel, "@IconGenus").gameObject.SetActive(false);
					// 消費MP表示
					AppUtil.FindObjectFromName<RectTransform>(spPanel, "@TextNeedMP").gameObject.SetActive(false);

					break;
			}
		}
		else if(isOn)
		{
			// スキルがない時もまだ使われていない状態
			spPanel.gameObject.SetActive(true);
			// The slot has an entry but no usable skill, so the panel stays visible in its empty
			// look instead of showing the equip prompt.
			GetComponentFromName<RectTransform>("@Equip").gameObject.SetActive(false);

			// 空の場合
			AppUtil.FindObjectFromName<UnityEngine.UI.Image>(spPanel, "@BG_01").gameObject.SetActive(false);

			// 必殺技名表示
			AppUtil.FindObjectFromName<UnityEngine.UI.Text>(spPanel, "@TextAttackName").gameObject.SetActive(false);

			AppUtil.FindObjectFromName<UnityEngine.UI.Image>(spPanel, "@BG_02").gameObject.SetActive(false);
			AppUtil.FindObjectFromName<UnityEngine.UI.Image>(spPanel, "@BG_03").gameObject.SetActive(true);

			// 属性アイコン表示
			AppUtil.FindObjectFromName<RectTransform>(spPanel, "@IconGenus").gameObject.SetActive(false);
			// 消費MP表示
			AppUtil.FindObjectFromName<RectTransform>(spPanel, "@TextNeedMP").gameObject.SetActive(false);
		}
		else
		{
			// 未装備
			GetComponentFromName<RectTransform>("@Equip").gameObject.SetActive(true);
			// No entry for this index, so only the "@Equip" view is shown.
			spPanel.gameObject.SetActive(false);
		}

		// ボタンを押した時
		GetComponentFromName<ButtonEx>("listitemSpAttack").RemoveAllOnClickAction();
		GetComponentFromName<ButtonEx>("listitemSpAttack").AddOnClickAction(() =>
		{
			onTapThis(m_skillIndex);
		});
	}
	#endregion

}
