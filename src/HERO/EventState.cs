namespace HERO
{
	// ButtonEx のアクションインデックス
	public static class EventState
	{
		public const int Down_Link = 0;		// 通常のタップ
	}
}
