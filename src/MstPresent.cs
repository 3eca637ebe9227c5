namespace HERO.Net.Master
{
	// プレゼント・価格・ガシャ結果の content_type
	public static class MstPresent
	{
		public enum MstPresentSetContentType
		{
			Material = (int)HERO.ContentType.HeroSoul,		// 英雄魂
			Item = (int)HERO.ContentType.Item,
			/// <summary>
			/// 31 is the only value here not taken from HERO.ContentType.
			/// </summary>
			ItemWithOverflowDestination = 31,				// あふれ先のあるアイテム
			SoulCharacter = (int)HERO.ContentType.Energy,	// エナジー
		}
	}
}
