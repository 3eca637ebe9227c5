/*
 * Track mixer for fade clips that, each frame, turns the local time of every input with positive
 * weight into a fraction of its duration and passes it to that clip's behaviour.
 */
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// SystemFadeBehaviourのMixer
/// </summary>
public class SystemFadeMixerBehaviour : PlayableBehaviour
{
	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
	{
		int inputCount = playable.GetInputCount();
		for (int i = 0; i < inputCount; i++)
		{
			float inputWeight = playable.GetInputWeight(i);
			ScriptPlayable<SystemFadeBehaviour> inputPlayable = (ScriptPlayable<SystemFadeBehaviour>)playable.GetInput(i);
			SystemFadeBehaviour input = inputPlayable.GetBehaviour();

			if (inputWeight <= 0f)
			{
				continue;
			}

			// Color.Lerp clamps, so a fraction such as 1.2 still gives endColor.
			float normalisedTime = (float)(inputPlayable.GetTime() * input.inverseDuration);
			input.UpdateSystemFade(normalisedTime);
		}
	}
}
