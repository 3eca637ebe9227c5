/// <summary>
/// ガシャ画面の定義
/// </summary>
public static class GachaData
{
	// ガシャ画面のタブ
	public static class GachaType
	{
		public const int CHARACTER = 1;
		public const int ITEM = 2;
	}
}
