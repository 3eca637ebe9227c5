/*
 * Runs the free-quest dispatch screen. Init shows either the request panel or the progress panel,
 * depending on the quest status, and fills the shared detail area. From the request panel,
 * OnTapNext checks stamina and runs the disposal check, then starts ExecAgentGoAPI. That coroutine
 * sends the agent-start request and returns to the town scene whatever the result. Closing the
 * request panel reloads the town when finished agent quests exist; otherwise it only destroys this
 * screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net;
using HERO.Net.Master;

/// <summary>
/// [SE]５．タウンＴＰＯ > フリークエスト画面
/// クエスト選択もしくは、クエストに派遣しているエージェントを表示
/// </summary>
public class TownFreeQuestDispatch : UIBase
{
	// 選択しているクエストの情報
	private ResRQuestList.QuestEx m_selectQuestData;
	// 宝発生用の選択エージェント一覧格納用
	private Dictionary<int, CommonCharacterIcon> m_selectAgentGroupCharacterDict;

	/**@brief 初期化
	 * 　
	 */
	public void Init(ResRQuestList.QuestEx questData)
	{
		m_selectQuestData = questData;
		m_selectAgentGroupCharacterDict = new Dictionary<int, CommonCharacterIcon>();
		var RequestSet = GetComponentFromName<TownFreeQuestDispatchRequest>("Request_set");
		var ProgressSet = GetComponentFromName<TownFreeQuestDispatchProgress>("Progress_set");

		// Status 0 shows the request panel with next and close callbacks; any other value shows
		// the progress panel with only a close callback.
		if (m_selectQuestData.Status == 0) {
			// 未選択状態
			RequestSet.gameObject.SetActive(true);
			ProgressSet.gameObject.SetActive(false);
			RequestSet.Init(questData, OnTapNext, OnTapCloseRequest);
		} else {
			// クエスト選択中
			RequestSet.gameObject.SetActive(false);
			ProgressSet.gameObject.SetActive(true);
			ProgressSet.Init(questData, OnTapCloseProgress);
		}

		// 詳細情報部分の初期化
		InitDetailView();

		// The agent-quest tutorial plays each time Init runs, until TutorialManager reports it
		// cleared.
		if( false == TutorialManager.IsClear(Tutorial.AgentQuest) )
			TutorialManager.Play(Tutorial.AgentQuest);
	}

	/**@brief 詳細情報部分の初期化
	 * 
	 */
	void InitDetailView()
	{
		// レベル表示
		GetComponentFromName<Text>("@EnemyLv").text = m_selectQuestData.Level.ToString();
		// クエスト概要部分表示
		GetComponentFromName<Text>("@Text_Description").text = m_selectQuestData.Detail;
		// レア処理
        GetComponentFromName<Image>("@RARE").gameObject.SetActive(m_selectQuestData.IsRare);

		// 報酬一覧確認ボタン
		GetComponentFromName<Button>("@BtnReward").onClick.AddListener(() => {
			SEManager.Play(SEManager.Type.TapOK);
			// The reward popup gets the three reward lot CNs and then the special lot CN, in that
			// order.
			PopupManager.Create<PopupReward>("PopupReward").Init(new int[] { m_selectQuestData.RewardLotCn1, m_selectQuestData.RewardLotCn2, m_selectQuestData.RewardLotCn3, m_selectQuestData.SpecialRewardLotCn });
		});
	}

	void OnTapCloseRequest()
	{
		SEManager.Play(SEManager.Type.TapBack);
		var list = QuestData.GetFinishFreeAgentQuestDataList();
		// When any finished agent quest exists, the whole town scene is reloaded; with a null or
		// empty list, only this screen is destroyed.
		if (list != null && list.Count > 0) {
			SceneLoader_Town.Load();
		} else {
			Destroy(gameObject);
		}
	}
	// クエスト進捗詳細でバックを押した時の処理
	void OnTapCloseProgress()
	{
		SEManager.Play(SEManager.Type.TapOK);
		Destroy(gameObject);
	}

	private IEnumerator ExecAgentGoAPI()
	{
		// 選択エージェント取得
		var requestSet = GetComponentFromName<TownFreeQuestDispatchRequest>("Request_set");

		if (requestSet == null || requestSet.SelectModel == null) {
			yield break;
		}

		// [Rファクター取得不能(0127)]RファクターのBOXの上限を上回るとき
		if (HERO.Net.HERONetwork.UserData.BoxmaxEnergy <= HERONetwork.EnergyInfo.EnergyList.Count) {
			PopupManager.Create<PopupOK>("PopupOK").Init("所持Rファクターは上限を超えています。");
			yield break;
		}

		// If the tap block is already on, the coroutine ends here, so an overlapping run sends
		// nothing.
		if (TapBlockManager.IsEnabled)
			yield break;

		TapBlockManager.IsEnabled = true;
		NowLoadingManager.IsEnabled = true;

		int viaAnswerValue = 0;
		// acall_help is 0 when dispatch sending is off, 1 when the follow setting is also on, and
		// 2 when only dispatch sending is on.
		if (LocalSaveDataManager.ConfigData.IsSendDispatch) {
			// エージェント派遣時、宝取得の自動化設定になっている場合
			if (LocalSaveDataManager.ConfigData.IsFollowSendAssemble) {
				viaAnswerValue = 1;
			} else {
				viaAnswerValue = 2;
			}
		}

		bool isError = false;
		var api = new ReqQuestAgentStart();
		api.quest_type = m_selectQuestData.quest_type;
		api.quest_cn = m_selectQuestData.quest_cn;
		api.send_model_id = requestSet.SelectModel.ModelID;
		api.acall_help = viaAnswerValue;
		api.OnFinishEvent += delegate(bool bError) {
			isError = bError;
		};
		NetworkManager.ConnectBy(api);

		// Polls once per frame until NetworkManager finishes; isError then holds what
		// OnFinishEvent reported.
		while (NetworkManager.IsExec) {
			yield return null;
		}

		// Both outcomes reload the town from the popup's OK; only the message differs.
		if (isError == false) {
			// エラーがなかったら画面を戻す
			PopupManager.Create<PopupOK>("PopupOK").Init("派遣しました。", () => {
				SceneLoader_Town.Load();
			});
		} else {
			// エラーが起こったらタウンへ飛ばす
			PopupManager.Create<PopupOK>("PopupOK").Init("クエストが更新されました。", () => {
				SceneLoader_Town.Load();
			});
		}

		// The tap block and loading indicator are released right after the popup is created, not
		// when it is closed.
		NowLoadingManager.IsEnabled = false;
		TapBlockManager.IsEnabled = false;
		yield return null;
	}

	// 処分確認ダイアログまで行って、エージェント送信
	private void OnTapNext()
	{
		// スタミナが不足しているなら、送信前処理を行わない
		if (m_selectQuestData.PriceNum > HERONetwork.UserData.StaminaNow) {
			SEManager.Play(SEManager.Type.TapOK);
			PopupManager.Create<PopupStaminaItems>("PopupStaminaItems").Init(HERONetwork.UserData.StaminaNow, HERONetwork.UserData.StaminaMax, m_selectQuestData.PriceNum, 1);
			return;
		}

		var disposal = new TownQuestBase();
		disposal.DisposalCheck(m_selectQuestData, () => {
			var requestSet = GetComponentFromName<TownFreeQuestDispatchRequest>("Request_set");
			// The selection is read when the disposal callback runs; without a selected model, no
			// voice plays and no request is sent.
			if (requestSet == null || requestSet.SelectModel == null) {
				return;
			}

			// 派遣ボイス再生
			CharacterVoice.Play(CharacterVoice.Voice.departure, requestSet.SelectModel.CharacterCN);

			StartCoroutine(ExecAgentGoAPI());
		});
	}
}
