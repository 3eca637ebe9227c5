namespace HERO
{
	// スキルの射程(SkillData.Range。AttackRange は 1:1.6, 2:4.0, 3:8.0)
	public enum SkillRangeType
	{
		/// <summary>
		/// Starts at 1, and 0 has no named range.
		/// </summary>
		Short = 1,
		Mid = 2,
		Far = 3,
	}
}
