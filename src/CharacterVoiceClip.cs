/*
 * Clip asset that chooses a CharacterVoice.Voice. Each behaviour it creates gets that voice and
 * the CharacterController resolved from the graph's exposed references.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CharacterVoiceClip : PlayableAsset, ITimelineClipAsset
{
	public CharacterVoice.Voice voice;

	public CharacterVoiceBehaviour template = new CharacterVoiceBehaviour();

	public ClipCaps clipCaps
	{
        get { return ClipCaps.None; }
	}

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
	{
        var playable = ScriptPlayable<CharacterVoiceBehaviour>.Create( graph, template );
        var behaviour = playable.GetBehaviour();
        // Set on the created behaviour so that the asset's choice replaces the template's field.
        behaviour.voice = voice;

        bool bFound = false;
		behaviour.characterController = (CharacterController)graph.GetResolver().GetReferenceValue( "CharacterController", out bFound );
		return playable;
    }
}
