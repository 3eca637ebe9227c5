/*
 * Runs the home screen. Start initialises the field, loads up to three main-team character models
 * at named field points and starts a looping camera sweep. It then wires the ex-battle button, the
 * ranking logo and the home banner carousel, fades in, and runs the tutorial, login-bonus and
 * info-page steps one after another before starting the ticker and a greeting voice. Update
 * refills the Cinemachine target group each frame from m_characterList. Tapping a character runs a
 * talk sequence with its own camera while the other characters are paused. The banner arrows step
 * a shared index cyclically and slide in a new banner instance.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using HERO;
using HERO.Net;
using HERO.Net.Master;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

/// <summary>
/// Home画面Script
/// </summary>
public class HomeScene : UIBase
{
	private static HomeScene m_instance = null;
	
	public GameObject			m_uiRoot;

	/// <summary>
	/// Enabled only while a tap sequence runs; it then follows and looks at the tapped character.
	/// </summary>
	public CinemachineVirtualCamera		m_cmVirtualCameraPlayer;
	/// <summary>
	/// Its rotation is written every frame by IECameraRotation.
	/// </summary>
	public CinemachineVirtualCamera		m_cmVirtualCameraTarget;
	/// <summary>
	/// Its target array is replaced in every Update while any character is loaded.
	/// </summary>
	public CinemachineTargetGroup		m_cmTargetGroup;
	/// <summary>
	/// Maps the elapsed fraction of a sweep to the slerp amount between its two rotations.
	/// </summary>
	public AnimationCurve				m_cameraCurve;
	/// <summary>
	/// Starts as the prefab. InitBanner replaces it with the on-screen instance, and IEMoveBanner
	/// replaces that with each newly slid-in banner.
	/// </summary>
	public GameObject					m_bannerPrefab;
	public GameObject					m_bannerPointPrefab;


	/// <summary>
	/// Loaded models are kept so that a later IECharacterLoad only re-poses them instead of loading
	/// again.
	/// </summary>
	private List<GameObject> m_CharaModels					= null; //Model preparation
	/// <summary>
	/// Keyed by team position 1 to 3; positions with no character have no entry.
	/// </summary>
	private Dictionary<int, CharacterController> m_characterList;
	private float						m_targetCameraRotation;
	/// <summary>
	/// True while Play runs; DidTapCharacter ignores taps during that time.
	/// </summary>
	private bool						m_bPlaying;

	/// <summary>
	/// Banners with location 2, sorted by display_order. m_bannerPoints holds one indicator per
	/// entry in the same order, and m_bannerIndex indexes both lists.
	/// </summary>
	private List<ResRBanner.Banner>		m_homeBanners = null;
	private List<GameObject>			m_bannerPoints = null;
	private ResRBanner.Banner			m_currentBanner = null;
	private int							m_bannerIndex = 0;
	
	/// <summary>
	/// Greeting voice from Start; taps on characters are ignored while it is non-null.
	/// </summary>
	AudioSource							m_voice;
	
	/// <summary>
	/// The collections are created here, before Start and Update run, so Update's Count check and
	/// IECharacterLoad can use them.
	/// </summary>
	void Awake() {
		HomeScene.m_instance = this;

		m_characterList = new Dictionary<int, CharacterController>();
		m_CharaModels	= new List<GameObject>();	//Chara model preparation
	}

	/// <summary>
	/// Reloads or re-poses the characters, then starts another camera sweep and ticker loop.
	/// </summary>
	public void AnimRePlay()
	{
		StartCoroutine( AnimPlay() );
		return;
	}

	IEnumerator AnimPlay()
	{
		yield return StartCoroutine(IECharacterLoad());
		StartCoroutine(IECameraRotation());
		StartCoroutine(IEHomeTicker());

		yield break;
	}


	IEnumerator Start() {
		// Must run before the character load, which looks up the field points "Player1" to
		// "Player3".
		FieldManager.Init();

		BGMManager.Play("4", true);

		// The tap EventTriggers added to the character models rely on this physics raycaster.
		StageCameraManager.AddPhysicsRaycaster();

		yield return StartCoroutine(IECharacterLoad());

		StartCoroutine(IECameraRotation());
		// Both values are captured by the ex-battle button's click handler below.
		MstRanking.Ranking rakingData = MasterDataManager.Master.m_ranking.GetLatestRankingData();
		MstExBattle.ExBattle exBattle = MasterDataManager.Master.m_ex_battle.GetDataRankingFromTradeEnd();

		if (exBattle != null)
		{
			ButtonEx btnEx = this.GetComponentFromName<ButtonEx>("@ExBattleButton");
			if (btnEx != null) {
				btnEx.AddOnClickAction(() =>
				{
					SEManager.Play("se101");
					// If the button has no TownLimitationByRank component, the click always goes
					// to the ranking town.
					var limitation = btnEx.GetComponent<TownLimitationByRank>();
					if(limitation == null || !limitation.CurrentLimitation){
						SceneLoader_Town.LoadFromRanking(rakingData, exBattle);
					} else {
						limitation.ShowLimitationPopup();
					}
				});
				
				// Shows the "ended" badge once the parsed end_time is earlier than the server
				// time; otherwise shows the "now" badge.
				if (DateTime.Parse(exBattle.end_time) < NetworkManager.ServerTime)
				{
					this.GetComponentFromName<Image>("@ExBtl_end").gameObject.SetActive(true);
				}
				else
				{
					this.GetComponentFromName<Image>("@ExBtl_now").gameObject.SetActive(true);
				}
			}
		}
		else
		{
			(this.GetComponentFromName<Button>("@ExBattleButton")).gameObject.SetActive(false);
			this.GetComponentFromName<Button>("@ExBattleButton").interactable = false;
		}

		// The first banner with location 3 supplies the image for the ex-battle logo.
		ResRBanner.Banner ex_banner = GetRankingBanner();
		if(ex_banner != null) {
			StartCoroutine( IELoadBanner(ex_banner.image_path, this.GetComponentFromName<RawImage>("@ExBtl_rogo").gameObject));
		}
		GetComponentFromName<AgentButton>("Town_DispatchIcon").Enable = false;

		InitBanner();

		yield return FadeManager.FadeIn();

		//Backkey Setting
		BackkeyManager.SharedInstance.DefaultBackkeyAction = () => {
			//Title Return Confirming Dilalog 
			ShowPopupConfirmGoToTitle();
		};

		// At most one of the First and Home tutorials runs here. Each wait loop polls a flag that
		// the tutorial's completion callback clears.
		if (!TutorialManager.IsClear(Tutorial.First))
		{
			bool bWait = true;
			TutorialManager.Play(Tutorial.First, () =>
			{
				bWait = false;
			});

			while (bWait)
			{
				yield return null;
			}
		}
		else if(!TutorialManager.IsClear(Tutorial.Home))
		{
			bool bWait = true;
			TutorialManager.Play(Tutorial.Home, () =>
			{
				bWait = false;
			});

			while (bWait)
			{
				yield return null;
			}
		}

		{
			// The character-exchange tutorial is offered only when the count is non-zero and that
			// tutorial is not yet cleared.
			int badge = HERONetwork.ItemInfo.GetModelGetOrEvolutionCount();
			if (badge != 0)
			{
				if (!TutorialManager.IsClear(Tutorial.CharacterExchange))
				{
					bool bWait = true;
					TutorialManager.Play(Tutorial.CharacterExchange, () =>
					{
						bWait = false;
					});

					while (bWait)
					{
						yield return null;
					}
				}
			}
		}

		{
			// Waits while the login bonus scene reference is non-null before moving on.
			if (NetworkManager.ResponseCache.r_login_bonus != null)
			{
				SceneLoader_LoginBonus scene = SceneLoader_LoginBonus.Load();
				while(scene != null)
				{
					yield return null;
				}
			}
		}

		{
			String url;

			if (NetworkManager.ResponseCache.r_info != null)
			{
				url = NetworkManager.ResponseCache.r_info.url;
				if (!string.IsNullOrEmpty(url))
				{
					// Opens the info page when the stored info number or the stored modified time
					// differs from the server's values. Both are then saved, so the page stays
					// closed until one of them changes. The defaults -1 and empty make the first
					// run compare unequal unless the server sends those exact values.
					if (ObscuredPrefs.GetInt("OPEN_INFO", -1) != NetworkManager.ResponseCache.r_info.info_cn ||
						ObscuredPrefs.GetString("LAST_MODIFIED", string.Empty) != NetworkManager.ResponseCache.r_info.last_modified_time)
					{
						WebViewManager.Open(url);
						ObscuredPrefs.SetInt("OPEN_INFO",NetworkManager.ResponseCache.r_info.info_cn);
						ObscuredPrefs.SetString("LAST_MODIFIED",NetworkManager.ResponseCache.r_info.last_modified_time);
					}
				}
			}
		}

		StartCoroutine(IEHomeTicker());
		// The first home visit picks a greeting by server hour: hour 7 gives home_boot_01, hour 12
		// gives home_boot_02, and hours 3 or 20 give home_boot_03. Setting IsHomeBoot makes later
		// visits play home_back.
		if (!HERONetwork.UserData.IsHomeBoot)
		{
			if( NetworkManager.ServerTime.Hour >= 5 && NetworkManager.ServerTime.Hour < 10 )
			{
				m_voice = CharacterVoice.Play(CharacterVoice.Voice.home_boot_01);
			}
			else if (NetworkManager.ServerTime.Hour >= 10 && NetworkManager.ServerTime.Hour < 18)
			{
				m_voice = CharacterVoice.Play(CharacterVoice.Voice.home_boot_02);
			}
			else
			{
				m_voice = CharacterVoice.Play(CharacterVoice.Voice.home_boot_03);
			}

			HERONetwork.UserData.IsHomeBoot = true;
		}
		else
		{
			m_voice = CharacterVoice.Play(CharacterVoice.Voice.home_back);
		}

		NeverSleepManager.SharedInstance.SetNeverSleep(NeverSleepManager.Tag.Battle, false);
		NeverSleepManager.SharedInstance.SetNeverSleep(NeverSleepManager.Tag.AssetBundle, false);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Clears the back-key action, because the lambda set in Start captures this scene.
		BackkeyManager.SharedInstance.DefaultBackkeyAction = null;
	}
	
	/// <summary>
	/// Each character adds three targets (LookAt, top and bottom) with its own radius. Position 1
	/// is weighted 2 and the others 1, so a full team gives nine targets with total weight
	/// 6+3+3=12, and the group centre leans toward position 1.
	/// </summary>
	void Update() {
		if (m_characterList.Count <= 0) {
			return;
		}
		
		List<CinemachineTargetGroup.Target> list = new List<CinemachineTargetGroup.Target>();
		foreach (KeyValuePair<int, CharacterController> kv in m_characterList)
		{
			int position = kv.Key;
			CharacterController characterController = kv.Value;
			float weight = position == 1 ? 2 : 1;
			CinemachineTargetGroup.Target target;
			target = new CinemachineTargetGroup.Target();
			target.target = characterController.LookAt;
			target.radius = characterController.Radius;
			target.weight = weight;
			list.Add(target);
			target = new CinemachineTargetGroup.Target();
			target.target = characterController.LookAtTop;
			target.radius = characterController.Radius;
			target.weight = weight;
			list.Add(target);
			target = new CinemachineTargetGroup.Target();
			target.target = characterController.LookAtBottom;
			target.radius = characterController.Radius;
			target.weight = weight;
			list.Add(target);
		}
		m_cmTargetGroup.m_Targets = list.ToArray();
	}
	
	/// <summary>
	/// Sweeps the yaw from 155 to 190 degrees over 16 s, holds for 5 s, sweeps back and holds
	/// again, for one cycle every 42 s, until the coroutine is stopped.
	/// </summary>
	IEnumerator IECameraRotation() {
		while (true) {
			yield return StartCoroutine(IECameraRotation(Quaternion.Euler(-2, 155, 0), Quaternion.Euler(-2, 190, 0), 16.0f));
			yield return new WaitForSeconds(5.0f);
			yield return StartCoroutine(IECameraRotation(Quaternion.Euler(-2, 190, 0), Quaternion.Euler(-2, 155, 0), 16.0f));
			yield return new WaitForSeconds(5.0f);
		}
	}
	
	/// <summary>
	/// count accumulates frame time and rate = count / time. With time 16, after 8 s rate is 0.5,
	/// and the curve value at 0.5 sets the slerp amount. The loop breaks only after applying the
	/// rotation for the first frame with rate &gt;= 1.
	/// </summary>
	IEnumerator IECameraRotation(Quaternion from_rotation, Quaternion to_rotation, float time) {
		float count = 0;
		while (true) {
			count += Time.deltaTime;
			float rate = count / time;
			float value = m_cameraCurve.Evaluate(rate);
			m_cmVirtualCameraTarget.transform.rotation = Quaternion.Slerp(from_rotation, to_rotation, value);
			
			if (rate >= 1f) {
				break;
			}
			yield return null;
		}
		yield break;
	}
	
	/// <summary>
	/// If models already exist, every one only replays the pose and no asset is loaded. Otherwise
	/// positions 1 to 3 load one after another, and empty positions are skipped.
	/// </summary>
	IEnumerator IECharacterLoad() {
		TeamData teamData = HERONetwork.TeamInfo.GetDataFromMain();

		//When the scene is reloaded (coming back from battle, returning from ranking, etc.), if it becomes the same character as last time, it does not load and reflect the pose.
		if (0 < m_CharaModels.Count) {
			foreach (var c in m_CharaModels) {
				c.GetComponent<CharacterController>().Play("0023");
			}
			yield break;
		}

		for (int i = 1; i <= 3; ++i)
		{
			CharacterData characterData = teamData.GetCharacterDataFromPosition(i);
			if (characterData == null)
			{
				continue;
			}

			yield return StartCoroutine(IECharacterLoad(i, characterData));
		}
	}

	/// <summary>
	/// bWait is cleared first in the callback, so the waiting loop ends even when the scene is
	/// gone, the load fails or the field point is missing.
	/// </summary>
	IEnumerator IECharacterLoad(int index, CharacterData characterData)
	{
		bool bWait = true;

		AssetBundleManager.GetAssetAsync(characterData.ModelAssetPath, (asset, error) =>
		{	
			bWait = false;

			// Unity's overloaded equality makes this true once the scene object has been destroyed
			// during the async load.
			if (this == null)
			{
				return;
			}

			if (error)
			{
				return;
			}

			FieldPoint fieldPoint = FieldManager.GetPoint(string.Format("Player{0}", index));
			if (fieldPoint == null)
			{
				return;
			}

			// Because of SetParent with worldPositionStays false, the field point's coordinates
			// end up as the model's local position under this object.
			GameObject go = Instantiate(asset, fieldPoint.Position, fieldPoint.Rotation) as GameObject;
			go.transform.SetParent(transform, false);

			var homeCharacter = go.AddComponent<HomeCharacter>();
			homeCharacter.Init(characterData);
			m_CharaModels.Add(go); //Save model data used

			// The click entry forwards the PointerEventData to DidTapCharacter, which finds the
			// tapped model through pointerPress.
			EventTrigger eventTrigger = go.AddComponent<EventTrigger>();
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerClick;
			entry.callback.AddListener((data) => { DidTapCharacter((PointerEventData)data); });
			eventTrigger.triggers.Add(entry);

			m_characterList[index] = go.GetComponent<CharacterController>();

			m_characterList[index].Play("0017");

			// The playable is bound to this controller and started before clip "0023" is
			// requested.
			PlayableDirector battleStandPlayable = m_characterList[index].GetPlayable("0000");
			m_characterList[index].Bind(battleStandPlayable);
			battleStandPlayable.Play();

			m_characterList[index].Play("0023");
		});

		while (bWait)
		{
			yield return null;
		}

		yield break;
	}

	/// <summary>
	/// Taps are dropped while the greeting voice is set or a sequence is already playing. The
	/// pressed object must carry both HomeCharacter and CharacterController.
	/// </summary>
	void DidTapCharacter(PointerEventData data)
	{
		if (m_voice != null)
		{
			return;
		}

		if (m_bPlaying)
		{
			return;
		}

		if (data.pointerPress == null)
		{
			return;
		}

		HomeCharacter homeCharacter = data.pointerPress.GetComponent<HomeCharacter>();
		if (homeCharacter == null)
		{
			return;
		}

		CharacterController characterController = data.pointerPress.GetComponent<CharacterController>();
		if (characterController == null)
		{
			return;
		}

		StartCoroutine(Play(characterController, homeCharacter));
	}

	/// <summary>
	/// Hides the UI and pauses the renderers of every other character. It mutes the voice in the
	/// clip's playable, plays it, and points the player camera at the tapped character. It then
	/// shows the line text and voice when line data exists, waits for the talk animation, the clip
	/// and the voice, and finally restores the stand pose, the camera, the renderers and the UI.
	/// </summary>
	IEnumerator Play(CharacterController characterController, HomeCharacter homeCharacter)
	{
		m_bPlaying = true;

		m_uiRoot.SetActive(false);

		Pauser pauser = new Pauser();
		foreach (CharacterController c in m_characterList.Values)
		{
			if (c == characterController)
			{
				continue;
			}
			pauser.PauseRenderer(c.gameObject);
		}

		PlayableDirector playable = characterController.GetPlayable("0017");
		characterController.MuteVoice(playable);

		characterController.Play("0017");

		m_cmVirtualCameraPlayer.Follow = characterController.LookAt;
		m_cmVirtualCameraPlayer.LookAt = characterController.LookAt;
		
		m_cmVirtualCameraPlayer.enabled = true;

		AudioSource voice = null;

		// The line is looked up with key 1000 and the character's CN as an int.
		MstLine.Data line_data = LineManager.GetLineData(1000, (int)homeCharacter.CharacterData.CharacterCN, 0);
		if( line_data != null )
		{
			this.GetComponentFromName<Animation>("@CharaTalk_Anim").gameObject.SetActive(true);
			this.GetComponentFromName<Animation>("@CharaTalk_Anim").Stop();
			this.GetComponentFromName<Animation>("@CharaTalk_Anim").Play();
			this.GetComponentFromName<Text>("@CharaName").text = homeCharacter.CharacterName;
			this.GetComponentFromName<Text>("@CharaSerif").text = line_data.line_text;
			voice = VOManager.Play(line_data.VoicePath);
		}

		// When no line data was found, the talk animation was not restarted here, so this wait
		// ends at once unless it is still playing.
		while( this.GetComponentFromName<Animation>("@CharaTalk_Anim").isPlaying == true )
		{
			yield return null;
		}

		while (characterController.IsPlaying())
		{
			yield return null;
		}
		if (voice != null) {
			while (voice != null) {
				yield return null;
			}
		}
		m_cmVirtualCameraPlayer.enabled = false;

		// Restores the renderers paused above before the stand pose is bound again.
		pauser.Resume();

		PlayableDirector battleStandPlayable = characterController.GetPlayable("0000");
		characterController.Bind(battleStandPlayable);
		battleStandPlayable.Play();
		characterController.Play("0023");
		
		characterController.DestroyEffectObj();

		//To appear the banner at the specified position
		m_bannerPrefab.transform.localPosition = Vector3.zero;
		m_uiRoot.SetActive(true);

		// Cleared last, so taps stay blocked until the UI is back.
		m_bPlaying = false;

	}

	/// <summary>
	/// Destroys text copies from an earlier run, which Instantiate names with "Clone", so a
	/// restarted ticker does not stack old messages.
	/// </summary>
	IEnumerator IEHomeTicker()
	{
		foreach (Text child in this.GetComponentFromName<RectTransform>("Home_Ticker").gameObject.GetComponentsInChildren<Text>(true))
		{
			if (child.name.Contains("Clone"))
			{
				Destroy(child.gameObject);
			}
		}

		//for aligning the position in UI, we evaluate the canvasWidth in each time in the loop ('for' produces garbage but it does not have a problem due to a certain delay)
		CanvasScaler canvasScaler = null;

		while (true)
		{
			//HomeTickerに設定されているテキストを見ると、「Text」という名前のオブジェクトが二つある. 
			//以下のように、ヒエラルキー上名前の重複を防いでほしい
			Text txtTicker = AppUtil.FindObjectFromName<Text>(this.GetComponentFromName<RectTransform>("Home_Ticker").gameObject, "@Text");
			txtTicker.text = string.Empty;
			// Walks up from the template text to the first parent with a CanvasScaler and caches
			// it for later cycles.
			if (canvasScaler == null)
			{
				Transform parent = txtTicker.transform.parent;
				while (true)
				{
					if (parent.GetComponent<CanvasScaler>() == null)
					{
						parent = parent.transform.parent;
					}
					else
					{
						canvasScaler = parent.GetComponent<CanvasScaler>();
						break;
					}
				}

			}
			// With a reference of 1136x640 and a screen of 2436x1125, widthRate is 2.144 and
			// heightRate is 1.758. widthRate is not smaller, so canvasWidth = 2436 / 1.758 ≈ 1386.
			// That width is recomputed every cycle.
			float widthRate = AppUtil.ScreenWidth / canvasScaler.referenceResolution.x;
			float heightRate = AppUtil.ScreenHeight / canvasScaler.referenceResolution.y;
			float canvasWidth = AppUtil.ScreenWidth / heightRate;
			if (widthRate < heightRate)
			{
				canvasWidth = AppUtil.ScreenWidth / widthRate;
			}

			ResRHome.Ticker[] tickers = NetworkManager.ResponseCache.r_home.ticker;
			var titckerList = new List<ResRHome.Ticker>(tickers);

			// Sorted by ascending priority. For priorities 3, 12 and 8, the high list becomes [3,
			// 8] and the low list [12], with the help messages placed between them.
			titckerList.Sort((a, b) => a.priority - b.priority);

			//« Acquisition cooperation requesting message to be prioritized the most
			var helpList = AssembleButton.GetHelpList();
			List<string> messages = new List<string>();

			//Putting high and low priority messages
			List<string> highPriotiryMessages = new List<string>();
			List<string> acallMessages = new List<string>();
			List<string> lowPriotiryMessages = new List<string>();

			foreach (ResRHome.Ticker ticker in titckerList)
			{
				if (ticker.priority > 10)
				{
					lowPriotiryMessages.Add(ticker.message);
				}
				else
				{
					highPriotiryMessages.Add(ticker.message);
				}
			}

			foreach (var data in helpList)
			{
				//« It has already announced recruiter's name, so making it highlighted.
				string msg = data.detail;
				// The Length checks keep String.Replace from receiving an empty search string,
				// which throws. Matches get rich-text yellow color tags.
				if (data.name.Length > 0) msg = msg.Replace(data.name, "<color=yellow>" + data.name + "</color>");
				if (data.LocationName.Length > 0) msg = msg.Replace(data.LocationName, "<color=yellow>" + data.LocationName + "</color>");

				acallMessages.Add(msg);
			}

			//Order: high-> acquisition cooperation request-> low priority where the messages appear in such order
			messages.AddRange(highPriotiryMessages);
			messages.AddRange(acallMessages);
			messages.AddRange(lowPriotiryMessages);

			foreach (string message in messages)
			{
				//Prefab for display (by instantiating)
				Text txtObj = Instantiate<Text>(txtTicker, this.GetComponentFromName<RectTransform>("Home_Ticker"));

				// Start position from right end of displaying screen
				// Ticker text object should be laid on same anchor Y position as original text object
				Vector2 pos = new Vector2(canvasWidth + 50, ((Graphic)txtTicker).rectTransform.anchoredPosition.y); // Change to Graphic For Unity 5.2.1
				txtObj.GetComponent<HomeTicker>().Init(message, pos);

				//To display the next message upon finishing the display of the instant message
				while (!txtObj.GetComponent<HomeTicker>().isShow)
				{
					yield return null;
					continue;
				}
			}

			// After the last message, the loop rebuilds the list from the current response cache,
			// so refreshed ticker data appears in the next cycle.
			yield return null;
		}
	}

	void InitBanner()
	{
		//Sort by display order
		List<ResRBanner.Banner> banners = new List<ResRBanner.Banner>();
		// Both lists are filled in the same loop, so indicator n always belongs to banner n.
		m_homeBanners = new List<ResRBanner.Banner>();
		m_bannerPoints = new List<GameObject>();

		ResRBanner.Banner[] resBanners = NetworkManager.ResponseCache.r_banner.banner;
		for (int n = 0; n < resBanners.Length; n++)
		{
			// location2 is home
			if (resBanners[n].location == 2)
			{
				banners.Add(resBanners[n]);
			}
		}
		banners.Sort((a, b) => a.display_order - b.display_order);

		foreach (ResRBanner.Banner banner in banners)
		{
			m_homeBanners.Add(banner);
			GameObject obj = Instantiate(m_bannerPointPrefab, this.GetComponentFromName<RectTransform>("Grid_Point").transform);
			obj.transform.Find("@on").gameObject.SetActive(false);
			m_bannerPoints.Add(obj);
		}

		// With key 0, GetBanner lights the indicator at index 0 and returns the first banner, or
		// null when there are none.
		m_currentBanner = GetBanner();

		// The banner panel is hidden when no home banners exist, and the arrows then get no
		// listeners.
		this.GetComponentFromName<RectTransform>("Home_Banner").gameObject.SetActive(m_currentBanner != null);
		if (m_currentBanner != null)
		{
			// From here on, m_bannerPrefab refers to the instance under the mask, not to the
			// prefab.
			m_bannerPrefab = Instantiate(m_bannerPrefab, this.GetComponentFromName<Mask>("mask").transform);
			StartCoroutine( IELoadBanner(m_currentBanner.image_path, m_bannerPrefab));
			m_bannerPrefab.GetComponent<Button>().onClick.AddListener(() => { ClickBanner(); });

			this.GetComponentFromName<Button>("@BtnL").onClick.AddListener(() => { StartCoroutine(IEChangeBannerL());});
			this.GetComponentFromName<Button>("@BtnR").onClick.AddListener(() => { StartCoroutine(IEChangeBannerR()); });
		}
	}

	/// <summary>
	/// Disables both arrows, steps the index back, and places a copy of the current banner one
	/// width to the left. It loads the image into the copy, then slides it in with the reversed
	/// animations.
	/// </summary>
	IEnumerator IEChangeBannerL()
	{
		this.GetComponentFromName<Button>("@BtnL").interactable = false;
		this.GetComponentFromName<Button>("@BtnR").interactable = false;
		SEManager.Play("se105");

		m_currentBanner = GetBanner(-1);

		GameObject nextBanner = Instantiate(m_bannerPrefab, this.GetComponentFromName<Mask>("mask").transform);
		nextBanner.GetComponent<RectTransform>().anchoredPosition = new Vector3(-nextBanner.GetComponent<RectTransform>().sizeDelta.x, 0, 0);
		yield return StartCoroutine( IELoadBanner(m_currentBanner.image_path, nextBanner));

		StartCoroutine(IEMoveBanner(m_bannerPrefab, nextBanner, true));
	}

	/// <summary>
	/// Same as IEChangeBannerL, but steps the index forward, places the copy one width to the right
	/// and plays the animations forward.
	/// </summary>
	IEnumerator IEChangeBannerR()
	{
		this.GetComponentFromName<Button>("@BtnL").interactable = false;
		this.GetComponentFromName<Button>("@BtnR").interactable = false;
		SEManager.Play("se105");

		m_currentBanner = GetBanner(1);

		GameObject nextBanner = Instantiate(m_bannerPrefab, this.GetComponentFromName<Mask>("mask").transform);
		nextBanner.GetComponent<RectTransform>().anchoredPosition = new Vector3(nextBanner.GetComponent<RectTransform>().sizeDelta.x, 0, 0);
		yield return StartCoroutine( IELoadBanner(m_currentBanner.image_path, nextBanner));

		StartCoroutine(IEMoveBanner(m_bannerPrefab, nextBanner, false));
	}
	/// <summary>
	/// link_path is matched against fixed keywords, and values that match none do nothing. For
	/// "town_weekly" and "ranking", a rank limitation sends the player to the plain town instead.
	/// </summary>
	void ClickBanner()
	{
		SEManager.Play("se101");
		string url = m_currentBanner.link_path;
		if (url != null)
		{
			//Link_path is added by WEB side as free entry, so it's better to correct it soon after the data used for testing is all changed.
			switch (url)
			{
				case "info":
					WebViewManager.Open(WebViewURLType.Infomation);
					break;
					
				case "town":
					SceneLoader_Town.Load();
					break;
					
				case "town_weekly":
					if(QuestData.IsLimitationQuestByRank(MstQuestRank.Type.WeekBattle)){
						SceneLoader_Town.Load();
					} else {
						SceneLoader_Town.LoadFromWeekly();
					}
					break;
					
				case "shop":
					SceneLoader_Shop_Exchange.Load();
					break;
					
				case "item":
					SceneLoader_Shop_Exchange.Load(Shop_ExchangeScene.ShopExchangeSceneTabType.Exchange,PageManagerExchange.ExchangePageTabType.Limited,SceneLoader_Shop_Exchange.BackSceneType.Home);
					break;
					
				case "gasha_01":
					SceneLoader_Gasha.Load(-1);
					break;
					
				case "gasha_02":
					SceneLoader_Gasha.LoadFromBanner(GachaData.GachaType.ITEM);
					break;
					
				case "gasha_03":
					SceneLoader_Gasha.LoadFromBanner(GachaData.GachaType.CHARACTER);
					break;

				case "deck":
					SceneLoader_Deck.Load();
					break;
				
				case "ranking":
					if(QuestData.IsLimitationQuestByRank(MstQuestRank.Type.SportsFestival)){
						SceneLoader_Town.Load();
					} else {
						MstRanking.Ranking ranking = MasterDataManager.Master.m_ranking.GetLatestRankingData();
						MstExBattle.ExBattle exBattle = MasterDataManager.Master.m_ex_battle.GetDataRankingFromTradeEnd();
						// With no ex-battle data the "ranking" banner does nothing.
						if (exBattle != null)
						{
							SceneLoader_Town.LoadFromRanking(ranking, exBattle);
						}
					}
					break;
			}
		}
	}

	/// <summary>
	/// A positive key steps forward and a negative key steps back, both wrapping. With 3 banners,
	/// index 2 plus 1 gives 0 and index 0 minus 1 gives 2. The old indicator is switched off before
	/// the new one is lit.
	/// </summary>
	ResRBanner.Banner GetBanner(int key = 0)
	{
		// No banner
		if (m_homeBanners.Count == 0)
		{
			return null;
		}

		m_bannerPoints[m_bannerIndex].transform.Find("@on").gameObject.SetActive(false);
		if (key > 0)
		{
			m_bannerIndex++;

			if (m_bannerIndex > m_homeBanners.Count - 1)
			{
				m_bannerIndex = 0;
			}
		}
		else if (key < 0)
		{
			m_bannerIndex--;

			if (m_bannerIndex < 0)
			{
				m_bannerIndex = m_homeBanners.Count - 1;
			}
		}
		m_bannerPoints[m_bannerIndex].transform.Find("@on").gameObject.SetActive(true);

		return m_homeBanners[m_bannerIndex];
	}

	/// <summary>
	/// Returns the first banner with location 3, or null when none exists.
	/// </summary>
	ResRBanner.Banner GetRankingBanner()
	{
		ResRBanner.Banner[] banners = NetworkManager.ResponseCache.r_banner.banner;
		foreach (ResRBanner.Banner banner in banners)
		{
			// location 3 is ranking banner
			if(banner.location == 3) {
				return banner;
			}
		}
		return null;
	}

	/// <summary>
	/// The path gets ".png" appended. isLoaded is set before any early return, so the wait also
	/// ends on failure, but the object is activated and textured only on success.
	/// </summary>
	IEnumerator IELoadBanner(String path, GameObject obj)
	{
		//get AssetBundleManager.GetAsset<UnityEngine.Object)'s arg : asset path
		//	ex path is  ”Asset/Resources/OriginalAssets/CommonAssets/Banners/image_path.png"
		bool isLoaded = false;
		string assetPath = string.Format("{0}.png", path);
		AssetBundleManager.GetAssetAsync(assetPath, (asset, error) =>
		{
			isLoaded = true;

			if (this == null)
			{
				return;
			}

			if (error)
			{
				return;
			}
			obj.gameObject.SetActive(true);
			obj.GetComponent<RawImage>().texture = asset as Texture;
		});

		while (!isLoaded)
		{
			yield return null;
		}

		yield break;

	}

	/// <summary>
	/// The reverse slide plays the same two clips backward from their end, with the roles swapped.
	/// Completion is judged only by the incoming banner's animation.
	/// </summary>
	IEnumerator IEMoveBanner(GameObject org, GameObject next, Boolean isReverse=false)
	{
		// Both arrows, disabled by IEChangeBannerL/R before the next image loads, stay disabled
		// until the slide ends, so m_bannerPrefab and the index cannot change while a slide is
		// running.

		if (isReverse)
		{
			org.GetComponent<Animation>()["HomeBannerRC"].time = org.GetComponent<Animation>()["HomeBannerRC"].length;
			org.GetComponent<Animation>()["HomeBannerRC"].speed = -1f;
			next.GetComponent<Animation>()["HomeBannerCL"].time = next.GetComponent<Animation>()["HomeBannerCL"].length;
			next.GetComponent<Animation>()["HomeBannerCL"].speed = -1f;
			org.GetComponent<Animation>().Play("HomeBannerRC");
			next.GetComponent<Animation>().Play("HomeBannerCL");
		}
		else
		{
			org.GetComponent<Animation>()["HomeBannerCL"].time = 0f;
			org.GetComponent<Animation>()["HomeBannerCL"].speed = 1f;
			next.GetComponent<Animation>()["HomeBannerRC"].time = 0f;
			next.GetComponent<Animation>()["HomeBannerRC"].speed = 1f;
			org.GetComponent<Animation>().Play("HomeBannerCL");
			next.GetComponent<Animation>().Play("HomeBannerRC");
		}

		while (next.GetComponent<Animation>().isPlaying)
		{
			yield return null;
		}

		next.name = "BannerImageBase";
		m_bannerPrefab = next;
		// Listeners added with AddListener are not carried over by Instantiate, so the new banner
		// gets its own click handler.
		m_bannerPrefab.GetComponent<Button>().onClick.AddListener(() => { ClickBanner(); });
		this.GetComponentFromName<Button>("@BtnL").interactable = true;
		this.GetComponentFromName<Button>("@BtnR").interactable = true;

		// The outgoing instance is destroyed only after the new one has become m_bannerPrefab.
		Destroy(org);
	}

	/// <summary>
	/// Does nothing while taps are blocked. Confirming plays the sound, loads the reboot scene and
	/// destroys this scene's object, and cancelling does nothing.
	/// </summary>
	void ShowPopupConfirmGoToTitle(){

		if(TapBlockManager.IsEnabled){
			return;
		}

		//Popup Confirming the return to Title.
		var popup = PopupManager.Create<PopupYN>("PopupYN", null);
		popup.Init("タイトル画面に戻ります。\nよろしいですか？", () =>{
			SEManager.Play("se101");
			SceneLoader_Reboot.Load();
			Destroy(this.gameObject);
		},null);
	}

	// 「ホームボタン」交換所画面で使っている
	public static void BackHome()
	{
		if (TapBlockManager.IsEnabled)
		{
			return;
		}

		SEManager.Play("se105");

		SceneLoader_Home.Load();
	}
}
