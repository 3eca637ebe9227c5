namespace HERO
{
	// 所持コンテンツの種別。値は ContentType と同じ
	public enum ItemType
	{
		Model = ContentType.Model,
	}
}
