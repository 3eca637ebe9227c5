/*
 * Timeline clip asset that builds the invincibility behaviour for each clip instance. It gives
 * that behaviour the object resolved from the graph's exposed-reference table under the name
 * CharacterController.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CharacterInvincibleClip : PlayableAsset, ITimelineClipAsset
{
	public CharacterInvincibleBehaviour template = new CharacterInvincibleBehaviour();

	public ClipCaps clipCaps
	{
        // The clip supports no blending, looping or extrapolation.
        get { return ClipCaps.None; }
	}

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
	{
        var playable = ScriptPlayable<CharacterInvincibleBehaviour>.Create( graph, template );
        var behaviour = playable.GetBehaviour();

        bool bFound = false;
		behaviour.characterController = (CharacterController)graph.GetResolver().GetReferenceValue( "CharacterController", out bFound );

		return playable;
    }
}
