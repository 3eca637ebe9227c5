/*
 * Fills a popup with the details of one energy: its card art, level and experience gauge, stats,
 * active and passive skill panels, the characters its skill applies to, and event bonus markers.
 * Init stores the energy data, wires the close, enlarge, shrink and lock controls, then calls each
 * Set method in turn, all of which read the shared m_energyData. Toggling the lock rebuilds
 * m_protectList through SetProtect and starts SendRequest, which runs ExecAPI behind the tap
 * blocker and writes the new protect flag back to the energy only when the request succeeds.
 */
using HERO.Net;
using HERO.Net.Master;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// エナジー詳細ポップアップ
/// </summary>
public class PopupEnergyDetail : HERO.EventBonusViewBase
{
	/// <summary>
	/// Energy shown by this popup, set in Init before any Set method runs; ExecAPI also updates its
	/// Protect flag after a successful request.
	/// </summary>
	private HERO.EnergyData m_energyData;
	/// <summary>
	/// One-entry request payload rebuilt by SetProtect on every lock toggle, then read by
	/// SendRequest and ExecAPI.
	/// </summary>
	private ReqEnergyProtect.EnergyList[] m_protectList;
	/// <summary>
	/// Optional action run by the close button just before the popup is destroyed.
	/// </summary>
	private Action callback;

	/// <summary>
	/// Running event bonus display coroutine, kept so that a later SetEventBonus call can stop it
	/// before starting another.
	/// </summary>
	private Coroutine m_eventBonusViewCoroutine = null;

	/// <summary>
	/// Character number last passed to SetEventBonus; it is 0 when no character is selected.
	/// </summary>
	private int m_modelCN = 0;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(HERO.EnergyData energy, Action action = null)
	{
		// Closing restores Time.timeScale to 1 before the callback runs, so the callback sees
		// normal time even if the scale was changed while the popup was open.
		callback = action;

		var canvas = GetComponent<Canvas>();
		canvas.sortingOrder = 9002;

		gameObject.AddComponent<AnimationIgnoreTimeScale>();

		m_energyData = energy;

		var btnClose = this.GetComponentFromName<Button>("@DetailClose");
		btnClose.onClick.AddListener(() =>
		{
			SEManager.Play("se102");
			Time.timeScale = 1f;
			if ( callback != null )
			{
				callback();
			}
			
			Destroy(gameObject);
		});

		var btnBig = this.GetComponentFromName<Button>("@Big");
		btnBig.onClick.AddListener(() =>
		{
			StartCoroutine(IEPlayBigAnim());
		});
		
		var btnClose2 = this.GetComponentFromName<Button>("@Close");
		btnClose2.onClick.AddListener(() =>
		{
			StartCoroutine(IEPlayCloseAnim());
		});

		//大プロテクト状態
		if (m_energyData.Protect == true)
		{
			// Setting isOn here comes before the onValueChanged listener is added below, so
			// showing an already protected energy does not send a protect request.
			var btnProtect = this.GetComponentFromName<Toggle>("@Lock");
			btnProtect.isOn = true;
		}
		
		//未所持カードのプロテクト関連
		if (m_energyData.Unowned == true)
		{
			// An unowned energy cannot be protected, so its lock toggle is hidden; otherwise the
			// toggle is made interactable.
			this.GetComponentFromName<Toggle>("@Lock").gameObject.SetActive(false);
		}
		else
		{
			this.GetComponentFromName<Toggle>("@Lock").interactable = true;
		}

		var btnLock = this.GetComponentFromName<Toggle>("@Lock");
		btnLock.onValueChanged.AddListener((isOn) =>
		{
			SEManager.Play("se101");

			// The payload is rebuilt first because SendRequest and ExecAPI read m_protectList.
			SetProtect(m_energyData.EnergyID, isOn);
			StartCoroutine(SendRequest());
		});

		//カード画像
		SetCardImage();

		//エナジー情報
		SetStatus();

		//保有スキルの情報表示
		SetSkillData();

		//パッシブスキルの情報表示
		SetPvSkillData();

		//有効キャラクターの情報表示
		SetAvailableCharacter();

		//イベントボーナス
		List<HERO.EventBonusData> eventBonusEnergyList = HERO.EventBonusGetter.GetEventBonusEnergyList();
		// The event bonus markers are matched against the character chosen in the energy select
		// popup, or against 0 when there is none.
		HERO.CharacterData characterData = EnergySelectPopup.GetSelectCharacterData();
		int modelCN = 0;
		if (characterData != null)
		{
			modelCN = (int)characterData.CN;
		}
		SetEventBonus(eventBonusEnergyList, modelCN);
	}

	//破棄
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// After the popup is gone, this asks Unity to unload assets that are no longer referenced,
		// such as the card prefab and icons loaded here.
		Resources.UnloadUnusedAssets();
	}

	//拡大アニメーション
	IEnumerator IEPlayBigAnim()
	{
		SEManager.Play("se101");

		var anim = this.GetComponentFromName<Animation>("@CardImage");
		anim.Play("CommonCard_Big_in");

		// Taps stay blocked while the enlarge clip plays, and SendRequest also skips its request
		// while this blocker is on.
		TapBlockManager.IsEnabled = true;
		while (anim.isPlaying)
		{
			yield return null;
		}
		TapBlockManager.IsEnabled = false;
	}

	//縮小アニメーション
	IEnumerator IEPlayCloseAnim()
	{
		SEManager.Play("se102");

		var anim = this.GetComponentFromName<Animation>("@CardImage");
		anim.Play("CommonCard_Big_out");

		TapBlockManager.IsEnabled = true;
		while (anim.isPlaying)
		{
			yield return null;
		}
		TapBlockManager.IsEnabled = false;
	}

	//カード画像
	private void SetCardImage()
	{
		// Old children of both the horizontal and vertical groups are destroyed, and one new card
		// is then loaded under the group that matches the energy's orientation.
		var parent = this.GetComponentFromName<Transform>("@CardImage");
		var groupH = AppUtil.FindObjectFromName<Transform>(parent.gameObject, "@H");
		var groupV = AppUtil.FindObjectFromName<Transform>(parent.gameObject, "@V");

		//縦横で対象が変わる
		foreach (Transform tf in groupH)
		{
			GameObject.Destroy(tf.gameObject);
		}
		foreach (Transform tf in groupV)
		{
			GameObject.Destroy(tf.gameObject);
		}

		if (m_energyData.IsHorizontal)
		{
			StartCoroutine(SetCardImage_IE("Common/CommonCard_H.prefab", groupH, m_energyData, () =>
			{
				StartCoroutine(IEPlayBigAnim());
			}));
		}
		else
		{
			StartCoroutine(SetCardImage_IE("Common/CommonCard_V.prefab", groupV, m_energyData, () =>
			{
				StartCoroutine(IEPlayBigAnim());
			}));
		}
	}

	//カード画像
	private IEnumerator SetCardImage_IE(string assetPath, Transform parent, HERO.EnergyData energyData, Action onTapThis)
	{
		// The asset callback sets these flags, and the loop below polls them once per frame until
		// the load reports that it has finished.
		bool assetLoadError = false;
		bool assetLoadFinish = false;

		GameObject assetObj = null;
		AssetBundleManager.GetAssetAsync(assetPath,
			(obj, err) =>
			{
				assetLoadError = err;
				assetLoadFinish = true;
				assetObj = obj as GameObject;
			}, isLocal: false);

		while (assetLoadFinish == false)
		{
			yield return null;
		}

		// When the load fails or the asset is not a GameObject, no card is created and the image
		// area stays empty.
		if (assetLoadError || assetObj == null)
		{
			yield break;
		}

		var instance = Instantiate(assetObj, parent);
		var card = instance.GetComponent<CommonCard>();
		if (card != null)
		{
			// Tapping the card plays the enlarge animation, and its long-press listeners are
			// cleared so that only the tap does anything here.
			card.Init(m_energyData, (a) =>
			{
				StartCoroutine(IEPlayBigAnim());
			});
			card.onLongPress.RemoveAllListeners();
		}
	}

	//エナジー情報
	private void SetStatus()
	{
		// Experience converts to a fractional level, and the fraction becomes the gauge fill; for
		// example, 12.35 gives level 12 and a fill of 0.35, while a maxed energy shows a full
		// gauge.
		float floatLv = MasterDataManager.Master.m_energy.GetExpRateFromExp(m_energyData.Exp, m_energyData.Rarity);
		int decimalLv = (int)floatLv;

		float expGageAmount = 0.0f;
		if ((int)m_energyData.Level == (int)m_energyData.MaxLevel)
		{
			expGageAmount = 1.0f;
		}
		else
		{
			//エナジーレベル換算した小数点以下の数値を入れる
			expGageAmount = floatLv - decimalLv;
		}
		this.GetComponentFromName<Text>("@Name").text =m_energyData.Name;
		this.GetComponentFromName<Text>("@EnergyLv").text = string.Format("{0}/{1}", m_energyData.Level, m_energyData.MaxLevel);
		this.GetComponentFromName<Text>("@NextLevelExp").text = GetNextExp().ToString();
		this.GetComponentFromName<Image>("@FillExp").fillAmount = expGageAmount;
		this.GetComponentFromName<RawImage>("@IconGenus").texture = AttributeManager.GetTexture((int)m_energyData.Attr);
		this.GetComponentFromName<Text>("@HP").text = m_energyData.HP.ToString();
		this.GetComponentFromName<Text>("@SP").text = m_energyData.SP.ToString();
		this.GetComponentFromName<Text>("@ATK").text = m_energyData.Atk.ToString();
		this.GetComponentFromName<Text>("@DEF").text = m_energyData.Def.ToString();
		this.GetComponentFromName<Text>("@HIT").text = m_energyData.Hit.ToString();
		this.GetComponentFromName<Text>("@AVO").text = m_energyData.Avo.ToString();
		this.GetComponentFromName<Text>("@LUK").text = m_energyData.Luk.ToString();

	}

	//スキル情報
	private void SetSkillData()
	{
		//スキルエリアを非表示
		this.GetComponentFromName<RectTransform>("@SkillArea").gameObject.SetActive(false);

		// The skill area stays hidden unless the skill is Kind2 or Kind3. Kind2 shows marker 01,
		// and Kind3 shows marker 02 if the skill is ultimate or marker 03 if not. The level text
		// is still set for every other kind, and nothing is set when SkillData is null.
		if (m_energyData.SkillData != null)
		{
			switch (m_energyData.SkillData.Kind)
			{
				case HERO.EnergySkillKind.Kind2:
					this.GetComponentFromName<RectTransform>("@SkillArea").gameObject.SetActive(true);
					this.GetComponentFromName<Text>("@SkillName").text = m_energyData.SkillData.Name;
					this.GetComponentFromName<Text>("@SkillSP").text = "消費SP" + "<size=28>" + m_energyData.SkillData.SP + "</size>";
					this.GetComponentFromName<Text>("@SkillDetail").text = m_energyData.SkillData.Detail;
					this.GetComponentFromName<RawImage>("@IconGenus").texture = AttributeManager.GetTexture((int)m_energyData.Attr);
					AppUtil.FindObjectFromName<Image>(this.GetComponentFromName<Image>("@SpAttack").gameObject, "01").gameObject.SetActive(true);
					AppUtil.FindObjectFromName<Image>(this.GetComponentFromName<Image>("@SpAttack").gameObject, "02").gameObject.SetActive(false);
					AppUtil.FindObjectFromName<Image>(this.GetComponentFromName<Image>("@SpAttack").gameObject, "03").gameObject.SetActive(false);
					AppUtil.FindObjectFromName<Text>(this.GetComponentFromName<RectTransform>("@SkillArea").gameObject, "@Lv").text = m_energyData.SkillLevel.ToString();
					break;

				case HERO.EnergySkillKind.Kind3:
					this.GetComponentFromName<RectTransform>("@SkillArea").gameObject.SetActive(true);
					this.GetComponentFromName<Text>("@SkillName").text = m_energyData.SkillData.Name;
					this.GetComponentFromName<Text>("@SkillSP").text = "消費SP" + "<size=28>" + m_energyData.SkillData.SP + "</size>";
					this.GetComponentFromName<Text>("@SkillDetail").text = m_energyData.SkillData.Detail;
					this.GetComponentFromName<RawImage>("@IconGenus").texture = AttributeManager.GetTexture((int)m_energyData.Attr);
					AppUtil.FindObjectFromName<Image>(this.GetComponentFromName<Image>("@SpAttack").gameObject, "01").gameObject.SetActive(false);
					if (m_energyData.SkillData.IsUltimate == true)
					{
						AppUtil.FindObjectFromName<Image>(this.GetComponentFromName<Image>("@SpAttack").gameObject, "02").gameObject.SetActive(true);
						AppUtil.FindObjectFromName<Image>(this.GetComponentFromName<Image>("@SpAttack").gameObject, "03").gameObject.SetActive(false);
					}
					else
					{
						AppUtil.FindObjectFromName<Image>(this.GetComponentFromName<Image>("@SpAttack").gameObject, "02").gameObject.SetActive(false);
						AppUtil.FindObjectFromName<Image>(this.GetComponentFromName<Image>("@SpAttack").gameObject, "03").gameObject.SetActive(true);
					}
					AppUtil.FindObjectFromName<Text>(this.GetComponentFromName<RectTransform>("@SkillArea").gameObject, "@Lv").text = m_energyData.SkillLevel.ToString();
					break;

				default:
					AppUtil.FindObjectFromName<Text>(this.GetComponentFromName<RectTransform>("@SkillArea").gameObject, "@Lv").text = m_energyData.SkillLevel.ToString();
					break;
			}
		}
	}

	//パッシブスキル情報
	private void SetPvSkillData()
	{
		// The passive area appears only for Kind4 or Kind7 skills, and the @CharaPassive marker is
		// turned on only for Kind7.
		this.GetComponentFromName<RectTransform>("@PassiveSkillArea").gameObject.SetActive(false);

		if (m_energyData.SkillData != null)
		{
			//キャラパッシブ or パーティパッシブ
			if (m_energyData.SkillData.Kind == HERO.EnergySkillKind.Kind4
				|| m_energyData.SkillData.Kind == HERO.EnergySkillKind.Kind7)
			{
				this.GetComponentFromName<RectTransform>("@PassiveSkillArea").gameObject.SetActive(true);
				this.GetComponentFromName<Text>("@PvSkillName").text = m_energyData.SkillData.Name;
				this.GetComponentFromName<Text>("@PvSkillDetail").text = m_energyData.SkillData.Detail;
				AppUtil.FindObjectFromName<Text>(this.GetComponentFromName<RectTransform>("@PassiveSkillArea").gameObject, "@Lv").text = m_energyData.SkillLevel.ToString();

				//Character専用エナジーと連動の処理
				var charaSkillEffect = this.GetComponentFromName<Transform>("@CharaPassive");
				if (m_energyData.SkillData.Kind == HERO.EnergySkillKind.Kind7 && charaSkillEffect != null)
				{
					charaSkillEffect.gameObject.SetActive(true);
				}
				else
				{
					charaSkillEffect.gameObject.SetActive(false);
				}
			}
		}
	}

	//有効キャラクターの情報表示
	private void SetAvailableCharacter()
	{
		// The panel first resets to its "off" state with the template icon's label and image
		// hidden. Instances of the @Icon template are then cloned into Content for each character
		// entry.
		var rt = this.GetComponentFromName<RectTransform>("AvailableChara");
		GameObject root = rt.gameObject;

		GameObject baseObj = AppUtil.FindObjectFromName<Image>(root, "@Icon").gameObject;

		// 非表示状態で初期化
		root.transform.Find("on").gameObject.SetActive(false);
		AppUtil.FindObjectFromName<Text>(root.transform.Find("on").gameObject, "@All").gameObject.SetActive(false);
		AppUtil.FindObjectFromName<RawImage>(root.transform.Find("on").gameObject, "@CharaIcon").gameObject.SetActive(false);
		root.transform.Find("off").gameObject.SetActive(true);

		if (m_energyData.SkillData == null)
		{
			return;
		}

		// A Kind4 skill with both CharacterCN and ModelCN at 0 counts as valid for every
		// character, so one clone showing the @All label is added instead of per-character icons.
		if (m_energyData.SkillData.Kind == HERO.EnergySkillKind.Kind4
			&& m_energyData.SkillData.CharacterCN == 0
			&& m_energyData.SkillData.ModelCN == 0)
		{
			root.transform.Find("on").gameObject.SetActive(true);

			GameObject obj = UnityEngine.Object.Instantiate(baseObj, AppUtil.FindObjectFromName<RectTransform>(root, "Content", true));
			obj.SetActive(true);
			AppUtil.FindObjectFromName<Text>(obj, "@All").gameObject.SetActive(true);

			root.transform.Find("off").gameObject.SetActive(false);
		}
		else
		{
			// Each master model is tested as a level 1 ModelData. Models are skipped when their
			// character prefab is not in the asset bundles, when unlock_price_cn is 0, or when the
			// skill rejects them. If no model passes, the panel stays "off".
			foreach ( var model in HERO.Net.Master.MasterDataManager.Master.m_model.data.model ) 
			{
				string path = string.Format("Character/{0}.prefab", model.model_path);
				if ( AssetBundleManager.IsAssetExists( path ) == false) 
				{
					continue;
				}
				if ( model.unlock_price_cn == 0 )
				{
					continue;
				}

				HERO.ModelData modelData = new HERO.ModelData(model.model_cn, 1);
				if (m_energyData.SkillData.IsValidSkill(modelData) == false)
				{
					continue;
				}

				root.transform.Find("on").gameObject.SetActive(true);
				root.transform.Find("off").gameObject.SetActive(false);

				GameObject obj = UnityEngine.Object.Instantiate(baseObj, AppUtil.FindObjectFromName<RectTransform>(root, "Content", true));
				LoadIcon(modelData.IconAssetPath, obj);
				obj.SetActive(true);
			}
		}
	}

	private void LoadIcon(string path, GameObject parent)
	{
		AssetBundleManager.GetAssetAsync(path, (asset, error) =>
		{
			// The popup may have been destroyed before the load finished; Unity's overloaded null
			// check then makes this callback return without touching the UI.
			if (this == null)
			{
				return;
			}
			if (error)
			{
				return;
			}

			AppUtil.FindObjectFromName<RawImage>(parent, "@CharaIcon").gameObject.SetActive(true);

			AppUtil.FindObjectFromName<RawImage>(parent, "@CharaIcon").texture = asset as Texture;
		}, isLocal: true);
	}

	/// <summary>
	/// プロテクトの再生成
	/// </summary>
	private void SetProtect(int energyID, bool protect)
	{
		// The payload always holds exactly one entry, with protect encoded as 1 for on and 0 for
		// off.
		m_protectList = new ReqEnergyProtect.EnergyList[1];

		ReqEnergyProtect.EnergyList data = new ReqEnergyProtect.EnergyList();
		data.energy_id = energyID;
		data.protect = (protect == true) ? 1 : 0;

		m_protectList[0] = data;
	}

	//指定Lvまでの必要経験値
	int GetExpForLevel(int level)
	{
		// Returns the need_exp value for this rarity and level from master data, or 0 when no row
		// exists.
		var energyLevelData = MasterDataManager.Master.m_energy.GetLevelDataFromRarity((int)m_energyData.Rarity, level);
		if (energyLevelData != null)
		{
			return energyLevelData.need_exp;
		}

		return 0;
	}

	//次のレベルまでの残り経験値
	int GetNextExp()
	{
		if ((int)m_energyData.Level == (int)m_energyData.MaxLevel)
		{
			return 0;
		}

		// Worked example: at level 12 with Exp 420, where level 13 needs 500, the result is 80; at
		// max level the result is 0.
		return GetExpForLevel((int)m_energyData.Level + 1) - (int)m_energyData.Exp;
	}

	//送信
	private IEnumerator SendRequest()
	{
		if (m_protectList.Length == 0)
		{
			yield break;
		}

		// When taps are already blocked, for example during a card animation or another request,
		// the request is skipped and the toggle keeps its new state.
		if (TapBlockManager.IsEnabled)
		{
			yield break;
		}

		TapBlockManager.IsEnabled = true;

		// Taps stay blocked until ExecAPI finishes waiting on the network.
		yield return StartCoroutine(ExecAPI());

		TapBlockManager.IsEnabled = false;
	}

	//通信
	private IEnumerator ExecAPI()
	{
		bool isError = false;

		ReqEnergyProtect api = new ReqEnergyProtect();
		api.energy_list = m_protectList;
		// Only a successful response copies the sent protect value back into m_energyData, so a
		// failure leaves the stored flag unchanged.
		api.OnFinishEvent += (bool bError) =>
		{
			isError = bError;
			if (!isError)
			{
				var protect = System.Convert.ToBoolean(m_protectList[0].protect);
				m_energyData.Protect = protect;
			}
		};
		NetworkManager.ConnectBy(api);

		// The coroutine waits here until NetworkManager reports that no request is executing, and
		// then yields whether the call succeeded.
		while (NetworkManager.IsExec)
		{
			yield return null;
		}

		yield return !isError;
	}

	/// <summary>
	/// イベントボーナス（ミニ）の表示
	/// </summary>
	public void SetEventBonus(List<HERO.EventBonusData> eventBonusEnergyList, int modelCN)
	{
		// A null list returns before anything is touched, so existing markers stay as they are.
		if ( eventBonusEnergyList == null )
		{
			return;
		}

		m_modelCN = modelCN;

		var groupObj = this.GetComponentFromName<Transform>("@EventSpecial_mini_in");

		// 実態を破棄
		foreach (Transform tf in groupObj)
		{
			GameObject.Destroy(tf.gameObject);
		}

		if (m_energyData == null)
		{
			return;
		}

		// The HashSet keeps one entry per bonus type among the bonuses whose EnergyCN matches this
		// energy, so duplicates in the list add no extra markers.
		HashSet<HERO.EventBonusType> bonusList = new HashSet<HERO.EventBonusType>();
		foreach (var eventBonus in eventBonusEnergyList)
		{
			if ( eventBonus.EnergyCN != m_energyData.EnergyCN )
			{
				continue;
			}

			bonusList.Add(eventBonus.BonusType);
		}

		// Stopping the previous coroutine ensures that only one display coroutine updates the
		// group at a time.
		if ( m_eventBonusViewCoroutine != null )
		{
			StopCoroutine(m_eventBonusViewCoroutine);
		}

		if (bonusList.Count > 0)
		{
			groupObj.gameObject.SetActive(true);
			m_eventBonusViewCoroutine = StartCoroutine(UpdateEventBonusMini_IE(bonusList, groupObj));
		}
		else
		{
			groupObj.gameObject.SetActive(false);
		}
	}
}
