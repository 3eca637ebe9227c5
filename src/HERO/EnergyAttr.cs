namespace HERO
{
	// エネルギー(カード)の属性。1～5 はマスタの attr 値をそのままキャストして使う
	public enum EnergyAttr
	{
		None = 0,
	}
}
