/*
 * Runs the title screen and the whole boot path into the game. Awake wires the title buttons,
 * including the account-transfer form, whose handlers start IEReqTransfer. Start preloads title
 * assets, plays the intro and waits for the start tap, then runs DidTapStart. DidTapStart chains
 * step coroutines that each end by yielding a bool, and reboots on the first false. The steps
 * share state through ObscuredPrefs keys ("id", "pass", "code_reset") and the network response
 * cache, so a transfer stored before a reboot is applied by the next run's takeover step.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using Network = HERO.Net;
using Tutorial = HERO.Tutorial;
using System.Linq;

/// <summary>
/// タイトルシーン
/// </summary>
public class TitleScene : UIBase
{
	#region Event

	/// <summary>
	/// Only registers UI handlers; no network work starts here, so the buttons are live before
	/// Start finishes its intro.
	/// </summary>
	private void Awake()
	{
		// バージョン文字列取得
		GetComponentFromName<Text>("@Ver").text = "Ver." + ClientDefine.BundleVersion;

		// ユーザID文字列取得
		GetComponentFromName<Text>("@UserID").text = string.Format("UserID : {0}", ObscuredPrefs.GetString("UserID", "IDなし"));

		// お知らせボタン
		GetComponentFromName<ButtonEx>("@NoticeButton").AddOnClickAction(() => {
			SEManager.Play("se101");
			WebViewManager.Open(HERO.WebViewURLType.Infomation);
		});

		// サポートボタン
		GetComponentFromName<Button>("@SupportButton").onClick.AddListener(() =>
		{
			SEManager.Play("se101");
			GetComponentFromName<RectTransform>("@SupportPopup").gameObject.SetActive(true);
		});

		// 問い合わせ
		GetComponentFromName<Button>("@InquiryButton").onClick.AddListener(() =>
		{
			SEManager.Play("se101");
			WebViewManager.Open(HERO.WebViewURLType.Contact);
		});

		// 引継ぎ
		GetComponentFromName<Button>("@TransferButton2").onClick.AddListener(() =>
		{
			SEManager.Play("se101");
			GetComponentFromName<Transform>("@TransferPopup").gameObject.SetActive(true);
		});

		// 強制キャッシュクリア
		GetComponentFromName<Button>("@ClearCache").onClick.AddListener(() => {
			SEManager.Play("se101");
			// The confirm callback wipes all master data and the local asset list, then reboots so
			// both are fetched again; user data on the server is not touched.
			PopupManager.Create<PopupYN>("PopupYN").Init("キャッシュをクリアしますか？\n\n※端末内のゲームデータを削除し、\nゲームデータを再ダウンロードします。\n\n※ユーザーデータは削除されません。",
			() =>
			{
				Network.Master.MasterDataManager.SharedInstance.DebugDeleteAllMasterData();
				LocalSaveDataManager.SharedInstance.DeleteLocalAssetList();
				SceneLoader_Reboot.Load();
			});
		});

		// サポートクローズ
		GetComponentFromName<Button>("@CloselButton").onClick.AddListener(() =>
		{
			SEManager.Play("se102");
			GetComponentFromName<RectTransform>("@SupportPopup").gameObject.SetActive(false);
		});

		// 引継ぎOK
		GetComponentFromName<ButtonEx>("@InputOkButton").AddOnClickAction(() =>
		{
			SEManager.Play("se101");
			// Only the password field's length is checked here (6 to 12 characters inclusive); an
			// empty ID is caught later inside IEReqTransfer.
			if (6 <= GetComponentFromName<Text>("@InputPass").text.Length && 12>= GetComponentFromName<Text>("@InputPass").text.Length)
			{
				string id = GetComponentFromName<Text>("@InputID").text;
				string pass = GetComponentFromName<Text>("@InputPass").text;
				StartCoroutine(IEReqTransfer(id, pass));
				// The filter blocks further input while the transfer coroutine runs; each exit
				// path of IEReqTransfer is responsible for hiding it again.
				GetComponentFromName<RectTransform>("@_filter").gameObject.SetActive(true);
			}
			else
			{
				PopupManager.Create<PopupOK>("PopupOK").Init("引継ぎコードは\n6文字以上12文字以内で\n入力してください。",null);
			}
		});

		// 引継ぎキャンセル
		GetComponentFromName<Button>("@TransCancelButton").onClick.AddListener(() =>
		{
			SEManager.Play("se102");
			GetComponentFromName<Transform>("@TransferPopup").gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// Runs as a coroutine because Unity allows Start to return IEnumerator; each wait below blocks
	/// the title until its condition holds.
	/// </summary>
	IEnumerator Start()
	{
		AssetBundleManager.LoadRequest("Sound/BGM/1.wav", AssetBundleManager.Priority.High);

		// タイトルボイスがある場合はボイス取得
		List<string> voList = AssetBundleManager.GetAssetListFromName("title_call");
		string voPath = string.Empty;
		if (voList.Count > 0)
		{
			// Picks one title voice at random; Random.Range with int bounds excludes the upper
			// bound, so the index stays in range.
			voPath = voList[Random.Range(0, voList.Count)];
			AssetBundleManager.LoadRequest(voPath, AssetBundleManager.Priority.High);
		}

		// ロード要求
		AssetBundleManager.LoadRequest("Sound/SE/se289.wav", AssetBundleManager.Priority.High);
		AssetBundleManager.LoadRequest("Font/font_01/Font_01.otf", AssetBundleManager.Priority.High);
		AssetBundleManager.LoadRequest("Font/font_02/Font_02.otf", AssetBundleManager.Priority.High);

		// Remove to ignore list
		AssetBundleManager.IgnoreUnloadAssetBundle("Font/font_01/Font_01.otf", true);
		AssetBundleManager.IgnoreUnloadAssetBundle("Font/font_02/Font_02.otf", true);

		// 必須アセットバンドルのロードが完了するまで待機
		while (AssetBundleManager.IsLoadingAll)
		{
			yield return null;
		}

		// 広告用ＩＤ取得完了を待機
		while (!Network.HERONetwork.UserAccount.isLoadAdId)
		{
			// Account creation later sends the ad ID, so the title waits for it here before the
			// user can press start.
			yield return null;
		}

		// Fade In
		yield return FadeManager.FadeIn();

		// Backkey
		BackkeyManager.SharedInstance.DefaultBackkeyAction = ShowPopupConfirmQuitApplication;

		// Play bgm.
		BGMManager.Play("1");

		// テロップ表示.
		GetComponentFromName<Animation>("Canvas").Play("Title_In");
		// The sound effect is timed one second into the intro animation, not at its end.
		yield return new WaitForSeconds(1.0f);
			
		// SE 表示.
		SEManager.Play("se289");

		// アニメーション待機
		while (GetComponentFromName<Animation>("Canvas").IsPlaying("Title_In"))
		{
			yield return null;
		}
		
		bool bWait = true;
		GetComponentFromName<Button>("@StartButton").onClick.AddListener(delegate ()
		{
			// The listener only clears the flag; the loop below polls it once per frame.
			bWait = false;
		});
		while(bWait)
		{
			yield return null;
		}

		// パスを直接いれている場合は、アセットバンドルが生成できない。
		voPath = voPath.Replace("Sound/VO/", string.Empty);
		voPath = voPath.Replace(".wav", string.Empty);
		VOManager.Play(voPath);

		// 押した挙動が行われないように制御
		GetComponentFromName<Button>("@StartButton").gameObject.SetActive(false);
		BackkeyManager.SharedInstance.DefaultBackkeyAction = null;
		// Started by name, so renaming DidTapStart requires changing this string.
		StartCoroutine("DidTapStart");
	}
	
	IEnumerator DidTapStart()
	{
		// Calling these methods only creates the iterators; none of their code runs until
		// StartCoroutine drives them in the loop, so the order of this array is the order of
		// execution.
		var preProcesses = new[]
			{
				IEPrivacyAndTerms(), // 利用規約
				IEReqUserPreCreate(), // アカウント作成申請
				IEReqUserCreate(), // アカウントの作成
				IEStartTakeover(), // 引継ぎ開始
				IEReqUserLogin(), // ログイン

				// Common
				IEReqCommon(new Network.ReqTutorialInfo()),
				IEReqUserName(),
			};

		NowLoadingManager.IsEnabled = true;
		
		foreach(var process in preProcesses)
		{
			yield return StartCoroutine(process);
			// After a coroutine finishes, process.Current holds the last value it yielded, so
			// every step must end by yielding a bool; false reboots and abandons the rest.
			if (!((bool)process.Current))
			{
				SceneLoader_Reboot.Load();
				yield break;
			}
		}

		// The loading overlay is switched off before the fade so the progress display below
		// replaces it.
		NowLoadingManager.IsEnabled = false;

		// 処理中はフェードアウトしていないと見えているため、必要な処理を終えてからフェードアウトさせる
		yield return FadeManager.FadeOut(tips:true);

		// 処理(プログレス対象)
		var postProcesses = new[]
			{
				// AssetBundle
				IEDownloadAssetBundleFileList(),
				IEDownloadAssetBundleManifest(),

				// マスターデータ
				IEMasterDataDownload(),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_user),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_login_bonus),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_item),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_char),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_relation),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_model),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_energy),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_skill),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_gasha),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_price),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_sales),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_shop),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_season),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_quest),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_reward_lot),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_raid),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_enemy),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_location),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_mission),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_line),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_ranking),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_quest_free),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_ex_battle),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_campaign),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_tutorial),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_tips),
				IEMasterDataLoadToCache(Network.Master.MasterData.ID.m_quest_rank),
				//Common
				IEReqAcallInfo(),
				IEReqAssetsInfo(),
				IEReqCommon(new Network.ReqTeamInfo()),
			};

		// Thirty-three steps run here: two asset bundle steps, one master download, twenty-seven
		// cache loads and three server requests.
		NowLoadingManager.IsProgress = true;
		for(int i=0; i<postProcesses.Length; i++)
		{
			// Progress is set before each step, so it reads i/33: 0 before the first step and
			// 32/33 (about 0.97) before the last.
			float rate = (float)i / (float)postProcesses.Length;
			NowLoadingManager.SetProgress(rate);
			yield return null; // 表示を更新するため、1フレーム待つ。
			
			var process = postProcesses[i];
			yield return StartCoroutine(process);
			// Same contract as the first loop: the step's final yielded bool decides whether to
			// continue or reboot.
			if (!((bool)process.Current))
			{
				// リブート
				SceneLoader_Reboot.Load();
				yield break;
			}
		}
		NowLoadingManager.IsProgress = false;


		// AssetBundleのダウンロード
		if( !AssetBundleManager.IsDownload )
		{
			// Runs the download scene only when the asset bundles are not yet marked as
			// downloaded.
			yield return StartCoroutine("DownloadAssetBundleAll");
		}

		// サーバからアイテムの課金情報を取得.
		StoreManager.Init();

		// Scene render.
		if (!TutorialManager.IsClear(Tutorial.Battle))
		{
			// チュートリアル.
			TutorialManager.Play(Tutorial.Battle, () => {
				// ホーム画面へ.
				SceneLoader_Home.Load();

				// Adjust APIを呼び出し、チュートリアルの終了を計測し、処理する
				if (AdjustManager.SharedInstance != null)
				{
					// The Adjust event is sent only on the first-clear path, after the home load
					// has been requested, and only if that manager exists.
					AdjustManager.SharedInstance.SendEventClearTutorial();
				}
			});
		}
		else
		{
			// ホーム画面へ.
			SceneLoader_Home.Load();
		}
	}

	/// <summary>
	/// フェードアウト
	/// </summary>
	/// <returns></returns>
	private IEnumerator IEFadeOut()
	{
		// The fade is started but not awaited; the step yields true immediately.
		FadeManager.FadeOut(tips:true);
		yield return true;
	}

	/// <summary>
	/// アカウント申請
	/// </summary>
	/// <returns></returns>
	private IEnumerator IEPrivacyAndTerms()
	{
		// アカウント作成済みの場合
		if( Network.HERONetwork.UserAccount.Exists )
		{
			// Existing accounts skip the terms popup and count as success.
			yield return true;
			yield break;
		}

		bool bWait = true;
		bool bCancel = false;
		// The loading overlay is hidden while the popup waits for input, and shown again once the
		// user has answered.
		NowLoadingManager.IsEnabled = false;
		PopupManager.Create<PopupPrivacyAndTerms>(GetObject("PopupPrivacyAndTerms")).Init(()=> {
			bWait = false;
		},()=> {
			bWait = false;
			bCancel = true;
		});
		while (bWait)
		{
			yield return null;
		}
        NowLoadingManager.IsEnabled = true;

        // キャンセル
        if (bCancel)
        {

			PopupManager.Create<PopupOK>("PopupOK").Init(Localization.Get("PrivacyAndTermsCancel"), () =>
			{
				SceneLoader_Reboot.Load();
			});
			// After a cancel the coroutine never finishes; the popup's reboot is the only way out,
			// so the yield below is reached only when the terms were accepted.
			while (true)
			{
				yield return null;
			}
        }

		yield return !bCancel;
	}

	/// <summary>
	/// アカウント申請
	/// </summary>
	/// <returns></returns>
	private IEnumerator IEReqUserPreCreate()
	{
		// アカウント作成済みの場合
		if( Network.HERONetwork.UserAccount.Exists )
		{
			yield return true;
			yield break;
		}

		// 引継ぎ情報をチェックし順番に実行.
		string take_over_code = ObscuredPrefs.GetString("id", string.Empty);
		string take_over_pass = ObscuredPrefs.GetString("pass", string.Empty);
		// Stored takeover credentials from an earlier transfer skip the new-game confirmation,
		// since the account will be replaced by IEStartTakeover.
		if (string.IsNullOrEmpty(take_over_code) || string.IsNullOrEmpty(take_over_pass))
		{
			bool bWait = true;
			bool bCancel = false;

            NowLoadingManager.IsEnabled = false;
			PopupManager.Create<PopupYN>("PopupYN").Init(Localization.Get("NewGame"), ()=> {
				bWait = false;
			},()=> {
				bWait = false;
				bCancel = true;
			});
			while (bWait)
			{
				yield return null;
			}
            NowLoadingManager.IsEnabled = true;

			// キャンセル
			if (bCancel)
			{
				// Cancelling reboots and then spins forever so DidTapStart never reads a result
				// from this step.
				SceneLoader_Reboot.Load();
				while (true)
				{
					yield return null;
				}
			}
		}

		// The finish callback sets isError; the loop waits until NetworkManager reports no request
		// in progress.
		bool isError = false;
		Network.ReqUserPreCreate api = new Network.ReqUserPreCreate();
		api.endemic_code		= Network.HERONetwork.UserAccount.EndemicCode;
		api.OnFinishEvent += (bool bError)=> {
			isError = bError;
		};
		Network.NetworkManager.ConnectBy(api);
		while (Network.NetworkManager.IsExec)
		{
			yield return null;
		}

		yield return !isError;
	}

	/// <summary>
	/// アカウント作成
	/// </summary>
	/// <returns></returns>
	private IEnumerator IEReqUserCreate()
	{
		// アカウント作成済みの場合
		if( Network.HERONetwork.UserAccount.Exists )
		{
			yield return true;
			yield break;
		}

		// 広告用ＩＤ取得完了を待機
		while (!Network.HERONetwork.UserAccount.isLoadAdId)
		{
			yield return null;
		}

		bool isError = false;
		Network.ReqUserCreate api = new Network.ReqUserCreate();
		
		// アカウント作成リクエストが失敗している
		if (Network.NetworkManager.ResponseCache.r_pre_create == null)
		{
			// Account creation needs the create_code from the pre-create response; without it the
			// step fails and DidTapStart reboots.
			yield return false;
			yield break;
		}
		
		api.create_code			= Network.NetworkManager.ResponseCache.r_pre_create.create_code;
		api.endemic_code		= Network.HERONetwork.UserAccount.EndemicCode;
		api.platform			= Network.NetworkDefine.PlatformID;
		// The endemic code is sent both as endemic_code and as platform_user_id.
		api.platform_user_id	= Network.HERONetwork.UserAccount.EndemicCode;
		api.ad_id				= Network.HERONetwork.UserAccount.AdId;
		api.client_version		= ClientDefine.ClientVersion;
		api.OnFinishEvent	+= (bool bError)=> {
			isError = bError;
		};
		Network.NetworkManager.ConnectBy(api);
		while (Network.NetworkManager.IsExec)
		{
			yield return null;
		}

		yield return !isError;
	}

	/// <summary>
	/// サーバーにユーザIDを問い合わせる
	/// </summary>
	/// <returns></returns>
	private IEnumerator IEReqGetTakeoverTargetID(string id, string pass)
	{
		// Called from IEReqTransfer after ReqUserTransfer fails; pass arrives there already
		// encrypted.
		bool isError = false;
		Network.ReqGetTakeoverTargetID api = new Network.ReqGetTakeoverTargetID();
		api.take_over_code			= id;
		api.take_over_password		= pass;
		api.endemic_code		= Network.HERONetwork.UserAccount.EndemicCode;
		api.platform			= Network.NetworkDefine.PlatformID;
		api.OnFinishEvent			+=	(bool bError)=> {
			isError = bError;
		};
		Network.NetworkManager.ConnectBy(api);
		while (Network.NetworkManager.IsExec)
		{
			yield return null;
		}

		// On error the filter is hidden and the coroutine ends without yielding a bool, which is
		// safe because it is driven by IEReqTransfer, not by the step loops.
		if (isError)
		{
			GetComponentFromName<RectTransform>("@_filter").gameObject.SetActive(false);
			yield break;
		}

		// Blanks the locally stored account keys before saving the old account's ID and password
		// for the next boot.
		ObscuredPrefs.SetString("GUID", string.Empty);
		ObscuredPrefs.SetString("PassWord", string.Empty);
		ObscuredPrefs.SetString("EndemicCode", string.Empty);
		ObscuredPrefs.SetString("AdId", string.Empty);
		ObscuredPrefs.SetString("id", Network.NetworkManager.RecentResponseCache.r_takeover_target.user_id_old);
		// The old password comes back encrypted and is stored in plain form; IEStartTakeover
		// encrypts it again before sending.
		ObscuredPrefs.SetString("pass", AESEncryptUtil.DecryptRJ256(Network.NetworkManager.RecentResponseCache.r_takeover_target.login_password_old));
		// code_reset = 1 is sent with the next ReqStartTakeover; when it was never set, that step
		// sends 0.
		ObscuredPrefs.SetInt("code_reset", 1);

		// 完了ポップアップを表示する。
		GetComponentFromName<Button>("@CompleteOkButton").onClick.RemoveAllListeners();
		// Listeners are cleared first so repeated transfers do not stack several reboot handlers
		// on the same button.
		GetComponentFromName<Button>("@CompleteOkButton").onClick.AddListener( () => 
		{
			SceneLoader_Reboot.Load();
		});
		GetComponentFromName<RectTransform>("@TransferCompletePopup").gameObject.SetActive(true);
	}

	/// <summary>
	/// 引き継ぎ実行
	/// </summary>
	/// <returns></returns>
	private IEnumerator IEStartTakeover()
	{
		// 取得できていない場合
		string take_over_code = ObscuredPrefs.GetString("id", string.Empty);
		string take_over_pass = ObscuredPrefs.GetString("pass", string.Empty);
		// With no stored takeover credentials there is nothing to apply, so the step succeeds at
		// once.
		if (string.IsNullOrEmpty(take_over_code) || string.IsNullOrEmpty(take_over_pass))
		{
			yield return true;
			yield break;
		}

		bool isError = false;
		take_over_pass = AESEncryptUtil.EncryptRJ256(take_over_pass);
		Network.ReqStartTakeover api = new Network.ReqStartTakeover();
		api.user_id_old			= take_over_code;
		// Maps the old account (stored credentials) onto the account currently held in
		// UserAccount.
		api.user_id_new			= Network.HERONetwork.UserAccount.GUID;
		api.login_password_old	= take_over_pass;
		api.login_password_new	= Network.HERONetwork.UserAccount.PassWord;
		api.code_reset			= ObscuredPrefs.GetInt("code_reset", 0);
		api.OnFinishEvent	+= (bool bError)=> {
			isError = bError;
		};
		Network.NetworkManager.ConnectBy(api);
		while (Network.NetworkManager.IsExec)
		{
			yield return null;
		}

		// The stored credentials are cleared whether or not the request failed, so a failed
		// takeover is not retried on the next boot.
		ObscuredPrefs.SetString("id", string.Empty);
		ObscuredPrefs.SetString("pass", string.Empty);
		yield return !isError;
	}

	/// <summary>
	/// ログイン
	/// </summary>
	/// <returns></returns>
	private IEnumerator IEReqUserLogin()
	{
		// Sends the stored GUID as both login_id and platform_user_id.
		bool isError = false;
		Network.ReqUserLogin api = new Network.ReqUserLogin();

		// セカンドパスワード実施後のシナリオ
		api.login_id		= Network.HERONetwork.UserAccount.GUID;
		api.login_passwd	= Network.HERONetwork.UserAccount.PassWord;
		api.ad_id			= Network.HERONetwork.UserAccount.AdId;
		api.client_version	= ClientDefine.ClientVersion;
		api.platform_user_id= Network.HERONetwork.UserAccount.GUID;

		api.OnFinishEvent	+= (bool bError)=> {
			isError = bError;
		};
		Network.NetworkManager.ConnectBy(api);
		while (Network.NetworkManager.IsExec)
		{
			yield return null;
		}

		// ログイン完了
		GrowthPushManager.SharedInstance.TrackEvent(GrowthPushManager.Event.Login);

		// The GrowthPush login event is tracked even when the login request failed; only the
		// yielded result depends on isError.
		yield return !isError;
	}
	
	/// <summary>
	/// ユーザ名IDの設定
	/// </summary>
	/// <returns></returns>
	private IEnumerator IEReqUserName()
	{
		// チュートリアル名前入力イベント終了済み
		if (TutorialManager.IsClear(Tutorial.UserName))
		{
			// Users who have cleared the name-entry tutorial skip the popup.
			yield return true;
			yield break;
		}

		// Runs ReqHomeInfo as a nested coroutine before the popup; its result is not checked.
		yield return IEReqCommon(new HERO.Net.ReqHomeInfo());
		
		bool bWait = true;
		bool bCancel = false;

        NowLoadingManager.IsEnabled = false;
		PopupManager.Create<PopupUserNameEdit>(GetObject("PopupUserNameEdit")).Init(() => {
			bWait = false;
		},()=> {
			bWait = false;
			bCancel = true;
		});

		while (bWait)
		{
			yield return null;
		}
		
		NowLoadingManager.IsEnabled = true;

		// Cancelling the name popup fails the step, which makes DidTapStart reboot.
		if (bCancel)
		{
			yield return false;
			yield break;
		}

		// 名前編集完了したら、チュートリアル名前入力イベント完了.
		TutorialManager.Play(HERO.Tutorial.UserName, null);

		yield return true;
	}

	/// <summary>
	/// 共通リクエスト
	/// </summary>
	/// <returns></returns>
	private IEnumerator IEReqCommon(Network.ReqBase api)
	{
		// Generic wrapper used for requests that need no extra fields; the result is the negation
		// of the error flag passed to OnFinishEvent.
		bool isError = false;
		api.OnFinishEvent	+= (bool bError)=> {
			isError = bError;
		};
		Network.NetworkManager.ConnectBy(api);
		while (Network.NetworkManager.IsExec)
		{
			yield return null;
		}

		yield return !isError;
	}

	/// <summary>
	/// Acallからの情報取得
	/// </summary>
	/// <returns></returns>
	private IEnumerator IEReqAcallInfo()
	{
		bool isError = false;
		Network.ReqAcallInfo api = new Network.ReqAcallInfo();
		api.OnFinishEvent	+= (bool bError)=> {
			isError = bError;
		};
		Network.NetworkManager.ConnectBy(api);
		while (Network.NetworkManager.IsExec)
		{
			yield return null;
		}

		yield return !isError;
	}

	/// <summary>
	/// アセット情報取得
	/// </summary>
	/// <returns></returns>
	private IEnumerator IEReqAssetsInfo()
	{
		// Each name becomes one dictionary with key "name", e.g. target[0] is {"name": "vmoney"},
		// giving five entries.
		string[] list = new string[]{"vmoney", "item", "char", "model", "energy"};
		
		bool isError = false;
		Network.ReqAssetsInfo api = new Network.ReqAssetsInfo();
		api.target = new Dictionary<string, string>[list.Length];
		for(int i=0; i<list.Length; i++)
		{
			api.target[i] = new Dictionary<string, string>();
			api.target[i]["name"] = list[i];
		}
		api.OnFinishEvent	+= (bool bError)=> {
			isError = bError;
		};
		Network.NetworkManager.ConnectBy(api);
		while (Network.NetworkManager.IsExec)
		{
			yield return null;
		}

		yield return !isError;
	}

	/// <summary>
	/// マスターデータの解凍
	/// </summary>
	/// <returns></returns>
	private IEnumerator IEMasterDataDownload()
	{
		// The same twenty-seven IDs that the cache steps in DidTapStart load.
		Network.Master.MasterData.ID[] MasterIDList = new Network.Master.MasterData.ID[]{
			Network.Master.MasterData.ID.m_user,
			Network.Master.MasterData.ID.m_login_bonus,
			Network.Master.MasterData.ID.m_item,
			Network.Master.MasterData.ID.m_char,
			Network.Master.MasterData.ID.m_relation,
			Network.Master.MasterData.ID.m_model,
			Network.Master.MasterData.ID.m_energy,
			Network.Master.MasterData.ID.m_skill,
			Network.Master.MasterData.ID.m_gasha,
			Network.Master.MasterData.ID.m_price,
			Network.Master.MasterData.ID.m_sales,
			Network.Master.MasterData.ID.m_shop,
			Network.Master.MasterData.ID.m_season,
			Network.Master.MasterData.ID.m_quest,
			Network.Master.MasterData.ID.m_reward_lot,
			Network.Master.MasterData.ID.m_raid,
			Network.Master.MasterData.ID.m_enemy,
			Network.Master.MasterData.ID.m_location,
			Network.Master.MasterData.ID.m_mission,
			Network.Master.MasterData.ID.m_line,
			Network.Master.MasterData.ID.m_ranking,
			Network.Master.MasterData.ID.m_quest_free,
			Network.Master.MasterData.ID.m_ex_battle,
			Network.Master.MasterData.ID.m_campaign,
			Network.Master.MasterData.ID.m_tutorial,
			Network.Master.MasterData.ID.m_tips,
			Network.Master.MasterData.ID.m_quest_rank
		};
		bool isError = false;
		bool bWait = true;
		// The version check reports through a callback; bWait stays true until it fires.
		Network.Master.MasterDataManager.SharedInstance.CheckVersion((bool isErr)=> {
			isError = isErr;
			bWait = false;
		}, MasterIDList);
		while (bWait)
		{
			yield return null;
		}

		if (isError)
		{
			yield return false;
			yield break;
		}

		// マスター更新IDリスト
		if ( Network.NetworkManager.ResponseCache == null || Network.NetworkManager.ResponseCache.r_master_changed == null)
		{
			// アップデートがない
			yield return true;
			yield break;
		}
		var changedMasterIDList = Network.NetworkManager.ResponseCache.r_master_changed.ChangedMasterIDList;
		
		// ダウンロード
		bWait = true;
		// Only the IDs reported as changed are downloaded, not the full list.
		Network.Master.MasterDataManager.SharedInstance.DownloadFromS3Server((bool isErr)=> {
			isError = isErr;
			bWait = false;
		}, changedMasterIDList.ToArray());
		while (bWait)
		{
			yield return null;
		}

		yield return !isError;
	}

	/// <summary>
	/// マスターデータのキャッシュ
	/// </summary>
	/// <returns></returns>
	private IEnumerator IEMasterDataLoadToCache(Network.Master.MasterData.ID id)
	{
		bool isError = false;
		// ロードとキャッシュ
		Network.Master.MasterDataManager.SharedInstance.LoadToCacheFromFile(id);
		yield return !isError;
	}
	
	/// <summary>
	/// AssetBundleのリストダウンロード
	/// </summary>
	/// <returns></returns>
	private IEnumerator IEDownloadAssetBundleFileList()
	{
		bool bWait = true;
		bool bError = false;
		// The callback's argument is an error flag, so the step yields its negation.
		AssetBundleManager.FileListDownload((bool error)=> {
			bError = error;
			bWait = false;
		});
		while (bWait)
		{
			yield return null;
		}

		yield return !bError;
	}

	/// <summary>
	/// AssetBundleのマニフェストダウンロード(強制)
	/// </summary>
	/// <returns></returns>
	private IEnumerator IEDownloadAssetBundleManifest()
	{
		// ダウンロード
		yield return AssetBundleManager.ManifestDownload();
		// The download is awaited first, but its outcome does not affect the result; this step
		// yields true.
		yield return true;
	}

	/// <summary>
	/// AssetBundleの一辺
	/// </summary>
	/// <returns></returns>
	private IEnumerator DownloadAssetBundleAll()
	{
		// Waits each frame until the loader reference compares equal to null.
		SceneLoader_Download loader = SceneLoader_Download.Load();
		while (loader != null)
		{
			yield return null;
		}

		yield return true;
	}

	IEnumerator IEReqTransfer(string id, string pass)
	{
		// Empty ID or password shows a message whose OK button hides the filter; yielding true
		// ends the transfer without an error.
		if (string.IsNullOrEmpty(id))
		{
			PopupManager.Create<PopupOK>("PopupOK").Init("ユーザーIDを入力してください。",
				() =>
				{
					GetComponentFromName<RectTransform>("@_filter").gameObject.SetActive(false);
				});

			yield return true;
			yield break;
		}

		if (string.IsNullOrEmpty(pass))
		{
			PopupManager.Create<PopupOK>("PopupOK").Init("引継ぎコードを入力してください。",
				() =>
				{
					GetComponentFromName<RectTransform>("@_filter").gameObject.SetActive(false);
				});

			yield return true;
			yield break;
		}

		bool comfrim = false;
		bool cancel = false;
		// The confirmation popup's buttons are rebound on each call, so only this run's flags are
		// set.
		GetComponentFromName<RectTransform>("@TransferComfrimPopup").gameObject.SetActive(true);

		GetComponentFromName<Button>("@TransYesButton").onClick.RemoveAllListeners();
		GetComponentFromName<Button>("@TransYesButton").onClick.AddListener(
			() =>
			{
				comfrim = true;
				GetComponentFromName<RectTransform>("@TransferComfrimPopup").gameObject.SetActive(false);
			});

		GetComponentFromName<Button>("@TransNoButton").onClick.RemoveAllListeners();
		GetComponentFromName<Button>("@TransNoButton").onClick.AddListener(
			() =>
			{
				cancel = true;
				GetComponentFromName<RectTransform>("@TransferComfrimPopup").gameObject.SetActive(false);
			});

		// 終了するまでループ.
		while(!comfrim)
		{
			if(cancel)
			{
				// 入力画面非表示.
				GetComponentFromName<RectTransform>("@_filter").gameObject.SetActive(false);

				yield return true;
				yield break;
			}
			// The yielded false is only a one-frame wait; this coroutine's result is not read as a
			// step result.
			yield return false;
		}

		// The password is encrypted once here, and the same encrypted value is passed to
		// IEReqGetTakeoverTargetID on failure.
		pass = AESEncryptUtil.EncryptRJ256(pass);
		bool isError = false;
		Network.ReqUserTransfer api = new Network.ReqUserTransfer();
		api.user_id				= id;
		api.user_passwd			= pass;
		api.endemic_code		= Network.HERONetwork.UserAccount.EndemicCode;
		api.platform			= Network.NetworkDefine.PlatformID;
		api.platform_user_id	= Network.HERONetwork.UserAccount.EndemicCode;
		api.ad_id				= Network.HERONetwork.UserAccount.AdId;
		api.client_version		= ClientDefine.ClientVersion;
		api.OnFinishEvent	+= (bool bError)=> {
			isError = bError;
		};
		Network.NetworkManager.ConnectBy(api);
		while (Network.NetworkManager.IsExec)
		{
			yield return null;
		}
		// 入力画面非表示.
		GetComponentFromName<RectTransform>("@_filter").gameObject.SetActive(true);

		// 引継ぎ完了.
		if (!isError)
		{
			// 完了ポップアップを表示する。
			GetComponentFromName<Button>("@CompleteOkButton").onClick.RemoveAllListeners();
			GetComponentFromName<Button>("@CompleteOkButton").onClick.AddListener( () => 
			{
				SceneLoader_Reboot.Load();
			});
			GetComponentFromName<RectTransform>("@TransferCompletePopup").gameObject.SetActive(true);

			// On success the new user ID is saved for display, leftover takeover credentials are
			// cleared, and the complete popup's button reboots the game.
			ObscuredPrefs.SetString("UserID", id);
			ObscuredPrefs.SetString("id", string.Empty);
			ObscuredPrefs.SetString("pass", string.Empty);
		}
		else
		{
			// 一回、サーバーにユーザーIDを問い合わせる
			yield return StartCoroutine(IEReqGetTakeoverTargetID(id, pass));
		}
	}

	/// <summary>
	/// Same request pattern as IEReqCommon, sending a ReqTitleInfo and yielding the negated error
	/// flag.
	/// </summary>
	IEnumerator IEReqTitleInfo()
	{
		bool isError = false;
		Network.ReqTitleInfo api = new Network.ReqTitleInfo();
		api.OnFinishEvent += (bool bError) => {
			isError = bError;
		};
		Network.NetworkManager.ConnectBy(api);
		while (Network.NetworkManager.IsExec)
		{
			yield return null;
		}

		yield return !isError;
	}
	#endregion

	#region Backkey

	/// <summary>
	/// 終了へ確認
	/// </summary>
	void ShowPopupConfirmQuitApplication()
	{
		// The back key does nothing while taps are blocked.
		if (TapBlockManager.IsEnabled)
		{
			return;
		}

		// 終了へ
		var popup = PopupManager.Create<PopupYN>("PopupYN");
		// Only the Yes callback is supplied, so No just closes the popup.
		popup.Init("ゲームを終了します。\nよろしいですか？", () => {
			Application.Quit();
		});
	}

	#endregion
}
