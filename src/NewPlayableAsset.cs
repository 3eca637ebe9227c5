using UnityEngine;
using UnityEngine.Playables;

[System.Serializable]
public class NewPlayableAsset : PlayableAsset
{
	public NewPlayableAsset()
	{
	}

	/// <summary>
	/// Each call builds a new behaviour; the value set here is the one OnBehaviourPlay logs.
	/// </summary>
	override public Playable CreatePlayable(PlayableGraph graph, GameObject go)
	{
		NewPlayableBehaviour trackBehaviour = new NewPlayableBehaviour();
		trackBehaviour.test = "nekoneko";
		return ScriptPlayable<NewPlayableBehaviour>.Create(graph, trackBehaviour);
	}
}
