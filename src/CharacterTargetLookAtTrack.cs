/*
 * Timeline track that accepts look-at clips and builds a mixer with one input per clip.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0.855f, 0.8623f, 0.87f)]
[TrackClipType(typeof(CharacterTargetLookAtClip))]
public class CharacterTargetLookAtTrack : TrackAsset
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
	    return ScriptPlayable<CharacterTargetLookAtMixerBehaviour>.Create( graph, inputCount );
	}
}
