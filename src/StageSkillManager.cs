/*
 * Decides which passive skills fire on combat and stage triggers, whom they reach, and whether a
 * chance roll lets them through, then sends the result over PhotonView_Character. Each Activate
 * entry point gathers skills of one trigger type, from an active skill's SkillData, from a
 * character's own passive list, or from both. It then picks targets from CharacterList with
 * GetTargetList and hands each skill and target list to Activate. Activate checks the quest
 * restriction and the chance roll, then sends either a skill effect or the passive skill data to
 * each target.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using HERO;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スキルマネージャー
/// </summary>
public static class StageSkillManager
{
	//発動タイプ
	const int c_activateType_UseSkill = 0;
	/// <summary>
	/// Trigger codes compared against ActivateType. Codes 0, 1, 10, 90 and 999 skip the chance roll
	/// in Activate; the others are rolled.
	/// </summary>
	const int c_activateType_WaveStart = 1;
	const int c_activateType_HPPercentLow = 10;
	const int c_activateType_AtkHit = 20;
	const int c_activateType_DefHit = 21;
	const int c_activateType_AtkCri = 22;
	const int c_activateType_DefCri = 23;
	const int c_activateType_Guard = 30;
	const int c_activateType_Avoid = 40;
	const int c_activateType_EventSpecial = 90;

	//対象タイプ
	const int c_targetType_Atk = 1;
	/// <summary>
	/// Target codes for GetTargetList, read relative to the first character passed in, which the
	/// defender-side triggers fill with the defender.
	/// </summary>
	const int c_targetType_AtkTeam = 2;
	const int c_targetType_Def = 3;
	const int c_targetType_DefTeam = 4;

	//アクティブスキル
	public static List<SyncData_PassiveSkill> GetPassiveSkillList(int activateType, SkillData activateSkillData)
	{
		// Each matching entry becomes a new SyncData_PassiveSkill. Marking one as activated
		// therefore leaves the skill data untouched, and the same entry can fire on every use.
		List<SyncData_PassiveSkill> retList = new List<SyncData_PassiveSkill>();
		foreach (var value in activateSkillData.SkillList)
		{
			if (value.ActivateType != activateType)
			{
				continue;
			}

			//新規のパッシブスキルを作成
			SyncData_PassiveSkill skillData = new SyncData_PassiveSkill(value);

			retList.Add(skillData);
		}

		return retList;
	}

	//プレイヤー
	public static List<SyncData_PassiveSkill> GetPassiveSkillList(int activateType, SyncData_Character activateCharacterData)
	{
		// Returns the character's own instances, not copies, and skips any already marked
		// IsActivate; setting that flag, as ActivateUnderHPRate does, keeps an instance out of
		// later calls.
		List<SyncData_PassiveSkill> retList = new List<SyncData_PassiveSkill>();
		foreach (var value in activateCharacterData.PassiveSkillList.Values)
		{
			if (value.IsActivate)
			{
				continue;
			}
			if (value.ActivateType != activateType)
			{
				continue;
			}

			retList.Add(value);
		}

		return retList;
	}

	//対象リストを取得
	public static List<SyncData_Character> GetTargetList(int targetType, SyncData_Character characterSyncAtk, SyncData_Character characterSyncDef = null)
	{
		List<SyncData_Character> retList = new List<SyncData_Character>();
		// Candidates are enabled characters whose HP, truncated to int, is above 0, so downed
		// characters are never targets.
		foreach (var value in PhotonView_Character.CharacterList.Values)
		{
			if (!value.IsEnabled)
			{
				continue;
			}
			if ((int)value.HP <= 0)
			{
				continue;
			}

			// Type 1 keeps only the attacker and type 3 only the defender, compared by reference;
			// with no defender passed, type 3 matches nobody.
			if(targetType == c_targetType_Atk)
			{
				if(value != characterSyncAtk)
				{
					continue;
				}
			}
			else if (targetType == c_targetType_AtkTeam)
			{
				// Type 2 keeps the attacker's team, the attacker included.
				if (value.Team != characterSyncAtk.Team)
				{
					continue;
				}
			}
			else if (targetType == c_targetType_Def)
			{
				if (value != characterSyncDef)
				{
					continue;
				}
			}
			else if(targetType == c_targetType_DefTeam)
			{
				// Type 4 keeps everyone not on the attacker's team. Any other targetType applies
				// no filter and returns every living enabled character.
				if (value.Team == characterSyncAtk.Team)
				{
					continue;
				}
			}

			retList.Add(value);
		}

		return retList;
	}

	//パッシブスキル発動(対象複数)
	public static void Activate(SyncData_PassiveSkill skillData, List<SyncData_Character> targetList)
	{
		// Each target gets its own call, so the quest check and chance roll repeat per target, and
		// one target can be hit while another is not.
		foreach (var targetSync in targetList)
		{
            Activate(skillData, targetSync);
		}
	}

	//パッシブスキル発動
	public static void Activate(SyncData_PassiveSkill skillData, SyncData_Character targetSync)
	{
		//クエストナンバーの確認
		if (skillData.TargetQuestNo != 0)
		{
			// A TargetQuestNo of 0 means no quest restriction; otherwise the current quest is read
			// from the stage scene loader.
			var loader = SceneLoader.GetLoader<SceneLoader_Stage>();
			if (loader == null)
			{
				//後続のご確認で失敗することがあるので、スキルは発動しない
				return;
			}

			int QuestType = loader.GetInt("QuestType");
			int QuestCN = loader.GetInt("QuestCN");
			HERO.Net.ResRQuestList.QuestEx questData = QuestData.GetQuestDataFromQuestTypeAndQuestCN(QuestType, QuestCN);
			if (questData == null)
			{
				//後続のご確認で失敗することがあるので、スキルは発動しない
				return;
			}

			// Both quest type and quest number must match, so a skill limited to one quest does
			// nothing elsewhere.
			if ((questData.quest_type != skillData.TargetQuestType) || (questData.quest_no != skillData.TargetQuestNo))
			{
				//対象のクエストではない
				return;
			}
		}

		//0～100%で抽選
		if ((skillData.ActivateType != c_activateType_UseSkill) &&
			(skillData.ActivateType != c_activateType_WaveStart) &&
			(skillData.ActivateType != c_activateType_HPPercentLow) &&
			(skillData.ActivateType != c_activateType_EventSpecial) &&
			(skillData.ActivateType != 999))
		{
			//確率を計算
			float rate = skillData.ActivateValue;

			//耐性によって発生確率が下がる
			if (skillData.EffectType == 2101)
			{
				// Here ActivateValue is a percentage. Each listed effect type has a paired type on
				// the target whose effect value is subtracted, so ActivateValue 30 against a
				// target value of 10 gives a rate of 20.
				rate -= targetSync.GetPassiveSkillEffectValue(6101);
			}
			else if (skillData.EffectType == 2102)
			{
				rate -= targetSync.GetPassiveSkillEffectValue(6102);
			}
			else if (skillData.EffectType == 2103)
			{
				rate -= targetSync.GetPassiveSkillEffectValue(6103);
			}
			else if (skillData.EffectType == 2104)
			{
				rate -= targetSync.GetPassiveSkillEffectValue(6104);
			}
			else if (skillData.EffectType == 2105)
			{
				rate -= targetSync.GetPassiveSkillEffectValue(6105);
			}
			else if (skillData.EffectType == 2106)
			{
				rate -= targetSync.GetPassiveSkillEffectValue(6106);
			}
			else if (skillData.EffectType == 2199)
			{
				rate -= targetSync.GetPassiveSkillEffectValue(6199);
			}
			else if (skillData.EffectType == 2201)
			{
				rate -= targetSync.GetPassiveSkillEffectValue(6201);
			}
			else if (skillData.EffectType == 2202)
			{
				rate -= targetSync.GetPassiveSkillEffectValue(6202);
			}
			else if (skillData.EffectType == 2299)
			{
				rate -= targetSync.GetPassiveSkillEffectValue(6299);
			}
			else if (skillData.EffectType == 2301)
			{
				rate -= targetSync.GetPassiveSkillEffectValue(6301);
			}
			else if (skillData.EffectType == 2399)
			{
				rate -= targetSync.GetPassiveSkillEffectValue(6399);
			}
			else if (skillData.EffectType == 2501)
			{
				rate -= targetSync.GetPassiveSkillEffectValue(6501);
			}
			else if (skillData.EffectType == 2502)
			{
				rate -= targetSync.GetPassiveSkillEffectValue(6502);
			}

			//確率の抽選
			if (rate < UnityEngine.Random.Range(0.0f, 100.0f))
			{
				// Random.Range with floats can return both 0 and 100. At rate 20, a roll of 35
				// stops here and a roll of 12 goes on; a rate of 100 or more always passes.
				return;
			}
		}

		//続く場合はエフェクト適用処理
		switch (skillData.EffectType) {
			//エフェクトとして全員に送信
			case 3101:
			// These two types go out to every client as a one-off skill effect instead of being
			// sent as passive skill data.
			case 3102:
				PhotonView_Character.Send_SkillEffect(targetSync.SyncID, skillData.EffectType, skillData.EffectValue);
				break;

			// Every other effect type is sent as passive skill data, which only the target's
			// owning client adds to its list.
			default:
				//転送する
				PhotonView_Character.Send_AddPassiveSkillData(targetSync.SyncID, skillData.ToDictionary());
				break;
		}
	}

	//パッシブスキル発動(イベント中限定)
	public static void ActivateEventSpecial(SyncData_Character characterSync)
	{
		//このキャラクター自身の発動するパッシブスキル
		List<SyncData_PassiveSkill> passiveSkillList = new List<SyncData_PassiveSkill>();
		// Event-special skills come only from the character's own list, and targets are chosen
		// relative to that character with no defender.
		passiveSkillList.AddRange(GetPassiveSkillList(c_activateType_EventSpecial, characterSync));
		foreach (var passiveSkillSyncData in passiveSkillList)
		{
			//パッシブスキルの対象を取得
			List<SyncData_Character> targetSyncList = StageSkillManager.GetTargetList(passiveSkillSyncData.TargetType, characterSync);

			//パッシブスキルを発動
			StageSkillManager.Activate(passiveSkillSyncData, targetSyncList);
		}
	}

	//パッシブスキル発動(アクティブスキルから)
	public static void ActivateSkill(SyncData_Character characterSync)
	{
		// Follows the chain from stage object to current attack skill sync to SkillData, and
		// returns quietly when any link is missing.
		if (characterSync.StageCharacter == null)
		{
			return;
		}
		var skillSync = characterSync.StageCharacter.AttackSkillSync;
		if (skillSync == null)
		{
			return;
		}
		SkillData actSkillData = skillSync.SkillData;
		if (actSkillData == null)
		{
			return;
		}

		ActivateSkill(actSkillData, characterSync);
	}

	//パッシブスキル発動(アクティブスキルから)
	public static void ActivateSkill(SkillData actSkillData, SyncData_Character characterSync)
	{
		//スキル対象者のパッシブスキル
		List<SyncData_PassiveSkill> passiveSkillList = new List<SyncData_PassiveSkill>();
		// Only the active skill's own UseSkill entries are used, built fresh on each call; the
		// character's own passive list is not consulted.
		passiveSkillList.AddRange(GetPassiveSkillList(c_activateType_UseSkill, actSkillData));
		foreach (var passiveSkillSyncData in passiveSkillList)
		{
			//パッシブスキルの対象を取得
			List<SyncData_Character> targetSyncList = StageSkillManager.GetTargetList(passiveSkillSyncData.TargetType, characterSync);

			//パッシブスキルを発動
			StageSkillManager.Activate(passiveSkillSyncData, targetSyncList);
		}
	}

	//パッシブスキル発動(Waveスタート時)
	public static void ActivateWaveStart()
	{
		//すべてのキャラクター対象
		foreach (var value in PhotonView_Character.CharacterList.Values)
		{
			// Only enabled, ready characters owned by this client are processed, so each client
			// fires the wave-start skills of its own characters.
			if (!value.IsEnabled)
			{
				continue;
			}
			if (!value.IsOwner)
			{
				continue;
			}
			if (!value.IsReady)
			{
				continue;
			}

			ActivateWaveStart(value);
		}
	}

	//パッシブスキル発動(Waveスタート時)
	public static void ActivateWaveStart(SyncData_Character characterSync)
	{
		//パッシブスキルを発動
		List<SyncData_PassiveSkill> passiveSkillList = new List<SyncData_PassiveSkill>();
		passiveSkillList.AddRange(GetPassiveSkillList(c_activateType_WaveStart, characterSync));
		foreach (var passiveSkillSyncData in passiveSkillList)
		{
			//パッシブスキルの対象を取得
			List<SyncData_Character> targetSyncList = StageSkillManager.GetTargetList(passiveSkillSyncData.TargetType, characterSync);

			//パッシブスキルを発動
			StageSkillManager.Activate(passiveSkillSyncData, targetSyncList);
		}
	}

	//パッシブスキル発動(通常攻撃Hit時)
	public static void ActivateAtkHit(SkillData actSkillData, SyncData_Character atkCharacterSync, SyncData_Character defCharacterSync)
	{
		//パッシブスキルを発動
		List<SyncData_PassiveSkill> passiveSkillList = new List<SyncData_PassiveSkill>();
		// Merges the attacking skill's AtkHit entries with the attacker's own. The attacker is the
		// reference for targets, and the defender fills target type 3.
		passiveSkillList.AddRange(GetPassiveSkillList(c_activateType_AtkHit, actSkillData));
		passiveSkillList.AddRange(GetPassiveSkillList(c_activateType_AtkHit, atkCharacterSync));
		foreach (var passiveSkillSyncData in passiveSkillList)
		{
			//パッシブスキルの対象を取得
			List<SyncData_Character> targetSyncList = StageSkillManager.GetTargetList(passiveSkillSyncData.TargetType, atkCharacterSync, defCharacterSync);

			//パッシブスキルを発動
			StageSkillManager.Activate(passiveSkillSyncData, targetSyncList);
		}
	}

	//パッシブスキル発動(被ダメージHit時)
	public static void ActivateDefHit(SyncData_Character atkCharacterSync, SyncData_Character defCharacterSync)
	{
		//パッシブスキルを発動
		List<SyncData_PassiveSkill> passiveSkillList = new List<SyncData_PassiveSkill>();
		// Defender-side trigger: the defender is passed first, so types 1 and 2 mean the defender
		// and its team, and type 3 means the attacker.
		passiveSkillList.AddRange(GetPassiveSkillList(c_activateType_DefHit, defCharacterSync));
		foreach (var passiveSkillSyncData in passiveSkillList)
		{
			//パッシブスキルの対象を取得
			List<SyncData_Character> targetSyncList = StageSkillManager.GetTargetList(passiveSkillSyncData.TargetType, defCharacterSync, atkCharacterSync);

			//パッシブスキルを発動
			StageSkillManager.Activate(passiveSkillSyncData, targetSyncList);
		}
	}

	//パッシブスキル発動(通常攻撃クリティカルHit時)
	public static void ActivateAtkHitCri(SkillData actSkillData, SyncData_Character atkCharacterSync, SyncData_Character defCharacterSync)
	{
		//パッシブスキルを発動
		List<SyncData_PassiveSkill> passiveSkillList = new List<SyncData_PassiveSkill>();
		// Critical-hit counterpart of ActivateAtkHit, with the same sources and argument order.
		passiveSkillList.AddRange(GetPassiveSkillList(c_activateType_AtkCri, actSkillData));
		passiveSkillList.AddRange(GetPassiveSkillList(c_activateType_AtkCri, atkCharacterSync));
		foreach (var passiveSkillSyncData in passiveSkillList)
		{
			//パッシブスキルの対象を取得
			List<SyncData_Character> targetSyncList = StageSkillManager.GetTargetList(passiveSkillSyncData.TargetType, atkCharacterSync, defCharacterSync);

			//パッシブスキルを発動
			StageSkillManager.Activate(passiveSkillSyncData, targetSyncList);
		}
	}

	//パッシブスキル発動(被ダメージクリティカルHit時)
	public static void ActivateDefHitCri(SyncData_Character atkCharacterSync, SyncData_Character defCharacterSync)
	{
		//パッシブスキルを発動
		List<SyncData_PassiveSkill> passiveSkillList = new List<SyncData_PassiveSkill>();
		// Critical-hit counterpart of ActivateDefHit, with the same swapped argument order.
		passiveSkillList.AddRange(GetPassiveSkillList(c_activateType_DefCri, defCharacterSync));
		foreach (var passiveSkillSyncData in passiveSkillList)
		{
			//パッシブスキルの対象を取得
			List<SyncData_Character> targetSyncList = StageSkillManager.GetTargetList(passiveSkillSyncData.TargetType, defCharacterSync, atkCharacterSync);

			//パッシブスキルを発動
			StageSkillManager.Activate(passiveSkillSyncData, targetSyncList);
		}
	}

	//パッシブスキル発動(防御時)
	public static void ActivateDefGuard(SyncData_Character atkCharacterSync, SyncData_Character defCharacterSync)
	{
		//パッシブスキルを発動
		List<SyncData_PassiveSkill> passiveSkillList = new List<SyncData_PassiveSkill>();
		// Guard trigger, reading skills from the defender's list with the defender as reference.
		passiveSkillList.AddRange(GetPassiveSkillList(c_activateType_Guard, defCharacterSync));
		foreach (var passiveSkillSyncData in passiveSkillList)
		{
			//パッシブスキルの対象を取得
			List<SyncData_Character> targetSyncList = StageSkillManager.GetTargetList(passiveSkillSyncData.TargetType, defCharacterSync, atkCharacterSync);

			//パッシブスキルを発動
			StageSkillManager.Activate(passiveSkillSyncData, targetSyncList);
		}
	}

	//パッシブスキル発動(回避時)
	public static void ActivateDefAvoid(SyncData_Character atkCharacterSync, SyncData_Character defCharacterSync)
	{
		//パッシブスキルを発動
		List<SyncData_PassiveSkill> passiveSkillList = new List<SyncData_PassiveSkill>();
		// Avoid trigger, following the same pattern as guard.
		passiveSkillList.AddRange(GetPassiveSkillList(c_activateType_Avoid, defCharacterSync));
		foreach (var passiveSkillSyncData in passiveSkillList)
		{
			//パッシブスキルの対象を取得
			List<SyncData_Character> targetSyncList = StageSkillManager.GetTargetList(passiveSkillSyncData.TargetType, defCharacterSync, atkCharacterSync);

			//パッシブスキルを発動
			StageSkillManager.Activate(passiveSkillSyncData, targetSyncList);
		}
	}

	//パッシブスキル発動(HP○％以下)
	public static void ActivateUnderHPRate(SyncData_Character characterSync)
	{
		//パッシブスキルを発動
		List<SyncData_PassiveSkill> passiveSkillList = new List<SyncData_PassiveSkill>();
		// Here ActivateValue is an HP percentage threshold instead of a chance, and this trigger
		// skips the roll in Activate.
		passiveSkillList.AddRange(GetPassiveSkillList(c_activateType_HPPercentLow, characterSync));
		foreach (var passiveSkillSyncData in passiveSkillList)
		{
			//HP○％以下かチェック
			if(((100.0f * characterSync.HP) / characterSync.HPMax) <= passiveSkillSyncData.ActivateValue)
			{
				// With HP 250 of 1000 the percentage is 25, so a threshold of 30 fires. IsActivate
				// is set before sending, so later calls skip this instance, and nothing here
				// clears the flag.
				passiveSkillSyncData.IsActivate = true;

				//パッシブスキルの対象を取得
				List<SyncData_Character> targetSyncList = StageSkillManager.GetTargetList(passiveSkillSyncData.TargetType, characterSync);

				//パッシブスキルを発動
				StageSkillManager.Activate(passiveSkillSyncData, targetSyncList);
			}
		}
	}
}
