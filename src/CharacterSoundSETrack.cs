/*
 * Timeline track that accepts sound-effect clips and builds a mixer with one input per clip.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0.855f, 0.8623f, 0.87f)]
[TrackClipType(typeof(CharacterSoundSEClip))]
public class CharacterSoundSETrack : TrackAsset
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
	    return ScriptPlayable<CharacterSoundSEMixerBehaviour>.Create( graph, inputCount );
	}
}
