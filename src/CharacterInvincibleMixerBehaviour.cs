/*
 * Track mixer for invincibility clips that visits each input every frame and reads its weight and
 * behaviour; the flag itself is changed by the clip behaviours' own callbacks.
 */
using UnityEngine.Playables;

public class CharacterInvincibleMixerBehaviour : PlayableBehaviour
{
	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
		var inputCount = playable.GetInputCount();

        for (var i = 0; i < inputCount; ++i)
        {
			var weight = playable.GetInputWeight(i);
			var inputPlayable = (ScriptPlayable<CharacterInvincibleBehaviour>)playable.GetInput(i);
			var input = inputPlayable.GetBehaviour();
        }
    }
}
