/// <summary>
/// 編成の定義
/// </summary>
public static class PSV
{
	public static class TIPS
	{
		// 編成タイプ (TeamType 1 = メイン, 2 = マルチ)
		public enum PwTeamType
		{
			Raid = 2,
		}
	}
}
