/*
 * Plays a character acquisition popup. Init caches the spawner, camera target group and canvas,
 * wires the close and team buttons, and starts IEGetEventPlay. That coroutine waits for
 * LoadCharacter to instantiate the model and aim the target group at it, then pauses two seconds.
 * It plays the Deck_CharacterGet animation with two sound effects and waits for it to end. After a
 * further 0.2 seconds it starts the CharacterGet tutorial if that tutorial is not yet cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO;
using PlayableTag = CharacterController.PlayableTag;


/// <summary>
/// ポップアップ　キャラクターゲットイベント
/// </summary>
public class PopupCharacterGetEvent : UIBase
{
	Transform spawner = null;
	ModelData m_model;
	CharacterController m_characterController = null;
	Cinemachine.CinemachineTargetGroup m_cmTargetGroup = null;

	System.Action callback;
	/// <summary>
	/// action must not be null, because the close button calls it without a check before destroying
	/// the popup.
	/// </summary>
	public void Init(ModelData model, Action action)
	{
		callback = action;

		spawner = this.GetComponentFromName<Transform>("Spawner");
		m_cmTargetGroup = this.GetComponentFromName<Cinemachine.CinemachineTargetGroup>("TargetGroup");

		var ui = this.GetComponentFromName<Canvas>("GetEvent");
		ui.worldCamera = UnityEngine.Camera.main;

		m_model = model;

		this.GetComponentFromName<Button>("@Close").onClick.AddListener(() =>
		{
			SEManager.Play("se102");
			callback();

			Destroy(this.gameObject);
		});

		this.GetComponentFromName<Button>("@Team").onClick.AddListener(() =>
		{
			SEManager.Play("se101");

			SceneLoader_TeamEdit.LoadFromCharacterList(1, 1, 1);
		});

		StartCoroutine(IEGetEventPlay());
	}


	IEnumerator IEGetEventPlay()
	{
		yield return StartCoroutine(LoadCharacter(m_model.ModelAssetPath));

		yield return new WaitForSeconds(2f);

		SEManager.Play("se119");
		this.GetComponentFromName<Animation>("anim").Play("Deck_CharacterGet");

		SEManager.Play("se107");

		// Polls every frame until the get animation finishes, so the tutorial never overlaps it.
		while (this.GetComponentFromName<Animation>("anim").IsPlaying("Deck_CharacterGet"))
		{
			yield return null;
		}

		yield return new WaitForSeconds(0.2f);

		// Runs only while TutorialManager reports CharacterGet as not cleared.
		if (!TutorialManager.IsClear(Tutorial.CharacterGet))
		{
			TutorialManager.Play(Tutorial.CharacterGet, null);
		}

	}


	IEnumerator LoadCharacter(string path)
	{
		//----------------------------
		// キャラクターロード
		//----------------------------
		var bWait = true;
		AssetBundleManager.GetAssetAsync(path, (asset, error) =>
		{
			// Unity's null check is true once this component is destroyed, so a load that finishes
			// after the popup closed is ignored.
			if (this == null)
			{
				return;
			}
			if (error)
			{
				return;
			}

			var obj = Instantiate(asset as GameObject, spawner);

			// Replaces rather than stacks a previously loaded character.
			if (m_characterController != null)
			{
				Destroy(m_characterController.gameObject);
			}

			m_characterController = obj.GetComponent<CharacterController>();

			m_cmTargetGroup.m_Targets[0].target = m_characterController.LookAtTop;
			m_cmTargetGroup.m_Targets[1].target = m_characterController.LookAtBottom;

			var playable = m_characterController.GetPlayable("0017");

			m_characterController.MuteVoice(playable);
			m_characterController.Play("0017", PlayableTag.UI);

			//------------------------
			// ボイス再生
			//------------------------
			CharacterVoice.Play(CharacterVoice.Voice.battle_start, m_model.CharacterCN);

			bWait = false;

		}, false);


		// Polls once per frame until the load callback clears bWait.
		while (bWait)
		{
			yield return null;
		}
	}
}
