/*
 * Lists every running dispatch quest as an item in the scroll grid and opens a detail screen when
 * an item is tapped. Init wires the close button, hides the left and right page buttons, fills the
 * list and scrolls it to the top. Closing reloads the town scene when finished dispatches are
 * waiting for a completion report; otherwise it only destroys this screen.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO.Net;
using HERO.Net.Master;

/// <summary>
/// 派遣中クエスト一覧画面(遠征調査クエスト)
/// </summary>	
public class TownFreeQuestListDispatch : UIBase
{
	//----------------------------------------
	// メンバ変数
	//----------------------------------------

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
	public void Init(){
		//----------------
		// 閉じるボタンアクション
		//----------------
		GetComponentFromName<Button>("@BtnCloce", true).onClick.AddListener(delegate() {
			SEManager.Play ("se102");
			// 完了報告対象クエストが残っているかチェックする
			System.Collections.Generic.List<ResRQuestList.QuestEx> finishFreeQuestDataList = HERO.QuestData.GetFinishFreeAgentQuestDataList();
			// Any finished dispatch forces a full town reload instead of simply closing this
			// screen.
			if (finishFreeQuestDataList != null && 0 < finishFreeQuestDataList.Count) {
				
				// タウン画面に戻る
				SceneLoader_Town.Load ();
			} else {
				Destroy (gameObject);
			}
		});
		// 右ボタンは非表示
		GetComponentFromName<Button>("@BtnR", true).gameObject.SetActive(false);
		// 左ボタンは非表示
		GetComponentFromName<Button>("@BtnL", true).gameObject.SetActive(false);

		// The grid is filled before the scroll position is reset to the top.
		InitQuestListView();
		// ScrollViewを上にする
		GetComponentFromName<ScrollRect> ("ScrollView", true).verticalNormalizedPosition = 1F;

	}

	//----------------------------------------
	// プライベートメソッド
	//----------------------------------------
	/// <summary>
	/// リストを初期化
	/// </summary>
	void InitQuestListView() {
		GetComponentFromName<Text>("@TextArea", true).text = "派遣中のクエスト";

		RectTransform gridObj = GetComponentFromName<RectTransform>("Grid", true);
		System.Collections.Generic.List<ResRQuestList.QuestEx> questDataList = HERO.QuestData.GetRuntimeFreeAgentQuestDataList();
		// A null list leaves the grid empty, while the heading text is still set.
		if (questDataList != null) {
			foreach (ResRQuestList.QuestEx questData in questDataList) {
				GameObject obj = InstantiatePrefab(gridObj.gameObject, "listitemFreeQuest_Dispatch");
				ListitemFreeQuest_Dispatch item = obj.GetComponent<ListitemFreeQuest_Dispatch>();
				item.Init(questData, this.OnTapItem);
			}
		}
	}

	/// <summary>
	/// リストアイテムをタップされた時
	/// </summary>
	void OnTapItem(ListitemFreeQuest_Dispatch item) {
		// The detail screen is created under this screen's parent, so this list stays in place
		// beneath it.
		GameObject obj = InstantiatePrefab(transform.parent.gameObject, "Town_FreeQuest_Dispatch");
		if (obj != null) {
			TownFreeQuestDispatch ui = obj.GetComponent<TownFreeQuestDispatch>();
			ui.Init(item.QuestData);
		}
	}
}
