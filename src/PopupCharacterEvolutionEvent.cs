/*
 * Plays a character evolution popup. Init caches scene references, wires the close and team
 * buttons, and starts IEEvolutionEventPlay. That coroutine first waits for LoadCharacter to
 * instantiate the model under the spawner and aim the camera target group at it. It then shows
 * stars for the previous rarity, pauses two seconds, and runs IEStatusUpPlay to reveal the new
 * star and the raised stats. m_characterController is shared between the loader and the close
 * button, which destroys it along with the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net.Master;
using PlayableTag = CharacterController.PlayableTag;

/// <summary>
/// ポップアップ　キャラクター進化イベント
/// </summary>
public class PopupCharacterEvolutionEvent : UIBase
{
	Transform spawner = null;
	ModelData m_model;
	/// <summary>
	/// Set by LoadCharacter, which destroys any earlier instance when replacing it; the close
	/// button destroys it together with the popup.
	/// </summary>
	CharacterController m_characterController = null;
	Cinemachine.CinemachineTargetGroup m_cmTargetGroup = null;

	System.Action callback;
	/// <summary>
	/// action must not be null, because the close button invokes it without a check before
	/// destroying the popup.
	/// </summary>
	public void Init(ModelData model, Action action)
	{
		callback = action;

		spawner = this.GetComponentFromName<Transform>("Spawner");
		m_cmTargetGroup = this.GetComponentFromName<Cinemachine.CinemachineTargetGroup>("TargetGroup");

		var ui = this.GetComponentFromName<Canvas>("Event");
		ui.worldCamera = UnityEngine.Camera.main;

		m_model = model;

		this.GetComponentFromName<Button>("@Close").onClick.AddListener(() =>
		{
			SEManager.Play("se102");
			// The callback runs first; the Destroy calls below only take effect at the end of the
			// frame.
			callback();

			if (m_characterController != null)
			{
				// Null when loading failed or has not finished yet, so the check avoids destroying
				// nothing.
				Destroy(m_characterController.gameObject);
			}
			Destroy(this.gameObject);
		});

		this.GetComponentFromName<Button>("@Team").onClick.AddListener(() =>
		{
			SEManager.Play("se101");

			SceneLoader_TeamEdit.LoadFromCharacterList(1, 1, 1);
		});

		StartCoroutine(IEEvolutionEventPlay());
	}


	IEnumerator IEEvolutionEventPlay()
	{
		yield return StartCoroutine(LoadCharacter(m_model.ModelAssetPath));

		// Lights stars only up to the previous rarity, so IEStatusUpPlay can light the new one
		// with an animation. Example: Rarity 4 and RarityMax 6 show six slots with three lit.
		UpdateRarity(m_model.Rarity - 1, m_model.RarityMax);

		yield return new WaitForSeconds(2f);

		yield return StartCoroutine(IEStatusUpPlay());
	}


	IEnumerator LoadCharacter(string path)
	{
		//----------------------------
		// キャラクターロード
		//----------------------------
		var bWait = true;
		AssetBundleManager.GetAssetAsync(path, (asset, error) =>
		{
			// Unity's overloaded null check is true once this component is destroyed, for example
			// when the popup closes before the asset arrives; the callback then does nothing.
			if (this == null)
			{
				return;
			}
			if (error)
			{
				// On failure the wait ends with no character, and the sequence continues with
				// stars and stats only.
				bWait = false;
				return;
			}

			var obj = Instantiate(asset as GameObject, spawner);

			if (m_characterController != null)
			{
				Destroy(m_characterController.gameObject);
			}

			m_characterController = obj.GetComponent<CharacterController>();

			// The playable "0017" is muted before it plays, and a separate rarity_up voice line is
			// played below.
			var playable = m_characterController.GetPlayable("0017");
			m_characterController.MuteVoice(playable);
			m_characterController.Play("0017", PlayableTag.UI);

			//------------------------
			// ボイス再生
			//------------------------
			CharacterVoice.Play(CharacterVoice.Voice.rarity_up, m_model.CharacterCN);

			// Requires the target group to have at least two entries; the top and bottom anchors
			// frame the character.
			m_cmTargetGroup.m_Targets[0].target = m_characterController.LookAtTop;
			m_cmTargetGroup.m_Targets[1].target = m_characterController.LookAtBottom;

			bWait = false;

		}, false);


		// Polls once per frame until the load callback clears the flag.
		while (bWait)
		{
			yield return null;
		}
	}

	IEnumerator IEStatusUpPlay()
	{
		//現在の値を表示しておく
		var prevModel = MasterDataManager.Master.m_model.GetRarityDataFromCN(m_model.ModelCN, m_model.Rarity - 1);

		// The @Next labels first show the master values for ModelCN at Rarity - 1, and the
		// matching stats of m_model are compared against these same values later.
		this.GetComponentFromName<Text>("@NextHP").text = prevModel.hp.ToString();
		this.GetComponentFromName<Text>("@NextSP").text = prevModel.sp.ToString();
		this.GetComponentFromName<Text>("@NextATK").text = prevModel.atk.ToString();
		this.GetComponentFromName<Text>("@NextDEF").text = prevModel.def.ToString();
		this.GetComponentFromName<Text>("@NextHIT").text = prevModel.hit.ToString();
		this.GetComponentFromName<Text>("@NextAVO").text = prevModel.avo.ToString();
		this.GetComponentFromName<Text>("@NextLUK").text = prevModel.luk.ToString();
		this.GetComponentFromName<Text>("@NextRFactor").text = prevModel.equip_max.ToString();

		SEManager.Play("se119");

		// The coroutine then polls IsPlaying every frame until this clip ends.
		this.GetComponentFromName<Animation>("anim").Play("Deck_CharacterEvolution");

		//アニメーションが終わるまで待つ
		while (this.GetComponentFromName<Animation>("anim").IsPlaying("Deck_CharacterEvolution"))
		{
			yield return null;
		}

		//星表示をちゃんとしておく
		UpdateRarity(m_model.Rarity, m_model.RarityMax);

		//星出すアニメーション
		var rarity = AppUtil.FindObjectFromName<Animation>(this.GetComponentFromName<RectTransform>("@Rarity" + m_model.Rarity.ToString("d2")).gameObject,"on");
		// Plays on the "on" child of the slot for the new rarity; Rarity 4 targets "@Rarity04",
		// which UpdateRarity has just activated.
		rarity.Play("Deck_CharacterEvolution_StarOn");


		//そのあと、攻撃とかの面で表示をしていく
		//変化があるパラメータだけが表示する
		//HP
		if (m_model.HP - prevModel.hp > 0)
		{
			// Only strictly increased stats get the new value and the pulse animation, while an
			// equal or lower value keeps the previous number. Example: hp going from 1200 to 1350
			// shows 1350, and an unchanged def keeps its old text.
			this.GetComponentFromName<Text>("@NextHP").text = m_model.HP.ToString();
			this.GetComponentFromName<Animation>("@NextHP").Play("Deck_StatusUP");
		}
		if (m_model.SP - prevModel.sp > 0)
		{
			this.GetComponentFromName<Text>("@NextSP").text = m_model.SP.ToString();
			this.GetComponentFromName<Animation>("@NextSP").Play("Deck_StatusUP");
		}
		if (m_model.Atk - prevModel.atk > 0)
		{
			this.GetComponentFromName<Text>("@NextATK").text = m_model.Atk.ToString();
			this.GetComponentFromName<Animation>("@NextATK").Play("Deck_StatusUP");
		}
		//防御力
		if (m_model.Def - prevModel.def > 0)
		{
			this.GetComponentFromName<Text>("@NextDEF").text = m_model.Def.ToString();
			this.GetComponentFromName<Animation>("@NextDEF").Play("Deck_StatusUP");
		}
		//技術
		if (m_model.Hit - prevModel.hit > 0)
		{
			this.GetComponentFromName<Text>("@NextHIT").text = m_model.Hit.ToString();
			this.GetComponentFromName<Animation>("@NextHIT").Play("Deck_StatusUP");
		}
		//回避
		if (m_model.Avo - prevModel.avo > 0)
		{
			this.GetComponentFromName<Text>("@NextAVO").text = m_model.Avo.ToString();
			this.GetComponentFromName<Animation>("@NextAVO").Play("Deck_StatusUP");
		}
		if (m_model.Luk - prevModel.luk > 0)
		{
			this.GetComponentFromName<Text>("@NextLUK").text = m_model.Luk.ToString();
			this.GetComponentFromName<Animation>("@NextLUK").Play("Deck_StatusUP");
		}
		if (m_model.EquipMax - prevModel.equip_max > 0)
		{
			this.GetComponentFromName<Text>("@NextRFactor").text = m_model.EquipMax.ToString();
			this.GetComponentFromName<Animation>("@NextRFactor").Play("Deck_StatusUP");
		}

		//ステータスアップ音
		SEManager.Play("se107");
	}


	public void UpdateRarity(int rarity, int rarityMax)
	{
		//レアリティ
		for (var i = 1; i <= 6; i++)
		{
			this.GetComponentFromName<RectTransform>("@Rarity" + i.ToString("d2")).gameObject.SetActive( rarityMax >= i);
			AppUtil.FindObjectFromName<RectTransform>(this.GetComponentFromName<RectTransform>("@Rarity" + i.ToString("d2")).gameObject,"on").gameObject.SetActive(rarity >= i);
		}
	}
}
