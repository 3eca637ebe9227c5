/// <summary>
/// マスタデータの値に付けた名前 (int のまま比較・引数に使う)
/// </summary>
public static class MasterDataDefineLabel
{
	// アイテム CN
	public static class ItemCN
	{
		// ResultScene hands this count to ResultScreenBase, which shows it as the assemble points (ItemCategory.AssemblePoint).
		public const int KEYCODE = (int)HERO.ItemCategory.AssemblePoint;		// 鍵
	}

	// 通貨 (報酬の content_cn)
	public static class CoinType
	{
		public const int App = 1;			// ヒーローコイン
	}

	// キャンペーン種別 (MstCampaign.Campaign.type)
	public static class CampaignType
	{
		public const int EXP = (int)HERO.CampaignType.RankExp;
	}

	// クエスト種別 (quest_type)
	public static class QuestType
	{
		public const int FREE = (int)HERO.Net.NetworkDefine.ContentID.FREE_AGENT;	// 自主クエスト(派遣)
	}
}
