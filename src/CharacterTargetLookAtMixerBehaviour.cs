/*
 * Track mixer for look-at clips that visits each input every frame and reads its weight and
 * behaviour; the turning happens in the clip behaviours' PrepareFrame.
 */
using UnityEngine.Playables;

public class CharacterTargetLookAtMixerBehaviour : PlayableBehaviour
{
	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
		var inputCount = playable.GetInputCount();

        for (var i = 0; i < inputCount; ++i)
        {
			var weight = playable.GetInputWeight(i);
			var inputPlayable = (ScriptPlayable<CharacterTargetLookAtBehaviour>)playable.GetInput(i);
			var input = inputPlayable.GetBehaviour();
        }
    }
}
