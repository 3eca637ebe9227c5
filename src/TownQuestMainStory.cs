/// <summary>
/// クエスト：メインストーリー
/// </summary>
public class TownQuestMainStory : TownQuestBase
{
}
