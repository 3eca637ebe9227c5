namespace HERO
{
	// ObscuredInt の Team / Mode とそのまま比べるので int 定数
	public static class STAGE
	{
		public static class TEAM
		{
			public const int PLAYER_01 = 1;
		}

		public static class BATTLE_MODE
		{
			// プレイヤー側キャラクター(CreateCharacter_Player が Mode = 2 にする)
			public const int VS = 2;
		}
	}
}
