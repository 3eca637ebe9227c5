namespace HERO
{
	// パッシブスキルの効果タイプ(SyncData_PassiveSkill.EffectType)。
	// 21xx～25xx は SkillEffectType と同じ番号(状態異常)、3101/3102 は StageSkillManager が全員に送る回復。
	// 42xx～44xx(回避・ガード・クリティカル率)、7101～7405(ダメージ増減)、6601(ウェーブ効果耐性)は
	// コードに番号がないので、使われていない番号から割り当てている
	public enum EffectType
	{
		StopFly = 2101,					// 浮遊
		StopShif = 2102,				// 凍結
		StopGuard = 2103,				// 感電
		StopMove = 2104,				// 睡眠
		StopNeck = 2105,
		StopArts = 2106,
		StopRelease = 2107,
		StopActsAll = 2199,				// 行動不能
		Stagnation = 2299,				// 移動不能
		InhibitionSpecialMove = 2301,	// 必殺技禁止
		InhibitionAll = 2399,			// 攻撃禁止
		TimeLagPoison = 2501,			// 継続ダメージ毒
		TimeLagFire = 2502,				// 継続ダメージ炎

		Heal = 3101,
		HealHPRate = 3102,

		Critical1 = 4101,
		Avo2 = 4201,
		Avo2Short = 4202,
		Avo2Mid = 4203,
		Avo2Far = 4204,
		Guard2 = 4301,
		Guard2Short = 4302,
		Guard2Mid = 4303,
		Guard2Far = 4304,
		SuperArmor = 4401,

		WaveMagma20 = 6601,

		Def3Atk = 7101,					// 通常攻撃ダメージ増
		Def3 = 7102,					// 通常攻撃ダメージ減
		Def4Sp = 7201,					// スキルダメージ増
		Def4 = 7202,					// スキルダメージ減
		Def4Short = 7203,
		Def4Mid = 7204,
		Def4Far = 7205,
		Def5Up = 7301,					// クリティカルダメージ増
		Def6Fire = 7401,				// 属性ごとのダメージ増
		Def6Water = 7402,
		Def6Earth = 7403,
		Def6Thunder = 7404,
		Def6Wind = 7405,
	}
}
