/*
 * Timeline track that accepts approach-target clips and builds a mixer with one input per clip.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0.855f, 0.8623f, 0.87f)]
[TrackClipType(typeof(CharacterTargetAccessClip))]
public class CharacterTargetAccessTrack : TrackAsset
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
	    return ScriptPlayable<CharacterTargetAccessMixerBehaviour>.Create( graph, inputCount );
	}
}
