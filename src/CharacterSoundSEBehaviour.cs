/*
 * Clip behaviour that plays its sound effect through SEManager each time the clip starts playing,
 * and skips this outside Play mode.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CharacterSoundSEBehaviour : PlayableBehaviour
{
	public AudioClip Clip;

	public override void OnPlayableCreate(Playable playable)
	{
	}

	public override void OnBehaviourPlay(Playable playable, FrameData info)
	{
		if (!Application.isPlaying)
		{
			return;
		}

		SEManager.Play(Clip);
	}
}
