namespace HERO.Net
{
	// 通信データの種別値
	public static class Defines
	{
		// ガシャ結果の content_type
		public enum GashaContentType
		{
			Item = (int)ContentType.Item,
			Energy = (int)ContentType.Energy,
		}

		// アイテムの種類 (MstItem.Item.type)
		public enum ItemType
		{
			CharaBadge = 4,		// キャラバッジ
		}
	}
}
