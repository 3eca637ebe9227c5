/*
 * Spawns damage numbers and hit effects over stage characters through a static instance set in
 * Awake. NumberDisplay does nothing when no instance exists or the stage UI is disabled. Otherwise
 * it picks one of six prefabs from type and hands the number, critical flag and bonus values to
 * the new DamageNumber. EffectDisplay instantiates a named prefab and attaches a DamageEffect,
 * which holds it over the character's LookAtTop point and removes it when done.
 */
using UnityEngine;
using UnityEngine.UI;

///////////////////////////////////////////////////////////////////////////////////
//
//	DamageNumberManager
//	被ダメージ表示一覧
//
///////////////////////////////////////////////////////////////////////////////////
public class DamageNumberManager : UIBase
{
	public static DamageNumberManager instance;

	public static void NumberDisplay(StageCharacter stageCharacter, int number, int type, bool bCritical = false, int attr = 0, int attrRelated = 0, int damageBonus = 0)
	{
		if (instance == null)
		{
			return;
		}
		if (!StageUIManager.IsEnabled)
		{
			return;
		}
		instance._NumberDisplay(stageCharacter, number, type, bCritical, attr, attrRelated, damageBonus);
	}
	void _NumberDisplay(StageCharacter stageCharacter, int number, int type, bool bCritical, int attr, int attrRelated, int damageBonus)
	{
		GameObject obj = null;
		// Types 0 to 2 are enemy prefabs and 3 to 5 are player prefabs, each in normal, strong and
		// weak order. Any other type creates nothing and returns below.
		if (type == 0)
		{
			obj = InstantiatePrefab(gameObject, "DamageNumber_Enemy");
		}
		else if(type == 1)
		{
			obj = InstantiatePrefab(gameObject, "DamageNumber_Enemy_Strong");
		}
		else if (type == 2)
		{
			obj = InstantiatePrefab(gameObject, "DamageNumber_Enemy_Weak");
		}
		else if (type == 3)
		{
			obj = InstantiatePrefab(gameObject, "DamageNumber_Player");
		}
		else if (type == 4)
		{
			obj = InstantiatePrefab(gameObject, "DamageNumber_Player_Strong");
		}
		else if (type == 5)
		{
			obj = InstantiatePrefab(gameObject, "DamageNumber_Player_Weak");
		}

		if (obj == null)
		{
			return;
		}

		DamageNumber damageNumber = obj.GetComponent<DamageNumber>();
		// The position is captured once from LookAtTop, so the number stays where the hit happened
		// instead of following the character.
		damageNumber.Init(number, stageCharacter.LookAtTop.position, bCritical);
		damageNumber.AttrBonus(attr, attrRelated);
		damageNumber.DamageBonus(damageBonus);
	}

	public static void EffectDisplay(StageCharacter stageCharacter, string effectName)
	{
		if (instance == null)
		{
			return;
		}
		instance._EffectDisplay(stageCharacter, effectName);
	}

	void _EffectDisplay(StageCharacter stageCharacter, string effectName)
	{
		GameObject obj = InstantiatePrefab(gameObject, effectName);
		DamageEffect damageEffect = obj.AddComponent<DamageEffect>();
		damageEffect.Init(stageCharacter.LookAtTop.position);

	}

	// Awake 起動時処理
	void Awake()
	{
		instance = this;
	}
}
