/*
 * Runs a gasha draw and plays its result presentation, and also sets up the page's pickup slides,
 * price labels and draw-button states. DrawRequest is the entry point. It checks the end time,
 * locks the dock and back button, and sends the draw through GashaDrawAPI. It then reads the
 * cached draw response and picks one of three result coroutines. Each result coroutine builds a
 * result board, plays its animations, waits for any bonus popup, shows overflow popups, and
 * finally unlocks the OK and back buttons. The draw path shares the stored gasha data, the
 * callback and the tutorial flag, while the pickup lists feed CreatePickUpSlide.
 */
using System.Collections;
using System.Collections.Generic;
using HERO;
using HERO.Net;
using HERO.Net.Master;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;
using System.Linq;
using DG.Tweening;
using HERO.UI;
public abstract class GashaPageBase : UIBase
{
	/// <summary>
	/// Draw costs compared with the held item count in SetInteractable; while one is null, the
	/// matching roll button is left unchanged.
	/// </summary>
	protected MstPrice.Price SinglePrice;
	protected MstPrice.Price MultiplePrice;

	/// <summary>
	/// Cleared by each result coroutine once its result board has appeared.
	/// </summary>
	protected bool IsPopUp { get; set; }

	/// <summary>
	/// Destroyed together with this page when the back button is pressed.
	/// </summary>
	protected GameObject popUpObject;

	/// <summary>
	/// Set by TutorialGasha. While true, GashaDrawAPI ends right after event tracking, skipping the
	/// balance refresh and the callback, and UIBehavior returns at once.
	/// </summary>
	private bool tutorial_flg = false;
	/// <summary>
	/// Set by CreatePickUpSlide and read by UIBehavior to turn slide detection on or off.
	/// </summary>
	private bool IsPickUp = false;

	/// <summary>
	/// Invoked by GashaDrawAPI after a successful non-tutorial draw, before any result presentation
	/// starts.
	/// </summary>
	private System.Action m_callBack;
	/// <summary>
	/// Names of PlayableDirector objects in the performance prefab, indexed by SelectTimeLight's
	/// result (0 or 1).
	/// </summary>
	private string[] TimeLinesLight = new string[]
			{ "old_start", "old_start_exp" };

	/// <summary>
	/// Indexed by SelectTimePunch's result (0 or 1) and played as the second performance.
	/// </summary>
	private string[] TimeLinesPunch = new string[]
	{ "gasha_deku", "gasha_allmight" };

	private MstGasha.Gasha m_mstGashaData;
	private PickUpImageManager m_gashaMainPanel;

	/// <summary>
	/// Filled by GashaPickUp; CreatePickUpSlide uses items first, then energies.
	/// </summary>
	private List<MstEnergy.Energy> PickUpEnergy = new List<MstEnergy.Energy>();
	private List<MstItem.Item> PickUpItem = new List<MstItem.Item>();


	/// <summary>
	/// Coroutine entry for one draw: validation, server request, choice of presentation by result
	/// content, and restoring dock updates at the end.
	/// </summary>
	protected IEnumerator DrawRequest(MstGasha.Gasha data, System.Action callBack = null)
	{
		m_mstGashaData = data;
		m_callBack = callBack;

		// A null end_time means the gasha has no end, so the time check is skipped.
		if(m_mstGashaData.end_time != null)
        {
			System.DateTime EndTime;
			// Both early exits happen before the dock and back button are locked, so the page's
			// state is left as it was.
			if(!System.DateTime.TryParse(m_mstGashaData.end_time,out EndTime))
            {
				//不正なガシャデータ
				PopupManager.Create<PopupOK>().Init("不正なガシャデータです。\nタイトルに戻ります。", () => SceneLoader_Reboot.Load());
				yield break;
            }
			//ガシャ開催時間終了後、ガシャをひくと停止するので対応
			if (EndTime <= NetworkManager.ServerTime)
			{
				//終了
				PopupManager.Create<PopupOK>().Init("開催期間が終了しました。\nガシャページを更新します", () => SceneLoader_Gasha.Load(-1));
				yield break;
			}
		}

		// Locked for the whole draw. Dock updates come back at the end of this method, and the
		// back button comes back at the end of a result coroutine.
		DockManager.instance.IsUpdateOn = false;
		BackBtnInteractable(false);

		// On a request error this coroutine never returns; the scene load that the error popup
		// starts replaces the page.
		yield return StartCoroutine(GashaDrawAPI());

		bool energy = false;
		bool item = false;
		
		// Only Item and SoulCharacter results set a flag; other content types are ignored here.
		foreach (var recentResponseGasha in NetworkManager.RecentResponseCache.r_gasha.GashaResult)
		{
			if (recentResponseGasha.content_type == (int)MstPresent.MstPresentSetContentType.Item)
			{
				item = true;
			}
			else if (recentResponseGasha.content_type == (int)MstPresent.MstPresentSetContentType.SoulCharacter)
			{
				energy = true;
			}
		}

		if (item && energy)
		{
			// Fixed at 3 so both selectors return 0 (they need rarity 5), so a mixed result always
			// uses the first entry of each timeline list.
			int maxRarity = 3;

			int perfor_No1 = SelectTimeLight(maxRarity);
			int perfor_No2 = SelectTimePunch(maxRarity);

			yield return StartCoroutine
				(MixtureResultPopUp(TimeLinesLight[perfor_No1],TimeLinesPunch[perfor_No2]));
		}
		else if (item)
		{
			yield return StartCoroutine(ItemGashaResultPopUp());
		}
		else if (energy)
		{
			// Highest energy-group rarity among SoulCharacter results; for example, rarities 3, 5
			// and 4 give 5.
			int maxRarity = 0;

			foreach( var recentResponseGasha in NetworkManager.RecentResponseCache.r_gasha.GashaResult)
			{
				if( recentResponseGasha.content_type == (int)MstPresent.MstPresentSetContentType.SoulCharacter )
				{
					int rarity = (int)MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(recentResponseGasha.content_cn).rarity;

					if (maxRarity < rarity)
					{
						maxRarity = rarity;
					}
				}
			}

			int perfor_No1 = SelectTimeLight(maxRarity);
			int perfor_No2 = SelectTimePunch(maxRarity);

			bool rising = false;

			// A special light timeline (1) forces the special punch timeline. Only when the light
			// is normal do a nonzero promotion, rarity 5 and a normal punch enable the rising
			// effect.
			if (perfor_No1 == 1)
			{
				perfor_No2 = 1;
			}
			else if (m_mstGashaData.promotion != 0 && maxRarity == 5 && perfor_No2 == 0)
			{
				rising = true;
			}

			// Promotion 5 overrides the random picks: both special timelines are used and rising
			// is off.
			if (m_mstGashaData.promotion == 5)
			{
				perfor_No1 = 1;
				perfor_No2 = 1;
				rising = false;
			}
			// Passed to Energy_Init; true only when promotion equals 4.
			bool promotionFlg = m_mstGashaData.promotion == 4 ? true : false;

			yield return StartCoroutine
				(EnergyGashaResultPopUp(TimeLinesLight[perfor_No1],TimeLinesPunch[perfor_No2],rising,promotionFlg));
		}
		//アセット削除、解放処理
		Resources.UnloadUnusedAssets();

		// Restored only after the chosen result coroutine has finished.
		DockManager.instance.IsUpdateOn = true;
	}

	/// <summary>
	/// Sends the draw request, waits for it, and on success refreshes the balance labels and button
	/// states for the price's currency.
	/// </summary>
	private IEnumerator GashaDrawAPI()
	{
		//ハードウェアバックキー割り込み（遷移先で書き換え）
		BackkeyManager.SharedInstance.DefaultBackkeyAction = null;
		
		// The price row supplies the approach sent to the server. Its content_type later decides
		// which balance labels are refreshed.
		var price = MasterDataManager.Master.m_price.GetDataFromCN(m_mstGashaData.price_cn);

		bool isError = false;

		ReqGashaDraw api = new ReqGashaDraw();
		api.gasha_id = m_mstGashaData.id;
		api.approach = price.approach;

		// Records the outcome, which is read only after NetworkManager.IsExec turns false.
		api.OnFinishEvent += (bool bError) =>
													 {
														 isError = bError;
													 };

		NetworkManager.ConnectBy(api);

		// Polls every frame until the network manager finishes the request.
		while (NetworkManager.IsExec)
		{
			yield return null;
		}

		if (isError)
		{
			PopupManager.Create<PopupOK>().Init("ガシャステップがリセットされました。\nガシャページを更新します。",
				() => SceneLoader_Gasha.Load(-1));

			//エラーなら遷移終わるまで帰らないで
			//権限失効だとここにくる
			while( true )
			{
				yield return null;
			}
		}

		// Reached only after a successful request, so failed draws are not tracked.
		GrowthPushManager.SharedInstance.TrackEvent(GrowthPushManager.Event.PlayGasha, api.gasha_id.ToString());

		if (tutorial_flg)
		{
			yield break;
		}


		switch (price.content_type)
		{
			// Refreshes paid and free soul counts after the spend; the format "{0:#,0}" turns
			// 12345 into "12,345".
			case (int)MstPresent.MstPresentSetContentType.Material:
				Text Soul_CompensationNum = GetComponentFromName<Text>("@CompensationNum");
				Soul_CompensationNum.text = string.Format("{0:#,0}個", HERONetwork.UserData.PayMoneyPaid);

				Text Soul_FreeNum = GetComponentFromName<Text>("@FreeNum");
				Soul_FreeNum.text = string.Format("{0:#,0}個", HERONetwork.UserData.PayMoneyFree);

				break;

			case (int)MstPresent.MstPresentSetContentType.Item:

				// Re-reads the held item count after the draw, so roll buttons that now cost more
				// than the player holds become disabled.
				int ItemCount = HERONetwork.ItemInfo.GetCountFromCN(price.content_cn);
				SetInteractable(ItemCount);

				Text Item_CompensationNum = GetComponentFromName<Text>("@ItemNum");
				Item_CompensationNum.text
					= string.Format(
						"{0:#,0}" + MasterDataManager.Master.m_item.GetDataFromCN(price.content_cn).unit, ItemCount);

				break;

		}

		if (m_callBack != null)
        {
			m_callBack.Invoke();
        }

		yield return !isError;
	}

	/// <summary>
	/// Example: holding 5 items with SinglePrice.num 1 and MultiplePrice.num 10 enables single roll
	/// and disables multiple roll.
	/// </summary>
	private void SetInteractable(int itemCount)
	{
		if (SinglePrice != null)
		{
			if (itemCount < SinglePrice.num)
			{
				GetComponentFromName<MultiImageButton>("@SingleRollButton").interactable = false;
			}
			else
			{
				GetComponentFromName<MultiImageButton>("@SingleRollButton").interactable = true;
			}
		}

		if (MultiplePrice != null)
		{
			if (itemCount < MultiplePrice.num)
			{
				GetComponentFromName<MultiImageButton>("@MultipleRollButton").interactable = false;
			}
			else
			{
				GetComponentFromName<MultiImageButton>("@MultipleRollButton").interactable = true;
			}
		}
	}


	/// <summary>
	/// Result flow for draws mixing items and energies: no timeline performance, just the board,
	/// its animations, the bonus popup and overflow popups.
	/// </summary>
	private IEnumerator MixtureResultPopUp(string Perfo_name1,string Perfo_name2)
	{

		BGMManager.Stop(0);
		BGMManager.Play("5", bLoop: true);

		// The result board is created under the scene's result position.
		GameObject ResultBoard = this.InstantiatePrefab(GashaScene.sInstance.GetComponentFromName<RectTransform>("@ResultBoardPosition").gameObject, "@ResultBoard");
		
		// The filter is switched on around Init_Mixture and off again right after it.
		ResultBoard.GetComponent<CreateResultImage>().FilterSwitch(true);
		ResultBoard.GetComponent<CreateResultImage>()
		.Init_Mixture(NetworkManager.RecentResponseCache.r_gasha.GashaResult,false);
		ResultBoard.GetComponent<CreateResultImage>().FilterSwitch(false);
		
		IsPopUp = false;

		yield return StartCoroutine(ResultBoard.GetComponent<CreateResultImage>().NewGetAnimStart());

		GashaScene.sInstance.GetComponentFromName<RectTransform>("@ResultBoardCanvas").gameObject.SetActive(true);

		// The board can be destroyed during the wait, and Unity's null check is true for destroyed
		// objects, so the flow then stops.
		yield return new WaitForSeconds(1f);

		if (ResultBoard == null)
		{
			yield break;
		}

		yield return StartCoroutine(ResultBoard.GetComponent<CreateResultImage>().PlayOpenAnim());

		// The bonus popup, if any, must be closed before overflow popups appear and the buttons
		// unlock.
		yield return StartCoroutine(GashaBonusCreate());

		yield return new WaitForSeconds(0.5f);

		OverflowCheck();
		ResultBoard.GetComponent<CreateResultImage>().OkButtonInteractable(true);
		BackBtnInteractable(true);
	}

	/// <summary>
	/// Gives each audio track of the timeline its own 2D AudioSource, parented to the performance
	/// object so it is destroyed with it. Streams named "VO" are routed to the VO mixer group and
	/// all others to SE.
	/// </summary>
	private void Bind(PlayableDirector director,GameObject parent)
	{
		foreach (PlayableBinding output in director.playableAsset.outputs)
		{
			if (output.sourceBindingType == typeof(AudioSource))
			{
				GameObject o = new GameObject("One shot audio");
				AudioSource audioSource =
					o.AddComponent<AudioSource>();

				o.transform.SetParent(parent.transform);

				audioSource.spatialBlend = 0;

				if (output.streamName.Equals("VO"))
				{
					audioSource.outputAudioMixerGroup = AudioMixerManager.GetAudioMixerGroup(AudioMixerManager.Group.VO);
				}
				else
				{
					audioSource.outputAudioMixerGroup = AudioMixerManager.GetAudioMixerGroup(AudioMixerManager.Group.SE);
				}

				// Binds the new source to the track so the timeline plays through the chosen mixer
				// group.
				director.SetGenericBinding(output.sourceObject, audioSource);
			}
		}
	}

	/// <summary>
	/// Energy result flow: plays the light timeline, then the punch timeline, each in a fresh
	/// performance instance, and then reveals the result board.
	/// </summary>
	private IEnumerator EnergyGashaResultPopUp
		(string Perfo_name1,string Perfo_name2,bool rising,bool promotionFlg)
	{

		GameObject Performance = null;

		BGMManager.Stop(0);
		// First performance instance, used only for the light timeline.
		Performance = this.InstantiatePrefab(null, "Gasha_Performance01");
		//AudioSourceにオーディオミキサーの設定
		Bind(Performance.GetComponent<UIBase>().GetComponentFromName<PlayableDirector>(Perfo_name1),Performance);

		Performance.GetComponent<UIBase>().GetComponentFromName<PlayableDirector>(Perfo_name1).Play();

		// New cards have their card and icon bundles requested now, so they can load while the
		// performances play.
		var gashaResult = NetworkManager.RecentResponseCache.r_gasha.GashaResult;

		//画像のプリロード
		foreach (var recentResponseGasha in gashaResult)
		{
			//新規の時
			if (recentResponseGasha.is_new == 1)
			{
				MstEnergy.EnergyGroup gropuData = MasterDataManager.Master.m_energy.
					GetGroupDataFromEnergyCN(recentResponseGasha.content_cn);

				AssetBundleManager.LoadRequest("Card/" + gropuData.card_path, AssetBundleManager.Priority.High);

				AssetBundleManager.LoadRequest("UI/icon/Card/" + gropuData.icon_path, AssetBundleManager.Priority.High);
			}
		}

		// Skip marks the running timeline as ended and stops it, which releases the WaitUntil
		// below. Listeners are replaced, not added.
		Button skipButton = GashaScene.sInstance.GetComponentFromName<Button>("@3DSkipButton");
		skipButton.onClick.RemoveAllListeners();

		skipButton.onClick.AddListener(() =>
		{
			Performance.GetComponent<UIBase>().GetComponentFromName<CheckTimelineEnd>(Perfo_name1).isEnd = true;
			Performance.GetComponent<UIBase>().GetComponentFromName<PlayableDirector>(Perfo_name1).Stop();
		});

		skipButton.gameObject.SetActive(true);

		// The board is built during the performance with its filter on, and the filter is switched
		// off only after the fade-in.
		GameObject ResultBoard = this.InstantiatePrefab(GashaScene.sInstance.GetComponentFromName<RectTransform>("@ResultBoardPosition").gameObject, "@ResultBoard");
		ResultBoard.GetComponent<CreateResultImage>().FilterSwitch(true);
		ResultBoard.GetComponent<CreateResultImage>().Energy_Init(gashaResult, rising,promotionFlg, tutorial_flg);

		yield return new WaitUntil(() => Performance.GetComponent<UIBase>().GetComponentFromName<CheckTimelineEnd>(Perfo_name1).isEnd);
		
		// Waits one more frame so the ended timeline is not destroyed during the frame it finished
		// in.
		yield return new WaitForEndOfFrame();
		Destroy(Performance);

		// Second instance for the punch timeline; only this one gets Optimization_Material.
		Performance = this.InstantiatePrefab(null, "Gasha_Performance01");
		OptimizationManager.Optimization_Material(Performance);
		//AudioSourceにオーディオミキサーの設定
		Bind(Performance.GetComponent<UIBase>().GetComponentFromName<PlayableDirector>(Perfo_name2),Performance);

		Performance.GetComponent<UIBase>().GetComponentFromName<PlayableDirector>(Perfo_name2).Play();

		// Skip is rebound to the punch timeline of the new instance.
		skipButton.onClick.RemoveAllListeners();

		skipButton.onClick.AddListener(() =>
		{
			Performance.GetComponent<UIBase>().GetComponentFromName<CheckTimelineEnd>(Perfo_name2).isEnd = true;
			Performance.GetComponent<UIBase>().GetComponentFromName<PlayableDirector>(Perfo_name2).Stop();
		});

		yield return new WaitUntil(() => Performance.GetComponent<UIBase>().GetComponentFromName<CheckTimelineEnd>(Perfo_name2).isEnd);
		
		yield return new WaitForEndOfFrame();
		Destroy(Performance);

		skipButton.gameObject.SetActive(false);


		// Waits for every pending bundle load, including the preloaded card images, before
		// revealing the board.
		while(AssetBundleManager.IsLoadingAll)
		{
			yield return null;
		}

		FadeManager.FadeIn(0.3f);


		BGMManager.Play("5", true);
		ResultBoard.GetComponent<CreateResultImage>().FilterSwitch(false);

		

		IsPopUp = false;

		yield return StartCoroutine(ResultBoard.GetComponent<CreateResultImage>().NewGetAnimStart());

		GashaScene.sInstance.GetComponentFromName<RectTransform>("@ResultBoardCanvas").gameObject.SetActive(true);
		if (ResultBoard == null)
		{
			yield break;
		}

		// With one icon, it waits a shorter time and uses StartOpenAndFade with the rising flag;
		// otherwise it plays the full open animation.
		if (ResultBoard.GetComponent<CreateResultImage>().IconList.Count <= 1)
		{
			yield return new WaitForSeconds(0.5f);
			yield return StartCoroutine(ResultBoard.GetComponent<CreateResultImage>().StartOpenAndFade(rising));
		}
		else
		{
			yield return new WaitForSeconds(1f);
			yield return StartCoroutine(ResultBoard.GetComponent<CreateResultImage>().PlayOpenAnim());
		}

		yield return StartCoroutine(GashaBonusCreate());

		yield return new WaitForSeconds(0.5f);

		OverflowCheck();
		ResultBoard.GetComponent<CreateResultImage>().OkButtonInteractable(true);
		// The power-up button is enabled only in the energy flow.
		ResultBoard.GetComponent<CreateResultImage>().SetPowerUpButtonInteractable(true);
		BackBtnInteractable(true);
	}

	/// <summary>
	/// Item result flow: shows the result canvas first, waits for Item_Init to report that loading
	/// is done, fades in, then opens the board.
	/// </summary>
	private IEnumerator ItemGashaResultPopUp()
	{
		BGMManager.Stop(0);
		BGMManager.Play("5", true);

		bool isFinishedLoad = false;
		bool error = false;

		// Unlike the other two flows, the result canvas is activated before the board is built.
		GashaScene.sInstance.GetComponentFromName<RectTransform>("@ResultBoardCanvas").gameObject.SetActive(true);

		GameObject ResultBoard = this.InstantiatePrefab(GashaScene.sInstance.GetComponentFromName<RectTransform>("@ResultBoardPosition").gameObject, "@ResultBoard");

		ResultBoard.GetComponent<CreateResultImage>().FilterSwitch(true);
		ResultBoard.GetComponent<CreateResultImage>().Item_Init(NetworkManager.RecentResponseCache.r_gasha.GashaResult, (e) =>
		{
			error = e;
			isFinishedLoad = true;
		});

		// Item_Init reports completion through its callback; the loop yields each frame until
		// then.
		while (!isFinishedLoad)
		{
			yield return null;
		}

		yield return FadeManager.FadeIn(0.3f, null);

		//暗転したあとにカード表示

		ResultBoard.GetComponent<CreateResultImage>().FilterSwitch(false);

		// True for the first result whose content_type is 30 and whose master item type is 4. Only
		// then does the new-get animation play.
		bool IsBadge = false;

		foreach (var recentResponseGasha in NetworkManager.RecentResponseCache.r_gasha.GashaResult)
		{
			if (recentResponseGasha.content_type == 30 &&
			    MasterDataManager.Master.m_item.GetDataFromCN(recentResponseGasha.content_cn).type == 4)
			{
				IsBadge = true;
				break;
			}
		}

		if (IsBadge)
		{
			yield return StartCoroutine(ResultBoard.GetComponent<CreateResultImage>().NewGetAnimStart());
		}

		IsPopUp = false;

		if (ResultBoard == null)
		{
			yield break;
		}

		// Timing for one icon versus several: a 0.2s wait before StartOpenAndFade, or a 0.5s wait
		// before PlayOpenAnim.
		if (ResultBoard.GetComponent<CreateResultImage>().IconList.Count <= 1)
		{
			yield return new WaitForSeconds(0.2f);
			yield return StartCoroutine(ResultBoard.GetComponent<CreateResultImage>().StartOpenAndFade(false));
		}
		else
		{
			yield return new WaitForSeconds(0.5f);
			yield return StartCoroutine(ResultBoard.GetComponent<CreateResultImage>().PlayOpenAnim());
		}

		yield return StartCoroutine(GashaBonusCreate());

		yield return new WaitForSeconds(0.5f);

		OverflowCheck();
		ResultBoard.GetComponent<CreateResultImage>().OkButtonInteractable(true);
		// The chara list button is enabled only in the item flow.
		ResultBoard.GetComponent<CreateResultImage>().SetCharaListButtonInteractable(true);
		BackBtnInteractable(true);
	}

	/// <summary>
	/// If the gasha has a bonus entry, shows the bonus popup and holds the calling flow until its
	/// callback fires. A missing prefab or component ends the wait at once.
	/// </summary>
	private IEnumerator GashaBonusCreate()
	{
		//#7238
		if
		(m_mstGashaData.gasha_bonus_cn.HasValue)
		{
			yield return new WaitForSeconds(0.5f);

			bool pushFlg = false;
			GameObject popup = Instantiate(GetObject("Popup_StepupGasha") as GameObject);
			if (popup == null)
			{
				yield break;
			}

			GashaBonusPopup gashaBonusPopup = popup.GetComponent<GashaBonusPopup>();
			if (gashaBonusPopup == null)
			{
				yield break;
			}

			gashaBonusPopup.Init(m_mstGashaData, () => { pushFlg = true; });

			// Polls every frame until the popup's callback sets the flag.
			while (!pushFlg)
			{
				yield return null;
			}

		}
	}

	/// <summary>
	/// Converts the overflow entries from the last response into presents. Exactly one entry gets
	/// the single-item popup, more than one get the list popup, and zero get nothing.
	/// </summary>
	void OverflowCheck()
	{
		if (NetworkManager.RecentResponseCache.r_overflow == null)
		{
			return;
		}

		List<ResROverflow.OverflowData> OverflowList = new List<ResROverflow.OverflowData>();

		for (int i = 0; i < NetworkManager.RecentResponseCache.r_overflow.Overflow.Length; i++)
		{
			OverflowList.Add(NetworkManager.RecentResponseCache.r_overflow.Overflow[i]);
		}

		//一個のみ発生した場合
		if (OverflowList.Count == 1)
		{
			PopupManager.Create<ReceiveOnePopUp>("@Received_OnePopUp").Init_Overflow_One(new ResDPresent.Present(OverflowList[0]), true);
		}
		//連払いで複数発生した場合
		else if (1 < OverflowList.Count)
		{
			List<ResDPresent.Present> overflowList = new List<ResDPresent.Present>();

			for (int i = 0; i < OverflowList.Count; i++)
			{
				overflowList.Add(new ResDPresent.Present(OverflowList[i]));
			}

			PopupManager.Create<ReceivePopUp>("@ReceivedPopUp").Init_Overflow(overflowList, true);
		}
	}

	/// <summary>
	/// Pass true to start the main panel's animation, or false to stop its animations and particle
	/// emission. The filter image is shown only when flg is false.
	/// </summary>
	public void UIBehavior(bool flg = true)
	{

		if (tutorial_flg)
		{
			return;
		}


		if (m_gashaMainPanel == null)
		{
			m_gashaMainPanel = GetComponentFromName<PickUpImageManager>("@GashaMainPanel");
		}

		if (flg)
		{
			m_gashaMainPanel.Init();
		}
		else
		{
			m_gashaMainPanel.StopAllAnimation();
			//onEnableだとうまく初期化できなかった
			var emitter = GetComponentFromName<ParticleSystem>("EffectBannerGlitter").emission;
			// The emission module writes straight to the particle system, so a zero rate stops new
			// glitter particles.
			emitter.rateOverTime = new ParticleSystem.MinMaxCurve(0);
		}

		// Slide detection on the child named after this page follows whether pickup slides were
		// built.
		GetComponentFromName<SlideJudgeManager>(this.name).enabled = IsPickUp;
		GashaScene.sInstance.GetComponentFromName<Image>("@GashaFilter").enabled = (flg == false);
	}

	//ガシャルートの番号からピックアップに必要なデータを集める
	protected void GashaPickUp(int gashaLotCN)
	{
		// Each lot entry adds its item or energy. Entries missing from master data are skipped by
		// continue, and other content types are ignored.
		var LotParameter = MasterDataManager.Master.m_gasha.GetLotDataFromCN(gashaLotCN);

		foreach (var lot in LotParameter)
		{
			switch (lot.content_type)
			{
				case (int)MstPresent.MstPresentSetContentType.Item:

					var item = MasterDataManager.Master.m_item.GetDataFromCN(lot.content_cn);

					if (item == null)
					{
						continue;
					}

					PickUpItem.Add(item);
					break;


				case (int)MstPresent.MstPresentSetContentType.SoulCharacter:

					var energy = MasterDataManager.Master.m_energy.GetDataFromCN(lot.content_cn);

					if (energy == null)
					{
						continue;
					}

					PickUpEnergy.Add(energy);
					break;
			}
		}


		// The count includes skipped and ignored entries; for example, 3 lot rows with one missing
		// item still give 3 page marks.
		GashaPageMark(LotParameter.Count);
	}

	/// <summary>
	/// Sets up the page marks. With a count below 1, the slide buttons are hidden and slide
	/// detection is turned off; otherwise both are turned on.
	/// </summary>
	private void GashaPageMark(int count)
	{
		GetComponentFromName<SelectPageMarker>("@SelectPageMarks").Init(count);

		if (count < 1)
		{
			this.GetComponentFromName<Transform>("@SlideButtons").gameObject.SetActive(false);
			this.GetComponentFromName<SlideJudgeManager>("@GashaPage").enabled = false;
		}
		else
		{
			this.GetComponentFromName<Transform>("@SlideButtons").gameObject.SetActive(true);
			this.GetComponentFromName<SlideJudgeManager>("@GashaPage").enabled = true;
		}
	}

	/// <summary>
	/// Clears each button's click actions before adding new ones, so repeated calls don't stack
	/// handlers.
	/// </summary>
	protected virtual void ButtonEvent()
	{

		var TransactionButton = GetComponentFromName<ButtonEx>("@TransactionLawButton");
		TransactionButton.RemoveAllOnClickAction();
		TransactionButton.AddOnClickAction(() =>
															 {
																 SEManager.Play("se101");

																 WebViewManager.Open(WebViewURLType.ActOnSpecifiedCommercialTransactions);

															 });

		var BackButton = GetComponentFromName<ButtonEx>("@BackBtn");

		BackButton.RemoveAllOnClickAction();
		BackButton.AddOnClickAction(() =>
														{ 
															SEManager.Play("se102");

															if(popUpObject != null)
															{
																Destroy(popUpObject);
															}

															// Back closes the attached popup, if any, and then
															// destroys this page.
															Destroy(this.gameObject);

														});
	}
	/// <summary>
	/// Keeps the on-screen back button and the hardware back key in step. When enabled, the back
	/// key returns home; when disabled, it does nothing.
	/// </summary>
	private void BackBtnInteractable(bool active)
	{
		Debug.Log(string.Format("Gasha BackBtn : {0}",active.ToString()));

		Button backButton = GetComponentFromName<Button>("@BackBtn");

		if (backButton != null)
		{
			backButton.interactable = active;
		}

		if (active == true)
		{
			BackkeyManager.SharedInstance.DefaultBackkeyAction = (HomeScene.BackHome);
		}
		else
		{
			BackkeyManager.SharedInstance.DefaultBackkeyAction = (null);
		}
	}

	/// <summary>
	/// Lazily looks up the main panel, as UIBehavior and CreatePickUpSlide also do.
	/// </summary>
	protected void ChangeTopImage(MstGasha.Gasha gasha)
	{
		if (m_gashaMainPanel == null)
		{
			m_gashaMainPanel = GetComponentFromName<PickUpImageManager>("@GashaMainPanel");
		}

		StartCoroutine(m_gashaMainPanel.ChangeTopImage(gasha));
	}

	/// <summary>
	/// Items take precedence: with both lists filled only the medal slide is built, and IsPickUp is
	/// true whenever either list has entries.
	/// </summary>
	protected void CreatePickUpSlide(MstGasha.Gasha data)
	{
		if (m_gashaMainPanel == null)
		{
			m_gashaMainPanel = GetComponentFromName<PickUpImageManager>("@GashaMainPanel");
		}

		if (0 < PickUpItem.Count)
		{
			StartCoroutine(m_gashaMainPanel.Init_Medal(PickUpItem,data));
			IsPickUp = true;
		}
		else if (0 < PickUpEnergy.Count)
		{
			StartCoroutine(m_gashaMainPanel.Init_Energy(PickUpEnergy, data));
			IsPickUp = true;
		}
		else
		{
			StartCoroutine(m_gashaMainPanel.Init_NonPickUp(data));
			IsPickUp = false;
		}
	}

	/// <summary>
	/// Returns 1 only for rarity 5, with a 50 percent chance; returns 0 otherwise.
	/// </summary>
	private int SelectTimeLight(int maxRarity)
	{
		if (maxRarity == 5 && GetLotteryResult(50))
		{
			return 1;
		}

		return 0;
	}

	/// <summary>
	/// Same as SelectTimeLight, but with an 85 percent chance for rarity 5.
	/// </summary>
	private int SelectTimePunch(int maxRarity)
	{
		if (maxRarity == 5 && GetLotteryResult(85))
		{
			return 1;
		}

		return 0;
	}

	/// <summary>
	/// Range(1, 101) returns an integer from 1 to 100. With percent 50, rolls 1 to 50 succeed, a 50
	/// percent chance; 0 never succeeds and 100 always does.
	/// </summary>
	public static bool GetLotteryResult(int percent)
	{
		int randNum = UnityEngine.Random.Range(1, 101);

		if (randNum <= percent)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Sets the draw button's layout and cost text by currency type. Any content type other than
	/// Material or Item leaves the button unchanged.
	/// </summary>
	protected void DrawPrice(MstPrice.Price price, Button gashaButton)
	{
		switch (price.content_type)
		{
			//ソウル
			case (int)MstPresent.MstPresentSetContentType.Material:
				AppUtil.FindObjectFromName<RectTransform>(gashaButton.gameObject, "GashaCenteringPos_Soul").gameObject
					.SetActive(true);
				AppUtil.FindObjectFromName<RectTransform>(gashaButton.gameObject, "GashaCenteringPos_Item").gameObject
					.SetActive(false);

				AppUtil.FindObjectFromName<Text>(gashaButton.gameObject, "@SoulNum").text =
					string.Format("{0:#,0}個", price.num);
				// The compensation marker is shown only when the price is paid in the Bonus
				// material.
				var comObj = price.content_cn == (int)ContentCN_Material.Bonus;
				AppUtil.FindObjectFromName<RectTransform>(gashaButton.gameObject, "@Compensation").gameObject
					.SetActive(comObj);

				GetComponentFromName<RectTransform>("@ConsumSoulBg").gameObject.SetActive(true);

				Text Soul_CompensationNum = GetComponentFromName<Text>("@CompensationNum");
				Soul_CompensationNum.text = string.Format("{0:#,0}個", HERONetwork.UserData.PayMoneyPaid);

				Text Soul_FreeNum = GetComponentFromName<Text>("@FreeNum");
				Soul_FreeNum.text = string.Format("{0:#,0}個", HERONetwork.UserData.PayMoneyFree);

				break;
			//アイテム
			case (int)MstPresent.MstPresentSetContentType.Item:

				string itemUnit = MasterDataManager.Master.m_item.GetDataFromCN(price.content_cn).unit;

				AppUtil.FindObjectFromName<LoadApplyImage>(gashaButton.gameObject, "@ItemIcon")
					.ItemLoadApply(price.content_cn);

				AppUtil.FindObjectFromName<RectTransform>(gashaButton.gameObject, "GashaCenteringPos_Soul").gameObject
					.SetActive(false);
				AppUtil.FindObjectFromName<RectTransform>(gashaButton.gameObject, "GashaCenteringPos_Item").gameObject
					.SetActive(true);


				AppUtil.FindObjectFromName<Text>(gashaButton.gameObject, "@ItemNum").text =
					string.Format("{0:#,0}{1}", price.num, itemUnit);

				// The held count is used both for the roll buttons' states and for the consumption
				// panel's label.
				int itemCount = HERONetwork.ItemInfo.GetCountFromCN(price.content_cn);

				SetInteractable(itemCount);

				var consumItemPanel = GetComponentFromName<RectTransform>("@ConsumItemBg").gameObject;
				consumItemPanel.SetActive(true);

				AppUtil.FindObjectFromName<LoadApplyImage>(consumItemPanel, "@itemIcon")
					.ItemLoadApply(price.content_cn);

				AppUtil.FindObjectFromName<Text>(consumItemPanel, "@ItemNum").text =
					string.Format("{0:#,0}{1}", itemCount, itemUnit);

				break;
			default:
				break;
		}
	}

	/// <summary>
	/// ガシャボタン活性非活性処理
	/// </summary>
	protected bool CheckAchievedCondition(MstPrice.Price price)
	{

		// GashaPayedOne checks the total balance and GashaPayedTwo checks only the paid balance.
		// Example: PayMoney 100 with num 150 gives false. Any other material cn also gives false.
		switch (price.content_type)
		{
			//ソウルがらみ
			case (int)MstPresent.MstPresentSetContentType.Material:

				//判定：無償分から消費、足りなければ有償分から消費
				if (price.content_cn == (int)ContentCN_Material.GashaPayedOne)
				{
					if ((HERONetwork.UserData.PayMoney - price.num) >= 0)
					{
						return true;
					}
				}
				else if (price.content_cn == (int)ContentCN_Material.GashaPayedTwo)
				{
					if (HERONetwork.UserData.PayMoneyPaid - price.num >= 0)
					{
						return true;
					}
				}
				break;

			//アイテムがらみ
			case (int)MstPresent.MstPresentSetContentType.ItemWithOverflowDestination:
			case (int)MstPresent.MstPresentSetContentType.Item:

				// Both item content types pass when the held count is at least the cost; for
				// example, 10 held with a cost of 10 passes.
				if ((HERONetwork.ItemInfo.GetCountFromCN(price.content_cn) - price.num) >= 0)
				{
					return true;
				}

				break;
		}

		return false;
	}

	/// <summary>
	/// Sets the tutorial flag before the confirmation is answered. Yes starts a draw with no
	/// callback and shows the filter, while No does nothing further.
	/// </summary>
	protected void TutorialGasha(MstGasha.Gasha gashaData)
	{
		tutorial_flg = true;
		SEManager.Play("se101");
		PopupManager.Create<PopupYN>().Init("チュートリアルガシャを引きますか？",
			() =>
			{
				StartCoroutine(DrawRequest(gashaData));
				GashaScene.sInstance.GetComponentFromName<Image>("@GashaFilter").enabled = true;
			}, null);
	}
}
