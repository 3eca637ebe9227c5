namespace HERO
{
	// バトルログの種類
	public enum StageLogType
	{
		/// <summary>
		/// Values run 0 to 2 by position, so reordering changes each member's number.
		/// </summary>
		LogAttack,
		LogActiveSkill,
		LogCharacterSkill,
	}
}
