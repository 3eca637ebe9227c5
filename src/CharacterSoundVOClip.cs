/*
 * Clip asset that holds a main voice clip and two optional alternates. Each behaviour it creates
 * receives all three from the asset, replacing the template's values.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CharacterSoundVOClip : PlayableAsset, ITimelineClipAsset
{
	public AudioClip Clip;

    public AudioClip gomi01;

    public AudioClip gomi02;

	public CharacterSoundVOBehaviour template = new CharacterSoundVOBehaviour();

	public ClipCaps clipCaps
	{
        get { return ClipCaps.None; }
	}

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
	{
        var playable = ScriptPlayable<CharacterSoundVOBehaviour>.Create( graph, template );
        var behaviour = playable.GetBehaviour();
        behaviour.Clip = Clip;
        // The behaviour skips null alternates and falls back to Clip.
        behaviour.gomi01 = gomi01;
        behaviour.gomi02 = gomi02;
		return playable;
    }
}
