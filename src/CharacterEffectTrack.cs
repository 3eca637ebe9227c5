/*
 * Timeline track that accepts only effect clips and builds its mixer with one input per clip from
 * the inputCount Timeline passes in.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

[TrackColor (0.855f, 0.8623f, 0.870f)]
[TrackClipType (typeof(CharacterEffectClip))]
public class CharacterEffectTrack : TrackAsset
{
    #region UnityStaticFunc

    public override Playable CreateTrackMixer (PlayableGraph graph, GameObject go, int inputCount)
    {
        return ScriptPlayable<CharacterEffectMixerBehaviour>.Create (graph, inputCount);
    }

    #endregion
}
