/*
 * Track mixer for voice clips that visits each input every frame and reads its weight and
 * behaviour; the voice is started by the clip behaviours.
 */
using UnityEngine.Playables;

public class CharacterSoundVOMixerBehaviour : PlayableBehaviour
{
	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
		var inputCount = playable.GetInputCount();

        for (var i = 0; i < inputCount; ++i)
        {
			var weight = playable.GetInputWeight(i);
			var inputPlayable = (ScriptPlayable<CharacterSoundVOBehaviour>)playable.GetInput(i);
			var input = inputPlayable.GetBehaviour();
        }
    }
}
