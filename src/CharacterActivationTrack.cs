/*
 * Timeline track that accepts only activation clips and builds its mixer with one input per clip
 * from the inputCount Timeline passes in.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

[TrackColor (0.855f, 0.8623f, 0.870f)]
[TrackClipType (typeof(CharacterActivationClip))]
public class CharacterActivationTrack : TrackAsset
{
    #region UnityStaticFunc

    public override Playable CreateTrackMixer (PlayableGraph graph, GameObject go, int inputCount)
    {
        return ScriptPlayable<CharacterActivationMixerBehaviour>.Create (graph, inputCount);
    }

    #endregion
}
