/// <summary>
/// クエスト報酬の content_type
/// </summary>
public enum CommonRewardType
{
	item = (int)HERO.ContentType.Item,
	special_call_point = (int)HERO.ContentType.Energy,	// 召喚獣の体力(エナジー)
}
