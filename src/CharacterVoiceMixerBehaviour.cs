/*
 * Track mixer for voice clips that, each frame, reads every input's blend weight and
 * CharacterVoiceBehaviour; an input of another playable type makes the cast throw.
 */
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// CharacterVoiceBehaviourのMixer
/// </summary>
public class CharacterVoiceMixerBehaviour : PlayableBehaviour
{
	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
	{
		int inputCount = playable.GetInputCount();
		for (int i = 0; i < inputCount; i++)
		{
			float inputWeight = playable.GetInputWeight(i);
			ScriptPlayable<CharacterVoiceBehaviour> inputPlayable = (ScriptPlayable<CharacterVoiceBehaviour>)playable.GetInput(i);
			CharacterVoiceBehaviour input = inputPlayable.GetBehaviour();
		}
	}
}
