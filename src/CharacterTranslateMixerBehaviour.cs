/*
 * Track mixer that drives every translate clip each frame by passing its local time multiplied by
 * inverseDuration.
 */
using UnityEngine.Playables;

public class CharacterTranslateMixerBehaviour : PlayableBehaviour
{
	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
		var inputCount = playable.GetInputCount();

        for (var i = 0; i < inputCount; ++i)
        {
			var weight = playable.GetInputWeight(i);
			var inputPlayable = (ScriptPlayable<CharacterTranslateBehaviour>)playable.GetInput(i);
			var input = inputPlayable.GetBehaviour();

			// For example, 0.5 s into a 2 s clip gives 0.5 × 0.5 = 0.25.
			float normalizedTime = (float)(inputPlayable.GetTime() * input.inverseDuration);
			input.UpdateTranslate(normalizedTime);
        }
    }
}
