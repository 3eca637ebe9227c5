/*
 * Asks whether to continue a battle for one paid orb, showing the retries left and the orb count
 * before and after paying. Yes disables the No button's Button, then starts one of two retry
 * coroutines chosen by quest type. Each coroutine sends its request, waits frame by frame while
 * NetworkManager runs, and on success runs the yes callback and destroys the popup. On error it
 * re-enables No and keeps the popup open, so the player can decline or tap Yes again. No plays the
 * cancel sound, runs its callback and destroys the popup.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using HERO.Net;
using UnityEngine;
using UnityEngine.UI;




public class PopupContinue : UIBase
{
	/// <summary>
	/// ポップアップ設定情報類
	/// </summary>
	public const int CONTINUE_COST_PAY_MONEY = 1; // 有償オーブ

	// 継続制限ポップアップの表示時間
	private float m_timeLimit = 0.0f;
	// ハンドラデリゲート
	private System.Action m_didTapYes;
	// ハンドラデリゲート
	private System.Action m_didTapNo;

	bool m_isUpdate = false;
	/// <summary>
	/// Read by DidTapYes to choose between the extra/event retry request and the quest retry
	/// request.
	/// </summary>
	int m_questType;



	// =============================================================== //
	// View(UI)
	// =============================================================== //

	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="questType">クエスト種別.</param>
	/// <param name="retryCountNow">現在の挑戦回数.</param>
	/// <param name="retryCountMax">挑戦回数の上限.</param>
	/// <param name="didTapYes">Did tap yes.</param>
	/// <param name="didTapNo">Did tap no.</param>
	public void Init(int questType, int retryCountNow, int retryCountMax, System.Action didTapYes = null, System.Action didTapNo = null)
	{
		m_questType = questType;
		// 表示時間と削除時間は一緒
		m_timeLimit = 15.0f;
		// ハンドラーの設定
		m_didTapYes = didTapYes;
		// ハンドラーの設定
		m_didTapNo = didTapNo;

		// 「はい」決定ボタン
		GetComponentFromName<ButtonEx>("@YesButton").AddOnClickAction(()=>{
			//"@NoButton"の機能を決めるまで押せない
			GetComponentFromName<Button >("@NoButton").enabled = false; DidTapYes();
		});

		// 「いいえ」キャンセルボタン
		GetComponentFromName<ButtonEx>("@NoButton").AddOnClickAction(DidTapNo);
		
		// A negative maximum hides the count block. Otherwise the remaining count is max minus
		// now: max 3 and now 1 shows "2回".
		if( retryCountMax < 0)
		{
			//挑戦回数に制限が無」マスター上で-1
			GetComponentFromName<Transform>("@CountLimitRoot").gameObject.SetActive(false);
		}
		else
		{
			//挑戦回数に制限がある
			GetComponentFromName<Text>("@CountLimitText").text = string.Format("{0}回",retryCountMax-retryCountNow);

		}

		//現在のオーブ所持数を保持
		GetComponentFromName<Text>("@ItemCountBeforeText").text = string.Format("{0}",HERONetwork.UserData.PayMoney);

		//消費後のオーブ所持数を計算して表示
		GetComponentFromName<Text>("@ItemCountAfterText").text = string.Format("{0}",HERONetwork.UserData.PayMoney-CONTINUE_COST_PAY_MONEY);

		//文章ありの場合は文章中の"%Num%"にCONTINUE_COST_PAY_MONEYを代入
		string sentence = GetComponentFromName<Text>("@BodyText2").text;
		// Every "%Num%" in the prefab's text becomes the cost, so "%Num%" reads "1". The "after"
		// text above is PayMoney minus 1: 5 shows 4, and 0 shows -1.
		GetComponentFromName<Text>("@BodyText2").text = sentence.Replace("%Num%",CONTINUE_COST_PAY_MONEY.ToString());
	
		//制限時間がないので使わない。
		GetComponentFromName<Transform>("@TimeLimitRoot").gameObject.SetActive(false);
		m_isUpdate = true;
	}

	void Update()
	{

	}

	/// <summary>
	/// The coroutines are started by name as strings, so these strings must match the method names
	/// below.
	/// </summary>
	void DidTapYes()
	{
		//決定音
		SEManager.Play(AppDefine.SE_ID.PUSH_YES);
		
		// APIで判定
		if (m_questType == (int)AppDefine.QUEST_TYPE.EXTRA || m_questType == (int)AppDefine.QUEST_TYPE.EVENT) StartCoroutine("IEReqExBattleRetry");
		else StartCoroutine("IEReqQuestBattleRetry");
	}

	void DidTapNo()
	{
		//キャンセル音
		SEManager.Play(AppDefine.SE_ID.PUSH_NO);
		
		if (m_didTapNo != null) {
			m_didTapNo();
		}
		// The callback runs before the destroy.
		Destroy(this.gameObject);
	}

	
	// =============================================================== //
	// Data Control
	// =============================================================== //
	IEnumerator IEReqQuestBattleRetry()
	{
		m_isUpdate = false;
		bool isError = false;

		// コネクト
		ReqQuestBattleRetry api = new ReqQuestBattleRetry();
		// The handler only records the result. The loop below waits until NetworkManager.IsExec
		// turns false.
		api.OnFinishEvent += (isErr) => {
			isError = isErr;
		};

		NetworkManager.ConnectBy(api);
		while(NetworkManager.IsExec)
		{
			yield return null;
		}
		
		// リトライ
		m_isUpdate = true;
		// On error, No becomes usable again and the popup stays, so Yes can send the request
		// again.
		if (isError)
		{
			GetComponentFromName<Button >("@NoButton").enabled = true;
			yield break;
		}

		// 指定外部処理
		if (m_didTapYes != null)
		{
			// The callback runs first, then the popup destroys itself.
			m_didTapYes();
		}
		// 自分自身を破棄
		Destroy(this.gameObject);
		m_isUpdate = false;
	}
	
	// リトライ
	IEnumerator IEReqExBattleRetry()
	{
		m_isUpdate = false;
		bool isError = false;
		
		// コネクト
		ReqExBattleRetry api = new ReqExBattleRetry();
		// Same flow as IEReqQuestBattleRetry, but with the extra/event retry request.
		api.OnFinishEvent += (isErr) => {
			isError = isErr;
		};
		
		NetworkManager.ConnectBy(api);
		while(NetworkManager.IsExec)
		{
			yield return null;
		}
		
		// リトライ
		m_isUpdate = true;
		// On error, No is re-enabled and the popup stays open.
		if (isError)
		{
			GetComponentFromName<Button >("@NoButton").enabled = true;
			yield break;
		}
		
		// 指定外部処理
		if (m_didTapYes != null)
		{
			m_didTapYes();
		}
		// 自分自身を破棄
		Destroy(this.gameObject);
		m_isUpdate = false;
	}
		
}
