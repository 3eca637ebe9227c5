/// <summary>
/// 品質(レアリティ)
/// </summary>
public static class Quality
{
	public static class Kind
	{
		public const int UR = 6;		// 最高レアリティ
		public const int _MAX = 6;		// レアリティ表示枠の数
	}
}
