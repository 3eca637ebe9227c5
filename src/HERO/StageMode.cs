namespace HERO
{
	// ステージのモード。Single / Multi は編成タイプ(TeamType 1 = メイン, 2 = マルチ)にも使う。
	// キャラクターの Mode としては CreateCharacter_Enemy が 1、CreateCharacter_Player が 2 を入れる
	public enum StageMode
	{
		Single = 1,
		Multi = 2,
		Enemy = 1,
		Player = 2,
		Offense = 3,
	}
}
