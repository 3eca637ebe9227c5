namespace HERO
{
	// スキル種別(SkillData.Kind)。2 がエネルギー(カード)の発動スキル
	public enum SkillKind
	{
		/// <summary>
		/// KIND_COUNTER_SKILL is 2, the same as SkillType.Skill and EnergySkillKind.Kind2.
		/// </summary>
		KIND_COUNTER_SKILL = 2,
	}
}
