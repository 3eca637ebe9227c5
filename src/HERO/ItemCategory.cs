namespace HERO
{
	// 種類ごとに決まったアイテムの CN
	public enum ItemCategory
	{
		AssemblePoint = 3,		// 組織ポイント
	}
}
