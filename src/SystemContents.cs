/// <summary>
/// ショップのシステム商品 (content_cn)
/// </summary>
public static class SystemContents
{
	public enum CN
	{
		FACTOR_CNT_MAX = 1,		// エナジーBOX拡張
	}
}
