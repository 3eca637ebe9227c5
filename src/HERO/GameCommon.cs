namespace HERO
{
	// ObscuredInt の Mode とそのまま比べるので int 定数
	public static class GameCommon
	{
		public static class StageMode
		{
			// プレイヤー側キャラクター(CreateCharacter_Player が Mode = 2 にする)
			public const int Normal = 2;
			// どこでも設定されない(照準モード用)
			public const int Aim = 4;
		}
	}
}
