/*
 * Builds the dispatch request screen for a quest that has not been sent yet, meaning status 0. It
 * shows the stamina cost and dispatch time, wires a support-request option popup and a character
 * picker, and lists up to RECOMMEND_MODEL_MAX recommended icons from the quest group's master
 * rows. The choice lives in m_selectModelData, which SetCharacterModel fills from either a
 * recommended icon or the picker popup. A choice enables Next, swaps the pick button for a change
 * button, shows the selected icon with its great-success rate and ticks the matching recommended
 * icon. Next and Return only invoke the callbacks given to Init, SelectModel exposes the choice,
 * and Update rewrites current/max stamina every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO.Net;
using HERO.Net.Master;

/// <summary>
/// クエスト派遣画面(遠征調査クエスト)
/// </summary>	
public class TownFreeQuestDispatchRequest : UIBase
{
	//----------------------------------------
	// メンバ変数
	//----------------------------------------
	System.Action m_onTapClose = null;
	/// <summary>
	/// Invoked by the Next button, which stays disabled until a character has been set.
	/// </summary>
	System.Action m_onTapNext = null;
	/// <summary>
	/// Currently chosen model; SetCharacterModel compares against it by reference, so re-picking
	/// the same instance is ignored.
	/// </summary>
	HERO.ModelData m_selectModelData = null;
	/// <summary>
	/// The quest being prepared, stored at Init for the picker popup and the success-rate
	/// calculations.
	/// </summary>
	ResRQuestList.QuestEx m_selectQuestData = null;
	/// <summary>
	/// Serialized, so an Inspector value overrides the default of 3; group rows past this count are
	/// never shown.
	/// </summary>
	[SerializeField]int RECOMMEND_MODEL_MAX = 3;

	//----------------------------------------
	// プロパティ
	//----------------------------------------
	#region
	public HERO.ModelData SelectModel { get { return m_selectModelData; } }
	#endregion 

	//----------------------------------------
	// パブリックメソッド
	//----------------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(ResRQuestList.QuestEx questData, System.Action onTapNext, System.Action onTapClose){

		// A null or non-dispatchable quest returns before any field or button is set, leaving
		// m_selectQuestData null.
		if (questData == null) {
			return;
		}
		// 派遣できるクエスト以外は弾く
		if (questData.Status != 0) {
			return;
		}
		m_selectQuestData = questData;

		// 戻るボタンアクション
		m_onTapClose = onTapClose;
		// 次へボタンアクション
		m_onTapNext = onTapNext;

		//----------------
		// スタミナ情報
		//----------------
		AppUtil.FindObjectFromName<Text>(gameObject, "Stamina_set", "@Stamina", true).text = questData.PriceNum.ToString();

		//----------------
		// クエストスタミナ情報
		//----------------
		AppUtil.FindObjectFromName<Text>(gameObject, "QuestStamina_set", "@Stamina", true).text = questData.PriceNum.ToString();

		//----------------
		// 派遣時間表示
		//----------------
		GetComponentFromName<Text> ("@Time", true).text = questData.SendTimeStr;
		
		//----------------
		// 派遣メニュー
		//----------------
		GameObject assemblyManuPopupObj = InstantiatePrefab(gameObject,
			"AssembleOptionPopup");
		// If the option popup fails to instantiate, the support button gets no listener and its ON
		// marker is never synced.
		if (assemblyManuPopupObj != null)
		{
			AssembleOptionPopup option = assemblyManuPopupObj.GetComponentInChildren<AssembleOptionPopup>();
			// The popup starts hidden; the support button shows it only after InitQuestReady,
			// passing UpdateAcallButton as the callback that refreshes the ON marker.
			option.gameObject.SetActive(false);

			// A vertical normalized position of 1 puts the popup's transmission page at the top.
			option.setTransmissionPageVerticalNormalizedPosition = 1F;

			GetComponentFromName<Button>("@BtnAcall", true).onClick.AddListener(delegate ()
			{
				SEManager.Play("se101");
				option.InitQuestReady(UpdateAcallButton);
				option.gameObject.SetActive(true);
			});
			// Syncs the ON marker with the saved setting once when the screen opens.
			this.UpdateAcallButton();
		}

		GetComponentFromName<Button> ("@BtnReturn", true).onClick.AddListener (OnTapClose);
		//----------------
		// 次へボタンアクション
		//----------------
		ButtonEx BtnNext = GetComponentFromName<ButtonEx>("@BtnNext", true);
		BtnNext.AddOnClickAction(OnTapNext, 0);
		// Next starts disabled and only SetCharacterModel enables it, so the Next callback cannot
		// fire with no character chosen.
		BtnNext.interactable = false;

		//----------------
		// キャラ選択ボタン
		//----------------
		Button choiceCharaBtnObj = GetComponentFromName<Button>("BtnChara", true);
		choiceCharaBtnObj.onClick.AddListener(delegate () {
			SEManager.Play("se101");
			ShowCharacterSelectPopUp();
		});

		//----------------
		// 選択済になったキャラ変更ボタン
		//----------------

		Button btnChange = GetComponentFromName<Button>("@BtnChange", true);
		btnChange.onClick.AddListener(delegate () {
			SEManager.Play("se101");
			// With nothing chosen, the change button is hidden again before the picker reopens.
			if (m_selectModelData == null) { btnChange.gameObject.SetActive(false); }
			ShowCharacterSelectPopUp();
		});

		// 初期表示非表示

		GameObject successRateObj = GetComponentFromName<RectTransform>("Success_set", true).gameObject;
		// The success rate and the change button stay hidden until a character is set.
		successRateObj.SetActive(false);
		btnChange.gameObject.SetActive(false);

		// The order of these group rows decides which ones fill the limited recommended slots.
		List<MstQuestFree.AgentGroup> agentGroupDatas = MasterDataManager.Master.m_quest_free.GetDataFromGroupCNALL(questData.GroupCN);
		//----------------
		// 推奨キャラ
		//----------------
		RectTransform recommendCharaObj = AppUtil.FindObjectFromName<RectTransform>(gameObject, "Recommend", "CommonChara_in", true);

		int recommendCount = 0;
		foreach (var agentGroupData in agentGroupDatas)
		{
			if (recommendCount >= RECOMMEND_MODEL_MAX) break;

			// A level-1 model is built from the master code only to compute a rate to show,
			// whether or not the player owns that character.
			HERO.ModelData tmpModelData = new HERO.ModelData(agentGroupData.model_cn, 1);

			if (tmpModelData == null) { continue; }

			// The rate depends on the quest difficulty and the row's advantage value.
			tmpModelData.UpdateAgentGreatSuccessRate(m_selectQuestData.Difficulty, agentGroupData.advantage);

			CommonCharacterIcon tmpChara = InstantiatePrefab(recommendCharaObj.gameObject,
				"CommonChara").GetComponent<CommonCharacterIcon>();
			tmpChara.Init(tmpModelData);
			tmpChara.UpdateDispatchRate(tmpModelData.AgentGreatSuccessRate);
			tmpChara.ShowDispatchRate = true;

			//　ユーザー所持キャラにいない場合に対応する
			var userModelData = HERONetwork.ModelInfo.GetDataFromCN(tmpModelData.ModelCN);
			// A character the player does not own gets a not-owned mark and a non-tappable icon,
			// yet still counts toward the recommendation limit.
			if (userModelData == null)
			{
				tmpChara.IsNotGotten = true;
				tmpChara.GetComponent<Button>().interactable = false;
			}
			else {
				// すでに派遣中にいる場合
				bool isSending = false;
				// Matching is by character code, so any owned model of the same character out on a
				// running dispatch blocks this one.
				List<ResRQuestList.QuestEx> sendingFree = HERO.QuestData.GetRuntimeFreeAgentQuestDataList();
				if (sendingFree != null) {
					foreach (ResRQuestList.QuestEx s in sendingFree)
					{
						HERO.ModelData sendModel = HERONetwork.ModelInfo.GetDataFromID(s.SendModelId);
						if (sendModel != null && sendModel.CharacterCN == userModelData.CharacterCN) {
							isSending = true;
						}
					}
				}

				if (isSending) {
					tmpChara.IsSending = true;
					tmpChara.GetComponentInChildren<Button>().interactable = false;
				}
				else
				{
					// For an owned, free character the level-1 rate is replaced with the rate of
					// the player's own model, which can differ.
					userModelData.UpdateAgentGreatSuccessRate(questData.Difficulty, agentGroupData.advantage);
					tmpChara.UpdateDispatchRate(userModelData.AgentGreatSuccessRate);

					// Tapping selects the player's own model instance, not the temporary level-1
					// one.
					tmpChara.GetComponent<Button>().onClick.AddListener(delegate ()
					{
						SEManager.Play("se101");
						SetCharacterModel(userModelData);
					});
				}

				//　ユーザー所持キャラにいない場合に対応する ここまで
			}

			// Counts every shown icon, including not-owned and already-dispatched ones.
			++recommendCount;
		}

		{
			GameObject obj = GetComponentFromName<RectTransform>("Recommend", true).gameObject;
			// The recommended section is hidden when no icon was made, for example when the group
			// has no rows.
			if (0 < recommendCount)
				obj.SetActive(true);
			else obj.SetActive(false);
		}
	}

	void UpdateAcallButton()
	{
		// 派遣時応援情報
		bool send_Flag = LocalSaveDataManager.ConfigData.IsSendDispatch;
		// The ON child of the support button mirrors the saved IsSendDispatch flag.
		RectTransform FriendRating =  AppUtil.FindObjectFromName<RectTransform>(gameObject, "@BtnAcall", "ON", true);
		FriendRating.gameObject.SetActive(send_Flag);

	}

	// 次ボタンタップ
	void OnTapNext()
	{
		if (m_onTapNext != null) {
			m_onTapNext.Invoke();
		}
	}

	// 戻るボタンタップ
	void OnTapClose()
	{
		if (m_onTapClose != null) {
			m_onTapClose.Invoke();
		}
	}

	// ポップアップ表示
	void ShowCharacterSelectPopUp()
	{
		// ANウィンドウを受け渡すためにもっていく
		GameObject AN = gameObject;

		// Walks up to the root so the picker is created at the top of the hierarchy instead of
		// inside this screen.
		while (AN.transform.parent != null) {
			AN = AN.transform.parent.gameObject;	
		}

		SendCharacterSelectPopup selectPopup = InstantiatePrefab(AN,
			"SendCharacterSelectPopup")
			.GetComponent<SendCharacterSelectPopup>();
		selectPopup.Init(this.m_selectQuestData);
		// Picks made in the popup go through SetCharacterModel, the same path as tapping a
		// recommended icon.
		selectPopup.SetCallBacks(this.SetCharacterModel);

		// 推奨キャラのセット

		var agentGroups = MasterDataManager.Master.m_quest_free.GetDataFromGroupCNALL(m_selectQuestData.GroupCN);

		if (agentGroups != null && 0 < agentGroups.Count) {
			selectPopup.SetRecommendModels(agentGroups);
		}

		// 派遣中のキャラをセットする

		List<int> sendingCharaCns = new List<int>();
		// Collects the character code of every running dispatch whose model is still in the
		// player's list, so the popup can mark those characters.
		List<ResRQuestList.QuestEx> sendingFree = HERO.QuestData.GetRuntimeFreeAgentQuestDataList();
		if (sendingFree != null) {
			foreach (ResRQuestList.QuestEx s in sendingFree)
			{
				HERO.ModelData sendModel = HERONetwork.ModelInfo.GetDataFromID(s.SendModelId);
				if (sendModel != null) {
					sendingCharaCns.Add(sendModel.CharacterCN);
				}
			}
		}
		selectPopup.SetSendingModels(sendingCharaCns);

		// 前回選択キャラの復元

		selectPopup.SetSelectedModel(this.m_selectModelData, true);

	}

	// キャラクターをセットする
	void SetCharacterModel (HERO.ModelData modelData)
	{
		// A null pick is ignored, and re-picking the same instance returns early so the icon is
		// not rebuilt.
		if (modelData == null) { return; }
		if (this.m_selectModelData == modelData) { return; }

		this.m_selectModelData = modelData;
		
		// キャラクターの画像をセットする

		GameObject charaInOban = GetComponentFromName<RectTransform> ("@CommonChara_in", true).gameObject;

		// すでにセットしていたら削除する
		foreach(Transform chaObb in charaInOban.transform) {
			// Destroy is deferred to the end of the frame, so the old icon and the new one briefly
			// coexist under the slot.
			Destroy (chaObb.gameObject);
		}

		// チェックマークをつける

		RectTransform Oban = AppUtil.FindObjectFromName<RectTransform>(gameObject, "Recommend", "CommonChara_in", true);
		foreach(Transform select in Oban.transform) {

			CommonCharacterIcon CC = select.GetComponent<CommonCharacterIcon> ();

			if (CC == null) {
				continue;
			}

			// Every recommended icon whose model code matches the pick is ticked and all others
			// are unticked, so switching picks moves the tick.
			CC.IsCheck = CC.ModelCN == this.m_selectModelData.ModelCN;
		}

		Button btnNext = GetComponentFromName<Button>("@BtnNext", true);
		// The first successful pick is the only place Next becomes tappable.
		btnNext.interactable = true;

		Button btnChara = GetComponentFromName<Button> ("BtnChara", true);
		btnChara.gameObject.SetActive(false);

		Button btnChange = GetComponentFromName<Button>("@BtnChange", true);
		btnChange.gameObject.SetActive(true);

		charaInOban.SetActive (true);

		GameObject charaObj = InstantiatePrefab(charaInOban, "CommonChara").gameObject;
		CommonCharacterIcon sozaiChara = charaObj.GetComponent<CommonCharacterIcon> ();
		sozaiChara.Init (modelData);
		sozaiChara.Rarity = modelData.Rarity;
		sozaiChara.IsName = true;
		sozaiChara.ShowDispatchRate = false;

		GameObject successRateObj = GetComponentFromName<RectTransform> ("Success_set", true).gameObject;

		// Shows the rate already stored on the passed model; this method does not recompute it.
		successRateObj.transform.Find ("@Percent").GetComponent<Text> ().text = string.Format ("{0}<size=24>%</size>", modelData.AgentGreatSuccessRate);

		successRateObj.SetActive (true);
	}

	void Update(){

		// The stamina text is found and written every frame, so a change made elsewhere shows at
		// once, for example "45/120".
		AppUtil.FindObjectFromName<Text>(gameObject, "StaminaPoint_set", "@PointNumber", true).text = string.Format("{0}/{1}", HERONetwork.UserData.StaminaNow, HERONetwork.UserData.StaminaMax);
	}
}
