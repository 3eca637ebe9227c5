namespace HERO.Net.Util
{
	// 通信データの種別値
	public static class Const
	{
		// content_type
		public enum CONTENT_TYPE
		{
			ITEM = (int)HERO.ContentType.Item,
			Energy = (int)HERO.ContentType.Energy,
		}

		// エナジーのレイアウト (MstEnergy の layout)
		public enum ENERGY_LAYOUT_TYPE
		{
			HORZ_LAYOUT_ID = 1,		// 横
			VERT_LAYOUT_ID = 2,		// 縦
		}

		// アイテムの種類 (MstItem.Item.type)
		public enum ITEM_TYPE
		{
			BADGE = (int)Defines.ItemType.CharaBadge,
		}
	}
}
