/*
 * Track mixer for armor clips that visits each input every frame and reads its weight and
 * behaviour; the flag is changed by the clip behaviours' callbacks.
 */
using UnityEngine.Playables;

public class CharacterSpArmorMixerBehaviour : PlayableBehaviour
{
	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
		var inputCount = playable.GetInputCount();

        for (var i = 0; i < inputCount; ++i)
        {
			var weight = playable.GetInputWeight(i);
			var inputPlayable = (ScriptPlayable<CharacterSpArmorBehaviour>)playable.GetInput(i);
			var input = inputPlayable.GetBehaviour();
        }
    }
}
