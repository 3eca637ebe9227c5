namespace HERO
{
	// パッシブスキルの発動条件(ActivateType)。0 は条件なしで常時・時間制の効果
	public enum ActiveType
	{
		Use = 0,
	}
}
