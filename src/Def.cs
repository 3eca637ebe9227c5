/// <summary>
/// 共通定義
/// </summary>
public static class Def
{
	// レアリティ(1～6)
	public static class RARITY_TYPE
	{
		public const int R = 3;
	}
}
