using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Logs each Timeline lifecycle callback; test holds the value set by NewPlayableAsset when the
/// playable is created.
/// </summary>
public class NewPlayableBehaviour : PlayableBehaviour
{
	public string test;
	public NewPlayableBehaviour()
	{
	}

	override public void OnGraphStart(Playable playable)
	{
		Debug.Log("***Timeline:OnGraphStart");
	}

	override public void OnGraphStop(Playable playable)
	{
		Debug.Log("***Timeline:OnGraphStop");
	}

	override public void OnBehaviourPlay(Playable playable, FrameData info)
	{
		Debug.Log("***Timeline:OnBehaviourPlay");
		Debug.Log("***test:" + test);
	}

	override public void OnBehaviourPause(Playable playable, FrameData info)
	{
		Debug.Log("***Timeline:OnBehaviourPause");
	}

	override public void PrepareFrame(Playable playable, FrameData info)
	{
	}
}
