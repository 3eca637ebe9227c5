/*
 * Timeline clip asset for camera shake; CreatePlayable clones the template into the graph and
 * overwrites the clone's speed, x and y with this clip's slider values, so the clip's fields, not
 * the template's, reach the behaviour.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;


/// <summary>
/// StageCameraShakeBehaviourのPlayableAsset
/// </summary>
[Serializable]
public class StageCameraShakeClip : PlayableAsset, ITimelineClipAsset
{
	public StageCameraShakeBehaviour template = new StageCameraShakeBehaviour();

	[Range(0f, 100f)]
	public float speed = 15f;

	[Range(0f, 0.2f)]
	public float x = 0.008f;

	[Range(0f, 0.2f)]
	public float y = 0.008f;

	public ClipCaps clipCaps
	{
		get { return ClipCaps.None; }
	}

	public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
	{
		var playable = ScriptPlayable<StageCameraShakeBehaviour>.Create(graph, template);
		StageCameraShakeBehaviour clone = playable.GetBehaviour();

		clone.speed = speed;
		clone.x = x;
		clone.y = y;
		return playable;
	}
}
