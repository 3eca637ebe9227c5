/*
 * Drives the reveal of one gacha result tile: a card, an icon, a single item or a badge. One of
 * the Init methods runs first and records the result, picks the Animation component and clip, the
 * button name and which rarity image to show. The tile is then opened in one of two ways.
 * OpenAndFade is a coroutine that plays the clip and lets a tap skip it. Image_Opne switches
 * straight to the opened state. Both set opened and then call AllOpenedCheck on the shared
 * CreateResultImage.sInstance. NewEnergyAnimation and NewBadgeAnimation build a temporary copy of
 * the tile under a layout object, play its intro, wait for a tap, play the exit clip and destroy
 * the copy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO.Net.Master;
using static HERO.Net.ResRGasha;
using HERO.Net;
using HERO;

public class ResultImageManager : UIBase
{
	/// <summary>
	/// Type code for the ten-pull icon tile. It is compared against the same int as the
	/// CONTENT_TYPE values in OpenAndFade and Image_Opne.
	/// </summary>
	const int Icon = 11;
	const int Is_new = 1;		//new

	const int off = 0;
	const int on = 1;

	public Gasha result_data = new Gasha();
	private MstEnergy.Energy energy_data;

	/// <summary>
	/// Set only by Energy_Init10: true when a rising result was requested and the energy's rarity
	/// is at least 5. NewEnergyAnimation clears it after showing the rising clip once.
	/// </summary>
	public bool risingFlg { get; private set; } = false;
	private bool m_promotionFlg { get; set; } = false;
	public bool opened { get; private set; } = false;

	string[] CardPath_H = { "Dummy", "Card/Card_H_Back_03", "Card/Card_H_Back_03", "Card/Card_H_Back_03", "Card/Card_H_Back_04", "Card/Card_H_Back_05" };
	string[] CardPath_V = { "Dummy", "Card/Card_V_Back_03", "Card/Card_V_Back_03", "Card/Card_V_Back_03", "Card/Card_V_Back_04", "Card/Card_V_Back_05" };

	string[] Icon_Path = { "Dummy", "UI/icon/Card/Icon_Back_03", "UI/icon/Card/Icon_Back_03", "UI/icon/Card/Icon_Back_03", "UI/icon/Card/Icon_Back_04", "UI/icon/Card/Icon_Back_05" };

	string[] AnimPass = { "CommonCard_Open_Lv1", "CommonCard_Open_Lv2" };
	string[] AnimPass_I = { "CommonIcon_Open_Lv1", "CommonIcon_Open_Lv2", "CommonIcon_Open_Lv3" };
	string RisingIconPass = "CommonIcon_Open_Lv2_up";
	string SingleItemPass = "GashaItem_Open_Single";
	string[] AnimPass_Skip = { "CardOpenSkip_Lv1", "CardOpenSkip_Lv2" };
	string RisingPass = "CommonCard_Open_Lv2_up";

	string EndAnimPath = "CommonCard_Out";

	string anim_name = string.Empty;

	Animation anim;

	private bool isPlayedSE { get; set; } = false;

	int _rarity = 3;
	/// <summary>
	/// Name of the rarity image child that is currently shown. Later steps hide it again by this
	/// name, so it must match what Init switched on.
	/// </summary>
	string RareImage = "@RareImage";

	/// <summary>
	/// Name of the Button that OpenAndFade and Image_Opne disable. It is the GameObject's own name
	/// for item and badge tiles, and a card or icon child name otherwise.
	/// </summary>
	string ButtonName = string.Empty;

	/// <summary>
	/// Forwards to the shared result screen, so the skip setting applies to every tile rather than
	/// only this one.
	/// </summary>
	public void SetSkipFlg(float value)
	{
		CreateResultImage.sInstance.setSkipFlg(value);
	}

	public void Item_Init1(Gasha result, int rarity = 1)
	{
		result_data = result;
		ButtonName = name;

		// The item name is joined in front of the format text, so only result.num is formatted:
		// for example, 1200 becomes "×1,200" with a thousands separator.
		GetComponentFromName<Text>("@ItemNumber", true).text = string.Format(MasterDataManager.Master.m_item.GetDataFromCN(result_data.content_cn).name + "  ×{0:#,0}", result.num);

		opened = false;
		anim = GetComponentInChildren<Animation>();
		anim_name = SingleItemPass;
		// The single item view is given a count of 1; the real count appears only in the text
		// above.
		GetComponent<Gasha_SingleItem>().Init(new HERO.ItemData(result.content_cn, 1));
	}

	bool IsBadge = false;
	public void CharaBadge_Init1(Gasha result, int rarity = 1)
	{
		result_data = result;
		ButtonName = name;

		opened = false;
		anim = GetComponent<Animation>();
		// The badge clip and its matching exit clip replace the defaults. NewBadgeAnimation calls
		// this on its temporary copy.
		anim_name = "Gasha_Badge";
		EndAnimPath = "Gasha_Badge_out";
		if (result.is_new == Is_new)
		{
			GetComponentFromName<RectTransform>("@NewGasha", true).gameObject.SetActive(true);
		}
	}

	public void Energy_Init1(Gasha result, bool rising, bool rarity4 = false)
	{
		result_data = result;
		energy_data = MasterDataManager.Master.m_energy.GetDataFromCN(result.content_cn);

		MstEnergy.EnergyGroup define = MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(energy_data.energy_cn);
		_rarity = define.rarity;
		// Rarities 1 to 3 all share the rarity-3 image and effects.
		if (_rarity < 4)
		{
			_rarity = 3;
		}
		RareImage = "@RareImage" + _rarity.ToString();
		GetComponentFromName<RawImage>(RareImage, true).gameObject.SetActive(true);
		anim = GetComponentInChildren<Animation>();
		// Uses the unclamped rarity: rarity 3 or 4 gives 4/5 = 0 and "CommonCard_Open_Lv1", while
		// rarity 5 gives 5/5 = 1 and "CommonCard_Open_Lv2".
		anim_name = AnimPass[define.rarity / 5];
		GetComponentFromName<Image>("01", true).enabled = false;
		GetComponentFromName<Image>("02", true).enabled = false;

		// Rising reveal for rarity 5 and above: the real rarity image is hidden and a lower one is
		// shown, enlarged 1.2 times, while the rising clip plays.
		if (rising && 5 <= _rarity)
		{
			anim_name = RisingPass;
			GetComponentFromName<RawImage>(RareImage, true).gameObject.SetActive(false);
			if (rarity4)
			{
				RareImage = "@RareImage4";
			}
			else
			{
				// The integer Random.Range excludes its upper bound, so this yields @RareImage3 or
				// @RareImage4.
				RareImage = "@RareImage" + Random.Range(3, 5).ToString();
			}
			GetComponentFromName<RectTransform>(RareImage, true).gameObject.SetActive(true);
			GetComponentFromName<RectTransform>(RareImage, true).localScale = new Vector2(1.2f, 1.2f);

		}

		if (define.layout == (int)HERO.Net.Util.Const.ENERGY_LAYOUT_TYPE.HORZ_LAYOUT_ID)
		{	// 横動画
			ButtonName = "CommonCard_H";
		}
		else
		{	// 縦動画
			ButtonName = "CommonCard_V";
		}

		opened = false;

		GetComponentFromName<RectTransform>("@Rarity", true).gameObject.SetActive(true);
		GetComponentFromName<Image>("@Effect", true).gameObject.SetActive(true);
		// The card component stays off until the reveal finishes; OpenAndFade and Image_Opne turn
		// it back on.
		gameObject.GetComponentInChildren<CommonCard>().enabled = false;


	}

	public void Energy_Init10(Gasha result, bool rising, bool promotionFlg = false)
	{
		result_data = result;
		energy_data = MasterDataManager.Master.m_energy.GetDataFromCN(result.content_cn);
		ButtonName = "CommonIcon";

		m_promotionFlg = promotionFlg;

		// Same rarity lookup as Energy_Init1, but rising is also recorded in risingFlg so
		// NewEnergyAnimation can replay it.
		MstEnergy.EnergyGroup define = MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(energy_data.energy_cn);
		_rarity = define.rarity;
		if (rising && _rarity >= 5)
		{
			risingFlg = true;
		}
		else
		{
			risingFlg = false;
		}
		if (risingFlg)
		{
			// Without promotion the decoy image is chosen at random between 3 and 4; with
			// promotion it is always 4.
			if (!m_promotionFlg)
			{
				RareImage = "@RareImage" + Random.Range(3, 5).ToString();
			}
			else
			{
				RareImage = "@RareImage4";
			}
		}
		else
		{
			if (_rarity < 4)
			{
				_rarity = 3;
			}
			RareImage = "@RareImage" + _rarity.ToString();
		}
		GetComponentFromName<RawImage>(RareImage, true).gameObject.SetActive(true);

		opened = false;
		anim = GetComponentFromName<Animation>("CommonIcon", true);
		// Rarity 3 or 4 gives index 0 and "CommonIcon_Open_Lv1"; rarity 5 gives index 1.
		anim_name = AnimPass_I[define.rarity / 5];
		GetComponentFromName<RectTransform>("@Rarity", true).gameObject.SetActive(true);
		gameObject.GetComponentInChildren<CommonIcon>().enabled = false;
	}

	public void Item_Init10(Gasha result, int rarity = 0)
	{
		result_data = result;
		ButtonName = "CommonIcon";

		// The rarity comes from the caller rather than master data. The default 0 is raised to 3,
		// giving @RareImage3 and clip index 0.
		_rarity = rarity;
		if (_rarity < 4)
		{
			_rarity = 3;
		}
		RareImage = "@RareImage" + _rarity.ToString();
		GetComponentFromName<RawImage>(RareImage, true).gameObject.SetActive(true);

		GetComponentFromName<Text>("@ItemNum", true).text = string.Format("×{0}", result.num);
		GetComponentFromName<Text>("@ItemNum", true).gameObject.SetActive(true);

		opened = false;
		anim = GetComponentFromName<Animation>("CommonIcon", true);
		anim_name = AnimPass_I[_rarity / 5];
		gameObject.GetComponentInChildren<CommonIcon>().enabled = false;

		// Badge items replace the icon's clip, background and exit clip. IsBadge lets Image_Opne
		// swap the badge background for its effect.
		if (MasterDataManager.Master.m_item.GetDataFromCN(result.content_cn).type == (int)HERO.Net.Util.Const.ITEM_TYPE.BADGE)
		{
			anim_name = AnimPass_I[2];
			GetComponentFromName<RectTransform>("imageBG", true).gameObject.SetActive(false);
			GetComponentFromName<RectTransform>("@BadgeBG", true).gameObject.SetActive(true);
			GetComponentFromName<RawImage>(RareImage, true).gameObject.SetActive(false);
			EndAnimPath = "Gasha_Badge_out";
			IsBadge = true;
		}
	}

	/// <summary>
	/// Loads "&lt;path&gt;.png" from asset bundles and puts it on the named RawImage once it
	/// arrives.
	/// </summary>
	private void LoadResultImage(string path, string target)
	{
		path += ".png";
		AssetBundleManager.GetAssetAsync(path, (asset, error) =>
		 {
			 // The callback can arrive after this object has been destroyed; Unity's overloaded
			 // equality then reports it as null, so the callback stops here instead of touching a
			 // dead object.
			 if (this == null)
			 {
				 return;
			 }

			 if (error)
			 {
				 Debug.LogError(path);
				 return;
			 }
			 Debug.Log(path);
			 GetComponentFromName<RawImage>(target, true).texture = asset as Texture;
		 }, false);
	}

	public IEnumerator OpenAndFade(int type, bool rising)
	{
		// Captured by the tap listener below; the coroutine reads it on each frame.
		bool skipFlg = false;
		if (result_data.is_new == Is_new)
		{
			GetComponent<ResultImageManager>().GetComponentFromName<RectTransform>("@NewGasha", true).gameObject.SetActive(true);
		}

		string SkipAnimPath = string.Empty;

		if (type == (int)HERO.Net.Util.Const.CONTENT_TYPE.Energy)
		{
			GetComponentFromName<RectTransform>(RareImage, true).gameObject.SetActive(false);
			// Disabled so the card cannot be tapped again while its reveal plays.
			GetComponentFromName<Button>(ButtonName, true).enabled = false;
			if (3 < _rarity)
			{
				GetComponentFromName<ParticleSystem>("@Rarity04_Effect", true).gameObject.SetActive(true);
				if (4 < _rarity)
				{
					GetComponentFromName<RectTransform>("@Rarity05_Fram", true).gameObject.SetActive(true);
					GetComponentFromName<ParticleSystem>("@Rarity05_Effect", true).gameObject.SetActive(true);
				}
			}

			// Rarity 3 or 4 gives "CardOpenSkip_Lv1"; rarity 5 gives "CardOpenSkip_Lv2".
			SkipAnimPath = AnimPass_Skip[_rarity / 5];
		}
		else if (type == (int)HERO.Net.Util.Const.CONTENT_TYPE.ITEM)
		{
			if (MasterDataManager.Master.m_item.GetDataFromCN(result_data.content_cn).type == (int)HERO.Net.Util.Const.ITEM_TYPE.BADGE)
			{	//バッジ
				SkipAnimPath = "Gasha_Badge_Skip";
			}
			else
			{
				SkipAnimPath = "GashaItem_Open_Single_Skip";
				GetComponent<Button>().enabled = false;
			}
		}

		// Old listeners are removed first, so a tile opened again does not pile up handlers.
		GetComponentFromName<Button>("@TapCollision", true).onClick.RemoveAllListeners();
		GetComponentFromName<Button>("@TapCollision", true).onClick.AddListener(() =>
		 {
			 // Types without a skip clip, such as the Icon type 11, ignore taps.
			 if (SkipAnimPath != string.Empty)
			 {
				 skipFlg = true;
			 }
		 });

		GetComponentFromName<RectTransform>("@TapCollision", true).gameObject.SetActive(true);
		anim.Play(anim_name);

		while (anim.IsPlaying(anim_name))
		{
			if (skipFlg && CreateResultImage.sInstance.canSkipFlg)
			{
				// The skip clip is played on this object's own Animation, which may differ from
				// anim when anim was found on a child.
				GetComponent<Animation>().Play(SkipAnimPath);

			}

		 yield return null;
		}

		GetComponentFromName<RectTransform>("@TapCollision", true).gameObject.SetActive(false);

		if (type == (int)HERO.Net.Util.Const.CONTENT_TYPE.ITEM)
		{
			if (MasterDataManager.Master.m_item.GetDataFromCN(result_data.content_cn).type != (int)HERO.Net.Util.Const.ITEM_TYPE.BADGE)
			{
				GetComponent<Button>().enabled = true;
			}
		}
		else if (type == (int)HERO.Net.Util.Const.CONTENT_TYPE.Energy)
		{
			gameObject.GetComponentInChildren<CommonCard>().enabled = true;
		}
		else if (type == Icon)
		{
			gameObject.GetComponentInChildren<CommonIcon>().enabled = true;
		}

		opened = true;

		// Called only after opened is set, so the screen sees this tile as finished.
		CreateResultImage.sInstance.AllOpenedCheck();
	}

	public void PlayRaisingAnim()
	{
		// Looks up an Animation on the child that shares this object's name.
		GetComponentFromName<Animation>(name, true).Play(RisingIconPass);
	}

	/// <summary>
	/// Intended to be polled. Once the rising clip has ended, each call switches the change-light
	/// effects off and returns false.
	/// </summary>
	public bool IsPlayRaisingAnim()
	{
		if (GetComponentFromName<Animation>(name, true).IsPlaying(RisingIconPass))
		{
			return true;
		}
		GetComponentFromName<ParticleSystem>("Effect_ChangeEndLight", true).gameObject.SetActive(false);
		GetComponentFromName<ParticleSystem>("Effect_ChangeStartLight", true).gameObject.SetActive(false);
		GetComponentFromName<RectTransform>("@Effect_ChangeLight", true).gameObject.SetActive(false);
		return false;
	}

	/// <summary>
	/// Opens the tile at once, with no tap handling or waiting, but with the same effects and
	/// component toggles as OpenAndFade.
	/// </summary>
	public void Image_Opne(int type)
	{
		if (energy_data != null)
		{
			// NewEnergyAnimation may have switched on @RareImage5 on this tile for a rising
			// result, so it is hidden here for any energy tile.
			GetComponentFromName<RawImage>("@RareImage5", true).gameObject.SetActive(false);
		}

		if (IsBadge)
		{	//バッジ
			GetComponentFromName<RectTransform>("@BadgeBG", true).gameObject.SetActive(false);
			GetComponentFromName<ParticleSystem>("@Chara_Effect", true).gameObject.SetActive(true);
		}

		anim.Play(anim_name);

		GetComponentFromName<RawImage>(RareImage, true).gameObject.SetActive(false);
		GetComponentFromName<Button>(ButtonName, true).enabled = false;
		if (3 < _rarity)
		{
			GetComponentFromName<ParticleSystem>("@Rarity04_Effect", true).gameObject.SetActive(true);
			if (4 < _rarity)
			{
				GetComponentFromName<ParticleSystem>("@Rarity05_Effect", true).gameObject.SetActive(true);
			}
		}

		switch (type)
		{
			case Icon:
				gameObject.GetComponentInChildren<CommonIcon>().enabled = true;

				break;
			case (int)HERO.Net.Util.Const.CONTENT_TYPE.ITEM:
				// Item tiles enable the character icon on this object itself, not a child card or
				// icon.
				gameObject.GetComponent<CommonCharacterIcon>().enabled = true;
				break;
			case (int)HERO.Net.Util.Const.CONTENT_TYPE.Energy:
				gameObject.GetComponentInChildren<CommonCard>().enabled = true;
				break;
			default:
				break;
		}


		opened = true;
		if (result_data.is_new == Is_new)
		{
			GetComponentFromName<RectTransform>("@NewGasha", true).gameObject.SetActive(true);
		}

		CreateResultImage.sInstance.AllOpenedCheck();


	}

	/// <summary>
	/// Update Level
	/// </summary>
	/// <param name="level">LV</param>
	/// <param name="isLevelMax">If you are max</param>
	public void SetViewLevelTemporarily(int level, bool isLevelMax)
	{
		CommonIcon ci = GetComponentInChildren<CommonIcon>();
		if (ci == null)
		{
			return;
		}

		if (!ci.GetVisibleLevel())
		{
			return;
		}
		ci.SetLevel(level, isLevelMax);
	}

	public void SetViewLevelDefault()
	{
		if (result_data == null)
		{
			return;
		}

		CommonIcon ci = GetComponentInChildren<CommonIcon>();
		if (ci == null)
		{
			return;
		}

		if (!ci.GetVisibleLevel())
		{
			return;
		}

		// Restores the result's own level while keeping the icon's current max-level state.
		ci.SetLevel(result_data.Level, ci.IsLevelMax);
	}

	/// <summary>
	/// Replays a new energy result on a full-size card copy. The flow is intro (skippable), then a
	/// wait for a second tap, then the exit clip, then destroying the copy. Whenever the screen's
	/// isAllSkip is set, the copy is destroyed at once and the coroutine ends. Results that are not
	/// energy return straight away.
	/// </summary>
	public IEnumerator NewEnergyAnimation()
	{
		bool skipFlg = false;

		// A rising result of rarity 5 or below sets the skip value to 0 on the screen; any other
		// result sets it to 1.
		if (risingFlg && _rarity <= 5)
		{
			CreateResultImage.sInstance.setSkipFlg(0f);
		}
		else
		{
			CreateResultImage.sInstance.setSkipFlg(1f);
		}

		string IsNewAnimPath = string.Empty;
		string SkipAnimPath = string.Empty;
		GameObject Card = null;
		ResultImageManager componentCache = null;
		if (result_data.content_type == (int)HERO.Net.Util.Const.CONTENT_TYPE.Energy)
		{
			MstEnergy.EnergyGroup rarityEnergy = MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(energy_data.energy_cn);
			if (rarityEnergy.layout == (int)HERO.Net.Util.Const.ENERGY_LAYOUT_TYPE.HORZ_LAYOUT_ID)
			{
				// The card copy is built under the horizontal or vertical layout that matches the
				// energy's layout type.
				Card = InstantiatePrefab(GetComponentInParent<CreateResultImage>().GetComponentFromName<RectTransform>("@CommonCard_H_Layout", true).gameObject, "@GashaChard_H");
			}
			else if (rarityEnergy.layout == (int)HERO.Net.Util.Const.ENERGY_LAYOUT_TYPE.VERT_LAYOUT_ID)
			{
				Card = InstantiatePrefab(GetComponentInParent<CreateResultImage>().GetComponentFromName<RectTransform>("@CommonCard_V_Layout", true).gameObject, "@GashaChard_V");
			}
			SkipAnimPath = AnimPass_Skip[rarityEnergy.rarity / 5];
			componentCache = Card.GetComponent<ResultImageManager>();

			if (risingFlg && 5 <= _rarity)
			{
				string rare;
				if (!m_promotionFlg)
				{
					rare = "@RareImage" + Random.Range(3, 5).ToString();
				}
				else
				{
					rare = "@RareImage4";
				}

				IsNewAnimPath = RisingPass;
				componentCache.GetComponentFromName<RawImage>(rare, true).gameObject.SetActive(true);
				componentCache.GetComponentFromName<RectTransform>("@Rarity05_Fram", true).gameObject.SetActive(true);
				componentCache.GetComponentFromName<ParticleSystem>("@Rarity05_Effect", true).gameObject.SetActive(true);
				// On this tile, the real rarity image is shown and the decoy chosen by
				// Energy_Init10 is hidden. Image_Opne later clears @RareImage5.
				GetComponentFromName<RectTransform>("@RareImage" + _rarity.ToString(), true).gameObject.SetActive(true);
				GetComponentFromName<RectTransform>(RareImage, true).gameObject.SetActive(false);
				// Cleared so the rising sequence is not repeated for this result.
				risingFlg = false;
			}
			else
			{
				IsNewAnimPath = AnimPass[_rarity / 5];
				componentCache.GetComponentFromName<RawImage>(RareImage, true).gameObject.SetActive(true);
			}

			componentCache.GetComponentFromName<RectTransform>("@TapCollision", true).gameObject.SetActive(true);
			componentCache.GetComponentFromName<Button>("@TapCollision", true).onClick.RemoveAllListeners();
			// The tap listener sits on the copy's collision, so taps on the full-size card drive
			// this coroutine.
			componentCache.GetComponentFromName<Button>("@TapCollision", true).onClick.AddListener(() =>
			{
				skipFlg = true;
			});

			// The card is given the energy with level and count 1. The copy's "01" and "02" images
			// are hidden, as Energy_Init1 does for a card.
			Card.GetComponentInChildren<CommonCard>().Init(new HERO.EnergyData(energy_data.energy_cn, 1, 1), null);
			componentCache.GetComponentFromName<Image>("01", true).enabled = false;
			componentCache.GetComponentFromName<Image>("02", true).enabled = false;
			componentCache.GetComponentFromName<RectTransform>("@NewGasha", true).gameObject.SetActive(true);
		}
		else
		{
			yield break;
		}

		Card.GetComponent<Animation>().Play(IsNewAnimPath);

		if (3 < _rarity)
		{
			componentCache.GetComponentFromName<ParticleSystem>("@Rarity04_Effect", true).gameObject.SetActive(true);
			if (4 < _rarity)
			{
				componentCache.GetComponentFromName<RectTransform>("@Rarity05_Fram", true).gameObject.SetActive(true);
				componentCache.GetComponentFromName<ParticleSystem>("@Rarity05_Effect", true).gameObject.SetActive(true);
			}
		}


		while (Card.GetComponent<Animation>().IsPlaying(IsNewAnimPath))
		{
			if (CreateResultImage.sInstance.isAllSkip)
			{
				Destroy(Card);
				yield break;
			}

			if (skipFlg && CreateResultImage.sInstance.canSkipFlg)
			{
				// Stopping the intro ends this loop on the next check. The copy's rarity image and
				// @Effect are hidden and its alpha is set to 1, so the skip clip starts from a
				// fully visible card.
				Card.GetComponent<Animation>().Stop(IsNewAnimPath);
				componentCache.GetComponentFromName<RawImage>(RareImage, true).gameObject.SetActive(false);
				componentCache.GetComponentFromName<RectTransform>("@Effect", true).gameObject.SetActive(false);
				Card.GetComponentInChildren<CanvasGroup>().alpha = 1;
				Card.GetComponent<Animation>().Play(SkipAnimPath);
			}

		 yield return null;
		}

		/*プレイヤーのタップを検知する。*/
		skipFlg = false;
		while (skipFlg == false)
		{
			//全選択
			if (CreateResultImage.sInstance.isAllSkip)
			{
				Destroy(Card);
				yield break;
			}

		 yield return null;
		}

		// The exit clip is this tile's EndAnimPath, played on the copy.
		Card.GetComponent<Animation>().Play(EndAnimPath);
		while (Card.GetComponent<Animation>().IsPlaying(EndAnimPath))
		{
		 yield return null;
		}
		Destroy(Card);
		yield break;
	}

	/// <summary>
	/// Works like NewEnergyAnimation for badges: it builds a badge copy under the single item
	/// layout, initialises it with CharaBadge_Init1, and drives intro, skip, a closing tap and
	/// exit.
	/// </summary>
	public IEnumerator NewBadgeAnimation()
	{
		string IsNewAnimPath = "Gasha_Badge";
		string SkipAnimPath = "Gasha_Badge_Skip";

		GameObject Badge = null;
		ResultImageManager componentCache = null;
		bool skipFlg = false;

		Badge = InstantiatePrefab(GetComponentInParent<CreateResultImage>().GetComponentFromName<RectTransform>("@Gasha_SingleItem_Layout", true).gameObject, "@GashaBadge");

		Badge.GetComponent<CharaBadge_Gasha>().Init(new HERO.ItemData(result_data.content_cn, 1), result_data.num, null);
		componentCache = Badge.GetComponent<ResultImageManager>();

		componentCache.CharaBadge_Init1(result_data);

		componentCache.GetComponentFromName<RectTransform>("@TapCollision", true).gameObject.SetActive(true);
		componentCache.GetComponentFromName<Button>("@TapCollision", true).onClick.RemoveAllListeners();
		componentCache.GetComponentFromName<Button>("@TapCollision", true).onClick.AddListener(() =>
		{
			skipFlg = true;
		});
		Badge.GetComponent<Animation>().Play(IsNewAnimPath);


		while (Badge.GetComponent<Animation>().IsPlaying(IsNewAnimPath))
		{
			if (CreateResultImage.sInstance.isAllSkip)
			{
				Destroy(Badge);
				yield break;
			}

			if (skipFlg && CreateResultImage.sInstance.canSkipFlg)
			{
				Badge.GetComponent<Animation>().Stop(IsNewAnimPath);

				// The intro's effect objects are turned off before the skip clip plays, so they do
				// not keep running over it.
				componentCache.GetComponentFromName<Transform>("Fx_pop", true).gameObject.SetActive(false);
				componentCache.GetComponentFromName<Transform>("Fx_start", true).gameObject.SetActive(false);
				componentCache.GetComponentFromName<Transform>("Fx_light", true).gameObject.SetActive(false);
				componentCache.GetComponentFromName<Transform>("Fx_end", true).gameObject.SetActive(false);

				Badge.GetComponent<Animation>().Play(SkipAnimPath);
			}

		 yield return null;
		}

		/*プレイヤーのタップを検知する。*/
		skipFlg = false;
		while (skipFlg == false)
		{
			//全選択
			if (CreateResultImage.sInstance.isAllSkip)
			{
				Destroy(Badge);
				yield break;
			}
		 yield return null;
		}

		// Uses this tile's EndAnimPath, not the copy's, even though CharaBadge_Init1 set the
		// copy's to the badge exit clip.
		Badge.GetComponent<Animation>().Play(EndAnimPath);
		while (Badge.GetComponent<Animation>().IsPlaying(EndAnimPath))
		{
		 yield return null;
		}
		// A short pause after the exit clip before the copy is removed.
		yield return new WaitForSeconds(0.3f);
		Destroy(Badge);
		 yield break;

	}

	#region SE
	/// <summary>
	/// Plays the sound effect only the first time it is called on this component; later calls do
	/// nothing.
	/// </summary>
	public void PlaySE(string SE_No)
	{
		if (!isPlayedSE)
		{
			SEManager.Play(SE_No);
		}
		isPlayedSE = true;
	}

	/// <summary>
	/// Plays the sound effect every time it is called.
	/// </summary>
	public void PlaySE2(string SE_No)
	{
		SEManager.Play(SE_No);
	}
	#endregion
}
