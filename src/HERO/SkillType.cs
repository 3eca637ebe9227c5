namespace HERO
{
	// スキル種別(SkillData.Kind / マスタの kind)。1 通常(コンボ)、2・3 が必殺技枠(3 は sp_kind 2 で奥義)、
	// 4 パッシブ、7 キャラクタースキル
	public enum SkillType
	{
		Normal = 1,
		SpecialMove = 2,
		Skill = 2,			// 発動
		SpecialMove2 = 3,
		Special = 3,		// 大
		Passive = 4,
		PersonalUp = 6,		// 個別(+)
		Personal = 7,		// 個別
	}
}
