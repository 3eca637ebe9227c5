/// <summary>
/// プレゼントの content_type (10 英雄魂 30 アイテム 50 エナジー)
/// </summary>
public enum Content_Type
{
	Hero = (int)HERO.ContentType.HeroSoul,
	Item = (int)HERO.ContentType.Item,
	Energy = (int)HERO.ContentType.Energy,
}
