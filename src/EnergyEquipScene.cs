/*
 * Shows one team member's character model with its equipped cards and event-adjusted stats, and
 * lets the player rotate, pan and zoom the model by touch. Start reads the team number, position,
 * type, quest flag and callback from the scene loader and builds the equip request array. It then
 * waits for the model load, fills the status panel and frames the camera. LoadCharacter puts the
 * model under spawner and registers drag handlers: BeginDrag starts MoveCharacter, which runs each
 * frame while m_isSwiping is true, and EndDrag clears that flag. Multi-touch is switched on at the
 * end of Start, and the saved setting is written back in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using MstSkillDefine = HERO.Net.ServerDefine.MstSkillDefine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;
using HERO;

/// <summary>
/// Shares the loaded model controller and the touch flags across Start, the drag handlers and the
/// MoveCharacter coroutine.
/// </summary>
public class EnergyEquipScene : UIBase
{
	/// <summary>
	/// Parent of the instantiated model. One-finger drags rotate it, two-finger drags move it on
	/// x/y, and pinching moves it on z. Its local position is also offset once at load time.
	/// </summary>
	[SerializeField]
	private Transform spawner = null;

	[SerializeField]
	private Transform popupRoot = null;

	[SerializeField]
	private Animation sceneAnimation = null;

	/// <summary>
	/// Its field of view sets the framing distance in CalculateCameraPosition, and it is read there
	/// without a null check.
	/// </summary>
	[SerializeField]
	private Camera characterCamera;

	/// <summary>
	/// Set inside the asset load callback. If that callback runs again, the previous model object
	/// is destroyed first.
	/// </summary>
	private CharacterController m_characterController = null;

	private int m_teamNo = 0;

	private int m_position = 0;

	/// <summary>
	/// In CreateEquipData, a value of 1 builds three equip entries; any other value builds one.
	/// </summary>
	private int m_type = 0;

	private HERO.TeamData m_teamData = null;

	private HERO.CharacterData m_characterData = null;

	/// <summary>
	/// Indexed by team position minus one, e.g. position 2 is m_equips[1].
	/// </summary>
	private HERO.Net.ReqTeamBuild.Equip[] m_equips = null;

	private bool m_isFromQuest = false;

	/// <summary>
	/// Handed back to the team edit scene when returning from a quest. It stays null when the
	/// loader stored an int under call_back.
	/// </summary>
	private System.Action m_callback;

	// スワイプ関連
	private bool m_isSwiping = false;

	/// <summary>
	/// Set by MoveCharacter once the model actually changes. EndDrag reads it to tell a tap from a
	/// drag, and clears it only when at most one touch remains, so lifting one finger of a pinch is
	/// not taken as a tap.
	/// </summary>
	private bool m_isMoved = false;

	/// <summary>
	/// Holds the last requested UI state, which a tap flips. It is set as soon as the animation
	/// starts, not when it ends.
	/// </summary>
	private bool m_isShowUI = false;

	/// <summary>
	/// Pitch limit in degrees. After clamping, the x angle stays in [0, max] or at or above 360 -
	/// max.
	/// </summary>
	[SerializeField, Range(0f, 180f)]
	private float swipeRotateMaxX = 30f;

	/// <summary>
	/// Bounds on spawner's local z. They are applied only while two fingers are down.
	/// </summary>
	[SerializeField]
	private float swipeTransformMinZ = -15f;
	[SerializeField]
	private float swipeTransformMaxZ = 6f;

	/// <summary>
	/// The x/y bounds for spawner are given at the nearest and farthest z and blended linearly by
	/// the current z in MoveCharacter.
	/// </summary>
	[SerializeField]
	private float swipeTransformMinX_ForMinZ = -1.7f;
	[SerializeField]
	private float swipeTransformMaxX_ForMinZ = 1.7f;
	[SerializeField]
	private float swipeTransformMinX_ForMaxZ = -0.2f;
	[SerializeField]
	private float swipeTransformMaxX_ForMaxZ = 0.2f;

	[SerializeField]
	private float swipeTransformMinY_ForMinZ = -3.2f;
	[SerializeField]
	private float swipeTransformMaxY_ForMinZ = 2.5f;
	[SerializeField]
	private float swipeTransformMinY_ForMaxZ = -1f;
	[SerializeField]
	private float swipeTransformMaxY_ForMaxZ = 0.5f;

	/// <summary>
	/// Pixel change in two-finger distance, measured from the start of the gesture, that switches
	/// from panning to zooming. Once on, zoom mode stays on until only one touch remains.
	/// </summary>
	[SerializeField]
	private float scaleModeStartDifference = 20f;

	/// <summary>
	/// MoveCharacter divides the rotate, move and scale sensitivities by 10, 1000 and 300
	/// respectively.
	/// </summary>
	[SerializeField, Range(1f, 10f)]
	private float swipeSensitivityForRotate = 5f;

	[SerializeField, Range(1f, 10f)]
	private float swipeSensitivityForMove = 5f;

	[SerializeField, Range(1f, 10f)]
	private float swipeSensitivityForScale = 5f;

	[SerializeField]
	private string inAnimationName = "Deck_EnergyEquip_in";

	[SerializeField]
	private string outAnimationName = "Deck_EnergyEquip_out";

	/// <summary>
	/// Added to the model's LookAtTop and LookAtBottom positions before the camera framing is
	/// computed.
	/// </summary>
	[SerializeField]
	private Vector3 characterCameraTargetTopOffset = new Vector3(0f, 0f, 0f);

	[SerializeField]
	private Vector3 characterCameraTargetBottomOffset = new Vector3(0f, -0.8f, 0f);

	/// <summary>
	/// Runs as a coroutine, so the model load, the UI hide animation and the fade all finish before
	/// the tutorial check and the multi-touch switch.
	/// </summary>
	private IEnumerator Start()
	{
		// シーンから情報を取り出す
		SceneLoader loader = SceneLoader.GetLoader<SceneLoader_EnergyEquip>();
		if (loader != null)
		{
			m_teamNo = loader.GetInt("teamNo");
			m_position = loader.GetInt("position");
			m_type = loader.GetInt("type");
			m_isFromQuest = loader.GetBool("isFromQuest");
			var callback = loader.GetObject("call_back");
			// When the stored object is an int, m_callback stays null. Any other value is cast to
			// System.Action, and the cast throws if it is some other type.
			if (callback.GetType() != typeof(int))
			{
				m_callback = (System.Action)callback;
			}

			// Team data must be fetched before CreateEquipData, which reads equipment by position
			// from it.
			m_teamData = HERO.Net.HERONetwork.TeamInfo.GetDataFromTeamNo(m_teamNo, m_type);
			m_characterData = m_teamData.GetCharacterDataFromPosition(m_position);

			CreateEquipData(m_type);
		}

		// フィールド前後移動操作を無効
		FieldManager.IsActive = false;

		// モデル詳細を見れないようにする
		GetComponentFromName<Button>("@ModelDetail").interactable = false;

		// 戻るボタン
		GetComponentFromName<Button>("@Back").onClick.AddListener(() =>
		{
			SEManager.Play("se102");

			// From a quest, team edit is loaded with the quest flag and callback, and this scene's
			// loader is unloaded. Otherwise team edit loads with only team, position and type.
			if (m_isFromQuest)
			{
				SceneLoader_TeamEdit.LoadFromQuest(m_teamNo, m_position, m_type, m_isFromQuest, m_callback);
				SceneLoader.Unload<SceneLoader_EnergyEquip>();
			}
			else
			{
				SceneLoader_TeamEdit.Load(m_teamNo, m_position, m_type);
			}
		});

		var content = GetComponentFromName<RectTransform>("@Content");
		// Toggles named "01" to "03" under @Content play a sound only when they are switched on.
		for (var i = 1;i <= 3;i++)
		{
			AppUtil.FindObjectFromName<Toggle>(content.gameObject, "0" + i).onValueChanged.AddListener((isOn) => {
				if (isOn)
				{
					SEManager.Play("se105");
				}
			});
		}


		// キャラクターモデルをロード
		yield return StartCoroutine(LoadCharacter(m_characterData.ModelAssetPath));
		// These run after the load wait so the controller exists. CalculateCameraPosition returns
		// early if the load failed and the controller is still null.
		SetStatus();
		CalculateCameraPosition();

		// 非表示にしたUIを初手非表示にしとく
		SetVisibleUI(false);

		// The out clip started just above must finish before the fade, so the UI begins hidden and
		// then plays its in clip.
		while (IsPlayingVisibleUIAnimation())
		{
			yield return null;
		}

		yield return FadeManager.FadeIn();
		SetVisibleUI(true);

		if (!TutorialManager.IsClear(HERO.Tutorial.EnergyEquip))
		{
			TutorialManager.Play(HERO.Tutorial.EnergyEquip);
		}

		// The earlier setting is saved only when Start reaches this point. If the object is
		// destroyed sooner, OnDestroy writes back the field's default of false.
		m_tmpMultiTouchSetting = Input.multiTouchEnabled;
		Input.multiTouchEnabled = true;
	}

	bool m_tmpMultiTouchSetting;

	protected override void OnDestroy()
	{
		base.OnDestroy();

		Input.multiTouchEnabled = m_tmpMultiTouchSetting;
	}

	/// <summary>
	/// Aims the camera at the midpoint of the offset top and bottom points, and sets its distance
	/// from half their vertical gap and half the field of view.
	/// </summary>
	private void CalculateCameraPosition()
	{
		if (m_characterController == null)
		{
			return;
		}

		var topPos = m_characterController.LookAtTop.localPosition + characterCameraTargetTopOffset;
		var bottomPos = m_characterController.LookAtBottom.localPosition + characterCameraTargetBottomOffset;
		// Midpoint of the two points, e.g. top y 1.6 and bottom y 0.0 give a target y of 0.8.
		var cameraTargetPos = ((bottomPos - topPos) / 2f) + topPos;

		var newCameraPos = cameraTargetPos;
		var dist = (topPos.y - bottomPos.y) / 2f;
		// Continuing the example: dist is 0.8, and with a 60° field of view sin(30°) is 0.5, so
		// the camera's local z is 1.6.
		newCameraPos.z = dist / Mathf.Sin((characterCamera.fieldOfView * Mathf.Deg2Rad) / 2f);
		characterCamera.transform.localPosition = newCameraPos;
	}

	/// <summary>
	/// UIの表示非表示切り替え
	/// </summary>
	private void SetVisibleUI(bool visible)
	{
		// Only starts the clip. IsPlayingVisibleUIAnimation tells when it ends.
		if (visible)
		{
			sceneAnimation.Play(inAnimationName);
		}
		else
		{
			sceneAnimation.Play(outAnimationName);
		}

		m_isShowUI = visible;
	}

	/// <summary>
	/// UI表示切り替えをアニメーションが再生中か
	/// </summary>
	private bool IsPlayingVisibleUIAnimation()
	{
		return AppUtil.AnimationIsPlaying(sceneAnimation);
	}

	/// <summary>
	/// Starts an async asset load and waits until the callback sets isLoaded. The callback returns
	/// at once if this component has been destroyed, since a destroyed Unity object compares equal
	/// to null.
	/// </summary>
	private IEnumerator LoadCharacter(string path)
	{
		bool isLoaded = false;
		AssetBundleManager.GetAssetAsync(path, (asset, error) =>
		{
			if (this == null)
			{
				return;
			}

			if (error)
			{
				isLoaded = true;
				return;
			}

			GameObject go = GameObject.Instantiate(asset) as GameObject;
			go.transform.SetParent(spawner);

			// Only one model is kept: a model from an earlier load is destroyed before the new
			// controller is stored.
			if (m_characterController != null)
			{
				Destroy(m_characterController.gameObject);
			}

			m_characterController = go.GetComponent<CharacterController>();

			// Moves the model by half the vector from LookAtTop to LookAtBottom and moves spawner
			// back by the same amount. This shifts the point spawner rotates around relative to
			// the model. For example, with top y 1.6 and bottom y 0, the model drops 0.8 and
			// spawner rises 0.8.
			var topPos = m_characterController.LookAtTop.localPosition;
			var bottomPos = m_characterController.LookAtBottom.localPosition;
			var offset = (bottomPos - topPos) / 2f;
			go.transform.localPosition += offset;
			spawner.localPosition -= offset;

			// When the model has the "0023" playable, isLoaded is set only if it actually starts.
			// Otherwise the loader wait below never finishes. On a load error isLoaded is set as
			// well, so the wait finishes.
			var maidanabasi = m_characterController.GetPlayable("0023");
			if (maidanabasi == null)
			{
				isLoaded = true;
			}
			else
			{
				m_characterController.Play("0017", CharacterController.PlayableTag.State);
				var idle = m_characterController.GetPlayable("0000");
				m_characterController.Bind(idle, false);
				idle.Play();

				m_characterController.Play("0023", CharacterController.PlayableTag.State);
				if (m_characterController.IsPlaying("0023"))
				{
					isLoaded = true;
				}
			}

			var pauser = new Pauser();
			pauser.PauseCollider(m_characterController.gameObject);

			// 「スワイプ開始時」「スワイプ終了時」にイベント発生させるやつ
			var trigger = GetComponentFromName<RectTransform>("RotateTrigger").gameObject.AddComponent<EventTrigger>();
			// アタッチ
			var entry = new EventTrigger.Entry();
			// OnBeginDragのイベント = スワイプ開始
			entry.eventID = EventTriggerType.BeginDrag;
			// Drag handlers are added only after a successful load. MoveCharacter samples touch 0
			// at once as its starting point.
			entry.callback.AddListener((data) => {
				m_isSwiping = true;
				StartCoroutine(MoveCharacter());
			});
			trigger.triggers.Add(entry);
			entry = new EventTrigger.Entry();
			// OnEndDragのイベント = スワイプ終了
			entry.eventID = EventTriggerType.EndDrag;
			// Clearing m_isSwiping ends the MoveCharacter loop on its next frame. A drag that
			// changed nothing counts as a tap and toggles the UI.
			entry.callback.AddListener((data) => {
				m_isSwiping = false;
				if (!m_isMoved)
				{
					SEManager.Play("se101");
					SetVisibleUI(!m_isShowUI);
				}

				if (AppUtil.GetTouchCount() <= 1)
				{
					m_isMoved = false;
				}
			});
			trigger.triggers.Add(entry);
		});

		// The load helper calls back asynchronously, so this loop polls once per frame.
		while (!isLoaded)
		{
			yield return null;
		}
	}

	/// <summary>
	/// ステータス設定
	/// </summary>
	private void SetStatus()
	{
		// コモンカード消しとく
		GetComponentFromName<RectTransform>("@SkillCard1").gameObject.SetActive(false);
		// All ten card roots start hidden. Only the slots present in EnergyList are shown again
		// below.
		GetComponentFromName<RectTransform>("@SkillCard2").gameObject.SetActive(false);
		GetComponentFromName<RectTransform>("@SkillCard3").gameObject.SetActive(false);
		GetComponentFromName<RectTransform>("@EnergyCard1").gameObject.SetActive(false);
		GetComponentFromName<RectTransform>("@EnergyCard2").gameObject.SetActive(false);
		GetComponentFromName<RectTransform>("@EnergyCard3").gameObject.SetActive(false);
		GetComponentFromName<RectTransform>("@EnergyCard4").gameObject.SetActive(false);
		GetComponentFromName<RectTransform>("@EnergyCard5").gameObject.SetActive(false);
		GetComponentFromName<RectTransform>("@EnergyCard6").gameObject.SetActive(false);
		GetComponentFromName<RectTransform>("@EnergyCard7").gameObject.SetActive(false);

		// Keys 1–3 fill @SkillCard slots. Keys 4 and above fill @EnergyCard(key - 3), e.g. key 4
		// goes to @EnergyCard1 and key 10 to @EnergyCard7.
		foreach (var energyData in m_characterData.EnergyList)
		{
			if (energyData.Key < 4)
			{
				// スキルカード
				GameObject CommonCard = GetComponentFromName<RectTransform>("@SkillCard" + energyData.Key).gameObject;

				// Earlier card clones are found by the name given to them at instantiation and
				// destroyed, so repeated calls do not stack cards. Other children are only hidden.
				foreach (Transform Card in CommonCard.transform.Find("@H").transform)
				{
					Card.gameObject.SetActive(false);
					if (Card.name == "CommonCard_H") Destroy(Card.gameObject);
				}

				foreach (Transform Card in CommonCard.transform.Find("@V").transform)
				{
					Card.gameObject.SetActive(false);
					if (Card.name == "CommonCard_V") Destroy(Card.gameObject);
				}

				CommonCard.SetActive(true);

				// Both orientation containers are hidden here. Only the one matching IsHorizontal
				// is shown again at the end of this branch.
				CommonCard.transform.Find("@H").gameObject.SetActive(false);
				CommonCard.transform.Find("@V").gameObject.SetActive(false);

				var SkillContent = AppUtil.FindObjectFromName<RectTransform>(CommonCard, "Skill_on").gameObject;
				SkillContent.SetActive(false);

				// The special attack panel needs a skill that is valid for this character. Kind 2
				// and Kind 3 pick a background, and any other kind hides the panel again while
				// leaving the new clone under it.
				if (energyData.Value.SkillData != null
					&& energyData.Value.SkillData.IsValidSkill(m_characterData))
				{
					// Skill_on is emptied before one listitem_SpAttack_UI clone is added, so it
					// never holds more than one item.
					foreach (Transform Content in SkillContent.transform)
					{
						Destroy(Content.gameObject);
					}

					GameObject spAttack = GameObject.Instantiate(GetObject("listitem_SpAttack_UI") as GameObject, SkillContent.transform);

					AppUtil.FindObjectFromName<RectTransform>(spAttack, "@TextAttackName").gameObject.SetActive(true);
					AppUtil.FindObjectFromName<RectTransform>(spAttack, "@TextAttackName").GetComponent<Text>().text = energyData.Value.SkillData.Name;
					AppUtil.FindObjectFromName<RectTransform>(spAttack, "@TextNeedMP").GetComponent<Text>().text = "" + energyData.Value.SkillData.SP;

					AppUtil.FindObjectFromName<RectTransform>(spAttack, "@IconGenus").GetComponent<RawImage>().texture = AttributeManager.GetTexture(energyData.Value.SkillData.Attr);
					var gene = AppUtil.FindObjectFromName<RectTransform>(spAttack, "@IconGenus").gameObject;
					// The "on" child of the attribute icon stays hidden on this screen.
					AppUtil.FindObjectFromName<RectTransform>(gene, "on").gameObject.SetActive(false);

					SkillContent.SetActive(true);

					switch (energyData.Value.SkillData.Kind)
					{
					case 2: // SP物理攻撃
						AppUtil.FindObjectFromName<Image>(spAttack, "@BG_01").gameObject.SetActive(false);
						AppUtil.FindObjectFromName<Image>(spAttack, "@BG_02").gameObject.SetActive(true);
						AppUtil.FindObjectFromName<Image>(spAttack, "@BG_03").gameObject.SetActive(false);
						break;
					case 3: // SP魔法攻撃
						AppUtil.FindObjectFromName<Image>(spAttack, "@BG_01").gameObject.SetActive(true);
						AppUtil.FindObjectFromName<Image>(spAttack, "@BG_02").gameObject.SetActive(false);
						AppUtil.FindObjectFromName<Image>(spAttack, "@BG_03").gameObject.SetActive(false);
						break;
					default:
						SkillContent.SetActive(false);
						break;
					}
				}
				else
				{
					SkillContent.SetActive(false);
				}

				// The prefab is chosen by orientation. The clone gets the prefab's name, which the
				// clean-up loops above search for.
				var path = string.Empty;
				Transform parent = null;
				if (energyData.Value.IsHorizontal)
				{
					path = "CommonCard_H";
					parent = CommonCard.transform.Find("@H");
				}
				else
				{
					path = "CommonCard_V";
					parent = CommonCard.transform.Find("@V");
				}

				GameObject go = GameObject.Instantiate(GetObject(path) as GameObject, parent);
				go.name = path;
				var commonCard = go.GetComponent<global::CommonCard>();
				if (commonCard != null)
				{
					commonCard.Init(energyData.Value);
					commonCard.enabledLongPress = false;
				}

				parent.gameObject.SetActive(true);
			}
			else
			{
				// Each energy gets a CommonIcon clone with long press disabled and its @Lv label
				// hidden.
				var root = GetComponentFromName<RectTransform>("@EnergyCard" + (energyData.Key - 3)).gameObject;
				root.SetActive(true);

				GameObject go = GameObject.Instantiate(GetObject("CommonIcon") as GameObject, root.transform);
				var commonIcon = go.GetComponent<CommonIcon>();
				if (commonIcon != null)
				{
					commonIcon.Init(energyData.Value, null, null);
					commonIcon.enabledLongPress = false;
				}
				go.transform.Find("@Lv").gameObject.SetActive(false);
			}
		}

		// レアリティ
		foreach (Transform t in GetComponentFromName<RectTransform>("@Rarity").transform)
		{
			Destroy(t.gameObject);
		}

		// The rarity row is rebuilt: old children are destroyed, then one listitem_Rarity clone is
		// added per rarity step, e.g. rarity 3 gives three clones.
		for (var i = 0; i < (int)m_characterData.Rarity; i++)
		{
			Instantiate(GetObject("listitem_Rarity"), GetComponentFromName<RectTransform>("@Rarity"));
		}

		// The character's attribute texture is used only when it has at least one energy.
		// Otherwise the texture for 0 is used.
		if (m_characterData.EnergyList.Count > 0)
		{
			GetComponentFromName<RawImage>("@IconGenus").texture = AttributeManager.GetTexture((int)m_characterData.Attr);
		}
		else
		{
			GetComponentFromName<RawImage>("@IconGenus").texture = AttributeManager.GetTexture(0);
		}


		// 名前
		GetComponentFromName<Text>("@Name").text = m_characterData.Name;

		#region イベント補正

		// イベント補正
		List<HERO.EventBonusData> eventBonusList = HERO.EventBonusGetter.GetEventBonusEnergyList();

		// ボーナスごとに増加量を合算する
		var bonusDic = new Dictionary<HERO.EventBonusType, int>();

		// キャプテンシナジー
		var eventBonusDataList = m_teamData.GetEventBonusEnergyList(m_position, eventBonusList);
		// A null or empty list leaves bonusDic empty. Each stat below is then computed with no
		// bonus entries.
		if (eventBonusDataList != null && eventBonusDataList.Count > 0)
		{
			foreach (HERO.EventBonusData bonusData in eventBonusDataList)
			{
				if (!bonusDic.ContainsKey(bonusData.BonusType))
				{
					bonusDic.Add(bonusData.BonusType, 0);
				}
				// Rates of the same bonus type add up, e.g. HP bonuses of 10 and 5 give an HP
				// entry of 15.
				bonusDic[bonusData.BonusType] += bonusData.BonusRate;
			}
		}

		// ステータスに反映させる
		int HP = MstSkillDefine.GetParametorAfterCalcBonusRate((int)m_characterData.HP, bonusDic, HERO.EventBonusType.HP);
		// Each stat passes its base value and its own bonus type to the same helper, and the
		// helper's result is displayed.
		GetComponentFromName<Text>("@HP").text = HP.ToString();

		int SP = MstSkillDefine.GetParametorAfterCalcBonusRate((int)m_characterData.SP, bonusDic, HERO.EventBonusType.SP);
		GetComponentFromName<Text>("@SP").text = SP.ToString();

		int ATK = MstSkillDefine.GetParametorAfterCalcBonusRate((int)m_characterData.Atk, bonusDic, HERO.EventBonusType.ATK);
		GetComponentFromName<Text>("@ATK").text = ATK.ToString();

		int DEF = MstSkillDefine.GetParametorAfterCalcBonusRate((int)m_characterData.Def, bonusDic, HERO.EventBonusType.DEF);
		GetComponentFromName<Text>("@DEF").text = DEF.ToString();

		int HIT = MstSkillDefine.GetParametorAfterCalcBonusRate((int)m_characterData.Hit, bonusDic, HERO.EventBonusType.HIT);
		GetComponentFromName<Text>("@HIT").text = HIT.ToString();

		int AVO = MstSkillDefine.GetParametorAfterCalcBonusRate((int)m_characterData.Avo, bonusDic, HERO.EventBonusType.AVO);
		GetComponentFromName<Text>("@AVO").text = AVO.ToString();

		int LUK = MstSkillDefine.GetParametorAfterCalcBonusRate((int)m_characterData.Luk, bonusDic, HERO.EventBonusType.LUK);
		GetComponentFromName<Text>("@LUK").text = LUK.ToString();

		#endregion イベント補正

		// Without a character skill, both texts are cleared so no earlier text remains.
		if (m_characterData.SkillCharacter != null)
		{
			GetComponentFromName<Text>("@SkillName").text = m_characterData.SkillCharacter.Name;
			GetComponentFromName<Text>("@SkillDetail").text = m_characterData.SkillCharacter.Detail;
		}
		else
		{
			GetComponentFromName<Text>("@SkillName").text = string.Empty;
			GetComponentFromName<Text>("@SkillDetail").text = string.Empty;
		}

		// The passive skill panel is hidden first and shown only when the character has passive
		// skills.
		GetComponentFromName<RectTransform>("ContentPanel_skill").gameObject.SetActive(false);
		if (m_characterData.SkillPassiveList.Count > 0)
		{
			GetComponentFromName<RectTransform>("ContentPanel_skill").gameObject.SetActive(true);
			GetComponentFromName<Text>("@SkillBonus").text = m_characterData.SkillPassiveListStr;
		}
	}

   /// <summary>
   /// マウスドラッグで回転
   /// </summary>
   /// <returns></returns>
   private IEnumerator MoveCharacter()
   {
		// Runs once per frame while the drag lasts. With one touch it rotates spawner; with two
		// touches it pans or zooms. beforePos0 holds touch 0's position from the previous frame.
		Vector3 beforePos0 = AppUtil.GetTouchPosition(0);

		// 2本指での距離保存用
		float beforeDistPos0ToPos1 = 0;
		float touch2PointStartDist = 0;
		bool touch2PointScaleMode = false;

		while (m_isSwiping)
		{
			// The one-touch branch also resets the two-finger tracking, so the next pinch starts
			// its measurements fresh.
			if (AppUtil.GetTouchCount() <= 1)
			{
				Debug.Log("Model Rotate");
				// 回転用

				Vector3 data = AppUtil.GetTouchPosition(0);
				// The delta is previous minus current, scaled by sensitivity/10. With sensitivity
				// 5, a finger moving 20 px right gives result.x = -10, so the y angle drops by
				// 10°. Vertical motion maps to the x angle.
				Vector3 result = beforePos0 - data;

				result = result * swipeSensitivityForRotate / 10f;

				if (result != Vector3.zero)
				{
					// eulerAngles reads back in [0, 360), but adding the delta can go past 360, so
					// the loops below wrap values downward. Negative values are left to the clamp.
					Vector3 newAngle = spawner.transform.eulerAngles + new Vector3(result.y, result.x, 0);

					// 360 以上を 0 以上に
					while (newAngle.x >= 360)
					{
						newAngle.x -= 360;
					}

					while (newAngle.y >= 360)
					{
						newAngle.y -= 360;
					}

					while (newAngle.z >= 360)
					{
						newAngle.z -= 360;
					}

					// newAngle is between -X and X
					if (newAngle.x <= -swipeRotateMaxX)
					{
						newAngle.x = 360 - swipeRotateMaxX;
					}
					else if (swipeRotateMaxX < newAngle.x && newAngle.x <= 180)
					{
						newAngle.x = swipeRotateMaxX;
					}
					else if (180 < newAngle.x && newAngle.x <= 360 - swipeRotateMaxX)
					{
						newAngle.x = 360 - swipeRotateMaxX;
					}

					// After wrapping and clamping with a limit of 30: 45 becomes 30, 200 becomes
					// 330, -40 becomes 330, and -5 or 340 stay unchanged. Roll is always forced to
					// 0.
					spawner.transform.eulerAngles = new Vector3(newAngle.x, newAngle.y, 0);
					Debug.Log($"spawner:{spawner.transform.eulerAngles.ToString()}, newAngle:{newAngle.ToString()}");

					m_isMoved = true;
				}

				// The baseline moves to the current touch, so each frame applies only that frame's
				// motion.
				beforePos0 = data;
				beforeDistPos0ToPos1 = 0;
				touch2PointStartDist = 0;
				touch2PointScaleMode = false;
			}
			else
			{
				// 移動および拡大縮小用
				Vector3 data0 = AppUtil.GetTouchPosition(0);
				Vector3 data1 = AppUtil.GetTouchPosition(1);

				// The distance is measured against both the previous frame, for zoom speed, and
				// the first two-finger frame, for the switch to zoom mode.
				float distPos0ToPos1 = (data1 - data0).magnitude;
				float beforeToNowDistPos0ToPos1 = distPos0ToPos1 - beforeDistPos0ToPos1;
				float startToNowDistPos0ToPos1 = distPos0ToPos1 - touch2PointStartDist;

				// On the first two-finger frame beforeDistPos0ToPos1 is 0, so nothing is decided
				// and only the distances are recorded. For example, with a start distance of 200
				// px and a threshold of 20, reaching 225 px turns zoom mode on.
				if (beforeDistPos0ToPos1 > 0)
				{
					if (startToNowDistPos0ToPos1 < -scaleModeStartDifference ||
						scaleModeStartDifference < startToNowDistPos0ToPos1)
					{
						touch2PointScaleMode = true;
					}
				}

				if (!touch2PointScaleMode)
				{
					// Panning follows touch 0 only, with sensitivity/1000. With sensitivity 5, 100
					// px of motion moves spawner 0.5 units. x moves against the finger's
					// horizontal motion and y moves with its vertical motion.
					Vector3 result = beforePos0 - data0;

					result = result * swipeSensitivityForMove / 1000f;

					if (result != Vector3.zero)
					{
						spawner.transform.localPosition += new Vector3(result.x, -result.y, 0);
						m_isMoved = true;
					}
				}
				else
				{
					Vector3 newPos = spawner.transform.localPosition;
					// With sensitivity 5, fingers spreading 30 px in one frame add 0.5 to z.
					newPos.z += beforeToNowDistPos0ToPos1 * swipeSensitivityForScale / 300f;
					spawner.transform.localPosition = newPos;
					m_isMoved = true;
				}

				beforePos0 = data0;
				beforeDistPos0ToPos1 = distPos0ToPos1;
				// The start distance is captured once per two-finger session and cleared only by
				// the one-touch branch.
				if (touch2PointStartDist <= 0)
				{
					touch2PointStartDist = distPos0ToPos1;
				}

				// The clamp runs on every two-finger frame. The one-finger branch never moves
				// spawner's position.
				Vector3 localPos = spawner.transform.localPosition;
				if (localPos.z < swipeTransformMinZ)
				{
					localPos.z = swipeTransformMinZ;
				}
				else if (localPos.z > swipeTransformMaxZ)
				{
					localPos.z = swipeTransformMaxZ;
				}

				// 移動できる範囲を制限
				float rate = Mathf.InverseLerp(swipeTransformMinZ, swipeTransformMaxZ, localPos.z);
				float lerpMinX = Mathf.Lerp(swipeTransformMinX_ForMinZ, swipeTransformMinX_ForMaxZ, rate);
				float lerpMaxX = Mathf.Lerp(swipeTransformMaxX_ForMinZ, swipeTransformMaxX_ForMaxZ, rate);
				float lerpMinY = Mathf.Lerp(swipeTransformMinY_ForMinZ, swipeTransformMinY_ForMaxZ, rate);
				float lerpMaxY = Mathf.Lerp(swipeTransformMaxY_ForMinZ, swipeTransformMaxY_ForMaxZ, rate);

				if (localPos.x < lerpMinX)
				{
					localPos.x = lerpMinX;
				}
				else if (localPos.x > lerpMaxX)
				{
					localPos.x = lerpMaxX;
				}

				if (localPos.y < lerpMinY)
				{
					localPos.y = lerpMinY;
				}
				else if (localPos.y > lerpMaxY)
				{
					localPos.y = lerpMaxY;
				}

				spawner.transform.localPosition = localPos;
				Debug.Log("Model Move & Scale: localPos:" + spawner.transform.localPosition.x + ", " + spawner.transform.localPosition.y + ", " + spawner.transform.localPosition.z);
				Debug.Log("Touch Dist " + beforeDistPos0ToPos1);
			}

			yield return null;
		}
   }

	/// <summary>
	/// 装備情報の作成
	/// </summary>
	/// <param name="type">車部アイコンから遷移してきた箇所かを判別</param>
	private void CreateEquipData(int type)
	{
		// Type 1 builds entries for positions 1–3. Any other type builds a single entry from
		// position 1.
		if (type == 1)
		{
			m_equips = new HERO.Net.ReqTeamBuild.Equip[3];

			// 装備情報をすべて作る
			for (int i = 1; i <= 3; i++)
			{
				HERO.Net.ReqTeamBuild.Equip equip = new HERO.Net.ReqTeamBuild.Equip();

				// その位置にキャラがいる場合
				if (m_teamData.GetEquipDataFromPosition(i) != null)
				{
					HERO.EquipData equipData = m_teamData.GetEquipDataFromPosition(i);

					equip.model_id = equipData.ModelID;
					equip.position = equipData.Position;
					equip.attr = equipData.Attr;

					// Index 0 of EnergyIDList is skipped, so slots 0–9 take entries 1–10 and the
					// list needs at least 11 entries.
					for (int j = 0; j < 10; j++) // スキルカードを0にするため、1始まりからとなる
					{
						equip.SetEnergyID(j, equipData.EnergyIDList[j + 1]);
					}
				}
				// いない場合
				else
				{
					// 置きます
					equip.position = i;
				}

				// An empty position yields an entry that carries only its position number.
				m_equips[i - 1] = equip;
			}
		}
		else
		{
			// 装備情報をすべて作る
			m_equips = new HERO.Net.ReqTeamBuild.Equip[1];
			HERO.Net.ReqTeamBuild.Equip equip = new HERO.Net.ReqTeamBuild.Equip();

			// その位置にキャラがいる場合
			if (m_teamData.GetEquipDataFromPosition(1) != null)
			{
				// An entry is copied only when position 1 has equipment. Otherwise it keeps the
				// values from a newly constructed Equip.
				HERO.EquipData equipData = m_teamData.GetEquipDataFromPosition(1);

				equip.model_id = equipData.ModelID;
				equip.position = equipData.Position;
				equip.attr = equipData.Attr;

				for (int i = 0; i < 10; i++) // スキルカードを0にするため、1始まりからとなる
				{
					equip.SetEnergyID(i, equipData.EnergyIDList[i + 1]);
				}
			}

			m_equips[0] = equip;
		}
	}

	/// <summary>
	/// 属性だけ変わった場合に使う
	/// </summary>
	private void SetAttr(int attr)
	{
		// Indexes m_equips by m_position - 1, e.g. position 3 writes m_equips[2].
		int i = m_position - 1;
		m_equips[i].attr = attr;
	}

	/// <summary>
	/// 装備情報のセット
	/// </summary>
	/// <param name="energyIDs">設定するエナジーIDリスト</param>
	private void SetEquipData(int[] energyIDs)
	{
		// Writes the first EquipMax IDs into the entry for m_position, so energyIDs needs at least
		// EquipMax items. The attribute is then recomputed, keeping the current one when possible.
		int id = m_position - 1;

		List<HERO.EnergyData> newEnergyList = new List<HERO.EnergyData>();
		for (int i = 0; i < m_characterData.ModelData.EquipMax; i++) // スロット数分
		{
			m_equips[id].SetEnergyID(i, energyIDs[i]);
			newEnergyList.Add(HERO.Net.HERONetwork.EnergyInfo.GetDataFromID(energyIDs[i]));
		}

		m_equips[id].attr = GetAttr(newEnergyList, m_equips[id].attr);
	}

	/// <summary>
	/// 属性取得
	/// </summary>
	private int GetAttr(List<HERO.EnergyData> energyList, int activeAttr)
	{
		// Counts the energies per attribute, skipping nulls. With no energies it returns 0. It
		// keeps activeAttr when any energy has that attribute; otherwise it returns the most
		// common one, and a tie keeps the pair enumerated first. For example, [2, 2, 5] with
		// activeAttr 5 returns 5, and with activeAttr 3 returns 2.
		var attrDic = new Dictionary<int, int>();
		foreach (var energy in energyList)
		{
			if (energy == null)
			{
				continue;
			}

			if (attrDic.ContainsKey((int)energy.Attr))
			{
				attrDic[(int)energy.Attr]++;
			}
			else
			{
				attrDic[(int)energy.Attr] = 1;
			}
		}

		if (attrDic.Count == 0)
		{
			return 0;
		}

		if (attrDic.ContainsKey(activeAttr))
		{
			return activeAttr;
		}

		int mostMax = 0;
		int mostAttr = 0;
		foreach (var pair in attrDic)
		{
			if (pair.Value > mostMax)
			{
				mostMax = pair.Value;
				mostAttr = pair.Key;
			}
		}
		return mostAttr;
	}
}
