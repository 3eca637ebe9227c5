namespace HERO
{
	// 属性(キャラクター・スキルの Attr の値 1～5)
	public enum Element
	{
		Fire = 1,
		Water = 2,
		Earth = 3,
		Thunder = 4,
		Wind = 5,
	}
}
