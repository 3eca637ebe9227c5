/*
 * In Play mode, plays one voice line through VOManager as the clip starts, picking either an
 * optional alternate or the main clip.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CharacterSoundVOBehaviour : PlayableBehaviour
{
	public AudioClip Clip;
	public AudioClip gomi01;
	public AudioClip gomi02;

	public override void OnPlayableCreate(Playable playable)
	{
	}

	public override void OnBehaviourPlay(Playable playable, FrameData info)
	{
		if (!Application.isPlaying)
		{
			return;
		}

		// Each check passes half the time: with both alternates set, gomi01 plays 50%, gomi02 25%
		// and Clip 25% of the time.
		if (gomi01 != null && UnityEngine.Random.Range(0, 100) < 50)
		{
			VOManager.Play(gomi01);
			return;
		}
		if (gomi02 != null && UnityEngine.Random.Range(0, 100) < 50)
		{
			VOManager.Play(gomi02);
			return;
		}
		VOManager.Play(Clip);
	}
}
