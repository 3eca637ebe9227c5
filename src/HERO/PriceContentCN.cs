namespace HERO
{
	// 英雄魂(content_type 10)の content_cn
	public enum PriceContentCN
	{
		Free = 0,	// 無償
		Paid = 1,	// 有償
	}
}
