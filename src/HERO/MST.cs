namespace HERO
{
	// マスタの種別値
	public static class MST
	{
		public static class SkillData
		{
			// スキル種別 (SkillData.Kind)
			public enum KIND
			{
				CT = 2,		// 技
				BT = 3,		// 必殺技
				CP = 4,		// キャラクターパッシブ
			}
		}
	}
}
