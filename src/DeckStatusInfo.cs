/*
 * Fills one deck-slot panel with the character at a team position: icon, rarity stars, seven
 * stats, three special-attack buttons, battle and passive skill text, and energy count. Init wires
 * the tab toggles and buttons, InitParameter writes the base stats, and
 * StartEventBonusValueAnimation sums the event bonus rates per stat. For each stat with a bonus it
 * starts a coroutine that plays a highlight animation and then tweens the text from the base value
 * to the boosted one. Coroutine handles are kept by bonus type so StopEventBonusValueAnimation can
 * cancel them and rewrite the base stats, and OnEnable restarts the effect each time the panel is
 * shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using HERO;

public class DeckStatusInfo : UIBase
{
	/// <summary>
	/// Each value doubles as the name of its tab toggle through ToString("00"), so Character looks
	/// up an object named "02" and None looks up "00".
	/// </summary>
	public enum InfoTab
	{
		None = 0,
		Normal = 1,
		Character = 2,
		Factor = 3,
	}

	// アニメ名
	const string s_inAnimName = "Deck_TeamChangeContents_in";
	const string s_stayAnimName = "Deck_TeamChangeContents_stay";

	// ステータス増分演出の時間
	const float STATUS_TWEEN_DURATION = 0.3f;

	// ステータス増減アニメーションのコルーチン
	private Dictionary<EventBonusType, Coroutine> m_updateEventBonusParameterCoroutine;
	/// <summary>
	/// Base stat value recorded per bonus type when that stat's coroutine is started.
	/// </summary>
	private Dictionary<EventBonusType, int> m_updateEventBonusParameterInitialValue;

	// チームのキャラデータ
	private TeamData m_teamData;

	private Action<int> m_onTapStatusSkill;

	public int Position
	{
		get;
		private set;
	}
	/// <summary>
	/// キャラクタをセットされているか？
	/// </summary>
	public bool IsSetCharacter { get; private set; }

	// 選択中のタブ
	public DeckStatusInfo.InfoTab CurrentInfoTab
	{
		// Scans the enum in declaration order and returns the first tab whose toggle exists and is
		// on, or None if there is none.
		get
		{
			InfoTab[] val = (InfoTab[])Enum.GetValues(typeof(InfoTab));
			foreach (InfoTab element in val)
			{
				Toggle toggle = GetComponentFromName<Toggle>(((int)element).ToString("00"), false);
				if (toggle != null && toggle.isOn)
				{
					return element;
				}
			}
			return InfoTab.None;
		}
		set
		{
			// The tab is added to m_backgroundTabChange before isOn is set, so the listener from
			// Init finds it, removes it and skips se105. A tab that is already on is not added,
			// and a missing toggle makes the setter do nothing.
			Toggle toggle = GetComponentFromName<Toggle>(((int)value).ToString("00"), false);
			if (toggle != null)
			{
				if (!toggle.isOn)
				{
					m_backgroundTabChange.Add(value);
				}
				toggle.isOn = true;
			}
		}
	}

	// 背景を変化させないTabの指定
	private HashSet<InfoTab> m_backgroundTabChange;

	/// <summary>
	/// Must run before StartEventBonusValueAnimation can do anything, because that method returns
	/// while m_teamData is null.
	/// </summary>
	public void Init(int position, TeamData teamData, bool activate, Action<int> onTapStatusSkill, Action onTapCheckEquip)
	{
		Position = position;
		m_teamData = teamData;
		m_onTapStatusSkill = onTapStatusSkill;
		IsSetCharacter = false;	// 詳細見るアイコンを非表示で初期化

		if (m_backgroundTabChange == null)
		{
			m_backgroundTabChange = new HashSet<InfoTab>();
		}

		// ・「通常」などのタブが押されたらSE105を鳴らす。
		//   ・ただしプログラムから切り替えたタブの場合は鳴らさない
		foreach (var tabType in (InfoTab[])Enum.GetValues(typeof(InfoTab)))
		{
			int tabIndex = (int)tabType;
			Toggle toggle = GetComponentFromName<Toggle>(tabIndex.ToString("00"), false);
			if (toggle != null)
			{
				// Clearing first keeps repeated Init calls from stacking listeners that would play
				// the sound more than once per tap.
				toggle.onValueChanged.RemoveAllListeners();
				toggle.onValueChanged.AddListener(delegate (bool isOn)
				{
					if (isOn)
					{
						if (m_backgroundTabChange.Contains(tabType))
						{
							m_backgroundTabChange.Remove(tabType);
						}
						else
						{
							SEManager.Play("se105");
						}
					}
				});
			}
		}

		// 空いている位置だったら終了
		CharacterData characterData = m_teamData.GetCharacterDataFromPosition(Position);
		// An empty slot returns here, so IsSetCharacter stays false, the previous content is left
		// as it was, and the SetActive(activate) call at the end is never reached.
		if (characterData == null)
		{
			return;
		}
		// キャラをセットされている時のみアイコンを表示する
		IsSetCharacter = true;

		// キャラアイコン
		GetComponentFromName<CommonIcon>("CommonIcon", true).Init(characterData.ModelData, null);

		// レアリティ
		foreach (Transform child in GetComponentFromName<HorizontalLayoutGroup>("@Rarity", true).transform)
		{
			Destroy(child.gameObject);
		}
		// Creates one star per rarity point, so Rarity 4 gives four listitem_Rarity copies under
		// the old stars that were queued for destruction.
		for (int i = 0; i < characterData.Rarity; ++i)
		{
			Instantiate(GetObject("listitem_Rarity"), GetComponentFromName<HorizontalLayoutGroup>("@Rarity", true).transform);
		}

		// パラメータ
		InitParameter(characterData);

		// イベントボーナス増分演出の開始
		StartEventBonusValueAnimation();

		// 必殺技アイコン
		for (int i = 1; i <= 3; ++i)
		{
			// Builds the names listitemSpAttack_in_01 to _03, and slot i is passed as the skill
			// index that DeckStatusSkillBtn uses as the key into EnergyList.
			string name = string.Format("listitemSpAttack_in_{0}", i.ToString("d2"));
			GameObject obj = GetComponentFromName<RectTransform>(name, true).gameObject;

			DeckStatusSkillBtn sp = obj.GetComponent<DeckStatusSkillBtn>();

			sp.Init(characterData, i, OnTapStatusSkill);
		}

		// 戦闘スキルアイコン
		GetComponentFromName<Text>("@CharaSkillName", true).text = string.Empty;
		GetComponentFromName<Text>("@CharaSkill", true).text = string.Empty;
		// Both texts were cleared above, so a character without a battle skill shows blanks
		// instead of the previous character's skill.
		if (characterData.SkillCharacter != null)
		{
			GetComponentFromName<Text>("@CharaSkillName", true).text = characterData.SkillCharacter.Name;
			GetComponentFromName<Text>("@CharaSkill", true).text = characterData.SkillCharacter.Detail;
		}

		// エナジー装備数
		GetComponentFromName<Text>("@EnergyNum", true).text = characterData.EnergyList.Count.ToString() + "/" + characterData.ModelData.EquipMax.ToString();

		// パッシブ特性一覧
		GetComponentFromName<Text>("SkillBonus", true).gameObject.SetActive(true);
		GetComponentFromName<Text>("SkillBonus", true).text = characterData.SkillPassiveListStr;

		// エナジー一覧ボタン
		GetComponentFromName<Button>("@CheckEquip", true).onClick.RemoveAllListeners(); // 古いイベントリスナを削除
		// Old listeners are removed first, so only the callback from the latest Init runs.
		GetComponentFromName<Button>("@CheckEquip", true).onClick.AddListener(() =>
		{
			onTapCheckEquip();
		});

		// 表示
		gameObject.SetActive(activate);
	}

	/// <summary>
	/// When called with no argument it reads the character at Position again, which is how
	/// StopEventBonusValueAnimation puts the base values back over tweened text.
	/// </summary>
	private void InitParameter(CharacterData characterData = null)
	{
		if (characterData == null)
		{
			characterData = m_teamData.GetCharacterDataFromPosition(Position);
		}
		if (characterData == null)
		{
			return;
		}
		// 属性テクスチャ
		GetComponentFromName<RawImage>("@ContentGenusIcon", true).texture = AttributeManager.GetTexture(characterData.Attr);

		// 名前
		GetComponentFromName<Text>("@Name", true).text = characterData.Name;

		// コスチューム名
		GetComponentFromName<Text>("@CostumeName", true).text = characterData.ModelData.Costume;


		// ステータス
		GetComponentFromName<Text>("@HP", true).text = characterData.HP.ToString();
		GetComponentFromName<Text>("@SP", true).text = characterData.SP.ToString();
		GetComponentFromName<Text>("@ATK", true).text = characterData.Atk.ToString();
		GetComponentFromName<Text>("@DEF", true).text = characterData.Def.ToString();
		GetComponentFromName<Text>("@HIT", true).text = characterData.Hit.ToString();
		GetComponentFromName<Text>("@AVO", true).text = characterData.Avo.ToString();
		GetComponentFromName<Text>("@LUK", true).text = characterData.Luk.ToString();
	}

	// ボタンを押した時
	private void OnTapStatusSkill(int index)
	{
		// Tapping a skill button does nothing if Init was given a null callback.
		if (m_onTapStatusSkill != null)
		{
			m_onTapStatusSkill(index);
		}
	}

	/// <summary>
	/// Unity calls this every time the object becomes active, so the bonus tween replays from the
	/// base values each time the panel is shown.
	/// </summary>
	private void OnEnable()
	{
		// When Init runs on an inactive panel, its own start call returns early, and the tween
		// then starts here once SetActive(activate) enables the object.
		SetActiveEventBonusValueAnimation(true);

		PlayStayAnimation();
	}

	public void PlayInAnimation()
	{
		Animation animation = GetComponent<Animation>();
		if (animation != null)
		{
			animation.Play(s_inAnimName);
		}
	}

	public void PlayStayAnimation()
	{
		Animation animation = GetComponent<Animation>();
		if (animation != null)
		{
			animation.Play(s_stayAnimName);
		}
	}

	//-----------------------------------------------------f
	/// <summary>
	/// イベントボーナス増分演出を設定する
	/// </summary>
	public void SetActiveEventBonusValueAnimation(bool active)
	{
		if (active)
		{
			StartEventBonusValueAnimation();
		}
		else
		{
			StopEventBonusValueAnimation();
		}
	}

	//-----------------------------------------------------f
	/// <summary>
	/// イベントボーナス増分演出を開始する
	/// </summary>
	public void StartEventBonusValueAnimation()
	{
		// Coroutines can't be started on an inactive GameObject, so nothing happens until OnEnable
		// calls this again.
		if (!gameObject.GetActive())
		{
			return;
		}
		if (m_teamData == null)
		{
			return;
		}
		var characterData = m_teamData.GetCharacterDataFromPosition(Position);
		if (characterData == null)
		{
			return;
		}

		var eventBonusList = EventBonusGetter.GetEventBonusEnergyList();
		if (eventBonusList == null)
		{
			return;
		}

		if (m_updateEventBonusParameterCoroutine == null)
		{
			m_updateEventBonusParameterCoroutine = new Dictionary<EventBonusType, Coroutine>();
		}
		if (m_updateEventBonusParameterInitialValue == null)
		{
			m_updateEventBonusParameterInitialValue = new Dictionary<EventBonusType, int>();
		}

		// ステータスタイプ別のボーナス値を集計
		Dictionary<EventBonusType, int> eventBonusRate = new Dictionary<EventBonusType, int>();
		// Rates of the same type are added together, so two ATK entries of 10 and 20 give ATK 30.
		var eventBonusDataList = m_teamData.GetEventBonusEnergyList(Position, eventBonusList);
		if (eventBonusDataList != null && eventBonusDataList.Count > 0)
		{
			foreach (var eventBonusData in eventBonusDataList)
			{
				if (!eventBonusRate.ContainsKey(eventBonusData.BonusType))
				{
					eventBonusRate.Add(eventBonusData.BonusType, 0);
				}
				eventBonusRate[eventBonusData.BonusType] += eventBonusData.BonusRate;
			}
		}

		// Stops the previous tweens and resets the text first, so a second call never leaves two
		// coroutines driving one stat.
		StopEventBonusValueAnimation();

		StartEventBonusValueAnimationParam("HP", EventBonusType.HP, characterData.HP, eventBonusRate);
		StartEventBonusValueAnimationParam("SP", EventBonusType.SP, characterData.SP, eventBonusRate);
		StartEventBonusValueAnimationParam("ATK", EventBonusType.ATK, characterData.Atk, eventBonusRate);
		StartEventBonusValueAnimationParam("DEF", EventBonusType.DEF, characterData.Def, eventBonusRate);
		StartEventBonusValueAnimationParam("HIT", EventBonusType.HIT, characterData.Hit, eventBonusRate);
		StartEventBonusValueAnimationParam("AVO", EventBonusType.AVO, characterData.Avo, eventBonusRate);
		StartEventBonusValueAnimationParam("LUK", EventBonusType.LUK, characterData.Luk, eventBonusRate);
	}

	//-----------------------------------------------------f
	/// <summary>
	/// 指定パラメータでイベントボーナス増分演出を開始する
	/// </summary>
	private void StartEventBonusValueAnimationParam(string paramName, EventBonusType eventBonusType, int initialValue, Dictionary<EventBonusType, int> bonusRateDic)
	{
		// イベント特効アイコン
		Transform uiEventSpecialIcon = AppUtil.FindObjectFromName<Transform>(gameObject, "@" + paramName, "EventSpecialImage");
		// Both icons are hidden for every stat first, so a stat that has lost its bonus no longer
		// shows them.
		if (uiEventSpecialIcon != null)
		{
			// 初期状態は非表示
			uiEventSpecialIcon.gameObject.SetActive(false);
		}

		// ステータス増分通知アイコン
		Transform uiEventSpecialColor = AppUtil.FindObjectFromName<Transform>(gameObject, "@" + paramName, "EventSpecial_event");
		if (uiEventSpecialColor != null)
		{
			// 初期状態は非表示
			uiEventSpecialColor.gameObject.SetActive(false);
		}

		// 増分するパラメータを表示するテキストUI
		Text paramText = GetComponentFromName<Text>("@" + paramName);
		if (paramText != null)
		{
			// Only stats with a summed entry are animated, even when that sum is 0. A rate of 30
			// on ATK 200 gives the factor 1.3 and a final value of 260, while ATK 101 with a rate
			// of 15 gives 116.15, which the int cast truncates to 116.
			if (bonusRateDic.ContainsKey(eventBonusType))
			{
				// ステータス増分通知アイコンを表示する
				if (uiEventSpecialColor != null)
				{
					uiEventSpecialColor.gameObject.SetActive(true);
				}

				// 増分レートから計算
				float finalBonusValue = (bonusRateDic[eventBonusType] + 100f) / 100f;

				// パラメータテキストのアニメーションを処理するコルーチンを開始
				m_updateEventBonusParameterCoroutine[eventBonusType] = StartCoroutine(UpdateEventBonusParameter(paramText, initialValue, (int)(initialValue * finalBonusValue), STATUS_TWEEN_DURATION));

				// 増分前のパラメータをキャッシュ
				m_updateEventBonusParameterInitialValue[eventBonusType] = initialValue;
			}
		}
	}

	//-----------------------------------------------------f
	/// <summary>
	/// イベントボーナス増分演出を停止する
	/// </summary>
	public void StopEventBonusValueAnimation()
	{
		// Nothing has been started yet, so there is nothing to stop or reset.
		if (m_updateEventBonusParameterCoroutine == null)
		{
			return;
		}

		// パラメータテキストのアニメーションを処理するコルーチンを終了
		foreach (var key in m_updateEventBonusParameterCoroutine)
		{
			var coroutine = key.Value;
			if (coroutine != null)
			{
				StopCoroutine(coroutine);
			}
		}
		// After the handles are dropped, InitParameter overwrites any text left partway through a
		// tween with the base stats.
		m_updateEventBonusParameterCoroutine.Clear();

		// ステータス増減して変更になってしまったパラメータテキストを状態を初期化する
		InitParameter();
	}

	//-----------------------------------------------------f
	/// <summary>
	/// イベントボーナスの増減演出を更新するコルーチン
	/// </summary>
	private IEnumerator UpdateEventBonusParameter(Text target, int initialValue, int finalValue, float duration)
	{
		// パラメータのテキストにアニメーションが付いている場合アニメーションを処理する
		Animation anim = target.GetComponent<Animation>();
		// Without an Animation component on the text, the number tween starts right away.
		if (anim != null)
		{
			anim.Stop();

			anim.Play("Common_EventSpecial_status");
			var colorImage = target.transform.Find("EventSpecialImage");
			colorImage.gameObject.SetActive(true);

			// Polls once per frame until the highlight animation ends, so the number tween starts
			// only after it.
			while (anim.IsPlaying("Common_EventSpecial_status"))
			{
				yield return null;
			}
		}

		// 数値のテキスト増減アニメーションを実行する
		AppUtil.TweenText(target, initialValue, finalValue, duration);
	}
}
