/*
 * Clip behaviour that, in Play mode, asks CharacterVoice to play its voice for the bound
 * controller when the clip starts.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CharacterVoiceBehaviour : PlayableBehaviour
{
	public CharacterController characterController = null;
	public CharacterVoice.Voice voice;

	public override void OnPlayableCreate(Playable playable)
	{
	}

	public override void OnBehaviourPlay(Playable playable, FrameData info)
	{
		if (!Application.isPlaying)
		{
			return;
		}

		CharacterVoice.Play(voice, characterController);
	}
}
