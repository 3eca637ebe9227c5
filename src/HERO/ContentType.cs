namespace HERO
{
	// コンテンツ種別(content_type)。HeroContent / MstContentBase の ContentType と同じ値
	public enum ContentType
	{
		HeroSoul = 10,
		Pay = HeroSoul,	// 英雄魂(PayMoney)での支払い
		Item = 30,
		Model = 40,
		Energy = 50,
		// ショップ商品の分類
		SOUL = HeroSoul,
		ITEM = Item,
		EQUIP = Energy,
		SYSTEM = 90,	// BOX拡張などのシステム商品
	}
}
