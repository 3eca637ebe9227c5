/// <summary>
/// マスタの種別値
/// </summary>
public static class MstType
{
	// スキル種別 (SkillData.Kind)
	public static class SKILL_KIND
	{
		public const int SP = 2;				// スペシャル
		public const int ULTIMATE = 3;			// 奥義
		public const int PASSIVE_POSITIVE = 4;	// 特性(ポジティブ)
		public const int AUTO = 7;				// 自動発動(キャラクタースキル)
	}
}
