namespace HERO
{
	public static class Skill
	{
		// パッシブスキルの発動条件(ActivateType)。0 は条件なしで常時・時間制の効果
		public enum PASSIVE_ACTIVATE_TYPE
		{
			/// <summary>
			/// ACTIVE is 0, the same value as ActiveType.Use.
			/// </summary>
			ACTIVE = 0,
		}
	}
}
