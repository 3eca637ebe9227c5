/*
 * Track mixer for approach clips that visits each input every frame and reads its weight and
 * behaviour; the movement happens in the clip behaviours' PrepareFrame.
 */
using UnityEngine.Playables;

public class CharacterTargetAccessMixerBehaviour : PlayableBehaviour
{
	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
		var inputCount = playable.GetInputCount();

        for (var i = 0; i < inputCount; ++i)
        {
			var weight = playable.GetInputWeight(i);
			var inputPlayable = (ScriptPlayable<CharacterTargetAccessBehaviour>)playable.GetInput(i);
			var input = inputPlayable.GetBehaviour();
        }
    }
}
