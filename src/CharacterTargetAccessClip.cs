/*
 * Clip asset for the approach-target move. Each behaviour it creates takes the asset's moveSpeed
 * and stopDistance in place of the template's, plus the CharacterController resolved from the
 * graph's exposed references.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CharacterTargetAccessClip : PlayableAsset, ITimelineClipAsset
{
	public CharacterTargetAccessBehaviour template = new CharacterTargetAccessBehaviour();
	public float moveSpeed = 9f;
	/// <summary>
	/// Distance kept beyond both characters' radii when the approach ends.
	/// </summary>
	public float stopDistance = 1f;

	public ClipCaps clipCaps
	{
        get { return ClipCaps.None; }
	}

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
	{
        var playable = ScriptPlayable<CharacterTargetAccessBehaviour>.Create( graph, template );
        var behaviour = playable.GetBehaviour();
        behaviour.moveSpeed = this.moveSpeed;
        behaviour.stopDistance = this.stopDistance;

        bool bFound = false;
		behaviour.characterController = (CharacterController)graph.GetResolver().GetReferenceValue( "CharacterController", out bFound );

		return playable;
    }
}
