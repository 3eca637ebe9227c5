/*
 * Shows the detail view of a dispatch quest that is still running. Init does nothing unless the
 * quest has status 1; otherwise it adds the dispatched character icon, an optional helper icon,
 * the success rate and a line naming the dispatched character. It then starts a coroutine that
 * rewrites the remaining-time text every 0.1 seconds until the server-time end passes. A button
 * for item code 11 offers the shop when none is held, or opens an item-use popup for this quest.
 * That popup's callback stops the countdown through the shared m_countDownCoroutine field and
 * reloads the town scene.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO.Net;
using HERO.Net.Master;

/// <summary>
/// 調査中クエスト詳細画面(遠征調査クエスト)
/// </summary>	
public class TownFreeQuestDispatchProgress : UIBase
{
	//----------------------------------------
	// メンバ変数
	//----------------------------------------
	System.Action m_onTapClose = null;
	/// <summary>
	/// Handle of the running countdown: set in Init and cleared by the coroutine itself when time
	/// runs out, so the item-use callback stops it only while it may still be live.
	/// </summary>
	Coroutine m_countDownCoroutine = null;

	//----------------------------------------
	// プロパティ
	//----------------------------------------
	#region
	#endregion

	//----------------------------------------
	// パブリックメソッド
	//----------------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(ResRQuestList.QuestEx questData, System.Action onTapClose)
	{
		// A null or non-running quest leaves the whole view unpopulated, including the return
		// button, so the close callback is never wired.
		if (questData == null) { return; }

		// 調査中クエスト以外は完了報告かランダム確定待ちなので
		if (questData.Status != 1) {
			return;
		}

		// 戻るボタンアクション
		m_onTapClose = onTapClose;
		GetComponentFromName<Button>("@BtnReturn", true).onClick.AddListener(OnTapClose);

		//----------------
		// 派遣キャラ情報
		//----------------
		HERO.ModelData modelData = HERONetwork.ModelInfo.GetDataFromID(questData.SendModelId);
		// The dispatched model is looked up by instance ID in the player's own model list; when
		// absent no icon is made and the name line below falls back to an empty string.
		if (modelData != null) {
			// エージェントキャラ
			var charaInOban = GetComponentFromName<RectTransform>("CommonChara_in", true).gameObject;
			CommonCharacterIcon icon = InstantiatePrefab(charaInOban, "CommonChara").GetComponent<CommonCharacterIcon>();
			icon.Init(modelData);
			icon.Rarity = modelData.Rarity;
			icon.IsName = true;
		}

		//----------------
		// 協力キャラ情報
		//----------------
		ResRQuestList.AcallAnswer acalldata = questData.ACallAnswer;
		if (acalldata != null) {
			HERO.ModelData helperModel = acalldata.ModelData;
			if (helperModel != null) {
				// The helper icon goes under ScrollView/Grid rather than the dispatched
				// character's slot, and its shown name is replaced with the name carried in the
				// answer data.
				var charaInOban = AppUtil.FindObjectFromName<RectTransform>(gameObject, 
					"ScrollView", "Grid", true).gameObject;
				CommonCharacterIcon icon = InstantiatePrefab(charaInOban, "CommonChara").GetComponent<CommonCharacterIcon>();
				icon.Init(helperModel);
				icon.UpdateName(acalldata.name);
				icon.IsName = true;
			}
		}

		//----------------
		// 成功率
		//----------------
		Text percentText = GetComponentFromName<Text>("@Percent", true);
		// A success rate of 85, for example, renders as "85" followed by a smaller "%".
		percentText.text = string.Format("{0}<size=24>%</size>", questData.SuccessRate.ToString());

		//----------------
		// 派遣中表記
		//----------------
		Text agentText = transform.Find("Chara_set/name/@name").GetComponent<Text>();
		// A model no longer in the player's list leaves the name out.
		agentText.text = string.Format("{0}<size=16> を派遣中</size> ", modelData != null ? modelData.Name : string.Empty);

		//----------------
		// 残り時間
		//----------------
		m_countDownCoroutine = StartCoroutine(RemainingTimeCountDown_IE(questData));

		ButtonEx btn1 = GetComponentFromName<ButtonEx>("@Btn01", true);
		HERO.ItemData itemData = HERONetwork.ItemInfo.GetDataFromCN(11);
		// The held count stays 0 when the player has no entry for the item, which sends a tap down
		// the shop branch.
		int haveItemNum = 0;
		if (itemData != null) {
			haveItemNum = itemData.Count;
		}
		MstItem.Item mstItemData =  MasterDataManager.Master.m_item.GetDataFromCN(11);
		// Without master data for the item, the possession count is never written and the button
		// gets no click action at all.
		if (mstItemData != null) {
			AppUtil.FindObjectFromName<Text>(btn1.gameObject, "@Possession_num", true).text = string.Format("{0}{1}", haveItemNum, mstItemData.unit);
			btn1.AddOnClickAction (delegate {
				SEManager.Play ("se101");
				// haveItemNum is captured once when Init runs, so buying the item while this view
				// stays open does not change which branch a tap takes.
				if(haveItemNum <= 0)
				{
					PopupManager.Create<PopupYN> ().Init (string.Format("{0}がありません。\nショップで購入しますか?",mstItemData.name), delegate {

						SceneLoader_Shop_Exchange.Load();
					});
				}
				else
				{
					// Arguments are the item code, a quantity of 1 and this quest's code; the
					// delegate is what ends the countdown and leaves for the town scene.
					PopupManager.Create<PopupItemUse> ().Init (11, 1, questData.quest_cn, delegate {
						// Shows "終了" and disables the button before the town scene reload,
						// matching the state the coroutine leaves when time runs out.
						GetComponentFromName<Text>("@Time", true).text = "終了";
						if (m_countDownCoroutine != null)
						{
							StopCoroutine(m_countDownCoroutine);
						}
						btn1.interactable = false;

						SceneLoader_Town.Load();
					});
				}

			}, 0);
		}
	}
	void OnTapClose()
	{
		if (m_onTapClose != null) {
			// 選択画面に戻る
			m_onTapClose.Invoke();
		}
	}
	/// <summary>
	/// クエスト派遣時間カウントダウン
	/// </summary>
	System.Collections.IEnumerator RemainingTimeCountDown_IE(ResRQuestList.QuestEx questData)
	{
		Text timeTextObj = GetComponentFromName<Text>("@Time", true);
		if (timeTextObj == null) yield break;
		// Remaining time is measured against server time rather than the device clock; a quest
		// already past its end skips the loop and shows "終了" at once.
		System.TimeSpan remainingTime = questData.EndTimeDT - NetworkManager.ServerTime;
		while (0 < remainingTime.TotalSeconds) {
			timeTextObj.text = ResRQuestList.QuestEx.GetTimeStr(remainingTime);

			// Polling every 0.1 seconds means the shown text can trail the real remaining time by
			// up to a tenth of a second.
			yield return new WaitForSeconds(0.1f);	

			remainingTime = questData.EndTimeDT - NetworkManager.ServerTime;
		}
			

		// When time runs out the item button is disabled, so it can no longer be used on this
		// quest.
		GetComponentFromName<Button>("@Btn01", true).interactable = false;
		// ずっとカウントダウンしていることを防ぐ
		timeTextObj.text = "終了";
		// Clearing the handle tells the item-use callback there is no coroutine left to stop.
		m_countDownCoroutine = null;
	}

}
