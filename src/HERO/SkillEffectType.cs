namespace HERO
{
	// スキルの効果タイプ(マスタの effect_type をキャストして使う)。
	// 状態異常は StageSkillManager の耐性判定にある番号(21xx 行動不能, 22xx 移動不能, 23xx 攻撃不能,
	// 25xx 継続ダメージ。各グループの 99 はその他)に、TacticsStateAbnormalScore の点数の組で合わせている
	public enum SkillEffectType
	{
		Floating = 2101,
		Frozen = 2102,
		Shock = 2103,
		Sleep = 2104,
		Blood = 2105,
		Wei = 2106,
		StopAction = 2199,
		Mogi = 2201,
		Cellophane = 2202,
		StopMove = 2299,
		Eraserhead = 2301,
		StopAttack = 2399,
		DotAcid = 2501,
		DotBurning = 2502,
		BoostNormalDamage = 7101,	// EffectType.Def3Atk
		BoostDefNormal = 7102,		// EffectType.Def3
	}
}
