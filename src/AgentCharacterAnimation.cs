/*
 * Loads a character model asynchronously under a spawner transform and later reveals it,
 * optionally aiming a Cinemachine target group at it and playing fixed animations and a result
 * voice. Init records the model and starts the load. ShowCharacter can be called at any time
 * afterwards because it polls for the loaded instance, giving up on a load error or after 50 frame
 * waits.
 */
using System;
using System.Collections;
using UnityEngine;

public class AgentCharacterAnimation : UIBase
{
	[SerializeField]
	public Transform spawner;
	public Cinemachine.CinemachineTargetGroup m_cmTargetGroup;

	/// <summary>
	/// Instance created by the load callback; it stays null until the asset arrives and is kept
	/// inactive until shown.
	/// </summary>
	GameObject m_LoadCharacter;
	bool m_LoadError;
	HERO.ModelData m_model;
	bool m_IsGrate;

	public void Init(HERO.ModelData modelData, string animation_name, bool is_grate)
	{
		m_model = modelData;
		m_LoadError = false;
		m_IsGrate = is_grate;

        //	キャラクターモデルの読み込み
        StartCoroutine(LoadCharacter(m_model.ModelAssetPath));
	}

    IEnumerator LoadCharacter(string path)
    {
        yield return AssetBundleManager.GetAssetAsync(path, (UnityEngine.Object asset, bool error) =>
        {
            // Unity's overloaded null check is true once this component has been destroyed, so
            // nothing is instantiated under a dead spawner.
            if (this == null)
            {
                m_LoadError = error;
                return;
            }
            if (error)
            {
                // エラー
                m_LoadError = error;
                return;
            }

            // 生成
            m_LoadCharacter = Instantiate(asset, spawner.transform.position, spawner.transform.rotation, spawner) as GameObject;
			m_LoadCharacter.SetActive(false);
        }, false);
    }

	public void ShowCharacter(string animation = null)
	{
		StartCoroutine(showCharacter(animation));
	}

	IEnumerator showCharacter(string animation = null)
	{
		// Counts polls: after the 50th frame wait it reaches 51 and the coroutine ends without
		// showing anything.
		int thinkCount = 1;
		while (true)
		{
			if (m_LoadError)
			{
				yield break;
			}

			if (50 < thinkCount)
			{
				yield break;
			}

			if (null != m_LoadCharacter)
			{
				m_LoadCharacter.SetActive(true);

				if (null != animation)
				{
					CharacterController animationController = m_LoadCharacter.GetComponent<CharacterController>();
					// Needs the target group to hold at least two entries, filled with the top and
					// bottom look-at points.
					m_cmTargetGroup.m_Targets[0].target = animationController.LookAtTop;
					m_cmTargetGroup.m_Targets[1].target = animationController.LookAtBottom;

					animationController.Play("wave_in_falling", CharacterController.PlayableTag.State);
					var playableDirector = animationController.GetPlayable("0017");
					animationController.MuteVoice(playableDirector);
					animationController.Play("0017", CharacterController.PlayableTag.UI);

					// m_IsGrate, set by Init, chooses the great-success voice over the completion
					// one.
					if (m_IsGrate)
					{
						CharacterVoice.Play(CharacterVoice.Voice.great_success, m_model.CharacterCN);
					}
					else {
						CharacterVoice.Play(CharacterVoice.Voice.complete, m_model.CharacterCN);
					}
				}

				yield break;
			}
			else {
				// 毎フレーム ループ
				yield return new WaitForEndOfFrame();

				thinkCount++;
			}
		}
	}
}
