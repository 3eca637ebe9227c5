/*
 * Timeline clip asset for a system fade; CreatePlayable clones the template and gives the clone
 * this clip's colors, by default clear black fading to opaque black.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;


/// <summary>
/// SystemFadeBehaviourのPlayableAsset
/// </summary>
[Serializable]
public class SystemFadeClip : PlayableAsset, ITimelineClipAsset
{
	public SystemFadeBehaviour template = new SystemFadeBehaviour();

	public Color startColor = new Color(0f, 0f, 0f, 0f);
	public Color endColor = new Color(0f, 0f, 0f, 1f);

	public ClipCaps clipCaps
	{
		get { return ClipCaps.None; }
	}

	public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
	{
		var playable = ScriptPlayable<SystemFadeBehaviour>.Create(graph, template);
		SystemFadeBehaviour clone = playable.GetBehaviour();

		clone.startColor = startColor;
		clone.endColor = endColor;
		return playable;
	}
}
