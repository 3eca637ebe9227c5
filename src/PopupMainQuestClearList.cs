/*
 * Shows the main-story quests the player has cleared as pages of buttons, with one list per
 * difficulty. Init groups the main quests by difficulty and sorts them by quest_no, then sets the
 * first page range and builds the page and difficulty controls. After that, the page arrows and
 * the difficulty button rebuild the list through UpdateStory and IncDifficult. All views share the
 * page start/end indices, the current difficulty index and the highest cleared quest number, which
 * caps both the page range and the entries that get built. Tapping an entry opens the story popup
 * for that one quest.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using HERO;
using HERO.Net;
using HERO.Net.Master;
using HERO.Net.ServerDefine;

/// <summary>
/// [SE]４．タウン画面 > タウンのCanvas
/// [396]メインストーリー一覧表示のポップアップ表示
/// </summary>
public class PopupMainQuestClearList : UIBase
{
	// 1ページあたりの表示クエスト数
	[SerializeField] int DISPLAY_NUM_1PAGE = 15;
	// 表示を切り替える難易度
	[SerializeField] List<MstQuestDefine.Difficult> DIFFICULT_LIST =
		new List<MstQuestDefine.Difficult> {
			MstQuestDefine.Difficult.LOW,
			MstQuestDefine.Difficult.MIDDLE,
			MstQuestDefine.Difficult.HIGH,
			MstQuestDefine.Difficult.GREAT};

	// メインクエストリストの難易度別保持用
	Dictionary<int, List<ResRQuestList.QuestEx>> m_mainQuestListDifficult = null;
	// 表示START/ENDの表示番号
	int m_inPageStartQuestIndex = 0;
	int m_inPageEndQuestIndex = 0;
	/// <summary>
	/// Highest quest_no with clear_cnt above zero across all difficulties. It is the cap for the
	/// page end and the cutoff for which entries are built.
	/// </summary>
	int m_maxQuestIndex = 0;
	// 現在の難易度
	int m_currentDifficultIndex = 0;
	// 難易度ボタンの連打防止用
	bool pushFlg = true;

	/**@breif 初期化
	 * 　
	 */
	public void Init()
	{
		// With no difficulties nothing is built, since later steps index
		// DIFFICULT_LIST[m_currentDifficultIndex].
		if (DIFFICULT_LIST == null || DIFFICULT_LIST.Count <= 0) {
			return;
		}

		// The start must be zero before PageIndexUpdate(0), because that method adds its argument
		// to the current start.
		m_inPageStartQuestIndex = 0;
		m_inPageEndQuestIndex = 0;
		m_currentDifficultIndex = 0;

		// 話データの整理(前処理)
		InitQuestListData();

		// 表示START/ENDの表示番号を初期化
		PageIndexUpdate(0);

		// With no cleared quest, m_maxQuestIndex stays 0, so the end index is 0 and no entries are
		// built; the page text still reads 1話 - 1話.
		if (m_maxQuestIndex != 0) {
			// 話数のリストを表示
			InitQuestListView();
		}

		// その他UIの初期化
		InitOtherView();
	}

	/**@brief クエストリストの初期化
	 * 　走破済みメインクエストのリストを作成
	 */
	void InitQuestListData()
	{
		m_mainQuestListDifficult = new Dictionary<int, List<ResRQuestList.QuestEx>>();
		foreach (MstQuestDefine.Difficult difficult in DIFFICULT_LIST) {
			// Keys are the difficulty enum values. A main quest whose Difficulty has no key here
			// makes the indexer below throw KeyNotFoundException.
			m_mainQuestListDifficult[(int)difficult] = new List<ResRQuestList.QuestEx>();
		}

		List<ResRQuestList.QuestEx> srcList = QuestData.GetQuestDataListFromQuestType((int)MstQuestDefine.Type.MAIN);
		// 最大のクリア済みクエストの話数を更新
		m_maxQuestIndex = 0;
		foreach (ResRQuestList.QuestEx questEx in srcList) {
			m_mainQuestListDifficult[questEx.Difficulty].Add(questEx);
			// Only cleared quests raise the maximum; for example, quest_no 1 to 12 cleared and 13
			// not cleared gives 12.
			if (questEx.clear_cnt > 0 && questEx.quest_no > m_maxQuestIndex) {
				m_maxQuestIndex = questEx.quest_no;
			}
		}

		// ソートを掛けておく
		foreach (KeyValuePair<int, List<ResRQuestList.QuestEx>> keyValue in m_mainQuestListDifficult) {
			// Ascending quest_no order lets InitQuestListView stop at the first quest past the
			// maximum.
			keyValue.Value.Sort(delegate (ResRQuestList.QuestEx x, ResRQuestList.QuestEx y) {
				return x.quest_no - y.quest_no;
			});
		}
	}

	/**@breif 話選択のリストを初期化
	 * 　クエストリスト情報から話選択リストの項目をインスタンス化
	 */
	void InitQuestListView()
	{
		// instance parent
		GameObject content = AppUtil.FindObjectFromName<RectTransform>(gameObject, "ScrollView", "Grid").gameObject;
		// remove children.
		foreach (Transform child in content.transform) {
			// Destroy is deferred to the end of the frame, so destroying children while iterating
			// the transform works here.
			Destroy(child.gameObject);
		}

		List<ResRQuestList.QuestEx> srcList = m_mainQuestListDifficult[(int)DIFFICULT_LIST[m_currentDifficultIndex]];
		// Indices are positions in the sorted list of the current difficulty; the loop stops early
		// when that list is shorter than the page end.
		for (int i = m_inPageStartQuestIndex; i < m_inPageEndQuestIndex; ++i) {
			if (srcList.Count <= i)
				break;

			// 進行中のクエストが存在する場合は処理をしない(上限越え時)
			ResRQuestList.QuestEx quest = srcList[i];

			// Because the list is sorted, every later entry is also past the highest cleared
			// number, so break ends the page.
			if( quest.quest_no > m_maxQuestIndex )
				break;

			var obj = InstantiatePrefab(content, "listitemBtnStoryTitle");
			var item = obj.GetComponent<ListitemBtnStoryTitle>();
			item.Init(quest, OnTapStoryBtnItemNext);
		}

		gameObject.GetComponentFromName<ScrollRect>("ScrollView").verticalNormalizedPosition = 1.0f;

		// ボタン以降不能にする
		StartCoroutine(ButtonPush());
	}

	void OnTapStoryBtnItemNext(ListitemBtnStoryTitle item)
	{
		SEManager.Play(SEManager.Type.TapOK);
		// The story popup takes a list; here it holds only the tapped quest.
		TownQuestMainStory popupMainStory = InstantiatePrefab(gameObject, "Town_Main").GetComponent<TownQuestMainStory>();

		var list = new List<ResRQuestList.QuestEx>();
		list.Add(item.QuestData);
		popupMainStory.Init(list);
	}

	IEnumerator ButtonPush()
	{
		// Keeps the difficulty button inert for 0.5 seconds after each list rebuild.
		yield return new WaitForSeconds(0.5f);
		pushFlg = true;
	}

	/// <summary>
	/// その他UIの初期化
	/// </summary>
	void InitOtherView()
	{
		// 難易度ポイントをインスタンス化
		GameObject parent = AppUtil.FindObjectFromName<RectTransform>(gameObject, "@ChangeDifficult", "Grid").gameObject;
		foreach (var difficult in DIFFICULT_LIST) {
			GameObject obj = InstantiatePrefab(parent, "listitem_BannerPoint");
			obj.name = string.Format("Point_{0}", difficult.ToString());
			// Every point starts off; after the loop only the point for the current difficulty is
			// turned on.
			obj.transform.Find("@on").gameObject.SetActive(false);
		}
		// 現在のポイントを表示にする
		AppUtil.FindObjectFromName<RectTransform>(parent, string.Format("Point_{0}", DIFFICULT_LIST[m_currentDifficultIndex]), "@on").gameObject.SetActive(true);

		// ページエリア表示をする
		GetComponentFromName<Text>("@TextArea").text = string.Format("{0}話　-　{1}話",
			(m_inPageStartQuestIndex + 1).ToString(),
			(m_inPageEndQuestIndex != 0 ? m_inPageEndQuestIndex : 1).ToString());

		// ページスワップボタン押下イベントを設定
		if (m_maxQuestIndex > DISPLAY_NUM_1PAGE) {
			// 右スワップ
			Button rightButton = AppUtil.FindObjectFromName<Button>(gameObject, "@BtnR");
			// Arrow listeners are added only when the cleared range spans more than one page. The
			// left arrow starts hidden because the first page begins at index 0.
			rightButton.onClick.AddListener(() => {
				SEManager.Play(SEManager.Type.Tap);
				UpdateStory(DISPLAY_NUM_1PAGE);
			});

			// 左スワップ
			Button leftButton = AppUtil.FindObjectFromName<Button>(gameObject, "@BtnL");
			leftButton.onClick.AddListener(() => {
				SEManager.Play(SEManager.Type.Tap);
				UpdateStory(-DISPLAY_NUM_1PAGE);
			});
			leftButton.gameObject.SetActive(false);
		} else {
			// Everything fits on one page, for example 15 or fewer cleared quests with the default
			// page size, so both arrows are hidden.
			AppUtil.FindObjectFromName<Button>(gameObject, "@BtnR").gameObject.SetActive(false);
			AppUtil.FindObjectFromName<Button>(gameObject, "@BtnL").gameObject.SetActive(false);
		}

		// 難易度変更時のボタン操作
		AppUtil.FindObjectFromName<Button>(gameObject, "@ChangeDifficult").onClick.AddListener(() => {
			// IncDifficult has already started ButtonPush, but the coroutine first waits 0.5
			// seconds, so it cannot set the flag back before the false assignment below.
			if (pushFlg) {
				SEManager.Play(SEManager.Type.Tap);
				IncDifficult();
				pushFlg = false;
			}
		});

		AppUtil.FindObjectFromName<Button>(gameObject, "@BtnCloce").onClick.AddListener(() => {
			SEManager.Play(SEManager.Type.TapBack);
			Destroy(gameObject);
		});
	}

	void Update()
	{
		// Runs every frame, finding the text again and writing stamina as now/max.
		int staminaValue=HERO.Net.HERONetwork.UserData.StaminaNow;
		AppUtil.FindObjectFromName<Text>(gameObject, "StaminaPoint_set", "@PointNumber").text = string.Format("{0}/{1}", staminaValue, HERO.Net.HERONetwork.UserData.StaminaMax);
	}

	/**@brief ストーリーをスワップする。
	 * ストーリーのスワップは一律15個ずつ
	 */
	protected void UpdateStory(int p)
	{
		// With 15 per page and a maximum of 20, a right tap moves the range from 0–15 to 15–20
		// (shown as 16話 - 20話). It then hides the right arrow since 21 > 20, and shows the left
		// arrow since 15 is not below 15.
		PageIndexUpdate(p);
		InitQuestListView();

		GetComponentFromName<Text>("@TextArea").text = string.Format("{0}話　-　{1}話", (m_inPageStartQuestIndex + 1).ToString(), (m_inPageEndQuestIndex != 0 ? m_inPageEndQuestIndex : 1).ToString());

		Button buttonL = AppUtil.FindObjectFromName<Button>(gameObject, "@BtnL");
		if (m_inPageStartQuestIndex < DISPLAY_NUM_1PAGE) {
			buttonL.gameObject.SetActive(false);
		} else {
			buttonL.gameObject.SetActive(true);
		}
		Button buttonR = AppUtil.FindObjectFromName<Button>(gameObject, "@BtnR");
		if (m_inPageEndQuestIndex + 1 > m_maxQuestIndex) {
			buttonR.gameObject.SetActive(false);
		} else {
			buttonR.gameObject.SetActive(true);
		}
	}

	/**@brief 難易度切り替え
	 * 押下されるたびに難易度を切り替える
	 */
	void IncDifficult()
	{
		// ポイント表示の削除
		GameObject parent = AppUtil.FindObjectFromName<RectTransform>(gameObject, "@ChangeDifficult", "Grid").gameObject;
		foreach (var difficult in DIFFICULT_LIST) {
			AppUtil.FindObjectFromName<RectTransform>(parent, string.Format("Point_{0}", difficult.ToString()), "@on").gameObject.SetActive(false);
		}
		// 難易度変更
		m_currentDifficultIndex++;
		if (DIFFICULT_LIST.Count <= m_currentDifficultIndex) {
			m_currentDifficultIndex = 0;
		}

		// リストの初期化とインスタンス化
		InitQuestListView();
		// ポイント表示
		AppUtil.FindObjectFromName<RectTransform>(parent, string.Format("Point_{0}", DIFFICULT_LIST[m_currentDifficultIndex].ToString()), "@on").gameObject.SetActive(true);

		// 難易度ボタン表示切り替え
		AppUtil.FindObjectFromName<Text>(gameObject, "@ChangeDifficult", "Text_01").text = MstQuestDefine.DifficultNameStr[(int)DIFFICULT_LIST[m_currentDifficultIndex]];
	}

	private void PageIndexUpdate(int pageIndex)
	{
		// The argument is a step in quests, not a page number: ±DISPLAY_NUM_1PAGE moves one page,
		// and a start below 0 is clamped to 0.
		m_inPageStartQuestIndex += pageIndex;
		if (m_inPageStartQuestIndex < 0)
			m_inPageStartQuestIndex = 0;

		m_inPageEndQuestIndex = m_inPageStartQuestIndex + DISPLAY_NUM_1PAGE;
		// The end is exclusive and capped at m_maxQuestIndex, so a partial last page ends at the
		// highest cleared quest number.
		if (m_inPageEndQuestIndex > m_maxQuestIndex)
			m_inPageEndQuestIndex = m_maxQuestIndex;
	}
}
