/*
 * Clip asset for turning toward the target. Each behaviour it creates gets the asset's turnSpeed
 * and the CharacterController resolved from the graph's exposed references.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CharacterTargetLookAtClip : PlayableAsset, ITimelineClipAsset
{
	public CharacterTargetLookAtBehaviour template = new CharacterTargetLookAtBehaviour();
	/// <summary>
	/// Degrees per second passed to RotateTowards; 720 is two full turns a second.
	/// </summary>
	public float turnSpeed = 720f;

	public ClipCaps clipCaps
	{
        get { return ClipCaps.None; }
	}

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
	{
        var playable = ScriptPlayable<CharacterTargetLookAtBehaviour>.Create( graph, template );
        var behaviour = playable.GetBehaviour();
        behaviour.turnSpeed = this.turnSpeed;

        bool bFound = false;
		behaviour.characterController = (CharacterController)graph.GetResolver().GetReferenceValue( "CharacterController", out bFound );

		return playable;
    }
}
