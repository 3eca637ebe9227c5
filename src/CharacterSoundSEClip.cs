/*
 * Clip asset that holds a sound effect. Each behaviour it creates receives the asset's AudioClip,
 * so the value set on the clip asset replaces the template's own Clip field.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CharacterSoundSEClip : PlayableAsset, ITimelineClipAsset
{
	public AudioClip Clip;

	public CharacterSoundSEBehaviour template = new CharacterSoundSEBehaviour();

	public ClipCaps clipCaps
	{
        get { return ClipCaps.None; }
	}

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
	{
        var playable = ScriptPlayable<CharacterSoundSEBehaviour>.Create( graph, template );
        var behaviour = playable.GetBehaviour();
        behaviour.Clip = Clip;
		return playable;
    }
}
