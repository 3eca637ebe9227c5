/// <summary>
/// クエスト関連の定義
/// </summary>
public static class QuestManager
{
	// クエスト種別 (quest_type)
	public enum QuestType
	{
		TUTORIAL = 0,		// チュートリアル(クエスト情報なし)
		SEKAI_FREE = (int)HERO.Net.NetworkDefine.ContentID.FREE_BATTLE,
	}
}
