/*
 * Timeline clip behaviour that sets a stage character's IsSpArmor flag while the clip plays, and
 * clears it on pause or when playback leaves the clip.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CharacterSpArmorBehaviour : PlayableBehaviour
{
	public CharacterController characterController = null;

	StageCharacter m_stageCharacter;

	public override void OnPlayableCreate(Playable playable)
	{
	}

	public override void OnBehaviourPlay(Playable playable, FrameData info)
	{
		if (characterController == null)
		{
			return;
		}

		// Cached here so that OnBehaviourPause clears the flag on the same character.
		m_stageCharacter = characterController.gameObject.GetComponent<StageCharacter>();
		if (m_stageCharacter == null)
		{
			return;
		}

		m_stageCharacter.IsSpArmor = true;
	}

	public override void OnBehaviourPause(Playable playable, FrameData info)
	{
		if (m_stageCharacter == null)
		{
			return;
		}

		m_stageCharacter.IsSpArmor = false;
	}
}
