/*
 * Timeline track that accepts invincibility clips and mixes them with one mixer playable, which
 * gets one input per clip.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0.855f, 0.8623f, 0.87f)]
[TrackClipType(typeof(CharacterInvincibleClip))]
public class CharacterInvincibleTrack : TrackAsset
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
	    return ScriptPlayable<CharacterInvincibleMixerBehaviour>.Create( graph, inputCount );
	}
}
