/// <summary>
/// 報酬の定義
/// </summary>
public static class RewardMaster
{
	// 報酬の content_type
	public enum RewardT
	{
		Cha = (int)HERO.ContentType.HeroSoul,		// 英雄魂
		Item = (int)HERO.ContentType.Item,
		LongItem = (int)HERO.ContentType.Energy,	// エナジー
	}
}
