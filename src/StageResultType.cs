/// <summary>
/// クエスト結果 (RQuestResultDefine.Result と同じ値)
/// </summary>
public enum StageResultType
{
	Well = 2,		// 大成功
}
