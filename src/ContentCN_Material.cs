/// <summary>
/// 英雄魂(content_type 10)で払う価格の content_cn
/// </summary>
public enum ContentCN_Material
{
	GashaPayedOne = (int)HERO.PriceContentCN.Free,	// 無償から払い、足りない分は有償
	GashaPayedTwo = (int)HERO.PriceContentCN.Paid,	// 有償のみ
	Bonus = (int)HERO.PriceContentCN.Paid,			// 有償表示
}
