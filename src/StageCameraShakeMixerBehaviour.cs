/*
 * Track mixer for camera-shake clips that, each frame, reads every input's weight and
 * StageCameraShakeBehaviour; an input of another playable type makes the cast throw.
 */
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// StageCameraShakeBehaviourのMixer
/// </summary>
public class StageCameraShakeMixerBehaviour : PlayableBehaviour
{
	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
	{
		int inputCount = playable.GetInputCount();
		for (int i = 0; i < inputCount; i++)
		{
			float inputWeight = playable.GetInputWeight(i);
			ScriptPlayable<StageCameraShakeBehaviour> inputPlayable = (ScriptPlayable<StageCameraShakeBehaviour>)playable.GetInput(i);
			StageCameraShakeBehaviour input = inputPlayable.GetBehaviour();
		}
	}
}
