namespace HERO
{
	// エナジーのスキル種別 (SkillData.Kind)
	public static class EnergySkillKind
	{
		public const int Kind2 = 2;		// 発動
		public const int Kind3 = 3;		// 大
		public const int Kind4 = 4;		// パッシブ
		public const int Kind7 = 7;		// キャラクタースキル
	}
}
