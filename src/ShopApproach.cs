/// <summary>
/// ショップ購入の approach
/// </summary>
public enum ShopApproach
{
	WEVENT = 2,		// 交換(ショップ画面からは 1)
}
