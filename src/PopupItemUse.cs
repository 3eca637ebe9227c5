/*
 * Confirms the use of an item. The common Init builds a message for item code 11 or 10 and wires
 * Yes and No to ItemUseBase's DidTapYes and DidTapNo. The quest overload stores a quest number
 * through SetQuestCN before running the common Init. For item 10, the message includes the time
 * left until free quests refresh, based on server time.
 */
using HERO;
using HERO.Net.Master;
using UnityEngine.UI;
using HERO.Net;


/// <summary>
/// アイテム使用のポップアップ
/// </summary>
public class PopupItemUse : ItemUseBase
{
	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="itemCN"></param>
	/// <param name="useCount">使用数</param>
	/// <param name="didTapYes"></param>
	/// <param name="didTapNo"></param>
	public void Init(int itemCN, int useCount = 1, System.Action didTapYes = null, System.Action didTapNo = null)
	{
		// The base Init takes the count and callbacks before the buttons are wired.
		Init(useCount,didTapYes, didTapNo);

		// アイテム使用確認メッセージ
		ItemData itemData = HERONetwork.ItemInfo.GetDataFromCN(itemCN);
		// An item not found by GetDataFromCN is built from its code and 0, so ItemMessage never
		// gets null.
		if(itemData == null) itemData = new ItemData(itemCN, 0);
		GetComponentFromName<Text>("@Text").text = ItemMessage(itemData);

		// [はい]ボタン: 使用処理
		GetComponentFromName<Button>("@YesButton").onClick.AddListener(() => {
			DidTapYes(itemData);
		});

		// [キャンセル]ボタン: ポップアップを消す
		GetComponentFromName<Button>("@NoButton").onClick.AddListener(() => {
			DidTapNo();
		});
	}

	public virtual void Init(int itemCN, int useCount, int quest_cn, System.Action didTapYes = null, System.Action didTapNo = null){
		SetQuestCN(quest_cn);
		Init( itemCN, useCount,      didTapYes ,  didTapNo);
	}


	// ================================================================= //
	// private methods
	// ================================================================= //
	/// <summary>
	/// メッセージ表示
	/// </summary>
	/// <returns></returns>
	private string ItemMessage(ItemData itemData)
	{
		string msg = string.Empty;
		string itemCountText = itemData.Count + itemData.Unit;

		// Any code other than 11 or 10 returns an empty message.
		switch (itemData.ItemCN)
		{
		case 11: // 全快回復
			msg = string.Format("{0}を使用して\n派遣を終了しますか？\n\n{0} 所持数: {1}", itemData.Name, itemCountText);
			break;
			
		case 10: // 無料クエスト更新チケット
			string subDay = RestFreeQuestTime();
			msg = string.Format("{0}に\nマップ上のヘルプが一新されますが\n{1}を使用し、\n直ぐに内容を一新しますか？\n\n{1} 所持数: {2}\n\n<color=#ff0000ff><size=17>※現在派遣中のヘルプクエストは更新がされません。</size></color>"
			                    , subDay, itemData.Name, itemCountText);
			break;
		}

		return msg;
	}

	/// <summary>
	/// 無料クエストの更新残り時間
	/// </summary>
	/// <returns>残り時間</returns>
	private string RestFreeQuestTime()
	{
		string restTime = string.Empty;

		System.DateTime endTime = QuestData.GetLimitTimeQuestFree(NetworkManager.ServerTime);
		System.TimeSpan subTime = endTime - NetworkManager.ServerTime;
		// TotalHours is truncated, while Minutes and Seconds are the parts of the span. 2h05m30s
		// gives "2時間5分後", 26h gives "26時間0分後", 40s gives "1分後", and zero or a past end time gives
		// an empty string.
		int hour = (int)subTime.TotalHours;
		int minute = subTime.Minutes;
		int seconds = subTime.Seconds;

		// N時間M分の後
		if (hour > 0) { restTime = string.Format("{0}時間{1}分後", hour, minute); }
		// M分の後
		else if (minute > 0) { restTime = string.Format("{0}分後", minute); }
		else if (seconds > 0) { restTime = string.Format("1分後"); }
		
		return restTime;
	}
}
