/// <summary>
/// アプリ共通の定義
/// </summary>
public static class AppDefine
{
	// SEManager.Play に渡す効果音名
	public static class SE_ID
	{
		public const string PUSH_YES = "se101";	// 決定音
		public const string PUSH_NO = "se102";	// キャンセル音
	}

	// EXバトルのクエスト種別 (quest_type)
	public enum QUEST_TYPE
	{
		EXTRA = (int)HERO.Net.NetworkDefine.ContentID.EX_GET,
		EVENT = (int)HERO.Net.NetworkDefine.ContentID.EX_COIN,
	}
}
