/*
 * Shows one character's stage status: icon, HP, SP, a PlusUltra gauge, a leader marker, the
 * tactics name and paged passive-skill icons. Init binds the synced character and the tap
 * callback, adds a StagePlayerSkillButton to each BtnSpAttack_01 to _03 child, loads the character
 * icon asynchronously and adds an attribute icon. UpdateView is called every frame by the owning
 * panel; it reads the synced values and shows passive icons four to a page, turning the page every
 * three seconds. Start wires PUGauge_set to send PlusUltra once its checks pass, and Update
 * jitters the local position while the shake timer runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObscuredTypes = CodeStage.AntiCheat.ObscuredTypes;

public class StagePlayerStatusButton : UIBase
{
	public GameObject[] m_attrIconList 			= new GameObject[4]; 						// 属性アイコン

	// プレイヤー状態イコン
	private PassiveIcon passiveIcon;

	/// <summary>
	/// Captured in Awake; Update returns to it whenever no shake is running.
	/// </summary>
	private Vector3 m_basePosition;

	/// <summary>
	/// Keyed by icon path, so skills with the same path share one icon object. A destroyed icon
	/// keeps its entry, and that entry compares as null.
	/// </summary>
	private Dictionary<string, GameObject> m_passiveIconCache 		= null;					// パッシブアイコンのデータ
	private System.Action<StagePlayerStatusButton> m_didTap 		= null;					// ボタンのクリック時用
	private SyncData_Character m_syncCharacter 						= null;					// キャラクターのデータ
	private UIBase m_attributeIcon 									= null;					// 属性のアイコン
	private Dictionary<int, UIBase> m_skillButton 					= null;					// スキルボタン
	private Dictionary<int, int> m_state 							= null;					// 状態　スキルボタン用デバッグで何してるかわかるかなという感じ

	/// <summary>
	/// Current page and last page of the passive icons, plus the seconds since the last page turn.
	/// </summary>
	private int m_passiveIconPageNow;
	private int m_passiveIconPageMax;
	private float m_passiveIconPageTime;

	/// <summary>
	/// Seconds of shake left, counted down in Update with unscaled time so pause or slow motion
	/// does not lengthen it.
	/// </summary>
	private float m_shakeTime = 0.0f;

	public void Shake()
	{
		m_shakeTime = 1.0f;
	}

	public SyncData_Character CharacterSync
	{
		get
		{
			return m_syncCharacter;
		}
	}

	public void Init(SyncData_Character syncCharacter, System.Action<StagePlayerStatusButton> didTap)
	{
		m_skillButton 				= new Dictionary<int, UIBase> ();
		m_state 					= new Dictionary<int, int>();
		m_syncCharacter 			= syncCharacter;
		m_didTap 					= didTap;
		// The button is found by this object's own name, and each Init call adds another listener.
		GetComponentFromName<Button>(this.name).onClick.AddListener(() => { if(m_didTap != null){ m_didTap(this);}} );

		// Called before the null check below; InitButton returns early on its own when there is no
		// character.
		InitButton(1);
		InitButton(2);
		InitButton(3);

		// なにかのトラブルで選んだキャラのデータが消えていた時、作る関係。
		if(m_syncCharacter == null)
		{
			return;
		}

		GetComponentFromName<RawImage>("@CharaIcon").gameObject.SetActive(false);

		// The callback checks this == null because the status object may be destroyed before the
		// asset arrives; on error the icon stays hidden.
		AssetBundleManager.GetAssetAsync(m_syncCharacter.IconAssetPath, (asset, error) =>
			{
				if(this == null)
				{
					return;
				}

				if(error == true)
				{
					return;
				}

				GetComponentFromName<RawImage>("@CharaIcon").gameObject.SetActive(true);
				GetComponentFromName<RawImage>("@CharaIcon").texture = asset as Texture;
			});

		// 属性アイコン
		StagePlayerAttributeIcon attrIcon = GetComponentFromName<RawImage>("@IconGenus").gameObject.AddComponent<StagePlayerAttributeIcon>();
		attrIcon.Init(m_syncCharacter, (int)m_syncCharacter.Attr);
	}

	// 必殺技作るかー
	private void InitButton(int index)
	{
		if(m_syncCharacter == null)
		{
			return;
		}

		GameObject skillButton = AppUtil.FindObjectFromName<Animation>(this.gameObject , string.Format("BtnSpAttack_{0}", index.ToString("d2"))).gameObject;

		if(skillButton == null)
		{
			return;
		}

		StagePlayerSkillButton button = skillButton.AddComponent<StagePlayerSkillButton>();
		// A tap on a skill button starts the move in that button's slot on the stage character.
		button.Init(m_syncCharacter, index, item => { m_syncCharacter.StageCharacter.AttackSpecialMove(item.Index); });
	}

	// 情報の更新
	public void UpdateView()
	{
		// Three cases: with no synced character the whole set is hidden, a character without a
		// stage character is grayed out, and otherwise the full status is drawn.
		if(m_syncCharacter == null)
		{
			// レイダーは見えない。
			GetComponentFromName<Transform>("charactor_set").gameObject.SetActive(false);
			GetComponentFromName<Image>("@BG_check").gameObject.SetActive(false);
		}
		else
		if(m_syncCharacter.StageCharacter == null)
		{
			// キャラクターはグレーにしておく。
			GetComponentFromName<RawImage>("@CharaIcon").color = Color.gray;
			GetComponentFromName<Image>("@BG_check").gameObject.SetActive(false);
		}
		else
		{
			// バーが出てなかったため、ここで表控え
			GetComponentFromName<RawImage>("@CharaIcon").color = Color.white;
			GetComponentFromName<Transform>("charactor_set").gameObject.SetActive(true);

			// HP
			ObscuredTypes.ObscuredInt syncedHP 		= m_syncCharacter.HP;
			ObscuredTypes.ObscuredInt syncedHPMax 	= m_syncCharacter.HPMax;
			// The cast to float before dividing makes 150 of 200 HP give 0.75 instead of integer
			// 0.
			float hpPrecentage 						= (float)(int)syncedHP / (int)syncedHPMax;

			GetComponentFromName<Text>("@TextHP").text 				= syncedHP.ToString();
			GetComponentFromName<Image>("@HpGauge").fillAmount 		= hpPrecentage;

			// SP
			float syncedSP 		= m_syncCharacter.SP;
			float syncedSPMax 	= m_syncCharacter.SPMax;

			GetComponentFromName<Text>("@TextSP").text 				= string.Format("{0}/{1}",((int)syncedSP), ((int)syncedSPMax));

			// シャカール
			GetComponentFromName<Image>("@SMASHGauge_Max").gameObject.SetActive(m_syncCharacter.IsPlusUltraMax);
			// PlusUltra is used directly as the gauge's fill amount.
			GetComponentFromName<Image>("@SMASHGauge").fillAmount = m_syncCharacter.PlusUltra;
			GetComponentFromName<Transform>("@RisingEffect").gameObject.SetActive(m_syncCharacter.IsDuringPlusUltra);

			// リーダーかどうか
			GetComponentFromName<Image>("@BG_check").gameObject.SetActive(m_syncCharacter.IsPlayer);

			// パッシブスキル
			// なに？もらったアイコンをつくり直させるって・・・
			if(m_passiveIconCache == null)
			{
				m_passiveIconCache = new Dictionary<string, GameObject> ();
			}

			// リストの更新確認
			foreach(KeyValuePair<string, SyncData_PassiveSkill> pair in m_syncCharacter.PassiveSkillList)
			{
				UpdatePassiveIcon(pair.Value);
			}

			// 見えなくしたアイコンは表示されないと思うため、表示させるのと見えなくさせる分の計算
			int enableCount = 0;
			foreach (GameObject iconObject in m_passiveIconCache.Values) {
				if (iconObject == null ) {
					continue;
				}
				enableCount++;
			}
			// Example: 12 icons give (12-1)/4 = 2, so pages 0..2; paging below uses 4 icons a page,
			// the same size as here.
			m_passiveIconPageMax = (enableCount - 1) / 4;

			// Example: at 60 fps the page turns after about 180 frames, and after the last page it
			// wraps back to 0.
			m_passiveIconPageTime = m_passiveIconPageTime + Time.deltaTime;
			if (m_passiveIconPageTime >= 3f) {
				m_passiveIconPageNow++;
				m_passiveIconPageTime = 0f;
			}

			if(m_passiveIconPageNow > m_passiveIconPageMax)
			{
				m_passiveIconPageNow = 0;
			}

			// Pages follow dictionary enumeration order: the first four live icons form page 0,
			// the next four page 1, and so on.
			int count = 0;
			foreach (GameObject iconObject in m_passiveIconCache.Values) {
				if (iconObject == null ) {
					continue;
				}
				int now = count / 4;
				count++;

				if (now == m_passiveIconPageNow) {
					iconObject.gameObject.SetActive(true);
				} else {
					iconObject.gameObject.SetActive(false);
				}
			}

			GetComponentFromName<Text>("@Strategy").text = StageCharacter.GetTacticsName((StageCharacter.Tactics)(int)m_syncCharacter.Tactics);
		}
	}

	private void InitAttributeIcon(GameObject iconRoot, int attr)
	{
		if(iconRoot == null)
		{
			return;
		}

		StagePlayerAttributeIcon icon = iconRoot.AddComponent<StagePlayerAttributeIcon>();
		icon.Init(m_syncCharacter, attr);
	}

	void Start()
	{
		// パレットゲージ(シャカール用)
		GetComponentFromName<Button>("PUGauge_set").onClick.AddListener(() =>
			{
				if((int)m_syncCharacter.HP <= 0)
				{
					return;
				}

				if(m_syncCharacter.StageCharacter == null)
				{
					return;
				}

				if(m_syncCharacter.IsPlusUltraMax == false)
				{
					return;
				}

				if(m_syncCharacter.IsDuringPlusUltra == true)
				{
					return;
				}

				if(m_syncCharacter.StageCharacter.IsDuringAttackSpecialMove == true)
				{
					return;
				}

				// シャカール
				m_syncCharacter.StageCharacter.PlusUltraSend();
			}
		);
	}

	// パッシブスキルアイコンの更新
	private void UpdatePassiveIcon(SyncData_PassiveSkill skillData)
	{
		// A skill without an icon path never gets an icon.
		if(String.IsNullOrEmpty(skillData.IconPath))
		{
			return;
		}

		bool isActive = skillData.IsEnabled;
		// Only skills with ActivateType 0 can show an icon; any other type is handled as inactive
		// and can take its icon down.
		if(skillData.ActivateType != 0)
		{
			isActive = false;
		}
		
		if(isActive)
		{
			// Makes a new icon when the path is missing or its cached icon was destroyed;
			// otherwise it registers the skill with passiveIcon and reuses the existing object.
			if(!m_passiveIconCache.ContainsKey(skillData.IconPath))
			{

			}
			else
			if(m_passiveIconCache[skillData.IconPath] != null)
			{

				if (passiveIcon == null) {
					passiveIcon = new PassiveIcon();
				}
				passiveIcon.Add(skillData,m_passiveIconCache[skillData.IconPath]);

				return;
			}

			// アイコンを作る
			GameObject iconObject = UnityEngine.Object.Instantiate(GetComponentFromName<RawImage>("@StateIcon").gameObject);
			iconObject.transform.SetParent(GetComponentFromName<GridLayoutGroup>("@StateIconGrid").transform, false);
			iconObject.GetComponent<RawImage>().texture = IconManager.GetTexture(skillData.IconPath);
			GetComponentFromName<GridLayoutGroup>("@StateIconGrid").gameObject.SetActive(true);
			// アイコンの表示（Grid使用するので・・・）
			iconObject.SetActive(true);

			m_passiveIconCache[skillData.IconPath] = iconObject;
		}
		else
		{
			if(!m_passiveIconCache.ContainsKey(skillData.IconPath))
			{
				return;
			}

			if(m_passiveIconCache[skillData.IconPath] == null)
			{
				return;
			}

			// While SkillDataCount for this path and object is above zero, only this skill's key
			// is removed and the icon stays; otherwise the icon object is destroyed.
			if (passiveIcon == null) {
				passiveIcon = new PassiveIcon();
			}
			if (passiveIcon.SkillDataCount(skillData.IconPath,m_passiveIconCache[skillData.IconPath]) > 0) {
				passiveIcon.Remove(skillData.Key);
				return;
			}

			// あったらアイコンを消しちゃいま～す
			UnityEngine.Object.Destroy(m_passiveIconCache[skillData.IconPath]);
		}
	}

	void Update()
	{
		bool isShake = false;

		// Example: Shake sets 1 second, and each frame subtracts unscaled delta time. It shifts x
		// and y by a random integer from -4 to 3, because the int overload of Random.Range leaves
		// out its maximum.
		if(m_shakeTime > 0)
		{
			m_shakeTime -= Time.unscaledDeltaTime;
			isShake = true;
		}

		if(isShake == true)
		{
			transform.localPosition 
				= m_basePosition + new Vector3(UnityEngine.Random.Range(-4, 4), UnityEngine.Random.Range(-4, 4), 0 );
		}
		else
		{
			transform.localPosition = m_basePosition;
		}
	}

	void Awake()
	{
		m_basePosition = transform.localPosition + Vector3.zero;
	}
}
