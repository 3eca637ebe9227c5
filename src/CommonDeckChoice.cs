/*
 * Fills a team panel with the team's name, number and level, then builds a character icon with
 * event-bonus marks for each member in the panel slot matching its position. Each member's toggle
 * is wired so that switching it on shows that character's three special moves under "Status_set"
 * and records the character and team as the selection. The FIRST-position member starts selected.
 * The edit button plays a sound and runs the caller's callback. GetSelectTeam and
 * GetSelectCharacter read the selection those toggles maintain.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using CodeStage.AntiCheat.ObscuredTypes;
using HERO;

public class CommonDeckChoice : UIBase {
	/// <summary>選択中のチーム情報</summary>
	public TeamData m_selectTeam;

	/// <summary>選択中のキャラ情報</summary>
	public CharacterData m_selectCharacter;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="teamData"></param>
	/// <param name="callback"></param>
	public void Init(TeamData teamData, Action callback = null) {
		// The field is set first because the name, number and level texts below read from it.
		m_selectTeam = teamData;

		// チーム名
		GetComponentFromName<Text>("@TeamName", true).text = m_selectTeam.Name;
		GetComponentFromName<Text>("@TeamNo", true).text = m_selectTeam.TeamNo.ToString();

		// チームレベル
		GetComponentFromName<Text>("@TeamLv", true).text = m_selectTeam.TeamLevel.ToString();

		// Slots 1 to 3 map to Toggle_01 to Toggle_03. A slot with no character has its toggle
		// hidden. A slot with a character leaves its toggle's active state unchanged.
		for (int i = 1; i <= 3; i++) {
			if (teamData.GetCharacterDataFromPosition(i) == null) {
				GetComponentFromName<Toggle>($"Toggle_0{i}", true).gameObject.SetActive(false);
				continue;
			}
		}

		// イベントボーナス取得
		var eventBonusCharaData = EventBonusGetter.GetEventBonusEnergyList();

		// キャラのパネルに値を設定しつつリスナーを登録する
		foreach (var characterData in teamData.CharacterList) {
			// Unity上ではキャラアイコンを構成するプレハブが複数重なっているうえに名前が微妙に違うのでこの名前はあんまり信用できない
			var charaRootPanel = GetComponentFromName<UIBase>($"listitemQuestChara_0{characterData.Position}", true);
			// characterアイコンの取得
			var charaIconRootGameObject = charaRootPanel.GetComponentFromName<RectTransform>("CommonChara_in", true).gameObject;
			// A new icon instance is created under the "CommonChara_in" child of the member's
			// panel on each Init call, and it is then configured from the character data.
			var charaIcon = InstantiatePrefab(charaIconRootGameObject, "CommonChara").GetComponent<CommonCharacterIcon>();
			charaIcon.Init(characterData);
			charaIcon.Rarity = (int)characterData.Rarity;
			charaIcon.IsName = true;

			// イベントマーク設定
			var eventBonusList = m_selectTeam.GetEventBonusEnergyList((int)characterData.Position, eventBonusCharaData);
			charaIcon.SetEventBonus(eventBonusList);

			// The toggle uses the same position suffix as the panel, so position 2 pairs
			// listitemQuestChara_02 with Toggle_02.
			var toggleRectTranform = GetComponentFromName<RectTransform>($"Toggle_0{characterData.Position}", true);
			var toggle = toggleRectTranform.GetComponent<Toggle>();
			// キャラアイコンの選択状態
			toggle.onValueChanged.AddListener((value) => {
				SEManager.Play("se101");
				// キャラ効果スキルの設計
				if (value) {
					SetSkillData(1, characterData, GetComponentFromName<RectTransform>("Status_set", true).gameObject);
					SetSkillData(2, characterData, GetComponentFromName<RectTransform>("Status_set", true).gameObject);
					SetSkillData(3, characterData, GetComponentFromName<RectTransform>("Status_set", true).gameObject);
					m_selectCharacter = characterData;
					m_selectTeam = teamData;
				}
				charaIcon.IsCheck = value;
			});

			// チーム編成時の設定を引き継ぐ
			if ((int)characterData.Position == (int)ePosition.FIRST) {
				charaIcon.IsCheck = true;
				toggleRectTranform.GetComponent<Toggle>().isOn = true;
				SetSkillData(1, characterData, GetComponentFromName<RectTransform>("Status_set", true).gameObject);
				SetSkillData(2, characterData, GetComponentFromName<RectTransform>("Status_set", true).gameObject);
				SetSkillData(3, characterData, GetComponentFromName<RectTransform>("Status_set", true).gameObject);
				m_selectCharacter = characterData;
				m_selectTeam = teamData;
			} else {
				toggleRectTranform.GetComponent<Toggle>().isOn = false;
			}
		}

		// 「チーム編成」ボタン
		var editButton = GetComponentFromName<Button>("@BtnEdit", true);
		// The callback is optional. With null, the button only plays the sound.
		editButton.onClick.AddListener(() => {
			SEManager.Play("se101");
			if (callback != null) callback();
		});
	}

    /// <summary>
    /// チームのスキル情報表示
    /// </summary>
    void SetSkillData(int skillIndex, CharacterData characterData, GameObject targetParnet) {

        // Move indexes 1 to 3 are formatted with "d2", so index 1 looks up "@SpAttack_01" under
        // targetParnet. There are two layouts: if that object has an "@Name" child, the name goes
        // there; otherwise it goes into the object's own Text. In both layouts a missing move
        // clears the text and hides the attribute icon.
        var specialMoveData = characterData.GetSpecialMoveSkillData(skillIndex);
        var spAttack = AppUtil.FindObjectFromName<RectTransform>(targetParnet,$"@SpAttack_{skillIndex.ToString("d2")}");
        var nameText = spAttack.transform.Find("@Name");

        if (nameText != null) {
            if (specialMoveData != null) {
                nameText.GetComponent<Text>().text = specialMoveData.Name;
                var genusIcon = spAttack.transform.Find("@GenusIcon").gameObject;
                // The icon is deactivated, its attribute texture is swapped, and then it is
                // reactivated.
                genusIcon.SetActive(false);
                genusIcon.GetComponent<RawImage>().texture = AttributeManager.GetTexture(specialMoveData.Attr);
                genusIcon.SetActive(true);
            } else {
                nameText.GetComponent<Text>().text = string.Empty;
                spAttack.transform.Find("@GenusIcon").gameObject.SetActive(false);
            }
        } else if (specialMoveData != null) {
            spAttack.GetComponent<Text>().text = specialMoveData.Name;
            var genusIcon = spAttack.transform.Find("@GenusIcon").gameObject;
            genusIcon.SetActive(false);
            genusIcon.GetComponent<RawImage>().texture = AttributeManager.GetTexture(specialMoveData.Attr);
            genusIcon.SetActive(true);
        } else {
            spAttack.GetComponent<Text>().text = string.Empty;
            spAttack.transform.Find("@GenusIcon").gameObject.SetActive(false);
        }
    }

	/// <summary>選択中のチームデータ取得</summary>
	/// <returns></returns>
	public TeamData GetSelectTeam() {
		// Holds the team passed to the last Init call.
		return m_selectTeam;
	}

	/// <summary>選択中のキャラデータ取得</summary>
	/// <returns></returns>
	public CharacterData GetSelectCharacter() {
		// Stays null after Init when no FIRST-position member exists and no toggle has been
		// switched on.
		return m_selectCharacter;
	}
}
