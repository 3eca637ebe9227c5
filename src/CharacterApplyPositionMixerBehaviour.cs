/*
 * Apply-position track mixer: each frame it walks the clip inputs, reading each weight and
 * fetching each behaviour, while the clips act through their own callbacks.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

public class CharacterApplyPositionMixerBehaviour : PlayableBehaviour
{
    #region UnityStaticFunc

    public override void ProcessFrame (Playable playable, FrameData info, object playerData)
    {
        var inputCount = playable.GetInputCount ();
        for (int i = 0; i < inputCount; i++) {
            float inputWeight = playable.GetInputWeight (i);
            var inputPlayable = (ScriptPlayable<CharacterApplyPositionBehaviour>)playable.GetInput (i);
            var input = inputPlayable.GetBehaviour ();
        }
    }

    #endregion
}
