/*
 * Lets the player copy a character's equipment from another team into one position of the team
 * being edited. Init fixes the target team and position, then shows a different one of the five
 * teams. Arrow buttons cycle through the other teams, and SetData redraws up to three slots each
 * time. m_equips is a working copy of the target team's equipment: a Copy click runs CheckCopy,
 * which goes through character and energy conflict checks and popups and edits m_equips. If the
 * player confirms, m_equips goes to TeamEdit.ExecCopy; if not, CreateEquipData rebuilds it.
 * CreateEquipData must run before any copy, because every check reads m_equips.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net;

/// <summary>
/// キャラクターコピー.
/// </summary>
public class PopupCharacterCopy : UIBase
{
	/// <summary> 編成No. </summary>
	private int m_selectedTeamNo = 0;

	/// <summary> 編成タイプ. </summary>
	private int m_editType = 0;

	/// <summary> 選択されたポジション. </summary>
	private int m_selectedPosition = default;

	/// <summary> ポジション. </summary>
	private int m_position = default;

	/// <summary> 表示中の編成データ. </summary>
	private TeamData m_teamData = default;

	/// <summary> 選択されている編成データ. </summary>
	private TeamData m_selectedTeamData = default;

	/// <summary> エキップデータ. </summary>
	private HERO.Net.ReqTeamBuild.Equip[] m_equips = default;

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="teamNo">編成No.</param>
	/// <param name="editType">編成タイプ.</param>
	/// <param name="position">position.</param>
	public void Init(int teamNo, int editType, int position)
	{
		m_selectedTeamNo = teamNo;
		m_editType = editType;
		m_selectedPosition = position;

		// The shown team starts one past the target and wraps past 5 to 1. For target 5 this gives
		// 6, then 1, so the popup never opens on the team being edited.
		int teamNo1 = m_selectedTeamNo + 1;

		if (teamNo1 > 5)
		{
			teamNo1 = 1;
		}

		// m_selectedTeamData is the copy destination and stays fixed; m_teamData is the copy
		// source and changes with the arrows.
		m_selectedTeamData = HERONetwork.TeamInfo.GetDataFromTeamNo(teamNo, editType);
		m_teamData = HERONetwork.TeamInfo.GetDataFromTeamNo(teamNo1, editType);

		// 閉じるボタン
		this.GetComponentFromName<Button>("@SelectCancel").onClick.AddListener(() =>
		{
			SEManager.Play("se102");

			Destroy(this.gameObject);
		});

		// 左矢印
		this.GetComponentFromName<Button>("@TeamLeft").onClick.AddListener(() =>
		{
			SEManager.Play("se105");

			// Steps down one team, skipping the target team; wrapping below 1 lands on 5, or on 4
			// when 5 is the target. Example: with target 1 and shown team 2, this gives 1, which
			// is skipped to 0 and then wrapped to 5.
			int ttNo = m_teamData.TeamNo - 1;

			if (ttNo == m_selectedTeamNo)
			{
				ttNo--;
			}

			if (ttNo <= 0)
			{
				ttNo = 5;

				if (ttNo == m_selectedTeamNo)
				{
					ttNo--;
				}
			}

			m_teamData = HERONetwork.TeamInfo.GetDataFromTeamNo(ttNo, m_editType);

			// Each team change redraws the slots, the marker and the tabs in the same order as
			// Init does.
			SetData(m_teamData);

			MarkerToggleChange();

			ChangeTab();
		});

		// 右矢印
		this.GetComponentFromName<Button>("@TeamRight").onClick.AddListener(() =>
		{
			SEManager.Play("se105");

			// Mirror of the left arrow: with target 1 and shown team 5, this gives 6, which wraps
			// to 1 and is then skipped to 2.
			int ttNo = m_teamData.TeamNo + 1;

			if (ttNo == m_selectedTeamNo)
			{
				ttNo++;
			}

			if (ttNo > 5)
			{
				ttNo = 1;

				if (ttNo == m_selectedTeamNo)
				{
					ttNo++;
				}
			}

			m_teamData = HERONetwork.TeamInfo.GetDataFromTeamNo(ttNo, m_editType);

			SetData(m_teamData);

			MarkerToggleChange();

			ChangeTab();
		});

		// タブ切替
		for (int i = 1; i <= 4; i++)
		{
			// Toggles 01 to 04 under TabSet choose which Tab_0n section ChangeTab shows in every
			// slot; only the turn-on event plays a sound and redraws.
			AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("TabSet").gameObject, "0" + i).onValueChanged.AddListener(delegate (bool isOn)
			{
				if (isOn)
				{
					SEManager.Play("se105");

					ChangeTab();
				}
			});
		}

		// The working copy is built before the first SetData, and every later check and copy edits
		// it rather than the team data.
		CreateEquipData();

		SetData(m_teamData);

		MarkerToggleChange();

		ChangeTab();
	}

	/// <summary>
	/// 編成データセット.
	/// </summary>
	/// <param name="teamData">編成データ.</param>
	private void SetData(TeamData teamData)
	{
		this.GetComponentFromName<Text>("@TeamNo").text = teamData.TeamNo.ToString();
		this.GetComponentFromName<Text>("@TeamLv").text = teamData.TeamLevel.ToString();
		this.GetComponentFromName<Text>("@TeamName").text = teamData.Name;

		// Covers slots 1 to 3; in edit type 2 only slot 1 is kept and the sidekick slots are
		// hidden.
		for (int i = 1; i < 4; i++)
		{
			GameObject go = this.GetComponentFromName<RectTransform>("listitem_CharaCopy0" + i).gameObject;

			// サイドキック枠扱い
			if (m_editType == 2 && i != 1)
			{
				go.SetActive(false);
			}
			else
			{
				// Each slot is first reset to the filled state, because SetData is reused on the
				// same objects whenever the shown team changes.
				AppUtil.FindObjectFromName<Text>(go, "@Not").gameObject.SetActive(false);
				AppUtil.FindObjectFromName<Button>(go, "@Copy").gameObject.SetActive(true);

				var commonChara = AppUtil.FindObjectFromName<CommonCharacterIcon>(go, "CommonChara");
				commonChara.gameObject.SetActive(true);

				// An empty position shows the @Not label and hides the icon and the Copy button.
				if (teamData.GetCharacterDataFromPosition(i) == null)
				{
					AppUtil.FindObjectFromName<Text>(go, "@Not").gameObject.SetActive(true);
					AppUtil.FindObjectFromName<Button>(go, "@Copy").gameObject.SetActive(false);

					commonChara.gameObject.SetActive(false);
				}
				else
				{
					//コピー元と編集チームが同じものは押せないようにする
					if (teamData.TeamNo == m_selectedTeamNo)
					{
						AppUtil.FindObjectFromName<Button>(go, "@Copy").gameObject.SetActive(false);
					}
					else
					{
						AppUtil.FindObjectFromName<Button>(go, "@Copy").gameObject.SetActive(true);
					}
					CharacterData character = teamData.GetCharacterDataFromPosition(i);
					EquipData equip = teamData.GetEquipDataFromPosition(i);

					commonChara.Init(character);
					commonChara.Rarity = (int)character.Rarity;
					// IsTeam marks a character whose CharacterCN is already somewhere in the
					// target team.
					commonChara.IsTeam = (m_selectedTeamData.CharacterList.Find(val => val.CharacterCN == character.CharacterCN) != null);

					AppUtil.FindObjectFromName<Text>(go, "@HP").text = character.HP.ToString();
					AppUtil.FindObjectFromName<Text>(go, "@SP").text = character.SP.ToString();
					AppUtil.FindObjectFromName<Text>(go, "@ATK").text = character.Atk.ToString();
					AppUtil.FindObjectFromName<Text>(go, "@DEF").text = character.Def.ToString();
					AppUtil.FindObjectFromName<Text>(go, "@HIT").text = character.Hit.ToString();
					AppUtil.FindObjectFromName<Text>(go, "@AVO").text = character.Avo.ToString();
					AppUtil.FindObjectFromName<Text>(go, "@LUK").text = character.Luk.ToString();

					GameObject emptySet = AppUtil.FindObjectFromName<RectTransform>(go, "empty_set").gameObject;

					// Sockets are named Energy_01 to Energy_10, with "d2" padding the number. Each
					// socket is reset: an icon left by an earlier SetData is destroyed, then the
					// socket shows as locked with the rarity needed to open it, or as an empty
					// frame when j is within the character's EquipMax.
					for (int j = 1; j <= 10; j++)
					{
						GameObject energySocket = AppUtil.FindObjectFromName<Image>(emptySet, "Energy_" + j.ToString("d2")).gameObject;

						if (AppUtil.FindObjectFromName<CommonIcon>(energySocket, "CommonIcon") != null)
						{
							Destroy(AppUtil.FindObjectFromName<CommonIcon>(energySocket, "CommonIcon").gameObject);
						}

						GameObject unopened = AppUtil.FindObjectFromName<Image>(energySocket, "@Unopened").gameObject;
						unopened.SetActive(true);
						AppUtil.FindObjectFromName<Image>(energySocket, "@EmptyFrame").gameObject.SetActive(false);
						AppUtil.FindObjectFromName<RectTransform>(unopened, "@Conditions").anchoredPosition = Vector2.zero;
						AppUtil.FindObjectFromName<Text>(unopened, "@Conditions").text = "★"+GetEquipRarity(j, character) + "<size=24>で\n開放 </size>";

						if (j <= character.EquipMax)
						{
							AppUtil.FindObjectFromName<Image>(energySocket, "@Unopened").gameObject.SetActive(false);
							AppUtil.FindObjectFromName<Image>(energySocket, "@EmptyFrame").gameObject.SetActive(true);
						}
					}

					// EnergyList keys are socket numbers 1 to 10, matching the socket names; each
					// fitted energy gets a centred CommonIcon, and both frames are hidden.
					foreach (KeyValuePair<int, EnergyData> energy in equip.EnergyList)
					{
						GameObject energySocket = AppUtil.FindObjectFromName<Image>(emptySet, "Energy_" + energy.Key.ToString("d2")).gameObject;
						GameObject obj = Instantiate(GetObject("CommonIcon") as GameObject, energySocket.transform);
						obj.name = "CommonIcon";
						obj.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
						obj.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);

						CommonIcon icon = obj.GetComponent<CommonIcon>();
						icon.Init(energy.Value, null, null);

						// The equipped marker appears only when another team is shown and the
						// energy's ID is already fitted somewhere in the target team, which is the
						// case CheckEnergy later handles.
						icon.VisibleEquipment = (m_selectedTeamNo != teamData.TeamNo && IsEquipEnergy(energy.Value.EnergyID));
						icon.VisibleLock = energy.Value.Protect;
						AppUtil.FindObjectFromName<Image>(energySocket, "@Unopened").gameObject.SetActive(false);
						AppUtil.FindObjectFromName<Image>(energySocket, "@EmptyFrame").gameObject.SetActive(false);
					}

					AppUtil.FindObjectFromName<Text>(go, "@CharaSkill").text = character.SkillCharacter.Detail;
					AppUtil.FindObjectFromName<Text>(go, "@CharaSkillName").text = character.SkillCharacter.Name;
					AppUtil.FindObjectFromName<Text>(go, "@SkillBonus").text = character.SkillPassiveListStr;

					// pos copies i because a lambda inside a for loop captures the single loop
					// variable, which would read 4 by the time the button is clicked.
					int pos = i;
					// Listeners are cleared first because SetData adds one on every redraw;
					// without this, one click would run CheckCopy once for each earlier redraw.
					AppUtil.FindObjectFromName<Button>(go, "@Copy").onClick.RemoveAllListeners();
					AppUtil.FindObjectFromName<Button>(go, "@Copy").onClick.AddListener(() =>
					{
						CheckCopy(pos);
					});

					// Copy is disabled when the target position is a sidekick and this character
					// is the target team's leader, since copying would place the same character
					// twice.
					AppUtil.FindObjectFromName<Button>(go, "@Copy").interactable = true;
					CharacterData selectionTeamChara0 = m_selectedTeamData.GetCharacterDataFromPosition(1);
					//選択している編成がリーダー以外
					//現在表示させている編成との重複になるため
					if (m_selectedPosition != 1 && selectionTeamChara0.CharacterCN == character.CharacterCN)
					{
						AppUtil.FindObjectFromName<Button>(go, "@Copy").interactable = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// 装備枠の開放に必要なレアリティの取得.
	/// </summary>
	/// <param name="equip_no">装備枠No.</param>
	/// <param name="characterData">キャラクターデータ.</param>
	/// <returns>レアリティ.</returns>
	private int GetEquipRarity(int equip_no, CharacterData characterData)
	{
		// Returns the rarity of the first master entry, in list order, whose equip_max covers the
		// socket, or 0 when none does. Example: entries (rarity 3, equip_max 4) then (rarity 4,
		// equip_max 6) give 4 for socket 5.
		List<HERO.Net.Master.MstModel.ModelRarity> modelRarities = HERO.Net.Master.MasterDataManager.Master.m_model.GetAllRarityDataFromCN(characterData.ModelData.ModelCN);

		foreach(HERO.Net.Master.MstModel.ModelRarity modelRarity in modelRarities)
		{
			if(modelRarity.equip_max >= equip_no)
			{
				return modelRarity.rarity;
			}
		}

		return 0;
	}

	/// <summary>
	/// タブの切り替え.
	/// </summary>
	private void ChangeTab()
	{
		int max = 4;

		// Multi (edit type 2) has only slot 1.
		if (m_editType == 2)
		{
			max = 2;
		}

		// The loop bound is exclusive, so a max of 4 covers slots 1 to 3 and a max of 2 covers
		// slot 1.
		for (int i = 1; i < max; i++)
		{
			var go = GetComponentFromName<RectTransform>("listitem_CharaCopy0" + i).gameObject;

			for (int j = 1; j <= 4; j++)
			{
				// All four tabs are hidden first; a slot with no character keeps them hidden, and
				// any other slot shows only the tab whose TabSet toggle is on.
				AppUtil.FindObjectFromName<RectTransform>(go, "Tab_0" + j).gameObject.SetActive(false);

				if (m_teamData.GetCharacterDataFromPosition(i) == null)
				{
					continue;
				}

				if (AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("TabSet").gameObject, "0" + j).isOn)
				{
					AppUtil.FindObjectFromName<RectTransform>(go, "Tab_0" + j).gameObject.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// コピーしようとしているエナジーがすでに他の箇所にセットされているか確認.
	/// </summary>
	/// <param name="position">コピー先のポジション.</param>
	private void CheckCopy(int position)
	{
		// m_position is the source position in the shown team, and SetCopyData and
		// SetEquipDataRemoveOther read it later.
		m_position = position;

		// Edit type 2 has a single slot, so the character and energy checks are skipped and the
		// copy goes straight to confirmation.
		if (m_editType == 2)
		{
			SEManager.Play("se101");

			SetCopyData();

			ShowConfirmCopy();
		}
		else
		{
			CheckChara();
		}
	}

	/// <summary>
	/// チェック.
	/// </summary>
	private void CheckChara()
	{
		CharacterData character = m_teamData.GetCharacterDataFromPosition(m_position);
		EquipData equip = m_teamData.GetEquipDataFromPosition(m_position);

		// Looks for the source character in the target team by CharacterCN. A match at the target
		// position is ignored, since that slot will be overwritten. A match at the leader blocks
		// the copy, and a match at a sidekick asks to remove it. Only the first match at another
		// position is acted on.
		foreach (CharacterData tocharacter in m_selectedTeamData.CharacterList)
		{
			if (tocharacter.CharacterCN == character.CharacterCN)
			{
				if (tocharacter.Position == m_selectedPosition)
				{
					continue;
				}
				if (tocharacter.Position == 1)
				{
					SEManager.Play("se102");
					//リーダーと一緒だったらコピーできない
					PopupManager.Create<PopupOK>("PopupOK").Init("リーダーに編成中の為コピーできません。");
				}
				else
				{
					SEManager.Play("se101");

					ShowConfirmCharacter(equip, tocharacter.Position, character.Name);
				}
				return;
			}
		}

		// No other position holds this character, so energy conflicts are checked next.
		SEManager.Play("se101");

		CheckEnergy(equip);
	}

	/// <summary>
	/// 選択中の編成に装備の所持者のエナジーをセットしているかをチェック.
	/// </summary>
	/// <param name="id">エナジーID</param>
	/// <returns>装備の所持者のエナジーをセットしているか.</returns>
	private bool IsEquipEnergy(int id)
	{
		// Reads the target team's stored equipment rather than m_equips, so edits made during a
		// copy do not change the markers.
		for (int i = 1; i < 4; i++)
		{
			EquipData equip = m_selectedTeamData.GetEquipDataFromPosition(i);

			if (equip == null)
			{
				continue;
			}

			if (equip.EnergyIDList.ContainsValue(id))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// エナジーのチェック.
	/// </summary>
	/// <param name="equipData"></param>
	private void CheckEnergy(EquipData equipData)
	{
		bool isExist = false;

		// Checks every position in m_equips except the target for a non-zero energy ID that the
		// source also holds. Using m_equips means a slot emptied by RemoveCharacter no longer
		// counts, and zero is excluded because it marks an empty socket.
		for (int i = 1; i < 4; i++)
		{
			int index = i - 1;

			//オーバーライトするポジションはスキップ
			if (m_selectedPosition == i)
			{
				continue;
			}

			for (int j = 0; j < 10; j++)
			{
				if (equipData.EnergyIDList.ContainsValue(m_equips[index].GetEnergyID(j)) && m_equips[index].GetEnergyID(j) != 0)
				{
					isExist = true;
					break;
				}
			}
			if (isExist)
			{
				break;
			}
		}

		// A conflict lets the player choose how to resolve it; otherwise the source is copied as
		// it is.
		if (isExist)
		{
			ShowConfirmEnergy();
		}
		else
		{
			SetCopyData();

			ShowConfirmCopy();
		}
	}

	/// <summary>
	/// 確認ポップアップ(キャラがいる場合の表示).
	/// </summary>
	/// <param name="equipData">エキップデータ.</param>
	/// <param name="position">ポジション.</param>
	/// <param name="name">名称.</param>
	private void ShowConfirmCharacter(EquipData equipData, int position, string name)
	{
		// Sidekick numbers are the position minus one, so position 3 reads as sidekick 2.
		string message = string.Format("サイドキック{0}に{1}が編成されています。\nはずして編成しますか?", position - 1, name);

		PopupManager.Create<PopupYN>("PopupYN").Init(message, delegate
		{
			// On yes, the duplicate's slot is cleared in m_equips and the energy check runs again
			// on the updated copy.
			RemoveCharacter(position);

			CheckEnergy(equipData);
		});
	}

	/// <summary>
	/// 確認ポップアップ(エナジーが他の箇所にセットされている場合).
	/// </summary>
	private void ShowConfirmEnergy()
	{
		GameObject obj = Instantiate(GetObject("PopupConfirmEnergy") as GameObject, TeamEdit.PopupRoot);

		// The popup reports the chosen EnergyRemove to SetEnergyData, which finishes the copy data
		// and asks for final confirmation.
		obj.GetComponent<PopupConfirmEnergy>().Init(SetEnergyData);
	}

	/// <summary>
	/// 確認ポップアップ.
	/// </summary>
	private void ShowConfirmCopy()
	{
		string message = "コピーを実行します。\nよろしいですか?";

		// Declining rebuilds m_equips from the target team, dropping changes made by
		// RemoveCharacter and SetCopyData so that a later attempt starts over.
		PopupManager.Create<PopupYN>("PopupYN").Init(message, delegate {
			// はいボタン
			TeamEdit.ExecCopy(m_equips);
		}, delegate {
			// いいえボタン
			CreateEquipData();
		});
	}

	/// <summary>
	/// エキップのセット.
	/// </summary>
	/// <param name="energyRemove">エナジーの外し方.</param>
	private void SetEnergyData(EnergyRemove energyRemove)
	{
		// OTHER strips the shared energies from the other positions and copies all of the source's
		// energies. COPY leaves the other positions alone and copies the source without the shared
		// energies. Any other value changes nothing before the confirmation.
		switch (energyRemove)
		{
			case EnergyRemove.OTHER:
				SetEquipDataRemoveOther();
				SetCopyData();
				break;
			case EnergyRemove.COPY:
				SetCopyData(true);
				break;
		}

		ShowConfirmCopy();
	}

	/// <summary>
	/// マーカートグルの切り替え.
	/// </summary>
	private void MarkerToggleChange()
	{
		// Clears the group, then turns on the @Team toggle whose number matches the shown team.
		this.GetComponentFromName<ToggleGroup>("@MarkerToggle").SetAllTogglesOff();
		this.GetComponentFromName<Toggle>("@Team" + m_teamData.TeamNo).isOn = true;
	}

	/// <summary>
	/// キャラクター削除.
	/// </summary>
	/// <param name="position">ポジション.</param>
	private void RemoveCharacter(int position)
	{
		// Positions are 1-based while m_equips is 0-based. The slot keeps its position but loses
		// its model, attribute and energies.
		int index = position - 1;

		m_equips[index].model_id = 0x00;
		m_equips[index].position = position;
		m_equips[index].attr = 0;
		m_equips[index].ClearEnergy();
	}

	/// <summary>
	/// 装備データの削除.
	/// </summary>
	private void SetEquipDataRemoveOther()
	{
		EquipData equipData = m_teamData.GetEquipDataFromPosition(m_position);

		for (int i = 1; i < 4; i++)
		{
			//オーバーライトするポジションはスキップ
			if (m_selectedPosition == i)
			{
				continue;
			}

			int index = i - 1;

			// Zeroes each socket in the other positions whose ID appears in the source equipment;
			// the target position is skipped because SetCopyData overwrites it.
			for (int j = 0; j < 10; j++)
			{
				if (equipData.EnergyIDList.ContainsValue(m_equips[index].GetEnergyID(j)))
				{
					m_equips[index].SetEnergyID(j, 0);
				}
			}
		}
	}

	/// <summary>
	/// コピーデータをセットする.
	/// </summary>
	/// <param name="isExistRemove"></param>
	private void SetCopyData(bool isExistRemove = false)
	{
		EquipData equipData = m_teamData.GetEquipDataFromPosition(m_position);

		int index = m_selectedPosition - 1;

		m_equips[index].model_id = equipData.ModelID;
		m_equips[index].position = m_selectedPosition;
		m_equips[index].attr = equipData.Attr;

		// EnergyIDList is keyed by socket 1 to 10, while SetEnergyID takes 0 to 9.
		for (int i = 0; i < 10; i++)
		{
			m_equips[index].SetEnergyID(i, equipData.EnergyIDList[i + 1]);
		}

		if (isExistRemove) {
			// A copy of the source list is filtered so that any socket whose ID is found in
			// another position of m_equips becomes 0. Example: if source socket 3 holds ID 50 and
			// position 2 holds 50 in any socket, target socket 3 is set to 0.
			Dictionary<int, int> baseEnergyList = new Dictionary<int, int>(equipData.EnergyIDList);

			//リムーブチェック
			for (int i = 1; i < 4; i++)
			{
				//オーバーライトするポジションはスキップ
				if (m_selectedPosition == i)
				{
					continue;
				}

				foreach (var energy in equipData.EnergyIDList)
				{
					for (int j = 0; j < 10; j++)
					{
						if (energy.Value == m_equips[i - 1].GetEnergyID(j))
						{
							baseEnergyList[energy.Key] = 0;
						}
					}
				}
			}

			for (int i = 0; i < 10; i++)
			{
				m_equips[index].SetEnergyID(i, baseEnergyList[i + 1]);
			}
		}

		// The attribute is rechecked after the energies change.
		SetAttr();
	}

	/// <summary>
	/// エキップデータの生成.
	/// </summary>
	private void CreateEquipData()
	{
		// Edit type 1 builds three entries from the target team, one per position, and an empty
		// position gets an entry with only its position set. Other types build one entry from
		// position 1.
		if (m_editType == 1)
		{
			m_equips = new HERO.Net.ReqTeamBuild.Equip[3];

			for (int i = 1; i < 4; i++)
			{
				HERO.Net.ReqTeamBuild.Equip equip = new HERO.Net.ReqTeamBuild.Equip();

				if (m_selectedTeamData.GetEquipDataFromPosition(i) != null)
				{
					EquipData equipData = m_selectedTeamData.GetEquipDataFromPosition(i);
					equip.model_id = equipData.ModelID;
					equip.position = equipData.Position;
					equip.attr = equipData.Attr;

					for (int j = 0; j < 10; j++)
					{
						equip.SetEnergyID(j, equipData.EnergyIDList[j + 1]);
					}
				}
				else
				{
					equip.position = i;
				}
				m_equips[i - 1] = equip;
			}
		}
		else
		{
			m_equips = new HERO.Net.ReqTeamBuild.Equip[1];

			HERO.Net.ReqTeamBuild.Equip equip = new HERO.Net.ReqTeamBuild.Equip();

			if (m_selectedTeamData.GetEquipDataFromPosition(1) != null)
			{
				EquipData equipData = m_selectedTeamData.GetEquipDataFromPosition(1);
				equip.model_id = equipData.ModelID;
				equip.position = equipData.Position;
				equip.attr = equipData.Attr;

				for (int j = 0; j < 10; j++)
				{
					equip.SetEnergyID(j, equipData.EnergyIDList[j + 1]);
				}
			}
			m_equips[0] = equip;
		}
	}

	/// <summary>
	/// 属性の計算.
	/// </summary>
	private void SetAttr()
	{
		// Edit type 2 leaves attributes unchanged.
		if (m_editType == 2)
		{
			return;
		}

		for (int i = 1; i < 4; i++)
		{
			EnergyData energy = null;
			Dictionary<int, int> attrCnt = new Dictionary<int, int>();
			int max = 0;

			for (max = 0; max < 5; max++)
			{
				attrCnt[max + 1] = 0;
			}

			int index = i - 1;

			// Counts attributes 1 to 5 over the slot's energies; IDs with no energy data, such as
			// those of empty sockets, are not counted.
			for (int j = 0; j < 10; j++)
			{
				energy = HERONetwork.EnergyInfo.GetDataFromID(m_equips[index].GetEnergyID(j));
				if (energy != null)
				{
					attrCnt[energy.Attr]++;
				}
			}
			// The attribute is kept while at least one energy matches it. Otherwise the most
			// common attribute is taken, a tie goes to the first one met because the test is
			// strict, and 0 results if the slot has no energies. Example: attribute 2 with counts
			// 1:2 and 3:4, and none of 2, becomes 3.
			if (m_equips[index].attr == 0 || attrCnt[m_equips[index].attr] == 0)
			{
				int attr = 0;
				int count = 0;
				foreach (KeyValuePair<int, int> attrValue in attrCnt)
				{
					if (attrValue.Value > count)
					{
						attr = attrValue.Key;
						count = attrValue.Value;
					}
				}
				m_equips[index].attr = attr;
			}
		}
	}
}
